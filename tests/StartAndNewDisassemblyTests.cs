/*
 * These tests drive the disassembler's main form through FormDriver and check four things: the
 * shipped configuration with an extra unloadable processor row, the listing and lists built for a
 * new disassembly, rejection of bad input, and the progress dialog's polling. Each test queues
 * answers to dialogs and message boxes before the action that raises them. Assertions then read
 * the collected messages, the tabs, the listing lines and the subroutine and label list views.
 * ListViewExtensions turns WinForms item collections into plain sequences and arrays so xUnit
 * assertions can compare them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MIPSDisassembler;
using MIPSDisassemblerShared;
using Xunit;

public class StartAndNewDisassemblyTests
{
    [Fact]
    public void TheShippedConfigurationActivatesMIPS32AndDropsRowsThatCannot()
    {
        string shipped = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DisassemblerConfiguration.xml"));
        string path = Path.GetTempFileName();
        // Adds a processor row before each closing tab tag, naming an assembly and class that do
        // not exist. The test expects only the MIPS32 row to remain and one message to be raised.
        File.WriteAllText(path, shipped.Replace("</tab>", "<processor name=\"Missing\" DLL=\"NoSuchAssembly\" class=\"NoSuchClass\" /></tab>"));

        FormDriver.Run(driver =>
        {
            // Queued before the read so the message raised while reading is answered and does not
            // block the test.
            driver.AnswerMessage();
            disassembler configuration;
            // Held by a reader that shares it for reading only: like a read-only file, it can
            // then only be opened to read.
            using (File.OpenRead(path))
            {
                // Passes only if reading the configuration needs no more than shared read access.
                configuration = ReadXMLConfiguration.ReadDisassembler(path);
            }

            Assert.Equal("MIPS", configuration.tab[0].name);
            // Assert.Single fails if the unloadable row was kept alongside MIPS32.
            disassembler.processorRow row = Assert.Single(configuration.tab[0].GetprocessorRows());
            Assert.Equal("MIPS32", row.name);
            Assert.Equal("MIPS32", DisassemblerSharedFunctions.ActivateInstructionSet(row.DLL, row._class).InstructionSetName);
            Assert.Single(driver.Messages);
        });
    }

    [Fact]
    public void NewDisassemblyListsTheImageWithItsSubroutinesAndLabels()
    {
        string image = FormDriver.Image(FormDriver.Program);
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");

            List<string> lines = driver.Contents.setOfLines;
            Assert.Equal(".start \"" + image + "\"\r\n", lines[0]);
            Assert.Equal(".size 0x00000034\t\r\n", lines[1]);
            Assert.Equal("80000000:\t.LREF:8000001C[D],\r\n", lines[2]);
            Assert.Contains("8000000C:\t0C000008\tJAL 0x80000020 (sub_80000020)\t#\r\n", lines);
            Assert.Contains("8000001C:\t.SREF:80000014[U],\r\n", lines);
            // The subroutine banner is found by content, and the checks that follow use offsets
            // from it. The line at entry + 3 is not asserted.
            int entry = lines.IndexOf("80000020:\t------------------------------SUBROUTINE-------------------------------\r\n");
            Assert.Equal("80000020:\t---------------------------Inputs: $a0, $a1----------------------------\r\n", lines[entry + 1]);
            // The exit address 80000028 reappears as the third column of the subroutine list
            // below.
            Assert.Equal("80000020:\t----------------------------.EXIT:80000028-----------------------------\r\n", lines[entry + 2]);
            Assert.Equal("80000020: .LABEL sub_80000020\r\n", lines[entry + 4]);
            Assert.Equal("80000020:\t.XREF:8000000C[U],\r\n", lines[entry + 5]);
            Assert.Equal("80000020:\t00851021\tADDU $v0, $a0, $a1\t#\r\n", lines[entry + 6]);
            Assert.Contains("8000002C:\t--------------------------END SUBROUTINE 80000020----------------------\r\n", lines);
            Assert.Equal(".end\r\n", lines[lines.Count - 1]);
            Assert.StartsWith(".start", driver.Listing.Text);

            ListViewItem subroutine = Assert.Single(driver.Get<List<SubroutinesControl>>("mipsDisassemblerSubroutineControlsList")[0].listView.Items.Cast());
            Assert.Equal(new[] { "80000020", "sub_80000020", "80000028" }, subroutine.SubItemTexts());
            ListViewItem label = Assert.Single(driver.Get<List<LabelsControl>>("mipsDisassemblerLabelControlsList")[0].listView.Items.Cast());
            Assert.Equal(new[] { "80000020", "sub_80000020" }, label.SubItemTexts());
        });
    }

    [Fact]
    public void NewDisassemblyRefusesABadAddressABadLengthAndAnImageAlreadyOpen()
    {
        string image = FormDriver.Image(FormDriver.Program);
        string sixBytes = Path.GetTempFileName();
        File.WriteAllBytes(sixBytes, new byte[6]);
        FormDriver.Run(driver =>
        {
            driver.Answer(dialog =>
            {
                FormDriver.SetText(dialog, "textBoxStartAddress", "XYZ");
                FormDriver.Press(dialog, "buttonOK");
                // After OK with "XYZ" the dialog is cancelled, so this first attempt opens
                // nothing. Its message is the first one asserted below.
                dialog.DialogResult = DialogResult.Cancel;
            });
            driver.AnswerMessage();
            driver.Click("newDisassemblyToolStripMenuItem");

            driver.NewDisassembly(sixBytes, "80000000", 1);

            driver.NewDisassembly(image, "80000000");
            // Opening the same image a second time adds no tab and no message, as the tab count of
            // 1 and the two messages show.
            driver.NewDisassembly(image, "80000000");

            Assert.Equal(new[] { "Invalid start address, must be hex", "Invalid binary length" }, driver.Messages);
            Assert.Equal(1, driver.Tabs.TabCount);
            Assert.Equal(0, driver.Tabs.SelectedIndex);
        });
    }

    [Fact]
    public void TheProgressDialogStopsPollingOnceTheWorkIsDone()
    {
        FormDriver.Run(driver =>
        {
            int polls = 0;
            // The progress callback reports 100 on every poll, so the work counts as done at once.
            ProgressBarDlg dialog = new ProgressBarDlg(delegate { }, delegate { polls++; return 100f; });
            Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            int closed = polls;
            // Waiting 1.2 seconds after the dialog closes shows whether polling continues once the
            // dialog has returned.
            System.Threading.Thread.Sleep(1200);
            Assert.Equal(closed, polls);
        });
    }
}

public static class ListViewExtensions
{
    /// <summary>
    /// Adapts the non-generic collection to IEnumerable&lt;ListViewItem&gt; so Assert.Single can
    /// take it. Items are yielded lazily as they are enumerated.
    /// </summary>
    public static IEnumerable<ListViewItem> Cast(this ListView.ListViewItemCollection items)
    {
        foreach (ListViewItem item in items)
        {
            yield return item;
        }
    }

    /// <summary>
    /// WinForms lists the item's own text as the first subitem, so the result starts with the first
    /// column, as in { "80000020", "sub_80000020", "80000028" }.
    /// </summary>
    public static string[] SubItemTexts(this ListViewItem item)
    {
        List<string> texts = new List<string>();
        foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
        {
            texts.Add(subItem.Text);
        }
        return texts.ToArray();
    }
}
