/*
 * Drives the disassembler form through FormDriver with keys, mouse clicks, menu items and queued
 * dialog replies. It checks both the listing on screen and the model behind it. Each test starts
 * by loading the LongProgram image at 80000000 and acts on rows found by their address prefix. It
 * then reads driver.Contents: instructions for per-instruction comment lines, setOfLines for full
 * listing rows ending in \r\n, and binaryData for the open files. Dialog and message replies are
 * queued before the key or menu item that opens them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MIPSDisassembler;
using MIPSDisassemblerShared;
using Xunit;

public class ListingTests
{
    /// <summary>
    /// Built once and shared by every test, each of which opens it afresh with NewDisassembly.
    /// </summary>
    private static readonly string image = FormDriver.Image(FormDriver.LongProgram);

    /// <summary>
    /// Places a zero-length caret just after the row's '#'; a row without '#' gives IndexOf -1,
    /// which puts the caret at the row start.
    /// </summary>
    private static void AfterPound(FormDriver driver, int row)
    {
        driver.Listing.Select(driver.Listing.GetFirstCharIndexFromLine(row) + driver.Listing.Lines[row].IndexOf('#') + 1, 0);
    }

    [Fact]
    public void TypedCommentsSplitJoinAndStayWithTheInstruction()
    {
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");
            // Index 1 is the word at 80000004, at four bytes per instruction from 80000000.
            IInstruction sw = driver.Contents.instructions[1];

            driver.CaretAtEnd("80000004:");
            driver.Type("saves ra");
            Assert.False(driver.Press(Keys.Return));
            // Return inside the comment starts a second comment line for the same instruction, and
            // the typed text goes there.
            driver.Type("for the call");
            Assert.Equal(new[] { "saves ra", "for the call" }, sw.Comment);

            driver.Press(Keys.Next);
            driver.Press(Keys.Control | Keys.Home);
            int row = driver.Row("80000004:");
            Assert.Equal("80000004:\tAFBF001C\tSW $ra, 0x1C($sp)\t#saves ra", driver.Listing.Lines[row]);
            // A continuation row repeats the address and leaves the word and instruction columns
            // empty.
            Assert.Equal("80000004:\t\t\t#for the call", driver.Listing.Lines[row + 1]);

            AfterPound(driver, row + 1);
            // Backspace just after the continuation row's '#' joins it to the line above with no
            // space between.
            driver.Press(Keys.Back);
            Assert.Equal(new[] { "saves rafor the call" }, sw.Comment);

            driver.CaretAtEnd("80000004:");
            driver.Press(Keys.Return);
            driver.Type("x");
            driver.CaretAtEnd("80000004:");
            // Delete at the end of the first row pulls the new line holding x back up, so the
            // comment stays one line.
            driver.Press(Keys.Delete);
            Assert.Equal(new[] { "saves rafor the callx" }, sw.Comment);
            // setOfLines keeps each row with its \r\n, unlike Listing.Lines.
            Assert.Equal("80000004:\tAFBF001C\tSW $ra, 0x1C($sp)\t#saves rafor the callx\r\n", driver.Contents.setOfLines[4]);
        });
    }

    [Fact]
    public void KeysOutsideACommentChangeNothingAndPasteDropsLineBreaks()
    {
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");
            string page = driver.Listing.Text;

            // The prefix 80000008:\t takes ten characters, so column 12 falls inside the hex word;
            // typing, Backspace and Return there, and typing at the page start, must leave the
            // page unchanged.
            driver.Listing.Select(driver.Listing.GetFirstCharIndexFromLine(driver.Row("80000008:")) + 12, 0);
            driver.Type("x");
            Assert.False(driver.Press(Keys.Back));
            Assert.False(driver.Press(Keys.Return));
            driver.Listing.Select(0, 0);
            driver.Type("x");
            Assert.Equal(page, driver.Listing.Text);

            // Pasting into a comment drops the line break, so the two clipboard lines become one
            // comment line.
            Clipboard.SetText("one\r\ntwo");
            driver.CaretAtEnd("80000008:");
            driver.Press(Keys.Control | Keys.V);
            Assert.Equal(new[] { "onetwo" }, driver.Contents.instructions[2].Comment);

            // Four named callers make a reference row longer than the 100 characters read for a row.
            driver.NewDisassembly(FormDriver.Image(0x0C000008, 0, 0x0C00000A, 0, 0x0C00000C, 0, 0x0C00000E, 0,
                0x0C000010, 0, 0x0C000010, 0, 0x0C000010, 0, 0x0C000010, 0, 0x03E00008, 0), "80000000");
            driver.Press(Keys.Control | Keys.End);
            // 0x0C000010 targets 0x10 << 2 = 0x40. The four such JALs sit at 80000020, 28, 30 and
            // 38, which are themselves targets of the first four JALs (0x8 << 2 = 0x20 up to 0xE
            // << 2 = 0x38). So the .XREF row of 80000040 names four callers, and typing at its end
            // must change nothing.
            driver.CaretAtEnd("80000040:\t.XREF");
            page = driver.Listing.Text;
            driver.Type("x");
            Assert.Equal(page, driver.Listing.Text);
        });
    }

    [Fact]
    public void RenameAddressFollowsEveryPlaceTheNameShows()
    {
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");
            // lines is captured once, so the later checks pass only if renaming rewrites rows of
            // this same list.
            List<string> lines = driver.Contents.setOfLines;
            ListView labels = driver.Get<List<LabelsControl>>("mipsDisassemblerLabelControlsList")[0].listView;

            // Column 2 is in the address of the J row at 8000001C.
            driver.ClickRow("8000001C:\t08", 2, MouseButtons.Right);
            driver.Answer<InputDlg>(dialog => dialog.textBoxValue.Text = "loop_end");
            driver.Menu("renameAddressToolStripMenuItem");
            Assert.Contains("8000001C: .LABEL loop_end\r\n", lines);
            // The BEQ target is 0x80000014 + 4 + 1 * 4 = 0x8000001C, so the new name follows it as
            // well.
            Assert.Contains("80000014:\t10400001\tBEQ $v0, $zero, 0x8000001C (loop_end)\t#\r\n", lines);
            Assert.Contains("80000000:\t.LREF:8000001C[D] (loop_end),\r\n", lines);
            Assert.Contains(labels.Items.Cast(), item => item.SubItemTexts()[1] == "loop_end");

            driver.ClickRow("8000001C: .LABEL", 2, MouseButtons.Right);
            // An empty name removes the label from every place checked above.
            driver.Answer<InputDlg>(dialog => dialog.textBoxValue.Text = "");
            driver.Menu("renameAddressToolStripMenuItem");
            Assert.DoesNotContain("8000001C: .LABEL loop_end\r\n", lines);
            Assert.Contains("80000014:\t10400001\tBEQ $v0, $zero, 0x8000001C\t#\r\n", lines);
            Assert.Contains("80000000:\t.LREF:8000001C[D],\r\n", lines);
            Assert.DoesNotContain(labels.Items.Cast(), item => item.SubItemTexts()[1] == "loop_end");

            driver.Press(Keys.Control | Keys.Home);
            driver.Press(Keys.Next);
            // The separator row of 80000020 is on the second page; naming it updates the JAL at
            // 8000000C and the subroutine list entry for 80000020.
            driver.ClickRow("80000020:\t-", 2, MouseButtons.Right);
            driver.Answer<InputDlg>(dialog => dialog.textBoxValue.Text = "add");
            driver.Menu("renameAddressToolStripMenuItem");
            Assert.Contains("80000020: .LABEL add\r\n", lines);
            Assert.Contains("8000000C:\t0C000008\tJAL 0x80000020 (add)\t#\r\n", lines);
            Assert.Equal("add", driver.Get<List<SubroutinesControl>>("mipsDisassemblerSubroutineControlsList")[0].targets["80000020"].SubItems[1].Text);
        });
    }

    [Fact]
    public void NavigateByTargetsReferencesAddressesAndLists()
    {
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");

            // Goto on a JAL row brings the target's separator row to the top.
            driver.ClickRow("8000000C:", 30, MouseButtons.Right);
            driver.Menu("gotoAddressToolStripMenuItem");
            Assert.Equal("80000020:\t-----------------------------------------------------------------------", driver.TopRow);

            // The .EXIT and END marker rows lead to the subroutine's JR and back to its start.
            driver.ClickRow("80000020:\t----------------------------.EXIT", 40, MouseButtons.Right);
            driver.Menu("gotoAddressToolStripMenuItem");
            Assert.StartsWith("80000028:\t03E00008\tJR $ra", driver.TopRow);

            driver.ClickRow("8000002C:\t--------------------------END", 40, MouseButtons.Right);
            driver.Menu("gotoAddressToolStripMenuItem");
            Assert.StartsWith("80000020:\t---", driver.TopRow);

            // The .XREF row of 80000020 leads to its caller at 8000000C.
            driver.ClickRow("80000020:\t.XREF", 14, MouseButtons.Right);
            driver.Menu("gotoXREFToolStripMenuItem");
            Assert.StartsWith("8000000C:\t0C000008", driver.TopRow);

            driver.Answer<GotoAddressDlg>(dialog => dialog.textBoxAddress.Text = "80000012");
            driver.Press(Keys.Control | Keys.G);
            // 80000012 is not on a word boundary, and the view is expected to open at the
            // instruction at 80000010.
            Assert.StartsWith("80000010:", driver.TopRow);
            driver.Answer<GotoAddressDlg>(dialog => dialog.textBoxAddress.Text = "XYZ");
            driver.AnswerMessage();
            driver.Press(Keys.Control | Keys.G);
            Assert.Equal(new[] { "Error in goto address" }, driver.Messages);
            // Text that is not an address shows one message and leaves the view where it was.
            Assert.StartsWith("80000010:", driver.TopRow);
        });
    }

    [Fact]
    public void FindGoesDownAndUpAndF3Repeats()
    {
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");

            driver.Answer<FindDlg>(dialog => dialog.textBoxFind.Text = "NOP");
            driver.Press(Keys.Control | Keys.F);
            // From the top, NOP first matches at 80000018, and F3 repeats the same search down to
            // 8000002C.
            Assert.StartsWith("80000018:", driver.TopRow);
            driver.Press(Keys.F3);
            Assert.StartsWith("8000002C:", driver.TopRow);

            // Lowercase jal matches JAL because match case is off, and searching up from 8000002C
            // reaches 8000000C first.
            driver.Answer<FindDlg>(dialog => { dialog.textBoxFind.Text = "jal"; dialog.radioButtonUp.Checked = true; });
            driver.Press(Keys.Control | Keys.F);
            Assert.StartsWith("8000000C:", driver.TopRow);
        });
    }

    [Fact]
    public void FindMatchesCaseAndWholeWordsWhenAskedAndFindAllListsEveryRow()
    {
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");

            driver.Answer<FindDlg>(dialog => { dialog.textBoxFind.Text = "jr"; dialog.checkBoxMatchCase.Checked = true; });
            driver.Press(Keys.Control | Keys.F);
            // With match case on, lowercase jr matches nothing, so the view stays on the first
            // row.
            Assert.StartsWith(".start", driver.TopRow);
            driver.Answer<FindDlg>(dialog => { dialog.textBoxFind.Text = "ADD"; dialog.checkBoxMatchWholeWordsOnly.Checked = true; });
            driver.Press(Keys.Control | Keys.F);
            // Whole words only keeps ADD from matching inside ADDU or ADDIU.
            Assert.StartsWith(".start", driver.TopRow);
            driver.Answer<FindDlg>(dialog => { dialog.textBoxFind.Text = "addu"; dialog.checkBoxMatchWholeWordsOnly.Checked = true; });
            driver.Press(Keys.Control | Keys.F);
            // Lowercase addu is found, so the match case setting from the first search does not
            // carry into this one.
            Assert.StartsWith("80000020:\t00851021", driver.TopRow);

            driver.Answer<FindDlg>(dialog => { dialog.textBoxFind.Text = "$a1"; dialog.checkBoxFindAll.Checked = true; });
            driver.Press(Keys.Control | Keys.F);
            ListView found = driver.Get<List<FindAllControl>>("mipsDisassemblerFindAllControlsList")[0].listView;
            // Find all lists one address per matching row, without the colon, in listing order.
            Assert.Equal(new[] { "80000010", "80000020" }, new List<ListViewItem>(found.Items.Cast()).ConvertAll(item => item.Text));
            found.Items[0].Selected = true;
            // The double-click is simulated by calling the handler directly while the first item
            // is selected.
            driver.Call("DoubleClickListView", found, EventArgs.Empty);
            Assert.StartsWith("80000010:", driver.TopRow);
        });
    }

    [Fact]
    public void ARegisterClickMarksItOnThePageAndLoadsAndStoresShowATip()
    {
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");
            // IndexOf + 1 puts the click inside the $a0 token, which should be marked in
            // LightBlue; a click on the address below clears the marks.
            driver.ClickRow("80000008:", driver.Listing.Lines[driver.Row("80000008:")].IndexOf("$a0") + 1, MouseButtons.Left);
            Assert.True(driver.PixelsOnScreen(Color.LightBlue) > 0);
            driver.ClickRow("80000008:", 2, MouseButtons.Left);
            Assert.Equal(0, driver.PixelsOnScreen(Color.LightBlue));

            driver.Press(Keys.Next);
            int lb = driver.Listing.GetFirstCharIndexFromLine(driver.Row("80000024:")) + driver.Listing.Lines[driver.Row("80000024:")].IndexOf("LB");
            Point point = driver.Listing.GetPositionFromCharIndex(lb);
            // The pointer sits a few pixels inside the LB glyph of the load at 80000024, so the
            // hover is taken over the mnemonic.
            driver.Call("MouseMove", driver.Listing, new MouseEventArgs(MouseButtons.None, 0, point.X + 2, point.Y + 3, 0));
            int before = driver.PixelsOnScreen(SystemColors.Info);
            driver.Call("OnHover", driver.Listing, EventArgs.Empty);
            // A tooltip is detected by more pixels in the system info colour after the hover than
            // before it.
            Assert.True(driver.PixelsOnScreen(SystemColors.Info) > before);
        });
    }

    [Fact]
    public void PagesScrollByKeysWheelAndScrollBarAndAreColoured()
    {
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");
            int page = driver.Get<int>("numberLines");
            List<string> lines = driver.Contents.setOfLines;

            driver.Press(Keys.Next);
            // Page down moves the top row by the scroll bar's LargeChange.
            Assert.Equal(lines[driver.ScrollBar.LargeChange].Replace("\r\n", ""), driver.TopRow);
            driver.Press(Keys.Prior);
            Assert.StartsWith(".start", driver.TopRow);

            // A delta of -240 is two notches of 120 and scrolls down two rows.
            driver.Call("MouseWheelDisassemblerEvent", driver.Listing, new MouseEventArgs(MouseButtons.None, 0, 0, 0, -240));
            Assert.Equal(lines[2].Replace("\r\n", ""), driver.TopRow);
            driver.Listing.Select(0, 0);
            // Up with the caret on the top row scrolls one row up, and Down on the last shown row
            // (page - 1) scrolls one down.
            driver.Press(Keys.Up);
            Assert.Equal(lines[1].Replace("\r\n", ""), driver.TopRow);
            driver.Listing.Select(driver.Listing.GetFirstCharIndexFromLine(page - 1), 0);
            driver.Press(Keys.Down);
            Assert.Equal(lines[2].Replace("\r\n", ""), driver.TopRow);

            driver.Call("vScrollBar_Scroll", driver.ScrollBar, new ScrollEventArgs(ScrollEventType.ThumbPosition, 30));
            Assert.Equal(lines[30].Replace("\r\n", ""), driver.TopRow);
            driver.Press(Keys.Control | Keys.End);
            Assert.Equal(".end", driver.Listing.Lines[page - 1]);
            // At the end the page is still full, so .end is its last row and the top row is
            // lines[lines.Count - page].
            Assert.Equal(lines[lines.Count - page].Replace("\r\n", ""), driver.TopRow);
            driver.Press(Keys.Control | Keys.Home);
            Assert.StartsWith(".start", driver.TopRow);

            // Registers are drawn blue and comments from '#' green.
            driver.Listing.Select(driver.Listing.Text.IndexOf("$sp"), 1);
            Assert.Equal(Color.Blue.ToArgb(), driver.Listing.SelectionColor.ToArgb());
            driver.Listing.Select(driver.Listing.Text.IndexOf('#'), 1);
            Assert.Equal(Color.Green.ToArgb(), driver.Listing.SelectionColor.ToArgb());
        });
    }

    [Fact]
    public void CutCopyAndPasteFromTheContextMenu()
    {
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");
            driver.CaretAtEnd("80000004:");
            driver.Type("keep move");
            // The last four typed characters, move, are selected, and the right-click lands inside
            // them so the selection survives for Cut.
            int start = driver.Listing.SelectionStart - 4;
            driver.Listing.Select(start, 4);
            driver.ClickRow("80000004:", start - driver.Listing.GetFirstCharIndexFromLine(driver.Row("80000004:")) + 1, MouseButtons.Right);
            driver.Menu("cutToolStripMenuItem");
            Assert.Equal("move", Clipboard.GetText());
            Assert.Equal(new[] { "keep " }, driver.Contents.instructions[1].Comment);

            driver.CaretAtEnd("80000008:");
            driver.ClickRow("80000008:", driver.Listing.Lines[driver.Row("80000008:")].Length, MouseButtons.Right);
            // Paste at the end of the 80000008 row puts the clipboard text into that instruction's
            // empty comment.
            driver.Menu("pasteToolStripMenuItem");
            Assert.Equal(new[] { "move" }, driver.Contents.instructions[2].Comment);

            driver.ClickRow("80000008:", 0, MouseButtons.Left);
            // Ten characters in is where the hex word starts; outside a comment Cut is hidden, but
            // Copy still copies the selected 24040001.
            driver.Listing.Select(driver.Listing.GetFirstCharIndexFromLine(driver.Row("80000008:")) + 10, 8);
            driver.ClickRow("80000008:", 12, MouseButtons.Right);
            Assert.False(driver.Get<ToolStripMenuItem>("cutToolStripMenuItem").Available);
            driver.Menu("copyToolStripMenuItem");
            Assert.Equal("24040001", Clipboard.GetText());
        });
    }

    [Fact]
    public void CommentsGatherTheRowsOfOneAddressOnly()
    {
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");
            driver.Press(Keys.Next);

            driver.CaretAtEnd("80000024:");
            driver.Type("b");
            // Including the word in the prefix picks the instruction row of 80000020 rather than
            // its other rows.
            driver.CaretAtEnd("80000020:\t00851021");
            driver.Type("a");
            driver.Press(Keys.Return);
            // The continuation row opened here sits just above the 80000024 row that already holds
            // b, and the checks below show each row keeps to its own address.
            driver.Type("c");

            // Indexes are (address - 0x80000000) / 4: 8 is 80000020, 9 is 80000024, and 7 is
            // 8000001C, which got no comment and stays null.
            Assert.Equal(new[] { "a", "c" }, driver.Contents.instructions[8].Comment);
            Assert.Equal(new[] { "b" }, driver.Contents.instructions[9].Comment);
            Assert.Null(driver.Contents.instructions[7].Comment);
        });
    }

    [Fact]
    public void RowsMapToTheListingAtItsEndAndWhenItIsShort()
    {
        string tiny = FormDriver.Image(0x27BDFFE0, 0x03E00008, 0x00000000);
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");
            driver.Press(Keys.Control | Keys.End);
            // Scrolled to the very bottom, the last instruction 800000D0 (index 0xD0 / 4 = 52) is
            // edited through a row near the end of the listing.
            driver.ScrollBar.Value = driver.ScrollBar.Maximum;
            driver.CaretAtEnd("800000D0:");
            driver.Type("last");
            Assert.Equal(new[] { "last" }, driver.Contents.instructions[52].Comment);
            driver.Press(Keys.Control | Keys.End);
            driver.CaretAtEnd("800000D0:");
            driver.Press(Keys.Return);
            driver.Type("more");
            driver.Press(Keys.Control | Keys.End);
            List<string> joined = new List<string>(driver.Contents.setOfLines);
            int row = joined.IndexOf("800000D0:\t00000000\tNOP\t#last\r\n");
            joined[row] = "800000D0:\t00000000\tNOP\t#lastmore\r\n";
            joined.RemoveAt(row + 1);
            driver.CaretAtEnd("800000D0:");
            driver.Press(Keys.Delete);
            // The expected rows join the two comment rows in a copy of the list, and Delete must
            // produce exactly that list.
            Assert.Equal(joined, driver.Contents.setOfLines);

            // A three-word image gives a listing shorter than a page, and there the 80000004 row
            // is setOfLines[3].
            driver.NewDisassembly(tiny, "80000000");
            driver.CaretAtEnd("80000004:");
            driver.Type("short");
            Assert.Equal(new[] { "short" }, driver.Contents.instructions[1].Comment);
            Assert.Equal("80000004:\t03E00008\tJR $ra\t#short\r\n", driver.Contents.setOfLines[3]);
        });
    }

    [Fact]
    public void CloseTabLeavesTheOtherTabAndItsLists()
    {
        string other = FormDriver.Image(FormDriver.Program);
        FormDriver.Run(driver =>
        {
            driver.NewDisassembly(image, "80000000");
            driver.NewDisassembly(other, "80000000");
            Rectangle header = driver.Tabs.GetTabRect(0);

            // A right-click inside tab 0's header, followed by Close, removes the first
            // disassembly.
            driver.Call("tabControlDisassembles_MouseUp", driver.Tabs, new MouseEventArgs(MouseButtons.Right, 1, header.X + 2, header.Y + 2, 0));
            driver.Get<ToolStripMenuItem>("closeToolStripMenuItem").PerformClick();

            Assert.Equal(1, driver.Tabs.TabCount);
            // Image returns the file name, so the remaining data must belong to the second image.
            Assert.Equal(other, driver.Contents.binaryData[0].filename);
            // Exactly one subroutine list remains, still shown and attached, and its first entry
            // still navigates the listing.
            SubroutinesControl subroutines = Assert.Single(driver.Get<List<SubroutinesControl>>("mipsDisassemblerSubroutineControlsList"));
            Assert.True(subroutines.Visible && subroutines.Parent != null);
            subroutines.listView.Items[0].Selected = true;
            driver.Call("DoubleClickListView", subroutines.listView, EventArgs.Empty);
            Assert.Contains("80000020:", driver.Listing.Text);
        });
    }
}
