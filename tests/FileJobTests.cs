/*
 * Drives File menu jobs through FormDriver: each Run opens a fresh window, and answers queued for
 * dialogs must match the order in which the clicked item opens them. A save is read back in a
 * second run to show that names, comments and both images return; other cases cover refused opens,
 * export and closing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MIPSDisassembler;
using MIPSDisassemblerShared;
using Xunit;

public class FileJobTests
{
    private static string NewPath(string extension)
    {
        return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
    }

    private static void Save(FormDriver driver, string path)
    {
        // Queued before the click, because the click opens the save dialog and waits for it to be
        // answered.
        driver.AnswerFile(path);
        driver.Click("saveDisassemblyToolStripMenuItem");
    }

    /// <summary>
    /// messages is how many message boxes the open raises; each is answered with OK and its text
    /// kept in driver.Messages.
    /// </summary>
    private static void Open(FormDriver driver, string path, int messages = 0)
    {
        driver.AnswerFile(path);
        for (int i = 0; i < messages; i++)
        {
            driver.AnswerMessage();
        }
        driver.Click("openDisassemblyToolStripMenuItem");
    }

    [Fact]
    public void SaveThenOpenInANewRunRestoresNamesCommentsAndBothImages()
    {
        string image = FormDriver.Image(FormDriver.Program);
        string tlb = FormDriver.Image(0x03E00008, 0x00000000);
        string saved = NewPath(".xml");
        FormDriver.Run(driver =>
        {
            // With the TLB box checked, a second image is asked for after the first, hence two
            // file answers.
            driver.Answer<ProcessorChoiceDlg>(dialog => { dialog.checkBoxTLB.Checked = true; FormDriver.Press(dialog, "buttonOK"); });
            driver.AnswerFile(image);
            driver.AnswerFile(tlb);
            driver.Click("newDisassemblyToolStripMenuItem");
            driver.Answer<GotoAddressDlg>(dialog => dialog.textBoxAddress.Text = "80000000");
            driver.Press(Keys.Control | Keys.G);
            // Column 2 lies inside the row's address; the right click opens the context menu used
            // for renaming next.
            driver.ClickRow("80000000:\t27", 2, MouseButtons.Right);
            driver.Answer<InputDlg>(dialog => dialog.textBoxValue.Text = "start");
            driver.Menu("renameAddressToolStripMenuItem");
            driver.CaretAtEnd("80000004:");
            driver.Type("first");
            driver.Press(Keys.Return);
            driver.Type("second");
            Save(driver, saved);
        });
        Assert.Contains("<disassemblyType>MIPS32</disassemblyType>", File.ReadAllText(saved));

        FormDriver.Run(driver =>
        {
            Open(driver, saved);

            List<DisassembledFileDetails> files = driver.Contents.binaryData;
            // The TLB image comes first at 0x7F000000 and holds two words, so Program's 0x80000000
            // is index 2 and its JAL target 0x80000020 is index 10.
            Assert.Equal(new[] { tlb, image }, files.ConvertAll(file => file.filename));
            Assert.Equal(new[] { 0x7F000000u, 0x80000000u }, files.ConvertAll(file => file.startAddress));
            IInstruction[] instructions = driver.Contents.instructions;
            Assert.Equal("start", instructions[2].Name);
            Assert.Equal(new[] { "first", "second" }, instructions[3].Comment);
            Assert.Equal("sub_80000020", instructions[10].Name);
            List<string> lines = driver.Contents.setOfLines;
            // Rows end in CRLF; a named address gets its own .LABEL row, and a second comment gets
            // a row of its own with empty columns.
            Assert.Contains("80000000: .LABEL start\r\n", lines);
            int row = lines.IndexOf("80000004:\tAFBF001C\tSW $ra, 0x1C($sp)\t#first\r\n");
            Assert.Equal("80000004:\t\t\t#second\r\n", lines[row + 1]);
        });
    }

    [Fact]
    public void OpenRefusesAnUnknownProcessorAMissingImageAndAnImageAlreadyOpen()
    {
        string image = FormDriver.Image(FormDriver.Program);
        string other = FormDriver.Image(FormDriver.Program);
        string saved = NewPath(".xml");
        string unknown = NewPath(".xml");
        string missing = NewPath(".xml");
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");
            Save(driver, saved);
            File.WriteAllText(unknown, File.ReadAllText(saved).Replace("MIPS32", "Z80"));
            File.WriteAllText(missing, File.ReadAllText(saved).Replace(image, image + ".gone"));
            driver.NewDisassembly(other, "80000000");

            // Opening a file whose image is already open adds no tab and selects tab 0, which
            // holds that image.
            Open(driver, saved);
            Assert.Equal(2, driver.Tabs.TabCount);
            Assert.Equal(0, driver.Tabs.SelectedIndex);

            driver.Click("closeDisassemblyToolStripMenuItem");
            // Each refused open raises one message box and adds no tab.
            Open(driver, unknown, 1);
            Open(driver, missing, 1);
            Assert.Equal(new[] { "Error cannot find processor Z80", "File '" + image + ".gone' not found" }, driver.Messages);
            Assert.Equal(1, driver.Tabs.TabCount);
        });
    }

    [Fact]
    public void ExportWritesTheWholeListing()
    {
        string image = FormDriver.Image(FormDriver.LongProgram);
        string exported = NewPath(".txt");
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");
            driver.AnswerFile(exported);
            driver.Click("exportDisassemblyTotxtToolStripMenuItem");

            // The page holds fewer rows than the listing, so equality shows export writes every
            // line, not just the page.
            Assert.True(driver.Contents.setOfLines.Count > driver.Listing.Lines.Length);
            Assert.Equal(string.Concat(driver.Contents.setOfLines), File.ReadAllText(exported));
        });
    }

    [Fact]
    public void CloseDisassemblyRemovesTheTabAndItsListsAndExitClosesTheWindow()
    {
        string image = FormDriver.Image(FormDriver.Program);
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");
            driver.Click("closeDisassemblyToolStripMenuItem");

            Assert.Equal(0, driver.Tabs.TabCount);
            // Closing empties the form's per-tab lists and leaves the first tabControlViews page
            // with no controls.
            Assert.Empty(driver.Get<List<DisassemblyContents>>("disassemblyContentsArray"));
            Assert.Empty(driver.Get<List<SubroutinesControl>>("mipsDisassemblerSubroutineControlsList"));
            Assert.Equal(0, driver.Get<TabControl>("tabControlViews").TabPages[0].Controls.Count);

            driver.Click("exitToolStripMenuItem");
            Assert.False(driver.Form.Visible);
        });
    }
}
