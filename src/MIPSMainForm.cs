using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;
using System.Xml;
using MIPSDisassemblerShared;

namespace MIPSDisassembler
{
    public partial class MIPSMainForm : Form
    {
        /// <summary>
        /// Window message sent through Module.SendMessage with a start and an end character index
        /// to select a range; DrawRichTextBoxData selects each colour interval with it before
        /// setting SelectionColor.
        /// </summary>
        private const int EM_SETSEL = 0x00B1;
        private const int EM_GETLINECOUNT = 0x00BA;
        private const int EM_GETFIRSTVISIBLELINE = 0x00CE;

        /// <summary>
        /// Processor configuration read during Load from DisassemblerConfiguration.xml. It stays
        /// null when the file is missing or cannot be parsed, and InitializeBinary then reports
        /// that no disassemblers are present.
        /// </summary>
        private disassembler configFile;

        /// <summary>
        /// Number of text rows that fit in the box: the client height divided by the measured
        /// height of "W". A 400-pixel box with 16-pixel rows gives 25. DrawRichTextBoxData shows
        /// this many rows from setOfLines, and GetAbsoluteLineNumber and the Down key depend on it;
        /// AddTab and OnResize set it, and all tabs share it.
        /// </summary>
        private int numberLines;
        /// <summary>
        /// Pixel size of one "W" in the box's fixed-pitch font. Its width times 9, 18 and 36 gives
        /// the three tab stops for the tab-separated columns, and its height sets numberLines.
        /// </summary>
        private Size sizeChars;

        /// <summary>
        /// Joined text-box and scroll-bar controls, one per tab. This list, the three panel lists
        /// below, disassemblyContentsArray and tabControlDisassembles.TabPages are parallel: index
        /// i in each belongs to tab i. AddTab appends to all of them, RemoveTab removes the same
        /// index from all of them, and most handlers index them with
        /// tabControlDisassembles.SelectedIndex.
        /// </summary>
        private List<MIPSDisassemblerJoinedControl> mipsDisassemblerJoinedControlsList;
        /// <summary>
        /// Subroutine, label and find-all panels of each tab. All of them sit on the three shared
        /// view pages, and SwitchTabs hides every set except the selected tab's.
        /// </summary>
        private List<SubroutinesControl> mipsDisassemblerSubroutineControlsList;
        private List<LabelsControl> mipsDisassemblerLabelControlsList;
        private List<FindAllControl> mipsDisassemblerFindAllControlsList;

        /// <summary>
        /// Last mouse position over a text box, boxed as a Point by MouseMove. OnHover reads it to
        /// find the word under the pointer, because the MouseHover event carries no location.
        /// </summary>
        private object lastLoc;

        private Font fontUsed;

        /// <summary>
        /// Disassembly data of each open tab: the images, the instructions, the instruction set and
        /// setOfLines, the full list of text rows of which the box shows one window.
        /// </summary>
        private List<DisassemblyContents> disassemblyContentsArray;
        /// <summary>
        /// Row index in setOfLines where the next search starts. KeyUp, mouse clicks and the wheel
        /// set it to the caret's row; a search hit and GoToAddress set it to the row found; F3
        /// steps one row past it before searching.
        /// </summary>
        private int foundIndex;
        /// <summary>
        /// Text of the last Ctrl+F search, or of a single-row selection taken when the dialog
        /// opens. F3 repeats the search with it and does nothing while it is empty.
        /// </summary>
        private string foundWord;
        /// <summary>
        /// Options of the last plain find. F3 reads only its Reverse flag, to pick the direction.
        /// </summary>
        private RichTextBoxFinds richTextBoxFinds;

        public MIPSMainForm()
        {
            // Builds the designer controls only; the lists and search state are created later, in
            // MIPSMainForm_Load.
            InitializeComponent();
        }

        /// <summary>
        /// Creates the per-tab lists and the search state, then looks for
        /// DisassemblerConfiguration.xml, first beside the executable and then one folder above it.
        /// An exception while reading is shown and leaves configFile null, so the window stays open
        /// but no disassembly can start.
        /// </summary>
        private void MIPSMainForm_Load(object sender, EventArgs e)
        {
            foundIndex = 0;
            foundWord = "";

            disassemblyContentsArray = new List<DisassemblyContents>();

            mipsDisassemblerJoinedControlsList = new List<MIPSDisassemblerJoinedControl>();
            mipsDisassemblerSubroutineControlsList = new List<SubroutinesControl>();
            mipsDisassemblerLabelControlsList = new List<LabelsControl>();
            mipsDisassemblerFindAllControlsList = new List<FindAllControl>();

            // The folder of the entry assembly, with a trailing backslash, is the first place
            // searched.
            string fullFilename = System.Reflection.Assembly.GetEntryAssembly().Location;
            FileInfo fileInfo = new FileInfo(fullFilename);
            string directory = fileInfo.DirectoryName + "\\";

            configFile = null;

            try
            {
                if (File.Exists(directory + "DisassemblerConfiguration.xml"))
                {
                    configFile = ReadXMLConfiguration.ReadDisassembler(directory + "DisassemblerConfiguration.xml");
                }
                else if (directory.Substring(0, directory.Length-1).LastIndexOf('\\') != -1)
                {
                    // Drops the last folder. For "...\app\bin\", the backslash before "bin" is
                    // found by searching the text without its trailing backslash, and the
                    // substring up to and including that backslash gives "...\app\". The file
                    // there is read without first checking that it exists.
                    directory = directory.Substring(0, directory.Substring(0, directory.Length - 1).LastIndexOf('\\') + 1);
                    configFile = ReadXMLConfiguration.ReadDisassembler(directory + "DisassemblerConfiguration.xml");
                }
                else
                {
                    // Reached only when no backslash is left to strip. The form closes from inside
                    // its own Load handler.
                    MessageBox.Show("Config file not found");
                    this.Close();
                }
            }

            catch (Exception ex)
            {
                // Shows the whole exception text under a title naming the file; configFile is
                // reset to null.
                MessageBox.Show(ex.ToString(), "Error processing DisassemblyConfiguration.xml");
                configFile = null;
            }
        }

        /// <summary>
        /// Reads a whole image file into binary and its length into binaryLength, and returns false
        /// after a message when something stops the disassembly. A file already open in a tab is
        /// not read again: that tab is selected and false is returned, which callers treat as an
        /// abort. Lengths must be a non-zero multiple of 4, because addresses advance by 4 per
        /// instruction elsewhere, so 4096 passes while 0 and 4098 fail. The configuration check
        /// comes last, after the read has succeeded.
        /// </summary>
        private bool InitializeBinary(string binaryFilename, ref byte[] binary, ref int binaryLength)
        {
            FileStream fileIn = null;

            // Compares the full filename against every image of every open tab; a match brings
            // that tab to the front instead of disassembling the same file twice.
            for (int i = 0; i < disassemblyContentsArray.Count; i++)
            {
                for (int j = 0; j < disassemblyContentsArray[i].binaryData.Count; j++)
                {
                    if (binaryFilename.Equals(disassemblyContentsArray[i].binaryData[j].filename))
                    {
                        tabControlDisassembles.SelectedIndex = i;
                        return false;
                    }
                }
            }

            try
            {
                fileIn = new FileStream(binaryFilename, FileMode.Open, FileAccess.Read);
                BinaryReader reader = new BinaryReader(fileIn);
                // The whole file is read in one ReadBytes call, and its length is cast to int.
                binary = reader.ReadBytes((int)fileIn.Length);
                binaryLength = (int)fileIn.Length;
                if (((binaryLength % 4) != 0) || (binaryLength == 0))
                {
                    MessageBox.Show("Invalid binary length");
                    return false;
                }
            }

            catch (Exception ex)
            {
                // A missing file gets a short message and other failures show the whole exception.
                // The finally block below closes the stream on the early returns as well.
                if (ex is FileNotFoundException)
                {
                    MessageBox.Show(String.Format("File '{0}' not found", binaryFilename));
                }
                else
                {
                    MessageBox.Show(String.Format("Exception: ({0})", ex));
                }
                return false; 

            }

            finally
            {
                if (fileIn != null)
                {
                    fileIn.Close();
                }
            }

            // A configuration with no tabs or no processor rows cannot supply an instruction set,
            // so the bytes just read are discarded.
            if (null == configFile || null == configFile.tab || null == configFile.processor ||
                configFile.tab.Count == 0 || configFile.processor.Rows.Count == 0)
            {
                MessageBox.Show("No disassemblers present, cannot disassemble");
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Runs the new-disassembly flow: choose a processor, start its instruction set, pick the
        /// main image and, when the TLB box is checked, a second image, read both, then disassemble
        /// in a modal progress dialog. A tab is added only when that dialog returns OK. Cancelling
        /// any dialog or failing any read ends the flow without adding a tab.
        /// </summary>
        private void newDisassemblyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog;

            ProcessorChoiceDlg processorChoiceDlg = new ProcessorChoiceDlg(configFile);
            if (processorChoiceDlg.ShowDialog() == DialogResult.OK)
            {
                disassembler.processorRow configurationRow = processorChoiceDlg.ProcessorReturnRow;
                uint startAddress = processorChoiceDlg.ProcessorReturnStartAddress;

                // Loads the instruction set from the DLL and class named in the chosen
                // configuration row; null means it could not be started.
                IInstructionSet instructionSet = DisassemblerSharedFunctions.ActivateInstructionSet(configurationRow.DLL, configurationRow._class);
                if (null == instructionSet)
                {
                    System.Windows.Forms.MessageBox.Show("Error starting processor ");
                    return;
                }

                openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "bin files (*.bin)|*.bin|All files (*.*)|*.*";
                openFileDialog.FilterIndex = 1;
                // Only the name suggested in the dialog; any file can be picked.
                openFileDialog.FileName = "PD8Meg.bin";
                openFileDialog.RestoreDirectory = true;
                openFileDialog.Multiselect = false;

                if (openFileDialog.ShowDialog() == DialogResult.OK && openFileDialog.FileName != "" && openFileDialog.FileName != null)
                {
                    OpenFileDialog openFileDialogTlb = new OpenFileDialog();
                    openFileDialogTlb.Filter = "Tlb bin files (*.bin)|*.bin|All files (*.*)|*.*";
                    openFileDialogTlb.FilterIndex = 1;
                    openFileDialogTlb.FileName = "PDTLB.bin";
                    openFileDialogTlb.RestoreDirectory = true;
                    openFileDialogTlb.Multiselect = false;

                    // With the TLB box unchecked the second dialog is skipped. With it checked,
                    // cancelling the second dialog abandons the whole disassembly.
                    if (!processorChoiceDlg.checkBoxTLB.Checked || (openFileDialogTlb.ShowDialog() == DialogResult.OK && openFileDialogTlb.FileName != "" && openFileDialogTlb.FileName != null))
                    {
                        byte[] binary = null;
                        int binaryLength = 0;
                        // The main image is read first; if that fails, the second image is not
                        // read.
                        if (!InitializeBinary(openFileDialog.FileName, ref binary, ref binaryLength))
                        {
                            return;
                        }

                        List<DisassembledFileDetails> operationsToDo = new List<DisassembledFileDetails>();
                        // Each image is described by file name, start address, byte length and
                        // bytes; the length is the validated multiple of 4.
                        operationsToDo.Add(new DisassembledFileDetails(openFileDialog.FileName, processorChoiceDlg.ProcessorReturnStartAddress, (uint)binaryLength, binary));

                        if (processorChoiceDlg.checkBoxTLB.Checked)
                        {
                            byte[] binaryTlb = null;
                            int binaryLengthTlb = 0;
                            if (!InitializeBinary(openFileDialogTlb.FileName, ref binaryTlb, ref binaryLengthTlb))
                            {
                                return;
                            }
                            // Inserting at index 0 puts the TLB image ahead of the main image in
                            // the list handed to SetDisassemblyVariables.
                            operationsToDo.Insert(0, new DisassembledFileDetails(openFileDialogTlb.FileName, processorChoiceDlg.ProcessorReturnStartAddressTlb, (uint)binaryLengthTlb, binaryTlb));
                        }

                        DisassemblyContents disassemblyContents = new DisassemblyContents();
                        disassemblyContents.SetDisassemblyVariables(instructionSet, operationsToDo, true);

                        // ProgressBarDlg receives Disassemble and GetProgress as delegates. On OK
                        // the finished contents become a new tab; otherwise they are dropped.
                        ProgressBarDlg progressBarDlg = new ProgressBarDlg(disassemblyContents.Disassemble,
                            disassemblyContents.GetProgress);

                        if (progressBarDlg.ShowDialog() == DialogResult.OK)
                        {
                            AddTab(disassemblyContents);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether the caret or selection lies in comment text, the part of a row after its
        /// first '#'. It returns false for selections that cross a line break or reach the very end
        /// of the text, for rows starting with '.', and for rows without '#'. On a row
        /// "80001000:\t...\t#save", a caret after the '#' gives true and a caret inside the
        /// instruction text gives false. The selection is borrowed to read the row and restored in
        /// finally.
        /// </summary>
        private bool IsCommentSpot(MIPSDisassemblerControlsControl mipsDisassemblerControl)
        {
            if (mipsDisassemblerControl.SelectionStart != -1)
            {
                int start = mipsDisassemblerControl.SelectionStart;
                int length = mipsDisassemblerControl.SelectionLength;

                int startLine = mipsDisassemblerControl.GetLineFromCharIndex(start);
                int startLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine);

                // start + length - 1 is the last selected character; with no selection it is the
                // character before the caret. At a row start it falls on the previous row, so the
                // two row numbers differ and the method returns false.
                int stopLine = mipsDisassemblerControl.GetLineFromCharIndex(start + length - 1);
                int stopLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(stopLine);

                // First character of the row after the selection, or -1 when the selection ends on
                // the last row of the box.
                int stopPlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(stopLine + 1); ;
                string text = mipsDisassemblerControl.SelectedText;

                // A selection holding a line break spans rows, and a selection reaching the end of
                // the whole text ends on the last row's final character; both count as outside a
                // comment.
                if (text.Contains("\r\n") || text.Contains("\n") || text.Contains("\r") || (stopPlus1 == -1 && (start + length) >= mipsDisassemblerControl.Text.Length))
                {
                    return false;
                }

                int i = startLine;
                if (i.Equals(stopLine))
                {
                    if (stopPlus1 == -1)
                    {
                        // The last row has no next-row start, so its end is computed from the
                        // row's own length.
                        stopPlus1 = startLinePlus1 + mipsDisassemblerControl.Lines[startLine].Length - 1;
                    }

                    try
                    {
                        Module.LockWindowUpdate(mipsDisassemblerControl.Handle);

                        // Selects up to 100 characters from the row start to read the row.
                        // GetPoundOffset is then limited to the row's own span, so a '#' on the
                        // next row is not picked up.
                        mipsDisassemblerControl.Select(startLinePlus1, 100);
                        string startLineText = mipsDisassemblerControl.SelectedText;
                        // '.' rows are the .start, .size and .end file markers, which carry no
                        // comment.
                        if (startLineText.StartsWith("."))
                        {
                            return false;
                        }

                        // A row with no '#' in its span is a banner, label or reference row, none
                        // of which can be edited.
                        int poundAddressOffset = GetPoundOffset(mipsDisassemblerControl, startLineText, stopPlus1 - startLinePlus1);
                        if (poundAddressOffset == -1)
                        {
                            return false;
                        }

                        // The test is strictly greater, so the caret must be after the '#' itself.
                        // With the '#' at offset 40, a caret at row start + 41 qualifies and one
                        // at + 40, just before the '#', does not.
                        if (start > startLinePlus1 + poundAddressOffset)
                        {
                            return true;
                        }
                    }

                    finally
                    {
                        // Puts back the caller's selection, which the row reads above replaced,
                        // before the lock on the handle is released.
                        mipsDisassemblerControl.Select(start, length);
                        Module.LockWindowUpdate(IntPtr.Zero);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the index of the first '#' within the first length characters of text, or -1 if
        /// there is none. For "A#b#", length 4 gives 1 and length 1 gives -1. The first '#' is the
        /// point where instruction text ends and comment text begins throughout the form.
        /// </summary>
        int GetPoundOffset(MIPSDisassemblerControlsControl mipsDisassemblerControl, string text, int length)
        {
            int poundAddressOffset = -1;

            for (int i = 0; i < length && i < text.Length; i++)
            {
                if (text.Substring(i, 1) == "#")
                {
                    poundAddressOffset = i;
                    break;
                }
            }

            return poundAddressOffset;
        }

        /// <summary>
        /// Handles Enter inside a comment by splitting it. The text after the caret moves to a new
        /// comment row for the same address, inserted under the current row in both the box and
        /// setOfLines. Returning true tells KeyDown to suppress the key; false lets the box handle
        /// it. For "80001000:\t...\t#abcdef" with the caret after "abc", the row keeps "#abc" and a
        /// new row "80001000:\t\t\t#def" follows it.
        /// </summary>
        private bool InsertNewLine(MIPSDisassemblerControlsControl mipsDisassemblerControl)
        {
            if (mipsDisassemblerControl.SelectionStart != -1)
            {
                int start = mipsDisassemblerControl.SelectionStart;
                int length = mipsDisassemblerControl.SelectionLength;

                int startLine = mipsDisassemblerControl.GetLineFromCharIndex(start);
                int startLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine);

                int stopLine = mipsDisassemblerControl.GetLineFromCharIndex(start + length-1);
                int stopLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(stopLine);

                int stopPlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(stopLine+1); ;

                // A selection spanning rows, or a caret at the end of the last row, gets no split,
                // and the Enter is swallowed.
                if (mipsDisassemblerControl.SelectedText.Contains("\r\n") || mipsDisassemblerControl.SelectedText.Contains("\n") || 
                    mipsDisassemblerControl.SelectedText.Contains("\r") || (stopPlus1 == -1 && (start + length) >= mipsDisassemblerControl.Text.Length - 1))
                {
                    return true;
                }


                int i = startLine;
                if (i.Equals(stopLine))
                {
                    try
                    {
                        Module.LockWindowUpdate(mipsDisassemblerControl.Handle);
                        // Deletes the selected text first, so the split happens at the caret with
                        // nothing selected.
                        mipsDisassemblerControl.SelectedText = "";

                        // The next row's start is read again, because the deletion moved it.
                        stopPlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(stopLine+1);
                        if (stopPlus1 == -1)
                        {
                            stopPlus1 = startLinePlus1 + mipsDisassemblerControl.Lines[stopLine].Length - 1;
                        }

                        // Selects from the caret to one character before the next row's start,
                        // leaving this row's line break in place. That text becomes the new
                        // comment and is then removed from this row.
                        mipsDisassemblerControl.Select(start, stopPlus1 - start-1);
                        string newCommentString = mipsDisassemblerControl.SelectedText;
                        mipsDisassemblerControl.SelectedText = "";


                        stopPlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(stopLine + 1);
                        mipsDisassemblerControl.Select(startLinePlus1, stopPlus1 - startLinePlus1 - 1);
                        string lineData = mipsDisassemblerControl.SelectedText;
                        int poundAddressOffset = GetPoundOffset(mipsDisassemblerControl, lineData, stopPlus1 - startLinePlus1 - 1);
                        // The first eight characters are the hex address. The new row repeats
                        // them, so CommitLineToInstructionArray groups it with this instruction's
                        // other comment rows.
                        string lineAddress = lineData.Substring(0, 8);

                        mipsDisassemblerControl.Select(stopPlus1, 0);

                        // Three tabs and a '#' give the same row form as the extra comment rows
                        // that RegenSetOfLines writes.
                        string temp = lineAddress + ":\t\t\t#" + newCommentString + "\r\n";
                        mipsDisassemblerControl.SelectedText = temp;

                        // The shortened row replaces its entry in setOfLines and the new row is
                        // inserted right after it, so setOfLines matches what the box now shows.
                        disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[GetAbsoluteLineNumber(startLine)] =
                            GetStringFromLine(startLine, mipsDisassemblerControl);
                        
                        disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Insert(
                            mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar.Value +
                            startLine + 1, temp);

                        // setOfLines grew by one row, so Maximum grows by one and stays at Count -
                        // 1, as AddTab set it. The other insertions and removals of rows adjust it
                        // the same way.
                        VScrollBar vscrollbar = mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar;
                        int max = vscrollbar.Maximum;
                        max++;
                        vscrollbar.Maximum = max;

                        return true;
                    }

                    finally
                    {
                        // Places the caret right after the '#' of the inserted row, at the start
                        // of the moved text, before the lock is released.
                        start = mipsDisassemblerControl.GetFirstCharIndexFromLine(stopLine + 1);
                        mipsDisassemblerControl.Select(start, 100);
                        string lineDataNew = mipsDisassemblerControl.SelectedText;
                        int poundAddressOffsetNew = GetPoundOffset(mipsDisassemblerControl, lineDataNew, 100);
                        mipsDisassemblerControl.Select(start + poundAddressOffsetNew + 1, 0);

                        Module.LockWindowUpdate(IntPtr.Zero);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Handles Backspace in a comment. With the caret right after the '#' of a row whose upper
        /// neighbour has the same address and its own '#', the two rows are joined: this row's text
        /// is added to the end of the row above, and this row's entry is removed from setOfLines.
        /// Other Backspaces at the '#' are swallowed, so the separator stays. A Backspace further
        /// inside the comment, or with text selected, returns false and runs normally.
        /// </summary>
        private bool BackspaceLine(MIPSDisassemblerControlsControl mipsDisassemblerControl)
        {
            if (mipsDisassemblerControl.SelectionStart != -1)
            {
                int start = mipsDisassemblerControl.SelectionStart;
                int length = mipsDisassemblerControl.SelectionLength;

                int i = mipsDisassemblerControl.GetLineFromCharIndex(start);
                int stopLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(i + 1);
                // Selections over a line break, and a caret at the end of the last row, are
                // swallowed.
                if (mipsDisassemblerControl.SelectedText.Contains("\r\n") || mipsDisassemblerControl.SelectedText.Contains("\n") ||
                    mipsDisassemblerControl.SelectedText.Contains("\r") || (stopLinePlus1 == -1 && (start + length) >= mipsDisassemblerControl.Text.Length - 1))
                {
                    return true;
                }

                // With text selected, Backspace deletes only that text, which lies inside the
                // comment, so the box handles it.
                if (length > 0)
                {
                    return false;
                }

                int startLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(i);
                if (stopLinePlus1 == -1)
                {
                    stopLinePlus1 = startLinePlus1 + mipsDisassemblerControl.Lines[i].Length - 1;
                }

                // The top visible row has no row above it in the box, so the key is swallowed
                // there.
                if (i == 0)
                {
                    return true;
                }

                int secondLine = mipsDisassemblerControl.GetLineFromCharIndex(start + length - 1);
                int secondLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(secondLine);

                int j = i;
                if (j.Equals(secondLine))
                {
                    try
                    {
                        Module.LockWindowUpdate(mipsDisassemblerControl.Handle);

                        int topLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(secondLine - 1);
                        mipsDisassemblerControl.Select(startLinePlus1, stopLinePlus1 - startLinePlus1);
                        string firstString = mipsDisassemblerControl.SelectedText;
                        int firstPoundOffset = GetPoundOffset(mipsDisassemblerControl, firstString, stopLinePlus1 - startLinePlus1);
                        // The caret's column minus one equals the '#' offset only when the caret
                        // sits directly after the '#'. With the '#' at offset 12, a caret at
                        // column 13 goes on to the join checks, and a caret at column 20 is an
                        // ordinary Backspace.
                        if (start - startLinePlus1 - 1 != firstPoundOffset)
                        {
                            mipsDisassemblerControl.Select(start, length);
                            return false;
                        }

                        mipsDisassemblerControl.Select(topLinePlus1, startLinePlus1 - topLinePlus1);
                        string topString = mipsDisassemblerControl.SelectedText;
                        int topPoundOffset = GetPoundOffset(mipsDisassemblerControl, topString, startLinePlus1 - topLinePlus1);
                        // A row above with no '#' is a banner, label or reference row, so no join
                        // is made and the key is swallowed.
                        if (topPoundOffset == -1)
                        {
                            mipsDisassemblerControl.Select(start, length);
                            return true;
                        }

                        if (topString.StartsWith("."))
                        {
                            return true;
                        }

                        string firstLineAddress = firstString.Substring(0, 8);
                        string topLineAddress = topString.Substring(0, 8);

                        // Rows are joined only when both belong to the same instruction,
                        // recognised by the same eight-character address.
                        if (firstLineAddress.Equals(topLineAddress))
                        {
                            // Selects from the line break that ends the row above through this
                            // row's '#', address prefix included, and deletes it, so the two
                            // comments run together. With the '#' at offset 12 that is 14
                            // characters: the break, 12 prefix characters and the '#'.
                            mipsDisassemblerControl.Select(startLinePlus1 - 1, firstPoundOffset + 2);
                            mipsDisassemblerControl.SelectedText = "";

                            // The previous length of the row above is kept so the caret can be
                            // placed at the join afterwards.
                            int oldLength = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[GetAbsoluteLineNumber(i - 1)].Length;
                            disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[GetAbsoluteLineNumber(i - 1)] =
                                GetStringFromLine(i - 1, mipsDisassemblerControl);
                            // The row above is rewritten from the box and this row's entry is
                            // removed; both indexes are taken while the scroll value is still the
                            // one the box was drawn with.
                            disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.RemoveAt(GetAbsoluteLineNumber(i));

                            // Steps the window up one row when it is not already at the top, and
                            // the box is then redrawn from setOfLines.
                            if (mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar.Value > 0)
                            {
                                mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar.Value 
                                    = mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar.Value - 1;
                            }
                            DrawRichTextBoxData(mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex],
                                mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar.Value);

                            // setOfLines is one row shorter, so Maximum drops by one.
                            VScrollBar vscrollbar = mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar;
                            int max = vscrollbar.Maximum;
                            max--;
                            vscrollbar.Maximum = max;

                            int topLinePlus11 = mipsDisassemblerControl.GetFirstCharIndexFromLine(secondLine - 1);
                            // Puts the caret at the join, at the end of the text the row above
                            // held before.
                            mipsDisassemblerControl.Select(topLinePlus11 + oldLength - 1, 0);

                            return true;
                        }

                        // The caret is right after the '#' here, so the key is swallowed and the
                        // '#' survives.
                        if ((start - startLinePlus1 - 1) == firstPoundOffset)
                        {
                            mipsDisassemblerControl.Select(start, length);
                            return true;
                        }

                        mipsDisassemblerControl.Select(start, length);
                        return false;
                    }

                    finally
                    {
                        Module.LockWindowUpdate(IntPtr.Zero);
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// Handles Delete in a comment. With the caret at the end of a row, and the next row a
        /// comment row of the same address, the next row's comment is pulled up onto this row and
        /// that row's entry is removed from setOfLines. At a row end where no join is allowed the
        /// key is swallowed. With the caret elsewhere in the comment, or text selected, it returns
        /// false and the box deletes normally.
        /// </summary>
        private bool DeleteLine(MIPSDisassemblerControlsControl mipsDisassemblerControl)
        {
            if (mipsDisassemblerControl.SelectionStart != -1)
            {
                int start = mipsDisassemblerControl.SelectionStart;
                int length = mipsDisassemblerControl.SelectionLength;

                int startLine = mipsDisassemblerControl.GetLineFromCharIndex(start);
                int stopLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine + 1);
                if (mipsDisassemblerControl.SelectedText.Contains("\r\n") || mipsDisassemblerControl.SelectedText.Contains("\n") ||
                    mipsDisassemblerControl.SelectedText.Contains("\r") || (stopLinePlus1 == -1 && (start + length) >= mipsDisassemblerControl.Text.Length - 1))
                {
                    return true;
                }

                // With text selected, Delete removes only that text, which the box handles.
                if (length > 0)
                {
                    return false;
                }

                int startLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine);
                if (stopLinePlus1 == -1)
                {
                    stopLinePlus1 = startLinePlus1 + mipsDisassemblerControl.Lines[startLine].Length - 1;
                }

                int secondLine = mipsDisassemblerControl.GetLineFromCharIndex(start + length - 1);
                int secondLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(secondLine);

                int i = startLine;
                if (i.Equals(secondLine))
                {
                    try
                    {
                        Module.LockWindowUpdate(mipsDisassemblerControl.Handle);

                        int secondLinePlus1Next = mipsDisassemblerControl.GetFirstCharIndexFromLine(secondLine + 1);
                        // The next row starts at caret + 1 only when the caret is right before
                        // this row's line break, at the row's end; anywhere else Delete is
                        // ordinary.
                        if (secondLinePlus1Next != start + length + 1)
                        {
                            return false;
                        }

                        mipsDisassemblerControl.Select(startLinePlus1, 100);
                        string firstString = mipsDisassemblerControl.SelectedText;
                        int firstPoundOffset = GetPoundOffset(mipsDisassemblerControl, firstString, 100);

                        mipsDisassemblerControl.Select(secondLinePlus1Next, 100);
                        string secondString = mipsDisassemblerControl.SelectedText;
                        // A '.' marker row below is not merged.
                        if (secondString.StartsWith("."))
                        {
                            mipsDisassemblerControl.Select(start, length);
                            return true;
                        }

                        int secondStringPound = GetPoundOffset(mipsDisassemblerControl, secondString, 100);
                        // A next row without '#' holds no comment to pull up.
                        if (secondStringPound == -1)
                        {
                            mipsDisassemblerControl.Select(start, length);
                            return true;
                        }
                        
                        string firstLineAddress = firstString.Substring(0, 8);
                        string secondLineAddress = secondString.Substring(0, 8);
                        // Rows of different instructions are not merged.
                        if (firstLineAddress != secondLineAddress)
                        {
                            mipsDisassemblerControl.Select(start, length);
                            return true;
                        }

                        // Deletes this row's line break together with the next row's prefix
                        // through its '#': secondStringPound + 2 characters, starting one before
                        // the next row's start. With the '#' at offset 12 that is 14 characters.
                        mipsDisassemblerControl.Select(secondLinePlus1Next-1, secondStringPound + 2);
                        mipsDisassemblerControl.SelectedText = "";
                        
                        // The row's index is taken before the removal: when the view is pinned at
                        // the end, the shorter list would map the row to the one above it.
                        int absoluteStartLine = GetAbsoluteLineNumber(startLine);
                        disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.RemoveAt(GetAbsoluteLineNumber(startLine+1));
                        
                        // The joined row is read back from the box into the slot computed before
                        // the removal, so setOfLines holds the merged text.
                        disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[absoluteStartLine] =
                            GetStringFromLine(startLine, mipsDisassemblerControl);
                        mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar.Value =
                            mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar.Value;
                        // Redraws from setOfLines at the same scroll value; the row after the
                        // removed one moves up into view.
                        DrawRichTextBoxData(mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex],
                            mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar.Value);

                        // Caret back at the join, where the line break used to be.
                        mipsDisassemblerControl.Select(secondLinePlus1Next - 1, 0);

                        VScrollBar vscrollbar = mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar;
                        int max = vscrollbar.Maximum;
                        // setOfLines is one row shorter, so Maximum drops by one.
                        max--;
                        vscrollbar.Maximum = max;

                        return true;
                    }

                    finally
                    {
                        Module.LockWindowUpdate(IntPtr.Zero);
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// Runs after each key in a text box. It first points foundIndex at the caret's row, so the
        /// next search starts there. Navigation keys refresh the register highlighting; any other
        /// key that leaves the caret in comment text commits the caret's row, so text typed into
        /// the box reaches setOfLines and the instruction.
        /// </summary>
        private void KeyUp(object sender, KeyEventArgs e)
        {
            MIPSDisassemblerControlsControl mipsDisassemblerControl = (MIPSDisassemblerControlsControl)sender;
            
            // A selection start of -1 is treated as no caret, and searches then begin at the first
            // row.
            if (mipsDisassemblerControl.SelectionStart == -1)
            {
                foundIndex = 0;
            }
            else
            {
                foundIndex = GetAbsoluteLineNumber(mipsDisassemblerControl.GetLineFromCharIndex(
                    mipsDisassemblerControl.SelectionStart));
            }

            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right ||
                e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || 
                e.KeyCode == Keys.Home || e.KeyCode == Keys.End ||
                e.KeyCode == Keys.Next || e.KeyCode == Keys.Prior)
            {
                // Highlight marks the registers that match the word at the caret's new position.
                Highlight(mipsDisassemblerControl);
            }
            else if (IsCommentSpot(mipsDisassemblerControl))
            {
                // Enter, Backspace and Delete may have split or joined rows that are already in
                // setOfLines; any other key changed at most the caret's row.
                CommitCommentRow(mipsDisassemblerControl, e.KeyCode == Keys.Return || e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete);
            }
        }

        /// <summary>
        /// An edited comment row goes back into setOfLines, and the comments of its address into
        /// the instruction, so they stay on scrolling and are saved.
        /// </summary>
        private void CommitCommentRow(MIPSDisassemblerControlsControl mipsDisassemblerControl, bool rowsChanged)
        {
            int line = mipsDisassemblerControl.GetLineFromCharIndex(mipsDisassemblerControl.SelectionStart);
            int absoluteLine = GetAbsoluteLineNumber(line);
            List<string> setOfLines = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines;
            // Lines drops the line break, so "\r\n" is added back to compare with the stored form
            // of the row.
            string row = mipsDisassemblerControl.Lines[line] + "\r\n";
            // rowsChanged forces the commit even when this row still matches, because a split or
            // join changed neighbouring rows of the same address.
            if (rowsChanged || row != setOfLines[absoluteLine])
            {
                setOfLines[absoluteLine] = row;
                // Rebuilds the instruction's Comment list from the contiguous rows of this
                // address.
                CommitLineToInstructionArray(absoluteLine, mipsDisassemblerControl);
            }
        }

        /// <summary>
        /// Routes keys pressed in a text box. Paging, and moving one row beyond the visible rows,
        /// work by changing the scroll value and redrawing from setOfLines, because the box holds
        /// only one window of rows. F3, Ctrl+F, Ctrl+G and Ctrl+Home/End are commands. In comment
        /// text, Enter, Backspace, Delete, Ctrl+V and Shift+3 get their own handling, and other
        /// keys outside comment text are swallowed, which keeps the listing read-only.
        /// </summary>
        private void KeyDown(object sender, KeyEventArgs e)
        {
            MIPSDisassemblerControlsControl mipsDisassemblerControl = (MIPSDisassemblerControlsControl)sender;
            MIPSDisassemblerJoinedControl mipsDisassemblerJoinedControl =
                (MIPSDisassemblerJoinedControl)mipsDisassemblerControl.Tag;
            FindDlg findDlg;

            // Page Down moves the window by the scroll bar's LargeChange, capped at the last row
            // index. DrawRichTextBoxData then pulls the window back when fewer than numberLines
            // rows remain below it.
            if (e.KeyCode == Keys.Next)
            {
                if (mipsDisassemblerControl.SelectionStart != -1)
                {
                    MIPSDisassemblerJoinedControl el = (MIPSDisassemblerJoinedControl)mipsDisassemblerControl.Tag;

                    if (el.vScrollBar.Value + el.vScrollBar.LargeChange < 0)
                    {
                        el.vScrollBar.Value = 0;
                    }
                    else if ((el.vScrollBar.Value + el.vScrollBar.LargeChange) > (disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count - 1))
                    {
                        el.vScrollBar.Value = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count - 1;
                    }
                    else
                    {
                        el.vScrollBar.Value = (el.vScrollBar.Value + el.vScrollBar.LargeChange);
                    }

                    // The caret's visible row and column are kept so the caret stays at the same
                    // screen place after the redraw.
                    int curLine = mipsDisassemblerControl.GetLineFromCharIndex(mipsDisassemblerControl.SelectionStart);
                    int curLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(curLine);
                    int offset = mipsDisassemblerControl.SelectionStart - curLinePlus1;

                    DrawRichTextBoxData(el, el.vScrollBar.Value);

                    // If that row is absent after the redraw, the same column of the first row is
                    // used.
                    if (mipsDisassemblerControl.GetFirstCharIndexFromLine(curLine) != -1)
                    {
                        mipsDisassemblerControl.Select(mipsDisassemblerControl.GetFirstCharIndexFromLine(curLine) + offset, 0);
                    }
                    else
                    {
                        mipsDisassemblerControl.Select(offset, 0);
                    }
                }

                // Handled here so the box does not also page within its own short text.
                e.SuppressKeyPress = true;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Prior)
            {
                // Page Up mirrors Page Down, moving back by LargeChange and stopping at 0.
                if (mipsDisassemblerControl.SelectionStart != -1)
                {
                    MIPSDisassemblerJoinedControl el = (MIPSDisassemblerJoinedControl)mipsDisassemblerControl.Tag;

                    if (el.vScrollBar.Value - el.vScrollBar.LargeChange < 0)
                    {
                        el.vScrollBar.Value = 0;
                    }
                    else if ((el.vScrollBar.Value - el.vScrollBar.LargeChange) > (disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count - 1))
                    {
                        el.vScrollBar.Value = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count - 1;
                    }
                    else
                    {
                        el.vScrollBar.Value = (el.vScrollBar.Value - el.vScrollBar.LargeChange);
                    }

                    int curLine = mipsDisassemblerControl.GetLineFromCharIndex(mipsDisassemblerControl.SelectionStart);
                    int curLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(curLine);
                    int offset = mipsDisassemblerControl.SelectionStart - curLinePlus1;

                    DrawRichTextBoxData(el, el.vScrollBar.Value);

                    if (mipsDisassemblerControl.GetFirstCharIndexFromLine(curLine) != -1)
                    {
                        mipsDisassemblerControl.Select(mipsDisassemblerControl.GetFirstCharIndexFromLine(curLine) + offset, 0);
                    }
                    else
                    {
                        mipsDisassemblerControl.Select(offset, 0);
                    }
                }

                e.SuppressKeyPress = true;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Up)
            {
                // Up needs help only on the top visible row while rows remain above it in
                // setOfLines. The window moves up one row, and the caret stays on row 0 at the
                // same column; elsewhere the key goes to the box.
                MIPSDisassemblerJoinedControl el = (MIPSDisassemblerJoinedControl)mipsDisassemblerControl.Tag;

                if (el.mipsDisassemblerControls.SelectionStart != -1)
                {
                    int startLine = el.mipsDisassemblerControls.GetLineFromCharIndex(el.mipsDisassemblerControls.SelectionStart);
                    int endLine = el.mipsDisassemblerControls.GetLineFromCharIndex(el.mipsDisassemblerControls.SelectionStart +
                        el.mipsDisassemblerControls.SelectionLength);
                    if (startLine == endLine)
                    {
                        if (startLine == 0 && el.vScrollBar.Value > 0)
                        {
                            int startLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine);
                            int offset = el.mipsDisassemblerControls.SelectionStart - startLinePlus1;

                            Module.LockWindowUpdate(mipsDisassemblerControl.Handle);
                            // The row about to scroll into the top slot, read before scrolling so
                            // its length can bound the caret column.
                            String s =
                                disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[el.vScrollBar.Value - 1];
                            Module.LockWindowUpdate(IntPtr.Zero);

                            if (el.vScrollBar.Value - 1 < 0)
                            {
                                el.vScrollBar.Value = 0;
                            }
                            else if ((el.vScrollBar.Value - 1) > (disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count - 1))
                            {
                                el.vScrollBar.Value = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count - 1;
                            }
                            else
                            {
                                el.vScrollBar.Value = (el.vScrollBar.Value - 1);
                            }

                            DrawRichTextBoxData(el, el.vScrollBar.Value);

                            Module.LockWindowUpdate(mipsDisassemblerControl.Handle);
                            // A column past the end of the incoming row is pulled back to that
                            // row's end: with column 30 and a 20-character row, the caret lands at
                            // index 19 of the row.
                            if (s.Length > offset)
                            {
                                mipsDisassemblerControl.Select(mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine) + offset, 0);
                            }
                            else
                            {
                                mipsDisassemblerControl.Select(mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine) +
                                    s.Length - 1, 0);
                            }
                            Module.LockWindowUpdate(IntPtr.Zero);

                            // Suppressed so the box does not also move the caret up.
                            e.SuppressKeyPress = true;
                            e.Handled = true;

                        }
                    }
                }
            }
            else if (e.KeyCode == Keys.Down)
            {
                // Down needs help only on the bottom visible row, numberLines - 1, while rows
                // remain below it in setOfLines. The window moves down one row, and the caret
                // keeps its screen row and column.
                MIPSDisassemblerJoinedControl el = (MIPSDisassemblerJoinedControl)mipsDisassemblerControl.Tag;
                if (el.mipsDisassemblerControls.SelectionStart != -1)
                {
                    int startLine = el.mipsDisassemblerControls.GetLineFromCharIndex(el.mipsDisassemblerControls.SelectionStart);
                    int endLine = el.mipsDisassemblerControls.GetLineFromCharIndex(el.mipsDisassemblerControls.SelectionStart +
                        el.mipsDisassemblerControls.SelectionLength);
                    if (startLine == endLine)
                    {
                        // On the last row of setOfLines there is nothing more to scroll in, so the
                        // box handles the key.
                        if (GetAbsoluteLineNumber(startLine) < disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count - 1)
                        {
                            Rectangle rect = mipsDisassemblerControl.ClientRectangle;
                            int clientLimit = rect.Height;
                            Point point = mipsDisassemblerControl.GetPositionFromCharIndex(mipsDisassemblerControl.SelectionStart);

                            int curLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine);

                            int offset = mipsDisassemblerControl.SelectionStart - curLinePlus1;

                            if (startLine == (numberLines - 1))
                            {
                                Module.LockWindowUpdate(mipsDisassemblerControl.Handle);
                                // The row entering at the bottom; its length bounds the caret
                                // column after the scroll.
                                String s = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[GetAbsoluteLineNumber(startLine + 1)];
                                Module.LockWindowUpdate(IntPtr.Zero);

                                if ((el.vScrollBar.Value + 1) < 0)
                                {
                                    el.vScrollBar.Value = 0;
                                }
                                else if ((el.vScrollBar.Value + 1) > (disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count - 1))
                                {
                                    el.vScrollBar.Value = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count - 1;
                                }
                                else
                                {
                                    el.vScrollBar.Value = (el.vScrollBar.Value + 1);
                                }

                                DrawRichTextBoxData(el, el.vScrollBar.Value);

                                Module.LockWindowUpdate(mipsDisassemblerControl.Handle);
                                if (s.Length > offset)
                                {
                                    mipsDisassemblerControl.Select(mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine) + offset, 0);
                                }
                                else
                                {
                                    mipsDisassemblerControl.Select(mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine) +
                                        s.Length - 1, 0);
                                }
                                Module.LockWindowUpdate(IntPtr.Zero);

                                e.SuppressKeyPress = true;
                                e.Handled = true;

                            }
                        }
                    }
                }
            }
            else if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
            {
            }
            else if (e.KeyCode == Keys.F3)
            {
                // F3 repeats the last search, starting one row past foundIndex in the stored
                // direction. Matching uses plain IndexOf(foundWord), without the case and
                // whole-word choices of the dialog, and skips '.' rows. The hit's address and row
                // text go to GoToAddress so that exact row is shown, and foundIndex moves to it;
                // with no hit, foundIndex keeps its stepped value.
                e.SuppressKeyPress = true;
                e.Handled = true;

                if (foundIndex >= 0 && foundWord != "" && foundWord != null)
                {
                    List<string> array = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines;
                    int count = array.Count;
                    string text = foundWord;
                    if ((richTextBoxFinds & RichTextBoxFinds.Reverse) == RichTextBoxFinds.Reverse)
                    {
                        // Going backwards, the search starts one row before the last hit, so the
                        // same row is not found again.
                        foundIndex--;
                        if (foundIndex == 0)
                        {
                            foundIndex = 0;
                        }

                        for (int i = foundIndex; i >= 0; i--)
                        {
                            string lineText = array[i];
                            int matchPosition = lineText.IndexOf(text);
                            if (matchPosition != -1 && !lineText.StartsWith("."))
                            {
                                // Every row that is not a '.' marker starts with its eight-digit
                                // address, which GoToAddress searches for.
                                string line = array[i].Substring(0, 8);
                                GoToAddress(mipsDisassemblerControl, line, lineText);
                                foundIndex = i;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Going forwards, the search starts one row after the last hit.
                        foundIndex++;
                        if (foundIndex == (count - 1))
                        {
                            foundIndex = count - 1;
                        }

                        for (int i = foundIndex; i < count; i++)
                        {
                            string lineText = array[i];
                            if (lineText.IndexOf(text) != -1 && !lineText.StartsWith("."))
                            {
                                string line = array[i].Substring(0, 8);
                                GoToAddress(mipsDisassemblerControl, line, lineText);

                                foundIndex = i;
                                break;
                            }
                        }
                    }
                }
            }
            else if (e.Control && e.KeyCode == Keys.Home)
            {
                // Ctrl+Home redraws from row 0.
                mipsDisassemblerJoinedControl.vScrollBar.Value = 0;
                DrawRichTextBoxData(mipsDisassemblerJoinedControl, mipsDisassemblerJoinedControl.vScrollBar.Value);

                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            else if (e.Control && e.KeyCode == Keys.End)
            {
                // Ctrl+End asks for a window starting at the last row, and DrawRichTextBoxData
                // moves it back so the last numberLines rows fill the box.
                mipsDisassemblerJoinedControl.vScrollBar.Value = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count - 1;
                DrawRichTextBoxData(mipsDisassemblerJoinedControl, mipsDisassemblerJoinedControl.vScrollBar.Value);

                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            else if (e.Control && e.KeyCode == Keys.C)
            {
            }
            else if (e.Control && e.KeyCode == Keys.Z)
            {
                e.SuppressKeyPress = true;
                e.Handled = true;
            }
            else if (e.Control && e.KeyCode == Keys.G)
            {
                // Ctrl+G asks for a hex address and jumps to it. The text is parsed here only to
                // reject bad input with a message, because GoToAddress parses it again without
                // catching errors.
                GotoAddressDlg gotoAddressDlg = new GotoAddressDlg();

                if (gotoAddressDlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        uint.Parse(gotoAddressDlg.textBoxAddress.Text, System.Globalization.NumberStyles.HexNumber);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Error in goto address");
                        return;
                    }

                    GoToAddress(mipsDisassemblerControl, gotoAddressDlg.textBoxAddress.Text, null);
                }

                // The key itself passes to the box only in comment text; elsewhere it is swallowed
                // like other keys.
                if (!IsCommentSpot(mipsDisassemblerControl))
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }
            }
            else if (e.Control && e.KeyCode == Keys.F)
            {
                // Ctrl+F opens the find dialog, prefilled with the selection when it lies on one
                // row. A plain find searches setOfLines from foundIndex in the chosen direction
                // and jumps to the first row containing the text; Find All lists the matching
                // addresses in the tab's find-all panel. Both skip '.' rows. With whole words set,
                // the word that GetWord returns around the match is stripped of tabs and spaces
                // and must equal the search text.
                e.SuppressKeyPress = true;
                e.Handled = true;

                findDlg = new FindDlg();
                findDlg.textBoxFind.Text = "";
                if (mipsDisassemblerControl.SelectionStart != -1 && mipsDisassemblerControl.SelectionLength > 0)
                {
                    int startLine = mipsDisassemblerControl.GetLineFromCharIndex(mipsDisassemblerControl.SelectionStart);
                    int stopLine = mipsDisassemblerControl.GetLineFromCharIndex(mipsDisassemblerControl.SelectionStart + mipsDisassemblerControl.SelectionLength -1);

                    if (startLine == stopLine && !mipsDisassemblerControl.SelectedText.Contains("\n") && 
                            !mipsDisassemblerControl.SelectedText.Contains("\r"))
                    {
                        // The selection also becomes foundWord, so F3 can repeat it even if the
                        // dialog is cancelled.
                        foundWord = mipsDisassemblerControl.SelectedText;
                        findDlg.textBoxFind.Text = mipsDisassemblerControl.SelectedText;
                    }
                }

                if (findDlg.ShowDialog() == DialogResult.OK)
                {
                    // An empty search text is dropped, and foundWord keeps what it held.
                    if (findDlg.textBoxFind.Text.Length == 0)
                    {
                        return;
                    }
                    foundWord = findDlg.textBoxFind.Text;
                    if (!findDlg.checkBoxFindAll.Checked)
                    {
                        // Records the chosen options; only the Reverse flag is read again, by F3.
                        richTextBoxFinds = RichTextBoxFinds.None;
                        if (findDlg.radioButtonUp.Checked == true)
                        {
                            richTextBoxFinds |= RichTextBoxFinds.Reverse;
                        }

                        // Matching ignores case in the current culture unless Match case is
                        // checked.
                        StringComparison match = StringComparison.CurrentCultureIgnoreCase;
                        if (findDlg.checkBoxMatchCase.Checked == true)
                        {
                            richTextBoxFinds |= RichTextBoxFinds.MatchCase;
                            match = StringComparison.CurrentCulture;
                        }

                        if (findDlg.checkBoxMatchWholeWordsOnly.Checked == true)
                        {
                            richTextBoxFinds |= RichTextBoxFinds.WholeWord;
                        }

                        List<string> array = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines;
                        int count = array.Count;

                        string text = findDlg.textBoxFind.Text;
                        if ((richTextBoxFinds & RichTextBoxFinds.Reverse) == RichTextBoxFinds.Reverse)
                        {
                            // The search includes the row at foundIndex itself, which is the
                            // caret's row after a click or key.
                            for (int i = foundIndex; i >= 0; i--)
                            {
                                string lineText = array[i];
                                int matchPosition = lineText.IndexOf(text, match);
                                if (matchPosition != -1 && !lineText.StartsWith("."))
                                {
                                    if (findDlg.checkBoxMatchWholeWordsOnly.Checked)
                                    {
                                        // For a match of "$sp" inside "addiu $sp, $sp", GetWord
                                        // returns " $sp,", which becomes "$sp," after stripping
                                        // and does not equal "$sp", so the row is passed over.
                                        string wordToCompare = GetWord(lineText, matchPosition);
                                        if (!wordToCompare.Replace("\t","").Replace(" ","").Equals(text, match))
                                        {
                                            continue;
                                        }
                                    }

                                    string line = array[i].Substring(0, 8);
                                    GoToAddress(mipsDisassemblerControl, line, lineText);
                                    foundIndex = i;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            for (int i = foundIndex; i < count; i++)
                            {
                                string lineText = array[i];
                                if (lineText.IndexOf(text, match) != -1 && !lineText.StartsWith("."))
                                {
                                    int matchPosition = lineText.IndexOf(text, match);
                                    if (findDlg.checkBoxMatchWholeWordsOnly.Checked)
                                    {

                                        string wordToCompare = GetWord(lineText, matchPosition);
                                        if (!wordToCompare.Replace("\t", "").Replace(" ", "").Equals(text, match))
                                        {
                                            continue;
                                        }
                                    }

                                    string line = array[i].Substring(0, 8);
                                    GoToAddress(mipsDisassemblerControl, line, lineText);

                                    foundIndex = i;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Find All rebuilds the tab's find-all panel from scratch. Each item is
                        // one address, keyed by its eight hex digits and showing the first
                        // matching row of that address. foundIndex moves along with the hits.
                        Module.LockWindowUpdate(mipsDisassemblerControl.Handle);
                        mipsDisassemblerFindAllControlsList[tabControlDisassembles.SelectedIndex].listView.Items.Clear();
                        mipsDisassemblerFindAllControlsList[tabControlDisassembles.SelectedIndex].targets.Clear();

                        richTextBoxFinds = RichTextBoxFinds.None;

                        StringComparison match = StringComparison.CurrentCultureIgnoreCase;
                        if (findDlg.checkBoxMatchCase.Checked == true)
                        {
                            richTextBoxFinds |= RichTextBoxFinds.MatchCase;
                            match = StringComparison.CurrentCulture;
                        }

                        if (findDlg.checkBoxMatchWholeWordsOnly.Checked == true)
                        {
                            richTextBoxFinds |= RichTextBoxFinds.WholeWord;
                        }

                        List<string> array = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines;
                        int count = array.Count;

                        foundIndex = 0;
                        string text = findDlg.textBoxFind.Text;
                        for (int i = 0; i < count; i++)
                        {
                            string lineText = array[i];
                            if (lineText.IndexOf(text, match) != -1)
                            {
                                int matchPosition = lineText.IndexOf(text, match);
                                if (!lineText.StartsWith("."))
                                {
                                    if (findDlg.checkBoxMatchWholeWordsOnly.Checked)
                                    {
                                        string wordToCompare = GetWord(lineText, matchPosition);
                                        if (!wordToCompare.Replace("\t", "").Replace(" ", "").Equals(text, match))
                                        {
                                            continue;
                                        }
                                    }
                                    string line = array[i].Substring(0, 8);
                                    // A second matching row with the same address is skipped, so
                                    // one instruction gives one item.
                                    if (!mipsDisassemblerFindAllControlsList[tabControlDisassembles.SelectedIndex].targets.ContainsKey(line))
                                    {
                                        ListViewItem item = new ListViewItem(line);
                                        item.SubItems.Add(array[i]);
                                        mipsDisassemblerFindAllControlsList[tabControlDisassembles.SelectedIndex].targets.Add(line, item);
                                        mipsDisassemblerFindAllControlsList[tabControlDisassembles.SelectedIndex].listView.Items.Add(item);
                                    }
                                }
                                foundIndex = i;
                            }
                        }
                        Module.LockWindowUpdate(IntPtr.Zero);
                    }
                }

                // Shows the Find All page, index 2 of the view tabs, after Ctrl+F.
                tabControlViews.SelectedIndex = 2;
            }
            else if (!e.Control && (e.KeyCode == Keys.Home || e.KeyCode == Keys.End))
            {
                // Plain Home and End go to the box, which moves the caret within the visible row.
                return;
            }
            else if (IsCommentSpot(mipsDisassemblerControl))
            {
                // In comment text, Ctrl+X goes to the box and KeyUp commits the cut, while Ctrl+V
                // is handled here.
                if (e.Control)
                {
                    if (e.KeyCode == Keys.X)
                    {
                        return;
                    }
                    else if (e.KeyCode == Keys.V)
                    {
                        if (Clipboard.ContainsText())
                        {
                            IDataObject iData = Clipboard.GetDataObject();
                            if (iData.GetDataPresent(DataFormats.Text))
                            {
                                String text = Clipboard.GetData(DataFormats.Text).ToString().Replace("\r\n", "").Replace("\n", "").Replace("\r", "");

                                if (mipsDisassemblerControl.SelectionStart != -1)
                                {
                                    // Replaces the selection with the clipboard text flattened to
                                    // one row. The key is suppressed so the box does not paste the
                                    // original text as well, and KeyUp then commits the row.
                                    mipsDisassemblerControl.SelectedText = text;
                                }
                            }
                        }

                        e.SuppressKeyPress = true;
                        e.Handled = true;
                    }
                }

                if (e.Shift)
                {
                    // On a US keyboard layout Shift+3 types '#', the character on which
                    // GetPoundOffset splits rows; it is swallowed here.
                    if (e.KeyCode == Keys.D3)
                    {
                        e.SuppressKeyPress = true;
                        e.Handled = true;
                    }
                }
                else if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return)
                {
                    // Enter splits the comment at the caret into a new row; the key is suppressed
                    // when InsertNewLine returns true.
                    if (InsertNewLine(mipsDisassemblerControl))
                    {
                        e.SuppressKeyPress = true;
                        e.Handled = true;
                    }
                }
                else if (e.KeyCode == Keys.Back)
                {
                    // Backspace joins this row onto the row above, or guards the '#', when
                    // BackspaceLine returns true.
                    if (BackspaceLine(mipsDisassemblerControl))
                    {
                        e.SuppressKeyPress = true;
                        e.Handled = true;
                    }
                }
                else if (e.KeyCode == Keys.Delete)
                {
                    // Delete pulls the next row up, or is swallowed at a row end, when DeleteLine
                    // returns true.
                    if (DeleteLine(mipsDisassemblerControl))
                    {
                        e.SuppressKeyPress = true;
                        e.Handled = true;
                    }
                }
            }
            else
            {
                // Any other key outside comment text is swallowed, so instruction, banner, label
                // and reference rows cannot be edited.
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private DisassembledFileDetails GetDisassembledFileDetailsFromInstruction(int tab, IInstruction instruction)
        {
            for (int i = 0; i < disassemblyContentsArray[tab].binaryData.Count; i++)
            {
                if (instruction.Address >= disassemblyContentsArray[tab].binaryData[i].startAddress && 
                    instruction.Address < disassemblyContentsArray[tab].binaryData[i].startAddress + disassemblyContentsArray[tab].binaryData[i].binarySize)
                {
                    return disassemblyContentsArray[tab].binaryData[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Maps an address to its instruction. The image whose range holds the address is found,
        /// and its offsetInInstructions plus the distance from the image start in 4-byte words
        /// gives the index into instructions. With an image at 0x80000000 and offsetInInstructions
        /// 1024, address 0x80000010 gives index 1028. An address outside all images returns null.
        /// </summary>
        private IInstruction GetInstruction(DisassemblyContents disassemblyContents,  uint location)
        {
            for (int i = 0; i < disassemblyContents.binaryData.Count; i++)
            {
                if (location >= disassemblyContents.binaryData[i].startAddress &&
                    location < disassemblyContents.binaryData[i].startAddress + disassemblyContents.binaryData[i].binarySize)
                {
                    // A byte offset that is not a multiple of 4 is rounded down by the integer
                    // division, so 0x80000012 also gives word 4.
                    int offset = disassemblyContents.binaryData[i].offsetInInstructions + (int)((location - disassemblyContents.binaryData[i].startAddress) / 4);
                    return disassemblyContents.instructions[offset];
                }
            }

            return null;
        }

        /// <summary>
        /// The same lookup for a tab given by index, reading disassemblyContentsArray[tab].
        /// </summary>
        private IInstruction GetInstruction(int tab, uint location)
        {
            for (int i = 0; i < disassemblyContentsArray[tab].binaryData.Count; i++)
            {
                if (location >= disassemblyContentsArray[tab].binaryData[i].startAddress &&
                    location < disassemblyContentsArray[tab].binaryData[i].startAddress + disassemblyContentsArray[tab].binaryData[i].binarySize)
                {
                    int offset = disassemblyContentsArray[tab].binaryData[i].offsetInInstructions + (int)((location - disassemblyContentsArray[tab].binaryData[i].startAddress) / 4);
                    return disassemblyContentsArray[tab].instructions[offset];
                }
            }

            return null;
        }

        /// <summary>
        /// True when the address lies inside one of the images, with the start included and start +
        /// size excluded. For an image at 0x80000000 of size 0x100, 0x800000FC is valid and
        /// 0x80000100 is not.
        /// </summary>
        private bool IsValidLocation(DisassemblyContents disassemblyContents, uint location)
        {
            for (int i = 0; i < disassemblyContents.binaryData.Count; i++)
            {
                if (location >= disassemblyContents.binaryData[i].startAddress &&
                    location < disassemblyContents.binaryData[i].startAddress + disassemblyContents.binaryData[i].binarySize)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The same check for a tab given by index.
        /// </summary>
        private bool IsValidLocation(int tab, uint location)
        {
            for (int i = 0; i < disassemblyContentsArray[tab].binaryData.Count; i++)
            {
                if (location >= disassemblyContentsArray[tab].binaryData[i].startAddress &&
                    location < disassemblyContentsArray[tab].binaryData[i].startAddress + disassemblyContentsArray[tab].binaryData[i].binarySize)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rebuilds a disassembly's whole text listing from its instructions. Each image gets a
        /// .start row with its file name and a .size row, then, for each 4-byte address, optional
        /// subroutine banner, label and reference rows, the instruction row with its first comment
        /// after '#', extra comment rows and an optional end-of-subroutine banner, and finally an
        /// .end row. Rows other than the '.' markers start with the address as eight hex digits and
        /// a colon, and all rows end in CRLF.
        /// </summary>
        private void RegenSetOfLines(DisassemblyContents disassemblyContents)
        {
            disassemblyContents.setOfLines.Clear();

            for (int i = 0; i < disassemblyContents.binaryData.Count; i++)
            {
                // Marker rows start with '.', which the editing, search and context-menu code uses
                // to tell them apart from address rows.
                disassemblyContents.setOfLines.Add(String.Format(".start \"{0}\"\r\n", disassemblyContents.binaryData[i].filename));
                disassemblyContents.setOfLines.Add(String.Format(".size 0x{0:X8}\t\r\n", disassemblyContents.binaryData[i].binarySize));

                uint startLocation = disassemblyContents.binaryData[i].startAddress;
                uint endLocation = disassemblyContents.binaryData[i].startAddress + disassemblyContents.binaryData[i].binarySize;
                // Steps through the image one 4-byte word at a time and stops before start + size,
                // so each lookup finds an instruction.
                for (uint location = startLocation; location < endLocation; location += 4)
                {
                    IInstruction instruction = GetInstruction(disassemblyContents, location);

                    // Instructions with Parents get reference rows; those for which IsFunction is
                    // true also get a subroutine banner first.
                    if (instruction.Parents != null && instruction.Parents.Count > 0)
                    {
                        if (instruction.IsFunction)
                        {
                            disassemblyContents.setOfLines.Add(String.Format("{0:X8}:\t{1}\r\n", location,
                            "-----------------------------------------------------------------------"));
                            disassemblyContents.setOfLines.Add(String.Format("{0:X8}:\t{1}\r\n", location,
                                "------------------------------SUBROUTINE-------------------------------"));

                            if (instruction.InputRegisters != null)
                            {
                                string temp = "Inputs: ";
                                for (int j = 0; j < instruction.InputRegisters.Count; j++)
                                {
                                    if (j != instruction.InputRegisters.Count - 1)
                                    {
                                        temp += instruction.InputRegisters[j] + ", ";
                                    }
                                    else
                                    {
                                        temp += instruction.InputRegisters[j];
                                    }
                                }
                                int newLength = temp.Length;
                                // Centres the text in a 71-character rule of dashes. "Inputs: $a0"
                                // has 11 characters, so PadLeft to 11 + 30 = 41 adds 30 dashes,
                                // and PadRight to 71 adds 30 more.
                                temp = temp.PadLeft(newLength + (71 - newLength) / 2, '-');
                                temp = temp.PadRight(71, '-');

                                disassemblyContents.setOfLines.Add(String.Format("{0:X8}:\t{1}\r\n", location,
                                    temp));
                            }

                            if (instruction.Exits != null && instruction.Exits.Count > 0)
                            {
                                for (int j = 0; j < instruction.Exits.Count; j++)
                                {
                                    String sb;
                                    sb = String.Format(".EXIT:{0:X8}", instruction.Exits[j].Address);
                                    int newLength = sb.Length;
                                    // Each exit gets its own centred rule. The right-click menu
                                    // reads the eight digits after ".EXIT:" back from such rows.
                                    sb = sb.PadLeft(newLength + (71 - newLength) / 2, '-');
                                    sb = sb.PadRight(71, '-');
                                    disassemblyContents.setOfLines.Add(String.Format("{0:X8}:\t{1}\r\n", location,
                                        sb));
                                }
                            }

                            disassemblyContents.setOfLines.Add(String.Format("{0:X8}:\t{1}\r\n", location,
                                "-----------------------------------------------------------------------"));
                        }

                        if (instruction.Name != null && instruction.Name != "")
                        {
                            // The label row comes after the banner and before the reference rows;
                            // renameAddressToolStripMenuItem_Click looks for it in that position.
                            disassemblyContents.setOfLines.Add(String.Format("{0:X8}: .LABEL {1}\r\n", location, instruction.Name));
                        }

                        StringBuilder sbLocked = new StringBuilder();
                        for (int j = 0; j < instruction.Parents.Count; j++)
                        {
                            IInstruction parent = instruction.Parents[j];
                            
                            if (j == 0)
                            {
                                sbLocked.AppendFormat("{0:X8}:\t", location);
                            }

                            // Four references per row: parents 4, 8 and so on start a new row with
                            // the same address prefix, so six parents give one row of four and one
                            // of two.
                            if (j > 0 && j % 4 == 0)
                            {
                                disassemblyContents.setOfLines.Add(sbLocked.ToString() + "\r\n");
                                sbLocked = new StringBuilder();
                                sbLocked.AppendFormat("{0:X8}:\t", location);
                            }



                            String comment2 = "";
                            if(null != parent.Name && "" != parent.Name)
                            {
                                comment2 = " (" + parent.Name + ")";
                            }

                            // [E] marks a referring instruction at the same address, [U] one at a
                            // lower address and [D] one at a higher address.
                            String direction;
                            if (parent.Address == instruction.Address)
                            {
                                direction = "[E]";
                            }
                            else if (parent.Address < instruction.Address)
                            {
                                direction = "[U]";
                            }
                            else
                            {
                                direction = "[D]";
                            }

                            // All entries but the last end with ", "; the last ends with "," and
                            // flushes the row. The keyword follows the parent's type: .LREF for
                            // JUMP, .SREF for BRANCH and .XREF otherwise.
                            if (j != instruction.Parents.Count - 1)
                            {
                                if (parent.InstrType == InstructionType.JUMP)
                                {
                                    String sbLocked2 = String.Format(".LREF:{0:X8}{1}{2}, ", parent.Address, direction, comment2);
                                    sbLocked.Append(sbLocked2);
                                }
                                else if (parent.InstrType == InstructionType.BRANCH)
                                {
                                    String sbLocked2 = String.Format(".SREF:{0:X8}{1}{2}, ", parent.Address, direction, comment2);
                                    sbLocked.Append(sbLocked2);
                                }
                                else
                                {
                                    String sbLocked2 = String.Format(".XREF:{0:X8}{1}{2}, ", parent.Address, direction, comment2);
                                    sbLocked.Append(sbLocked2);
                                }
                            }
                            else
                            {
                                if (parent.InstrType == InstructionType.JUMP)
                                {
                                    String sbLocked2 = String.Format(".LREF:{0:X8}{1}{2},", parent.Address, direction, comment2);
                                    sbLocked.Append(sbLocked2);
                                    disassemblyContents.setOfLines.Add(sbLocked.ToString() + "\r\n");
                                }
                                else if (parent.InstrType == InstructionType.BRANCH)
                                {
                                    String sbLocked2 = String.Format(".SREF:{0:X8}{1}{2},", parent.Address, direction, comment2);
                                    sbLocked.Append(sbLocked2);
                                    disassemblyContents.setOfLines.Add(sbLocked.ToString() + "\r\n");
                                }
                                else
                                {
                                    String sbLocked2 = String.Format(".XREF:{0:X8}{1}{2},", parent.Address, direction, comment2);
                                    sbLocked.Append(sbLocked2);
                                    disassemblyContents.setOfLines.Add(sbLocked.ToString() + "\r\n");
                                }
                            }
                        }
                    }
                    else
                    {
                        if (instruction.Name != null && instruction.Name != "")
                        {
                            disassemblyContents.setOfLines.Add(String.Format("{0:X8}: .LABEL {1}\r\n", location, instruction.Name));
                        }
                    }

                    string additionalComment = "";
                    // A Target of uint.MaxValue is treated as no target. A target inside the
                    // images that has a name is shown after the instruction text in brackets, the
                    // suffix a rename later finds and replaces.
                    if (instruction.Target != uint.MaxValue)
                    {
                        bool valid = IsValidLocation(disassemblyContents, instruction.Target);
                        if (valid)
                        {
                            IInstruction jumpTo = GetInstruction(disassemblyContents, instruction.Target);
                            if (jumpTo.Name != null && jumpTo.Name != "")
                            {
                                additionalComment = " (" + jumpTo.Name + ")";
                            }
                        }
                    }

                    // The instruction row: address, raw word as eight hex digits, instruction text
                    // with the target suffix, then a tab and the '#' that opens the comment. The
                    // '#' is written even with no comment, so every instruction row can be edited.
                    String instructionString = String.Format("{0:X8}:\t{1:X8}\t{2}{3}\t#", location, instruction.InstructionRaw, instruction.InstructionText, additionalComment);
                    if (instruction.Comment != null && instruction.Comment.Count > 0)
                    {
                        disassemblyContents.setOfLines.Add(String.Format("{0}{1}\r\n", instructionString, instruction.Comment[0]));
                        for (int j = 1; j < instruction.Comment.Count; j ++)
                        {
                            // Further comments get rows of their own with the same address and
                            // three tabs before the '#', the same form InsertNewLine creates.
                            disassemblyContents.setOfLines.Add(String.Format("{0:X8}:\t\t\t#{1}\r\n", location, instruction.Comment[j]));
                        }
                    }
                    else
                    {
                        disassemblyContents.setOfLines.Add(String.Format("{0}\r\n", instructionString));
                    }

                    // A non-null IsEnd adds an END SUBROUTINE banner carrying IsEnd.Address; the
                    // right-click menu reads those eight digits back from 15 characters after the
                    // start of "END SUBROUTINE".
                    if (null != instruction.IsEnd)
                    {
                        disassemblyContents.setOfLines.Add(String.Format("{0:X8}:\t{1}\r\n", location,
                            "-----------------------------------------------------------------------"));
                                
                                uint x = instruction.IsEnd.Address;
                        disassemblyContents.setOfLines.Add(String.Format("{0:X8}:\t{1}\r\n", location,
                            "--------------------------END SUBROUTINE " + x.ToString("X8") + "----------------------"));
                        disassemblyContents.setOfLines.Add(String.Format("{0:X8}:\t{1}\r\n", location,
                            "-----------------------------------------------------------------------"));
                    }
                }

                // Closes the image's block of rows; the next image, if any, starts with its own
                // .start row.
                disassemblyContents.setOfLines.Add(".end\r\n");
            }
        }

        /// <summary>
        /// Creates a tab for finished disassembly contents. The contents and views are appended to
        /// the parallel per-tab lists in the same order as the tab page, so their indexes agree.
        /// The listing is generated, the scroll bar sized to it, the three side panels created and
        /// filled, and the new tab selected and drawn from row 0.
        /// </summary>
        private void AddTab(DisassemblyContents disassemblyContents)
        {
            disassemblyContentsArray.Add(disassemblyContents);

            
            TabPage tabPage = new TabPage();
            MIPSDisassemblerJoinedControl mipsDisassemblerJoinedControl;

            mipsDisassemblerJoinedControl = new MIPSDisassemblerJoinedControl();
            mipsDisassemblerJoinedControl.Dock = DockStyle.Fill;
            // A fixed-pitch font keeps the tab-separated columns aligned.
            mipsDisassemblerJoinedControl.Font = new System.Drawing.Font("Courier New", 10.0F, FontStyle.Regular);

            // sizeChars and numberLines are shared by all tabs and measured from this new box
            // here; OnResize measures again when a box changes size.
            sizeChars = TextRenderer.MeasureText("W", mipsDisassemblerJoinedControl.mipsDisassemblerControls.Font);
            Rectangle rect = mipsDisassemblerJoinedControl.mipsDisassemblerControls.ClientRectangle;
            numberLines = rect.Height / sizeChars.Height;

            // Tab stops at 9, 18 and 36 character widths; DrawRichTextBoxData sets the same stops
            // after each time it clears the box.
            int[] stops = new int[] { sizeChars.Width * 9, sizeChars.Width * 9 * 2, sizeChars.Width * 9 * 4};
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.SelectionTabs = stops;
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.KeyDown += new KeyEventHandler(KeyDown);
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.KeyUp += new KeyEventHandler(KeyUp);
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.MouseWheel += 
                new MouseEventHandler(MouseWheelDisassemblerEvent);
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.ScrollBars = RichTextBoxScrollBars.None;
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.WordWrap = false;
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.ScrollBars = RichTextBoxScrollBars.Both;
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.MouseUp += new MouseEventHandler(MouseClickDisassemblerEvent);
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.Resize += new EventHandler(OnResize);
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.MouseHover += new EventHandler(OnHover);
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.MouseMove += new MouseEventHandler(MouseMove);
            mipsDisassemblerJoinedControl.vScrollBar.Scroll += new ScrollEventHandler(vScrollBar_Scroll);

            // The Tags lead from the text box and the scroll bar back to their joined control,
            // which the key, wheel and scroll handlers read.
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.Tag = mipsDisassemblerJoinedControl;
            mipsDisassemblerJoinedControl.vScrollBar.Tag = mipsDisassemblerJoinedControl;

            tabPage.Location = new Point(4, 25);
            // The tab is named after the file of the first image in binaryData.
            FileInfo fi = new FileInfo(disassemblyContents.binaryData[0].filename);
            tabPage.Name = fi.Name;
            tabPage.Size = new Size(998, 384);
            tabPage.TabIndex = 0;
            tabPage.Text = fi.Name;
            tabPage.UseVisualStyleBackColor = true;
            tabPage.Dock = DockStyle.Fill;

            tabPage.Controls.Add(mipsDisassemblerJoinedControl);
            tabControlDisassembles.TabPages.Add(tabPage);

            mipsDisassemblerJoinedControlsList.Add(mipsDisassemblerJoinedControl);

            try
            {
                Module.LockWindowUpdate(mipsDisassemblerJoinedControl.mipsDisassemblerControls.Handle);

                RegenSetOfLines(disassemblyContents);
                mipsDisassemblerJoinedControl.mipsDisassemblerControls.Text = "";

                // The scroll value counts rows of setOfLines, so the largest value is Count - 1;
                // edits that add or remove rows keep Maximum at that value.
                mipsDisassemblerJoinedControl.vScrollBar.Maximum = (disassemblyContents.setOfLines.Count - 1);
            }
            finally
            {
                Module.LockWindowUpdate(IntPtr.Zero);
            }

            mipsDisassemblerJoinedControl.mipsDisassemblerControls.Focus();

            mipsDisassemblerJoinedControl.mipsDisassemblerControls.Select(0,0);


            SubroutinesControl subroutinesControl = new SubroutinesControl();
            subroutinesControl.Dock = DockStyle.Fill;
            // New panels start hidden; SwitchTabs at the end shows only the selected tab's panels.
            subroutinesControl.Visible = false;
            subroutinesControl.listView.DoubleClick += new EventHandler(DoubleClickListView);
            mipsDisassemblerSubroutineControlsList.Add(subroutinesControl);
            tabControlViews.TabPages[0].Controls.Add(subroutinesControl);

            FillSubroutineControl(disassemblyContents, subroutinesControl);


            LabelsControl labelsControl = new LabelsControl();
            labelsControl.Dock = DockStyle.Fill;
            labelsControl.Visible = false;
            labelsControl.listView.DoubleClick += new EventHandler(DoubleClickListView);
            mipsDisassemblerLabelControlsList.Add(labelsControl);
            tabControlViews.TabPages[1].Controls.Add(labelsControl);

            FillLabelsControl(disassemblyContents, labelsControl);


            FindAllControl findAllControl = new FindAllControl();
            findAllControl.Dock = DockStyle.Fill;
            findAllControl.Visible = false;
            findAllControl.listView.DoubleClick += new EventHandler(DoubleClickListView);
            mipsDisassemblerFindAllControlsList.Add(findAllControl);
            tabControlViews.TabPages[2].Controls.Add(findAllControl);

            // Selects the new tab, the last page, before its first draw, because
            // DrawRichTextBoxData reads the selected tab's setOfLines.
            tabControlDisassembles.SelectedIndex = (tabControlDisassembles.TabPages.Count - 1);

            mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar.Value = 0;
            DrawRichTextBoxData(mipsDisassemblerJoinedControl, 0);

            SwitchTabs();
        }

        /// <summary>
        /// Jumps to the address of an item double-clicked in any side panel. The first eight
        /// characters of the item text are the address, and passing the same text as matchLine
        /// makes GoToAddress prefer a row that starts with it.
        /// </summary>
        private void DoubleClickListView(object sender, EventArgs e)
        {
            ListView listView = (ListView)sender;

            if (listView.SelectedItems.Count == 1)
            {
                ListViewItem lvi = listView.SelectedItems[0];
                // Items in the "Not in address space" group have no rows in the listing, so no
                // jump is made.
                if (lvi.Group == null || !lvi.Group.Header.Contains("Not in address space"))
                {
                    string line = lvi.Text.Substring(0, 8);
                    GoToAddress(mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].mipsDisassemblerControls, line, lvi.Text);
                }
            }
        }

        /// <summary>
        /// Lists each named instruction once, keyed by its address in eight hex digits; the targets
        /// dictionary lets a rename update or remove the item later.
        /// </summary>
        private void FillLabelsControl(DisassemblyContents disassemblyContents, LabelsControl labelsControl)
        {
            ListViewGroup temp = new ListViewGroup("User");
            labelsControl.listView.Groups.Add(temp);
            labelsControl.listView.BeginUpdate();

            for (int i = 0; i < disassemblyContents.binaryData.Count; i++)
            {
                for (uint currentAddress = disassemblyContents.binaryData[i].startAddress;
                    currentAddress < (disassemblyContents.binaryData[i].startAddress + disassemblyContents.binaryData[i].binarySize); currentAddress += 4)
                {
                    IInstruction instruction = GetInstruction(disassemblyContents, currentAddress);
                        if (!labelsControl.targets.ContainsKey(instruction.Address.ToString("X8")) && instruction.Name != null && instruction.Name != "")
                        {
                            ListViewItem item = new ListViewItem(instruction.Address.ToString("X8"));
                            item.SubItems.Add(instruction.Name);
                            labelsControl.targets.Add(instruction.Address.ToString("X8"), item);
                            labelsControl.listView.Items.Add(item);
                        }
                }
            }

            labelsControl.listView.EndUpdate();
        }

        /// <summary>
        /// Lists each distinct target of SUBROUTINE_CALL and SUBROUTINE_JUMP instructions once.
        /// Targets inside the images go to the "Address space" group with the target's name and its
        /// exit addresses joined by commas, such as "80001040,80001080"; targets outside go to "Not
        /// in address space" with the address alone.
        /// </summary>
        private void FillSubroutineControl(DisassemblyContents disassemblyContents, SubroutinesControl subroutinesControl)
        {
            subroutinesControl.listView.BeginUpdate();

            ListViewGroup notinAddressSpaceGroup = new ListViewGroup("Not in address space");
            ListViewGroup inAddressSpaceGroup = new ListViewGroup("Address space");
            subroutinesControl.listView.Groups.Add(inAddressSpaceGroup);
            subroutinesControl.listView.Groups.Add(notinAddressSpaceGroup);

            for (int i = 0; i < disassemblyContents.binaryData.Count; i++)
            {
                for (uint x = disassemblyContents.binaryData[i].startAddress;
                    x < (disassemblyContents.binaryData[i].startAddress + disassemblyContents.binaryData[i].binarySize); x += 4)
                {
                    IInstruction instruction = GetInstruction(disassemblyContents, x);
                    if (instruction.InstrType == InstructionType.SUBROUTINE_CALL ||
                        instruction.InstrType == InstructionType.SUBROUTINE_JUMP)
                    {
                        // Keyed by the target in eight hex digits, so many calls to one subroutine
                        // give a single item, which a rename finds by the same key.
                        if (!subroutinesControl.targets.ContainsKey(instruction.Target.ToString("X8")))
                        {
                            bool valid = IsValidLocation(disassemblyContents, instruction.Target);
                            ListViewItem item;

                            if (valid)
                            {
                                IInstruction jumpTo = GetInstruction(disassemblyContents, instruction.Target);
                                item = new ListViewItem(jumpTo.Address.ToString("X8"), 0, inAddressSpaceGroup);
                                item.SubItems.Add(jumpTo.Name);
                                string returns = "";
                                if (jumpTo.Exits != null)
                                {
                                    for (int j = 0; j < jumpTo.Exits.Count; j++)
                                    {
                                        if (j == 0)
                                        {
                                            returns += jumpTo.Exits[j].Address.ToString("X8");
                                        }
                                        else
                                        {
                                            returns += "," + jumpTo.Exits[j].Address.ToString("X8");
                                        }
                                    }
                                }
                                item.SubItems.Add(returns);
                                subroutinesControl.targets.Add(instruction.Target.ToString("X8"), item);
                            }
                            else
                            {
                                item = new ListViewItem(instruction.Target.ToString("X8"), 0, notinAddressSpaceGroup);
                                subroutinesControl.targets.Add(instruction.Target.ToString("X8"), item);
                            }

                            subroutinesControl.listView.Items.Add(item);
                        }
                    }
                }
            }

            subroutinesControl.listView.EndUpdate();
        }

        private void Colorize(MIPSDisassemblerControlsControl mipsDisassemblerControl, bool vscroll)
        {
            int start = mipsDisassemblerControl.SelectionStart;
            int length = mipsDisassemblerControl.SelectionLength;

            if (start == -1)
            {
                return;
            }

            int curLine = Module.SendMessage(mipsDisassemblerControl.Handle, EM_GETFIRSTVISIBLELINE, -1, 0);
            int numLines = Module.SendMessage(mipsDisassemblerControl.Handle, EM_GETLINECOUNT, 0, 0);

            Rectangle rect = mipsDisassemblerControl.ClientRectangle;
            int endLine = curLine + (rect.Height / sizeChars.Height) + 1;
            bool end = false;
            if (endLine >= numLines)
            {
                endLine = numLines - 1;
                end = true;
            }

            try
            {
                Module.LockWindowUpdate(mipsDisassemblerControl.Handle);

                int from = mipsDisassemblerControl.GetFirstCharIndexFromLine(curLine);
                int to = mipsDisassemblerControl.GetFirstCharIndexFromLine(endLine);

                mipsDisassemblerControl.Select(from, to - from);
                string text = mipsDisassemblerControl.SelectedText;

                List<IColorIndexes> intervals = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].instructionSet.Colorize(text);

                for (int i = 0; i < intervals.Count; i++)
                {
                    Module.SendMessage(mipsDisassemblerControl.Handle, EM_SETSEL, from + intervals[i].Offset, from + intervals[i].Offset + intervals[i].Length);
                    Color color = (Color)intervals[i].ColorValue;
                    mipsDisassemblerControl.SelectionColor = color;
                }

                if (vscroll)
                {
                    if (!end)
                    {
                        mipsDisassemblerControl.Select(from, 0);
                    }
                    else
                    {
                        mipsDisassemblerControl.Select(to, 0);
                    }
                }
                else
                {
                    mipsDisassemblerControl.Select(start, length);
                }
            }
            finally
            {
                Module.LockWindowUpdate(IntPtr.Zero);
            }
        }

        private void VScrollRealEvent(ref Message m)
        {
            MIPSDisassemblerControlsControl mipsDisassemblerControl = (MIPSDisassemblerControlsControl)MIPSDisassemblerControlsControl.FromHandle(m.HWnd);
        }

        /// <summary>
        /// Returns the text around position, from the nearest space, tab or newline before it up to
        /// the next one after it. The leading separator is included, so callers strip spaces and
        /// tabs. In "addiu $sp, $sp", position 7 gives " $sp,".
        /// </summary>
        public string GetWord(string input, int position)
        {
            // A position on the last character, or beyond the end, gives an empty string.
            if (position >= input.Length - 1)
            {
                return "";
            }
            sbyte c = (sbyte)input[position];

            int start = 0;
            int stop = input.Length;
            for (int i = position; i > 0; i--)
            {
                sbyte d = (sbyte)input[i];
                if (d == ' ' || d == '\n' || d == '\t')
                {
                    start = i;
                    break;
                }
            }

            for (int i = position; i < input.Length; i++)
            {
                sbyte d = (sbyte)input[i];
                if (d == ' ' || d == '\n' || d == '\t')
                {
                    stop = i;
                    break;
                }
            }

            return input.Substring(start, stop - start).Replace("\n", "");
        }

        /// <summary>
        /// A right click on a tab header offers Close Tab for that tab; the menu's Tag carries its
        /// index to closeToolStripMenuItem_Click.
        /// </summary>
        private void tabControlDisassembles_MouseUp(object sender, MouseEventArgs e)
        {
            for (int i = 0; i < tabControlDisassembles.TabCount; i++)
            {
                if (e.Button == MouseButtons.Right && tabControlDisassembles.GetTabRect(i).Contains(e.Location))
                {
                    contextMenuStripTabHeaderRightClick.Tag = i;
                    contextMenuStripTabHeaderRightClick.Show(tabControlDisassembles, e.Location);
                }
            }
        }

        /// <summary>
        /// Closes the tab whose index the header's MouseUp stored in the menu Tag.
        /// </summary>
        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            int tabSelection = (int)toolStripMenuItem.GetCurrentParent().Tag;
            RemoveTab(tabSelection);
        }

        /// <summary>
        /// Keeps the latest pointer position for OnHover.
        /// </summary>
        private void MouseMove(object sender, MouseEventArgs e)
        {
            Point loc = (Point)e.Location;
            lastLoc = loc;
        }

        /// <summary>
        /// Takes the word under the last pointer position from the full box text. Words containing
        /// "LB" or "SB" are shown in a tooltip at the pointer while the tooltip is active; any
        /// other word hides it.
        /// </summary>
        private void OnHover(object sender, EventArgs e)
        {
            MIPSDisassemblerControlsControl mipsDisassemblerControl = (MIPSDisassemblerControlsControl)sender;
            string text = GetWord(mipsDisassemblerControl.Text, mipsDisassemblerControl.GetCharIndexFromPosition((Point)lastLoc));

            if (text.Contains("LB") || text.Contains("SB"))
            {
                if (toolTipRichTextBox.Active)
                {
                    toolTipRichTextBox.Show(text, mipsDisassemblerControl, (Point)lastLoc);
                }
            }
            else
            {
                toolTipRichTextBox.Hide(mipsDisassemblerControl);
            }
        }

        /// <summary>
        /// A resized box changes how many rows fit, so sizeChars and numberLines are measured again
        /// and the selected tab is redrawn at its scroll value. A 400-pixel-high box with 16-pixel
        /// rows gives numberLines 25.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            MIPSDisassemblerControlsControl mipsDisassemblerControl = (MIPSDisassemblerControlsControl)sender;
            sizeChars = TextRenderer.MeasureText("W", mipsDisassemblerControl.Font);
            Rectangle rect = mipsDisassemblerControl.ClientRectangle;
            numberLines = rect.Height / sizeChars.Height;
            if (mipsDisassemblerJoinedControlsList.Count > 0 && tabControlDisassembles.SelectedIndex != -1 &&
                mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar.Value >= 0)
            {
                DrawRichTextBoxData(mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex], mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar.Value);
            }
        }

        /// <summary>
        /// Closes tab tabSelection. Handlers are detached from its box, scroll bar and panels, its
        /// contents are released, and the same index is removed from each per-tab list and from the
        /// tab pages, so the lists stay parallel. The tab before it, or else the first remaining
        /// tab, is selected, and SwitchTabs shows that tab's panels.
        /// </summary>
        private void RemoveTab(int tabSelection)
        {
            mipsDisassemblerJoinedControlsList[tabSelection].mipsDisassemblerControls.KeyDown -= new KeyEventHandler(KeyDown);
            mipsDisassemblerJoinedControlsList[tabSelection].mipsDisassemblerControls.KeyUp -= new KeyEventHandler(KeyUp);
            mipsDisassemblerJoinedControlsList[tabSelection].mipsDisassemblerControls.MouseWheel -= new MouseEventHandler(MouseWheelDisassemblerEvent);
            mipsDisassemblerJoinedControlsList[tabSelection].mipsDisassemblerControls.MouseUp -= new MouseEventHandler(MouseClickDisassemblerEvent);
            mipsDisassemblerJoinedControlsList[tabSelection].mipsDisassemblerControls.Resize -= new EventHandler(OnResize);
            mipsDisassemblerJoinedControlsList[tabSelection].vScrollBar.Scroll -= new ScrollEventHandler(vScrollBar_Scroll);
            mipsDisassemblerJoinedControlsList[tabSelection].mipsDisassemblerControls.MouseHover -= new EventHandler(OnHover);
            mipsDisassemblerJoinedControlsList[tabSelection].mipsDisassemblerControls.MouseMove -= new MouseEventHandler(MouseMove);

            disassemblyContentsArray[tabSelection].setOfLines = null;
            disassemblyContentsArray[tabSelection].binaryData = null;
            disassemblyContentsArray[tabSelection].instructions = null;
            disassemblyContentsArray[tabSelection].instructionSet = null;
            disassemblyContentsArray.Remove(disassemblyContentsArray[tabSelection]);
            mipsDisassemblerJoinedControlsList.Remove(mipsDisassemblerJoinedControlsList[tabSelection]);
            tabControlDisassembles.TabPages.Remove(tabControlDisassembles.TabPages[tabSelection]);

            mipsDisassemblerSubroutineControlsList[tabSelection].listView.DoubleClick -= new EventHandler(DoubleClickListView);
            // Only the closed tab's panels leave the view pages; the other tabs keep theirs.
            tabControlViews.TabPages[0].Controls.Remove(mipsDisassemblerSubroutineControlsList[tabSelection]);
            mipsDisassemblerSubroutineControlsList.Remove(mipsDisassemblerSubroutineControlsList[tabSelection]);

            mipsDisassemblerLabelControlsList[tabSelection].listView.DoubleClick -= new EventHandler(DoubleClickListView);
            tabControlViews.TabPages[1].Controls.Remove(mipsDisassemblerLabelControlsList[tabSelection]);
            mipsDisassemblerLabelControlsList.Remove(mipsDisassemblerLabelControlsList[tabSelection]);

            mipsDisassemblerFindAllControlsList[tabSelection].listView.DoubleClick -= new EventHandler(DoubleClickListView);
            tabControlViews.TabPages[2].Controls.Remove(mipsDisassemblerFindAllControlsList[tabSelection]);
            mipsDisassemblerFindAllControlsList.Remove(mipsDisassemblerFindAllControlsList[tabSelection]);

            // Closing tab 2 of 4 selects tab 1; closing tab 0 selects the new tab 0 if one
            // remains.
            if (tabSelection > 0)
            {
                tabControlDisassembles.SelectedIndex = tabSelection - 1;
            }
            else if (tabControlDisassembles.TabCount > 0)
            {
                tabControlDisassembles.SelectedIndex = 0;
            }
            SwitchTabs();

            GC.Collect();
        }

        /// <summary>
        /// The wheel scrolls setOfLines by rows while the caret keeps its screen row and column.
        /// Afterwards foundIndex follows the caret's row and Highlight runs.
        /// </summary>
        private void MouseWheelDisassemblerEvent(object sender, MouseEventArgs e)
        {
            MIPSDisassemblerControlsControl mipsDisassemblerControl = (MIPSDisassemblerControlsControl)sender;

            if (mipsDisassemblerControl.SelectionStart != -1)
            {
                int startLine = mipsDisassemblerControl.GetLineFromCharIndex(mipsDisassemblerControl.SelectionStart);
                int startLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine);
                int offset = mipsDisassemblerControl.SelectionStart - startLinePlus1;

                // Each 120-unit notch is one row, negated so rolling toward the user moves down: a
                // Delta of -240 moves the window two rows down.
                int delta = -(e.Delta / 120);

                MIPSDisassemblerJoinedControl mipsDisassemblerJoinedControl = (MIPSDisassemblerJoinedControl)mipsDisassemblerControl.Tag;
                if (mipsDisassemblerJoinedControl.vScrollBar.Value + delta < 0)
                {
                    mipsDisassemblerJoinedControl.vScrollBar.Value = 0;
                }
                else if ((mipsDisassemblerJoinedControl.vScrollBar.Value + delta) > (disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count - 1))
                {
                    mipsDisassemblerJoinedControl.vScrollBar.Value = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count - 1;
                }
                else
                {
                    mipsDisassemblerJoinedControl.vScrollBar.Value = (mipsDisassemblerJoinedControl.vScrollBar.Value + delta);
                }

                Module.LockWindowUpdate(mipsDisassemblerControl.Handle);
                // The row at the new scroll value bounds the caret column after the redraw.
                String s = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[mipsDisassemblerJoinedControl.vScrollBar.Value];
                Module.LockWindowUpdate(IntPtr.Zero);

                DrawRichTextBoxData(mipsDisassemblerJoinedControl, mipsDisassemblerJoinedControl.vScrollBar.Value);

                Module.LockWindowUpdate(mipsDisassemblerControl.Handle);
                if (s.Length > offset)
                {
                    mipsDisassemblerControl.Select(mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine) + offset, 0);
                }
                else
                {
                    mipsDisassemblerControl.Select(mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine) +
                        s.Length - 1, 0);
                }

                foundIndex = GetAbsoluteLineNumber(startLine);

                Module.LockWindowUpdate(IntPtr.Zero);

                Highlight(mipsDisassemblerControl);
            }

        }

        /// <summary>
        /// On mouse up in a text box, foundIndex follows the caret's row. A right click builds the
        /// context menu from where the click landed on its row: the address column offers Rename
        /// Address, the instruction part of a row with a target offers Goto Address, reference rows
        /// offer Goto XREF, LREF or SREF, exit and end banners offer Goto Address, and comment text
        /// offers Cut, Copy and Paste. The box is stored in the menu's Tag, so the item handlers
        /// know which box to act on.
        /// </summary>
        private void MouseClickDisassemblerEvent(object sender, MouseEventArgs e)
        {
            MIPSDisassemblerControlsControl mipsDisassemblerControl = (MIPSDisassemblerControlsControl)sender;

            if (mipsDisassemblerControl.SelectionStart == -1)
            {
                foundIndex = 0;
            }
            else
            {
                foundIndex = GetAbsoluteLineNumber(mipsDisassemblerControl.GetLineFromCharIndex(mipsDisassemblerControl.SelectionStart));
            }

            if (e.Button == MouseButtons.Right)
            {
                Point pt;

                Point pointLocation = new Point(e.X, e.Y);

                int curPosition = mipsDisassemblerControl.GetCharIndexFromPosition(pointLocation);
                if (curPosition == -1)
                {
                    return;
                }

                // A right click outside the current selection moves the caret there; a right click
                // inside it keeps the selection, so a selected word can be copied.
                if (curPosition < mipsDisassemblerControl.SelectionStart ||
                    curPosition > mipsDisassemblerControl.SelectionStart + mipsDisassemblerControl.SelectionLength - 1)
                {
                    mipsDisassemblerControl.Select(curPosition, 0);
                }

                int selectionStart = mipsDisassemblerControl.SelectionStart;
                int selectionLength = mipsDisassemblerControl.SelectionLength;

                int startLine = mipsDisassemblerControl.GetLineFromCharIndex(selectionStart);
                int startLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine);
                int stopLine = mipsDisassemblerControl.GetLineFromCharIndex(selectionStart + selectionLength);
                int stopLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(stopLine);
                // A selection spanning rows gets no menu.
                if (startLine != stopLine)
                {
                    return;
                }

                // Start of the next row, or for the last row an end computed from the row's own
                // length.
                int lengthLine = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine + 1);
                if (lengthLine == -1)
                {
                    lengthLine = startLinePlus1 + mipsDisassemblerControl.Lines[startLine].Length - 1;
                }

                try
                {
                    Module.LockWindowUpdate(mipsDisassemblerControl.Handle);

                    mipsDisassemblerControl.Select(startLinePlus1, lengthLine - startLinePlus1);
                    String lineText = mipsDisassemblerControl.SelectedText;

                    if (lineText.StartsWith("."))
                    {
                        mipsDisassemblerControl.Select(selectionStart, selectionLength);
                        return;
                    }

                    // The row's address prefix; the instruction there decides whether Goto Address
                    // applies.
                    uint srcAddress = uint.Parse(lineText.Substring(0, 8), System.Globalization.NumberStyles.HexNumber);
                    IInstruction f = GetInstruction(tabControlDisassembles.SelectedIndex, srcAddress);

                    int poundAddressOffset = GetPoundOffset(mipsDisassemblerControl, lineText, lengthLine - startLinePlus1);
                    int lineLength = lineText.Length;

                    // A selection ending within the first 9 characters, the eight address digits
                    // and the colon, offers Rename Address, with the row text in its Tag.
                    if (selectionStart + selectionLength <= (startLinePlus1 + 9) && !lineText.StartsWith("."))
                    {
                        renameAddressToolStripMenuItem.Visible = true;
                        renameAddressToolStripMenuItem.Tag = lineText;

                        gotoXREFToolStripMenuItem.Visible = false;
                        gotoAddressToolStripMenuItem.Visible = false;
                        cutToolStripMenuItem.Visible = false;
                        copyToolStripMenuItem.Visible = false;
                        pasteToolStripMenuItem.Visible = false;
                    }
                    else if (f.Target != uint.MaxValue && (selectionStart + selectionLength) < (startLinePlus1 + poundAddressOffset))
                    {
                        // A selection before the '#' on a row whose instruction has a target
                        // offers Goto Address, with that target in the Tag.
                        renameAddressToolStripMenuItem.Visible = false;
                        gotoXREFToolStripMenuItem.Visible = false;
                        gotoAddressToolStripMenuItem.Visible = true;
                        gotoAddressToolStripMenuItem.Tag = f.Target;
                        cutToolStripMenuItem.Visible = false;
                        copyToolStripMenuItem.Visible = true;
                        pasteToolStripMenuItem.Visible = false;
                    }
                    else if (poundAddressOffset == -1 && lineText.IndexOf(".XREF") != -1 && lineText.IndexOf(".XREF") <= 10)
                    {
                        renameAddressToolStripMenuItem.Visible = false;
                        // A reference row has no '#' and its keyword within the first 11
                        // characters, right after the address prefix. The menu text ends with the
                        // keyword, which gotoXREFToolStripMenuItem_Click reads back.
                        gotoXREFToolStripMenuItem.Tag = lineText;
                        gotoXREFToolStripMenuItem.Visible = true;
                        gotoXREFToolStripMenuItem.Text = "Goto XREF";
                        gotoAddressToolStripMenuItem.Visible = false;
                        cutToolStripMenuItem.Visible = false;
                        copyToolStripMenuItem.Visible = true;
                        pasteToolStripMenuItem.Visible = false;
                    }
                    else if (poundAddressOffset == -1 && lineText.IndexOf(".LREF") != -1 && lineText.IndexOf(".LREF") <= 10)
                    {
                        renameAddressToolStripMenuItem.Visible = false;
                        gotoXREFToolStripMenuItem.Tag = lineText;
                        gotoXREFToolStripMenuItem.Visible = true;
                        gotoXREFToolStripMenuItem.Text = "Goto LREF";
                        gotoAddressToolStripMenuItem.Visible = false;
                        cutToolStripMenuItem.Visible = false;
                        copyToolStripMenuItem.Visible = true;
                        pasteToolStripMenuItem.Visible = false;
                    }
                    else if (poundAddressOffset == -1 && lineText.IndexOf(".SREF") != -1 && lineText.IndexOf(".SREF") <= 10)
                    {
                        renameAddressToolStripMenuItem.Visible = false;
                        gotoXREFToolStripMenuItem.Tag = lineText;
                        gotoXREFToolStripMenuItem.Visible = true;
                        gotoXREFToolStripMenuItem.Text = "Goto SREF";
                        gotoAddressToolStripMenuItem.Visible = false;
                        cutToolStripMenuItem.Visible = false;
                        copyToolStripMenuItem.Visible = true;
                        pasteToolStripMenuItem.Visible = false;
                    }
                    else if (poundAddressOffset == -1 && lineText.IndexOf(".EXIT") != -1)
                    {
                        renameAddressToolStripMenuItem.Visible = false;
                        gotoXREFToolStripMenuItem.Visible = false;
                        gotoAddressToolStripMenuItem.Visible = true;
                        int startIndex = lineText.IndexOf(".EXIT");
                        // ".EXIT:" is 6 characters, so the exit address is the 8 characters after
                        // it.
                        String address = lineText.Substring(startIndex + 6, 8);
                        gotoAddressToolStripMenuItem.Tag = uint.Parse(address, System.Globalization.NumberStyles.HexNumber);

                        cutToolStripMenuItem.Visible = false;
                        copyToolStripMenuItem.Visible = true;
                        pasteToolStripMenuItem.Visible = false;
                    }
                    else if (poundAddressOffset == -1 && lineText.IndexOf("END SUBROUTINE") != -1)
                    {
                        renameAddressToolStripMenuItem.Visible = false;
                        gotoXREFToolStripMenuItem.Visible = false;
                        gotoAddressToolStripMenuItem.Visible = true;
                        int startIndex = lineText.IndexOf("END SUBROUTINE");
                        // "END SUBROUTINE" and the space after it are 15 characters, followed by
                        // the 8-digit address written by RegenSetOfLines.
                        String address = lineText.Substring(startIndex + 15, 8);
                        gotoAddressToolStripMenuItem.Tag = uint.Parse(address, System.Globalization.NumberStyles.HexNumber);

                        cutToolStripMenuItem.Visible = false;
                        copyToolStripMenuItem.Visible = true;
                        pasteToolStripMenuItem.Visible = false;
                    }
                    else if (poundAddressOffset != -1 && selectionStart >= startLinePlus1 + poundAddressOffset + 1 &&
                        selectionStart + selectionLength <= startLinePlus1 + lineLength - 1)
                    {
                        // A selection inside comment text, after the '#' and before the row's end,
                        // gets the full editing menu.
                        renameAddressToolStripMenuItem.Visible = false;
                        gotoXREFToolStripMenuItem.Visible = false;
                        gotoAddressToolStripMenuItem.Visible = false;
                        cutToolStripMenuItem.Visible = true;
                        copyToolStripMenuItem.Visible = true;
                        pasteToolStripMenuItem.Visible = true;
                    }
                    else
                    {
                        // Anywhere else only Copy is offered.
                        renameAddressToolStripMenuItem.Visible = false;
                        gotoXREFToolStripMenuItem.Visible = false;
                        gotoAddressToolStripMenuItem.Visible = false;
                        cutToolStripMenuItem.Visible = false;
                        copyToolStripMenuItem.Visible = true;
                        pasteToolStripMenuItem.Visible = false;
                    }
             
                }
                finally
                {
                    // Restores the selection that the row read replaced, before the menu opens.
                    mipsDisassemblerControl.Select(selectionStart, selectionLength);
                    Module.LockWindowUpdate(IntPtr.Zero);
                }
                // Point where the mouse is clicked.
                Point p = new Point(e.X, e.Y);

                // Translate the point to screen coordinates.
                Point p2 = mipsDisassemblerControl.PointToScreen(p);

                // The handlers read the box from the Tag of the menu that owns the clicked item.
                contextMenuStripRichTextBox.Tag = mipsDisassemblerControl;
                pt = p2;

                // Show the context menu at the position of the point.
                contextMenuStripRichTextBox.Show(pt);
            }

            Highlight(mipsDisassemblerControl);
        }

        /// <summary>
        /// Clears the background colour of the whole box. Then, when the word at the caret contains
        /// '$' and lies before the row's '#', it gives each occurrence of that register text in the
        /// box a light blue background. The register is cut from the '$' to the first ',' or ')',
        /// so " $sp," gives "$sp" and " 0($sp)" gives "$sp". Selections spanning rows are skipped,
        /// and the caller's selection is restored in finally.
        /// </summary>
        private void Highlight(MIPSDisassemblerControlsControl mipsDisassemblerControl)
        {
            int pos = mipsDisassemblerControl.SelectionStart;
            int length = mipsDisassemblerControl.SelectionLength;

            int startLine = mipsDisassemblerControl.GetLineFromCharIndex(pos);
            int stopLine = mipsDisassemblerControl.GetLineFromCharIndex(pos + length);
            if (startLine != stopLine)
            {
                return;
            }

            try
            {
                Module.LockWindowUpdate(mipsDisassemblerControl.Handle);
                // Selecting all text and setting a white background removes the marks left by the
                // previous call.
                mipsDisassemblerControl.SelectAll();
                mipsDisassemblerControl.SelectionBackColor = Color.White;
                if (pos != -1)
                {
                    int startLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine);
                    string whole = GetStringFromLine(startLine, mipsDisassemblerControl);
                    string allData = mipsDisassemblerControl.Text; 
                    string text = GetWord(allData, pos);

                    if (!String.IsNullOrEmpty(text) && text.Contains("$"))
                    {
                        int poundAddressOffset = GetPoundOffset(mipsDisassemblerControl, whole, whole.Length);
                        int j = text.IndexOf("$");
                        // Only words left of the row's '#' are treated as registers, so a '$'
                        // inside a comment marks nothing.
                        if (pos - startLinePlus1 < poundAddressOffset)
                        {
                            // Whichever of ',' and ')' comes first ends the register; with
                            // neither, the text from '$' to the end of the word is used.
                            int comma = text.IndexOf(",");
                            int rparen = text.IndexOf(")");
                            if (comma == -1 && rparen == -1)
                            {
                                text = text.Substring(j);
                            }
                            else if (comma == -1)
                            {
                                text = text.Substring(j, rparen - j);
                            }
                            else if (rparen == -1)
                            {
                                text = text.Substring(j, comma - j);
                            }
                            else if (comma < rparen)
                            {
                                text = text.Substring(j, comma - j);
                            }
                            else
                            {
                                text = text.Substring(j, rparen - j);
                            }

                            int match = 0;
                            match = allData.IndexOf(text, match);
                            while (match != -1)
                            {
                                mipsDisassemblerControl.Select(match, text.Length);
                                Color col = Color.LightBlue;
                                mipsDisassemblerControl.SelectionBackColor = col;
                                match += text.Length;
                                match = allData.IndexOf(text, match);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (pos != -1)
                {
                    mipsDisassemblerControl.Select(pos, length);
                }
                else
                {
                    mipsDisassemblerControl.Select(0, 0);
                }
                Module.LockWindowUpdate(IntPtr.Zero);
            }
        }

        /// <summary>
        /// Address prefix of a visible row, or null for a '.' marker row.
        /// </summary>
        private string GetAddressFromLine(int lineNumber, MIPSDisassemblerControlsControl mipsDisassemblerControl)
        {
            String text = GetStringFromLine(lineNumber, mipsDisassemblerControl);
            if (text.StartsWith("."))
            {
                return null;
            }
            return text.Substring(0, 8);
        }

        private string GetAddressFromCharStart(int start, MIPSDisassemblerControlsControl mipsDisassemblerControl)
        {
            String text = GetStringFromCharStart(start, mipsDisassemblerControl);
            if (text.StartsWith("."))
            {
                return null;
            }
            return text.Substring(0, 8);
        }

        private int GetLengthOfLine(int startLine, MIPSDisassemblerControlsControl mipsDisassemblerControl)
        {
            int charsOnLine = -1;

            int startLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine);
            int stopLinePlus2 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine + 1);

            if (stopLinePlus2 == -1)
            {
                charsOnLine = mipsDisassemblerControl.Lines[mipsDisassemblerControl.GetLineFromCharIndex(startLinePlus1)].Length;
            }
            else
            {
                charsOnLine = stopLinePlus2 - startLinePlus1;
            }

            return charsOnLine;
        }

        /// <summary>
        /// Returns a visible row's text in setOfLines form, with line breaks removed and one CRLF
        /// added. It reads the row through a selection and so replaces the caller's selection; the
        /// callers restore it. The last row, which has no next-row start, is read from Lines
        /// instead.
        /// </summary>
        private string GetStringFromLine(int startLine, MIPSDisassemblerControlsControl mipsDisassemblerControl)
        {
            int startLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine);
            int startLinePlus2 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine + 1);

            if (startLinePlus2 == -1)
            {
                string lineString = mipsDisassemblerControl.Lines[mipsDisassemblerControl.GetLineFromCharIndex(startLinePlus1)];
                lineString = lineString.Replace("\r\n", "").Replace("\n", "").Replace("\r", "");
                lineString = lineString + "\r\n";
                return lineString;
            }

            mipsDisassemblerControl.Select(startLinePlus1, startLinePlus2 - startLinePlus1);
            string text = mipsDisassemblerControl.SelectedText;
            text = text.Replace("\r\n", "").Replace("\n", "").Replace("\r", "");
            text = text + "\r\n";

            return text;

        }

        private string GetStringFromCharStart(int start, MIPSDisassemblerControlsControl mipsDisassemblerControl)
        {
            int startLine = mipsDisassemblerControl.GetLineFromCharIndex(start);
            string text = GetStringFromLine(startLine, mipsDisassemblerControl);
            return text;

        }

        /// <summary>
        /// Rebuilds an instruction's Comment list from setOfLines. Starting at row midLine, it
        /// widens to the contiguous rows with the same eight-character address, stopping at '.'
        /// rows, and takes the text after the first '#' of each such row. Banner, label and
        /// reference rows have no '#' and add nothing. Rows "80001000:\t...\t#foo" and
        /// "80001000:\t\t\t#bar" give ["foo", "bar"]; an empty comment on the instruction row gives
        /// [""]. At the first or last row of setOfLines it returns without changing anything.
        /// </summary>
        private void CommitLineToInstructionArray(int midLine, MIPSDisassemblerControlsControl mipsDisassemblerControl)
        {
            if (disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[midLine].StartsWith("."))
            {
                return;
            }
            String searchAddress = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[midLine].Substring(0, 8);
            if (null != searchAddress)
            {
                int firstLine = midLine - 1;
                if (firstLine == -1)
                {
                    return;
                }
                // Walks up while the address matches, no further than row 1, stopping at a '.'
                // row; firstLine ends one row above the block, so it is stepped back down
                // afterwards. With rows 8 to 10 sharing the address and midLine 10, the walk stops
                // at 7 and firstLine becomes 8.
                for (String compareAddress = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[firstLine].Substring(0, 8); 
                    firstLine > 0 && searchAddress == compareAddress; )
                {
                    firstLine--;
                    if (disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[firstLine].StartsWith("."))
                    {
                        break;
                    }
                    compareAddress = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[firstLine].Substring(0, 8);
                    if (compareAddress == null)
                    {
                        break;
                    }
                }
                firstLine++;

                int lastLine = midLine + 1;
                if(lastLine > disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count-1)
                {
                    return;
                }

                if (!disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[lastLine].StartsWith("."))
                {
                    // Walks down in the same way; lastLine ends one row past the block and is
                    // stepped back.
                    for (String compareAddress = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[lastLine].Substring(0, 8);
                        searchAddress == compareAddress;)
                    {
                        lastLine++;
                        if (disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[lastLine].StartsWith("."))
                        {
                            break;
                        }
                        compareAddress = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[lastLine].Substring(0, 8);
                        if (compareAddress == null)
                        {
                            break;
                        }
                    }
                    lastLine--;
                }

                List<string> comments = new List<string>();

                for (int j = firstLine; j <= lastLine; j++)
                {
                    string line = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[j];
                    int poundAddressOffset = GetPoundOffset(mipsDisassemblerControl, line, line.Length);
                    if (poundAddressOffset != -1)
                    {
                        // The trailing CRLF is dropped by taking everything after '#' except the
                        // last character, the LF. The Replace then removes the CR left before it.
                        string comment = line.Substring(poundAddressOffset + 1, line.Length - (poundAddressOffset + 2));
                        // For "A#foo\r\n", length 7 with the '#' at 1 gives Substring(2, 4),
                        // "foo\r", which this Replace reduces to "foo".
                        comment = comment.Replace("\r\n", "").Replace("\r", "");
                        comments.Add(comment);
                    }
                }

                // The address prefix is parsed as hex to find the instruction, and Comment is
                // replaced as a whole.
                uint address = uint.Parse(searchAddress, System.Globalization.NumberStyles.HexNumber);
                IInstruction instructionSet = GetInstruction(tabControlDisassembles.SelectedIndex, address);
                if (comments.Count == 0)
                {
                    instructionSet.Comment = null;
                }
                else
                {
                    instructionSet.Comment = comments;
                }
            }
        }
      
        /// <summary>
        /// Maps a visible row to an index in setOfLines. Normally this is the scroll value plus the
        /// row. When the view is pinned at the end, DrawRichTextBoxData has shifted the window to
        /// Count - numberLines, or to 0 when fewer lines than fit on screen, and the mapping follows
        /// it. For example, with Count 100, numberLines 20 and scroll value 95, row 3 maps to 83,
        /// not 98.
        /// </summary>
        private int GetAbsoluteLineNumber(int lineNumber)
        {
            int absoluteLine = mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar.Value + lineNumber;
            if (mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar.Value >= (disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count - numberLines))
            {
                absoluteLine = Math.Max(0, disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count - numberLines) + lineNumber;
            }

            return absoluteLine;
        }

        /// <summary>
        /// Renames the instruction of the right-clicked row and brings the listing in line with it.
        /// The .LABEL row is added, rewritten or removed; bracketed name suffixes are updated on
        /// the instruction rows that target it and on the reference rows that list it; and the
        /// subroutine and label panels are updated. An empty name clears the label. The view then
        /// scrolls to the label's position.
        /// </summary>
        private void renameAddressToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IInstruction instructionSet;
            int lineNumber;
            int index;

            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            MIPSDisassemblerControlsControl mipsDisassemblerControl = 
                (MIPSDisassemblerControlsControl)toolStripMenuItem.GetCurrentParent().Tag;

            int selectionStart = mipsDisassemblerControl.SelectionStart;
            int selectionLength = mipsDisassemblerControl.SelectionLength;
            int startLine = mipsDisassemblerControl.GetLineFromCharIndex(selectionStart);
            int startLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine);
            int stopLine = mipsDisassemblerControl.GetLineFromCharIndex(selectionStart + selectionLength);
            int stopLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(stopLine);
            if (startLine != stopLine) 
            {
                return;
            }

            lineNumber = startLine;

            int lengthLine = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine + 1);
            if (lengthLine == -1)
            {
                lengthLine = startLinePlus1 + mipsDisassemblerControl.Lines[startLine].Length - 1;
            }

            // The Tag holds the row text stored when the menu was built; its first eight
            // characters are the address.
            String targetString = (String)toolStripMenuItem.Tag;
            uint curAddress = uint.Parse(targetString.Substring(0, 8), System.Globalization.NumberStyles.HexNumber);
            instructionSet = GetInstruction(tabControlDisassembles.SelectedIndex, curAddress);
            String oldLabel = instructionSet.Name;

            InputDlg dlg = new InputDlg();

            if (oldLabel != null)
            {
                dlg.textBoxValue.Text = oldLabel;
            }

            // The dialog limits names to 32 characters.
            dlg.textBoxValue.MaxLength = 32;
            uint z = instructionSet.Address;
            dlg.labelDescription.Text = z.ToString("X8") + ": " + instructionSet.InstructionText;
            dlg.Text = "Enter a name:";

            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            String oldName = instructionSet.Name;
            if (dlg.textBoxValue.Text == "")
            {
                instructionSet.Name = null;
            }
            else
            {
                instructionSet.Name = dlg.textBoxValue.Text;
            }

            int oldSelectionStart = selectionStart;
            int oldSelectionLength = selectionLength;
            try
            {
                Module.LockWindowUpdate(mipsDisassemblerControl.Handle);
                String address = GetAddressFromLine(startLine, mipsDisassemblerControl);

                String lineText = GetStringFromLine(startLine, mipsDisassemblerControl);
                // On a banner row, one with a '-' within the first 11 characters, the label row
                // lies below the banner rows of this address. Otherwise it lies above the current
                // row, beyond the rows of the same address that are not banners. Both loops leave
                // lineNumber where a .LABEL row is or should be.
                if (lineText.IndexOf("-") <= 10 && lineText.IndexOf("-") != -1)
                {
                    lineNumber = GetAbsoluteLineNumber(startLine + 1);
                    String testAddress = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[lineNumber].Substring(0, 8); ;
                    String testText = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[lineNumber];
                    while (address == testAddress && testAddress != null && testText.IndexOf("-") <= 10 &&
                        testText.IndexOf("-") != -1)
                    {
                        int index2 = testText.IndexOf("-");
                        bool before = (lineText.IndexOf("-") != -1) ? true : false;
                        lineNumber++;
                        testAddress = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[lineNumber].Substring(0, 8);
                        testText = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[lineNumber];

                    }
                }
                else
                {
                    lineNumber = GetAbsoluteLineNumber(startLine - 1);
                    String testAddress = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[lineNumber].Substring(0, 8);
                    String testText = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[lineNumber];
                    while (lineNumber > 0 && address == testAddress && testAddress != null && 
                        !(testText.IndexOf("-") <= 10 && testText.IndexOf("-") != -1))
                    {
                        lineNumber--;
                        testAddress = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[lineNumber].Substring(0, 8);
                        testText = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[lineNumber];
                    }
                    lineNumber++;
                }

                // If that row is not a .LABEL row, a new one is inserted there for a non-empty
                // name and Maximum grows by one; an existing label row is rewritten, or removed
                // for an empty name with Maximum dropping by one.
                String existingLabelLine = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[lineNumber];
                index = existingLabelLine.IndexOf(".LABEL");
                if (index == -1)
                {
                    if (instructionSet.Name != null && instructionSet.Name != "")
                    {
                        disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Insert(lineNumber, String.Format("{0:X8}: .LABEL {1}\r\n", address, instructionSet.Name));
                        oldSelectionStart = 0;
                        oldSelectionLength = 0;

                        VScrollBar vscrollbar = mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar;
                        int max = vscrollbar.Maximum;
                        max++;
                        vscrollbar.Maximum = max;
                    }
                }
                else
                {
                    if (instructionSet.Name != null && instructionSet.Name != "")
                    {
                        disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[lineNumber] = String.Format("{0:X8}: .LABEL {1}\r\n", address, instructionSet.Name);
                        oldSelectionStart = 0;
                        oldSelectionLength = 0;
                    }
                    else
                    {
                        disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.RemoveAt(lineNumber);
                        oldSelectionStart = 0;
                        oldSelectionLength = 0;

                        VScrollBar vscrollbar = mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar;
                        int max = vscrollbar.Maximum;
                        max--;
                        vscrollbar.Maximum = max;
                    }
                }

                DisassemblyContents disassemblyContents = disassemblyContentsArray[tabControlDisassembles.SelectedIndex];
                // Each other instruction is checked against the renamed one. Those whose Target is
                // its address get the bracketed suffix on their instruction row swapped, and those
                // listing it among their Parents get their reference rows rewritten.
                for (int i = 0; i < disassemblyContents.instructions.Length; i++)
                {
                    if (disassemblyContents.instructions[i] != instructionSet)
                    {
                        if (disassemblyContents.instructions[i].Target == instructionSet.Address)
                        {
                            string newComment;
                            string oldComment;
                            if (oldName != null && oldName != "")
                            {
                                oldComment = " (" + oldName + ")";
                            }
                            else
                            {
                                oldComment = "";
                            }

                            if (instructionSet.Name != null && instructionSet.Name != "")
                            {
                                newComment = " (" + instructionSet.Name + ")";
                            }
                            else
                            {
                                newComment = "";
                            }

                            // The row prefix up to the tab after the suffix, matched at the start
                            // of a row: with the old name "loop" and the new name "top",
                            // "80001000:\t...\t... (loop)\t" becomes the same text with " (top)".
                            // The first row that matches is changed.
                            String lookFor = String.Format("{0:X8}:\t{1:X8}\t{2}{3}\t", disassemblyContents.instructions[i].Address, disassemblyContents.instructions[i].InstructionRaw, disassemblyContents.instructions[i].InstructionText, oldComment);
                            String replaceWith = String.Format("{0:X8}:\t{1:X8}\t{2}{3}\t", disassemblyContents.instructions[i].Address, disassemblyContents.instructions[i].InstructionRaw, disassemblyContents.instructions[i].InstructionText, newComment);
                            for (int j = 0; j < disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count; j++)
                            {
                                if (disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[j].IndexOf(lookFor) == 0)
                                {
                                    disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[j] =
                                        disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[j].Replace(lookFor, replaceWith);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (disassemblyContents.instructions[i].Parents != null && disassemblyContents.instructions[i].Parents.Count > 0 &&
                                disassemblyContents.instructions[i].Parents.Contains(instructionSet))
                            {
                                String comment2 = "";
                                if (oldName != null && oldName != "")
                                {
                                    comment2 = " (" + oldName + ")";
                                }

                                String direction;
                                if (instructionSet.Address == disassemblyContents.instructions[i].Address)
                                {
                                    direction = "[E]";
                                }
                                else if (instructionSet.Address < disassemblyContents.instructions[i].Address)
                                {
                                    direction = "[U]";
                                }
                                else
                                {
                                    direction = "[D]";
                                }

                                String refTypeString;
                                if (instructionSet.InstrType == InstructionType.JUMP)
                                {
                                    refTypeString = ".LREF";
                                }
                                else if (instructionSet.InstrType == InstructionType.BRANCH)
                                {
                                    refTypeString = ".SREF";
                                }
                                else
                                {
                                    refTypeString = ".XREF";
                                }

                                // The entry as RegenSetOfLines wrote it, for example
                                // ".XREF:80001000[U] (loop)", is replaced by the same entry with
                                // the new name. Only rows of the referring address without a '#'
                                // are touched, which leaves its instruction and comment rows
                                // unchanged.
                                String lookFor = String.Format("{3}:{0:X8}{1}{2}", instructionSet.Address, direction, comment2, refTypeString);

                                String comment3 = "";
                                if (instructionSet.Name != null && instructionSet.Name != "")
                                {
                                    comment3 = " (" + instructionSet.Name + ")";
                                }

                                String replaceWith = String.Format("{3}:{0:X8}{1}{2}", instructionSet.Address, direction, comment3, refTypeString);

                                List<string> setOfLines = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines;
                                for (int j = 0; j< setOfLines.Count; j++)
                                {
                                    int length = setOfLines[j].Length;
                                    String line = setOfLines[j];

                                    if (line.StartsWith(disassemblyContents.instructions[i].Address.ToString("X8")))
                                    {
                                        int commentPosition = setOfLines[j].IndexOf("#");
                                        if (-1 == commentPosition)
                                        {
                                            setOfLines[j] = setOfLines[j].Replace(lookFor, replaceWith);
                                        }
                                    }

                                }
                            }
                        }
                    }
                }

                // The panels are keyed by address: a subroutine item keeps its place and takes the
                // new name, and a label item is renamed, removed for an empty name, or added for a
                // new name.
                if (mipsDisassemblerSubroutineControlsList[tabControlDisassembles.SelectedIndex].targets.ContainsKey(instructionSet.Address.ToString("X8")))
                {
                    mipsDisassemblerSubroutineControlsList[tabControlDisassembles.SelectedIndex].targets[instructionSet.Address.ToString("X8")].SubItems[1].Text = instructionSet.Name;
                }

                if (mipsDisassemblerLabelControlsList[tabControlDisassembles.SelectedIndex].targets.ContainsKey(instructionSet.Address.ToString("X8")))
                {
                    if (instructionSet.Name != null && instructionSet.Name != "")
                    {
                        mipsDisassemblerLabelControlsList[tabControlDisassembles.SelectedIndex].targets[instructionSet.Address.ToString("X8")].SubItems[1].Text = instructionSet.Name;
                    }
                    else
                    {
                        mipsDisassemblerLabelControlsList[tabControlDisassembles.SelectedIndex].listView.Items.Remove(mipsDisassemblerLabelControlsList[tabControlDisassembles.SelectedIndex].targets[instructionSet.Address.ToString("X8")]);
                        mipsDisassemblerLabelControlsList[tabControlDisassembles.SelectedIndex].targets.Remove(instructionSet.Address.ToString("X8"));
                    }
                }
                else
                {
                    if (instructionSet.Name != null && instructionSet.Name != "")
                    {
                        ListViewItem item = new ListViewItem(instructionSet.Address.ToString("X8"));
                        item.SubItems.Add(instructionSet.Name);
                        mipsDisassemblerLabelControlsList[tabControlDisassembles.SelectedIndex].targets.Add(instructionSet.Address.ToString("X8"), item);
                        mipsDisassemblerLabelControlsList[tabControlDisassembles.SelectedIndex].listView.Items.Add(item);
                    }
                }
            }
            finally
            {
                // Scrolls so the label's position is the first shown row, then restores the
                // selection, which is reset to the start when a label row was added, changed or
                // removed.
                mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex].vScrollBar.Value = lineNumber;

                DrawRichTextBoxData(mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex], lineNumber);

                mipsDisassemblerControl.Select(oldSelectionStart, oldSelectionLength);
                Module.LockWindowUpdate(IntPtr.Zero);
            }
        }

        /// <summary>
        /// Jumps to a reference on a reference row. The 8 characters after the 6-character keyword
        /// prefix are the address. For "80001000:\t.XREF:80000F00[U], .XREF:80001200[D]," with the
        /// caret after the second keyword, 80001200 is used.
        /// </summary>
        private void gotoXREFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MIPSDisassemblerControlsControl mipsDisassemblerControl;

            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            mipsDisassemblerControl = (MIPSDisassemblerControlsControl)toolStripMenuItem.GetCurrentParent().Tag;

            // The last four characters of the menu text give the keyword, so "Goto LREF" searches
            // for ".LREF".
            String lookFor = "." + toolStripMenuItem.Text.Substring(toolStripMenuItem.Text.Length - 4, 4);

            int currentPosition = mipsDisassemblerControl.SelectionStart;
            int currentLength = mipsDisassemblerControl.SelectionLength;

            int startLine = mipsDisassemblerControl.GetLineFromCharIndex(currentPosition);
            int startLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(startLine);
            int stopLine = mipsDisassemblerControl.GetLineFromCharIndex(currentPosition + currentLength);
            int stopLinePlus1 = mipsDisassemblerControl.GetFirstCharIndexFromLine(stopLine);
            if (startLine != stopLine)
            {
                return;
            }

            int offset = currentPosition - startLinePlus1;
            string lineComment = (string)toolStripMenuItem.Tag;

            // Takes the last keyword that ends at or before the caret's column; when there is
            // none, the first one after it is used.
            int index = lineComment.LastIndexOf(lookFor, offset);
            if (index == -1)
            {
                index = lineComment.IndexOf(lookFor, offset);
            }

            String temp;
            // Skips the 6 characters of the keyword and its colon to reach the eight address
            // digits.
            temp = lineComment.Substring(index + 6, 8);

            try
            {
                GoToAddress(mipsDisassemblerControl, temp, null);
            }
            finally
            {
                Module.LockWindowUpdate(IntPtr.Zero);
            }

        }

        /// <summary>
        /// Scrolls so the first row of the given hex address is at the top of the box and sets
        /// foundIndex to that row. When matchLine is given, the first pass looks for a row that
        /// also starts with matchLine, so a search lands on the row that matched; if none does, the
        /// second pass takes the first row of the address. Addresses outside the images do nothing.
        /// Text that does not parse throws, so typed input is checked by the caller first.
        /// </summary>
        private void GoToAddress(MIPSDisassemblerControlsControl mipsDisassemblerControl, String address, String matchLine)
        {
            try
            {
                UInt32 location = uint.Parse(address, System.Globalization.NumberStyles.HexNumber);
                // Clears the low two bits, rounding down to a 4-byte boundary: 0x80001003 becomes
                // 0x80001000.
                location = location & 0xfffffffc;
                bool foundMessage = false;
                if (IsValidLocation(tabControlDisassembles.SelectedIndex, location))
                {
                    int length;
                    string text;
                    address = location.ToString("X8") + ":";
                    Module.LockWindowUpdate(mipsDisassemblerControl.Handle);
                    foundMessage = false;
                    for (int i = 0; i < disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count; i++)
                    {
                        length = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[i].Length;
                        text = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[i];
                        if (text.StartsWith(address))
                        {
                            if (matchLine != null && !text.StartsWith(matchLine))
                            {
                                continue;
                            }
                            DrawRichTextBoxData(mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex], i);
                            foundIndex = i;
                            foundMessage = true;
                            break;
                        }
                    }

                    if (!foundMessage)
                    {
                        for (int i = 0; i < disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count; i++)
                        {
                            length = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[i].Length;
                            text = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[i];
                            if (text.StartsWith(address))
                            {
                                DrawRichTextBoxData(mipsDisassemblerJoinedControlsList[tabControlDisassembles.SelectedIndex], i);
                                foundIndex = i;
                                foundMessage = true;
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                Module.LockWindowUpdate(IntPtr.Zero);
            }
        }

        /// <summary>
        /// Saves the current tab's names and comments as XML, not its listing. Each image is
        /// written with its file name, start address, size and offsetInInstructions but no bytes,
        /// together with the instruction set's name, and only instructions that have a name or
        /// comment are listed, each under its address in eight hex digits. Opening the file reads
        /// the images again from those names.
        /// </summary>
        private void saveDisassemblyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tabControlDisassembles.SelectedIndex == -1)
            {
                return;
            }

            DisassemblyContents disassemblyContents = disassemblyContentsArray[tabControlDisassembles.SelectedIndex];

            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.Filter = "Disassembly XML files (*.xml)|*.xml";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.FileName = "disassembly.xml";
            saveFileDialog.RestoreDirectory = true;

            if (saveFileDialog.ShowDialog() == DialogResult.OK && saveFileDialog.FileName != "" && saveFileDialog.FileName != null)
            {
                DisassembleSerialized disassembleSerialized = new DisassembleSerialized();
                disassembleSerialized.binaryData = new List<DisassembledFileDetails>(2);
                for (int i = 0; i < disassemblyContents.binaryData.Count; i++)
                {
                    disassembleSerialized.binaryData.Add(new DisassembledFileDetails(disassemblyContents.binaryData[i].filename,
                        disassemblyContents.binaryData[i].startAddress, disassemblyContents.binaryData[i].binarySize, null));
                    disassembleSerialized.binaryData[i].offsetInInstructions = disassemblyContents.binaryData[i].offsetInInstructions;
                }
                disassembleSerialized.disassemblyType = disassemblyContents.instructionSet.InstructionSetName;

                disassembleSerialized.instructions = new List<InstructionSerialized>(disassemblyContents.instructions.Length);
                for (int i = 0; i < disassemblyContents.instructions.Length; i++)
                {
                    // An instruction is written when it has a non-empty name or at least one
                    // comment, so an instruction with a single empty comment is saved too.
                    if ((disassemblyContents.instructions[i].Name != null && disassemblyContents.instructions[i].Name != "") ||
                        (disassemblyContents.instructions[i].Comment != null && disassemblyContents.instructions[i].Comment.Count > 0))
                    {
                        InstructionSerialized instructionSerialized = new InstructionSerialized();
                        uint x = disassemblyContents.instructions[i].Address;
                        instructionSerialized.address = x.ToString("X8");
                        instructionSerialized.name = disassemblyContents.instructions[i].Name;
                        if (disassemblyContents.instructions[i].Comment == null)
                        {
                            instructionSerialized.comments = null;
                        }
                        else
                        {
                            instructionSerialized.comments = new List<string>(disassemblyContents.instructions[i].Comment.Count);
                            for (int j = 0; j < disassemblyContents.instructions[i].Comment.Count; j++)
                            {
                                // Line breaks are stripped so each stored comment stays on one
                                // row.
                                instructionSerialized.comments.Add(disassemblyContents.instructions[i].Comment[j].Replace("\r\n", "").Replace("\n", ""));
                            }
                        }

                        disassembleSerialized.instructions.Add(instructionSerialized);
                    }
                }

                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(DisassembleSerialized));
                    Stream stream = new FileStream(saveFileDialog.FileName, FileMode.Create);
                    // An XmlTextWriter writing UTF-8 to a file that FileMode.Create creates or
                    // truncates; closing the writer closes the stream.
                    XmlWriter xmlWriter = new XmlTextWriter(stream, Encoding.UTF8);
                    serializer.Serialize(xmlWriter, disassembleSerialized);
                    xmlWriter.Close();
                }
                catch (Exception ex)
                {
                    // XmlSerializer reports errors as an InvalidOperationException that holds the
                    // cause; the inner exception is shown when present.
                    MessageBox.Show((ex.InnerException ?? ex).ToString());
                }
            }
        }

        /// <summary>
        /// Restores a saved disassembly. The XML is read, each image is read again from its saved
        /// file name, the processor is found by the saved instruction set name in the
        /// configuration, and the images are disassembled again under a progress dialog. After OK,
        /// the saved names and comments are put back on the matching instructions and a tab is
        /// added. Steps that fail show a message and return before a tab is added.
        /// </summary>
        private void openDisassemblyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Stream stream = null;
            DisassembleSerialized disassembleSerialized;
            DisassemblyContents disassemblyContents;
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Filter = "Disassembly XML files (*.xml)|*.xml";
            openFileDialog.FilterIndex = 1;
            openFileDialog.FileName = "disassembly.xml";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;

            if (openFileDialog.ShowDialog() == DialogResult.OK && openFileDialog.FileName != "" && openFileDialog.FileName != null)
            {
                try
                {
                    stream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read);
                    XmlSerializer serializer = new XmlSerializer(typeof(DisassembleSerialized));
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    // DTDs are refused and no resolver is set, so the reader does not fetch
                    // external resources named in the file.
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    readerSettings.XmlResolver = null;
                    XmlReader xmlReader = XmlReader.Create(stream, readerSettings);
                    disassembleSerialized = (DisassembleSerialized)serializer.Deserialize(xmlReader);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error deserializing " + ex.ToString());
                    return;
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }

                List<DisassembledFileDetails> operationsToDo = new List<DisassembledFileDetails>();

                // Each image is read again from disk and its size now comes from the file, not
                // from the saved size; InitializeBinary also refuses a file that is already open
                // in a tab.
                for (int i = 0; i < disassembleSerialized.binaryData.Count; i++)
                {
                    byte[] binary = null;
                    int binaryLength = 0;
                    if (!InitializeBinary(disassembleSerialized.binaryData[i].filename, ref binary, ref binaryLength))
                    {
                        return;
                    }
                    operationsToDo.Add(new DisassembledFileDetails(disassembleSerialized.binaryData[i].filename,
                        disassembleSerialized.binaryData[i].startAddress, (uint)binaryLength, binary));
                }


                disassembler.processorRow processor = null;
               
                    // Searches the configuration tabs in order and stops at the first processor
                    // row whose name equals the saved disassemblyType; it stays null when none
                    // matches.
                    for (int i = 0; null == processor && i < configFile.tab.Count; i++)
                    {
                        disassembler.processorRow[] processors = configFile.tab[i].GetprocessorRows();
                        for (int j = 0; j < processors.Length; j++)
                        {
                            disassembler.processorRow row = processors[j];
                            if (row.name == disassembleSerialized.disassemblyType)
                            {
                                processor = row;
                                break;
                            }
                        }
                    }

                    if (null == processor)
                    {
                        MessageBox.Show("Error cannot find processor " + disassembleSerialized.disassemblyType);
                        return;
                    }

                    // Starts the instruction set from that row's DLL and class, as a new
                    // disassembly does.
                    IInstructionSet instructionSet = DisassemblerSharedFunctions.ActivateInstructionSet(processor.DLL, processor._class);
                    if (null == instructionSet)
                    {
                        System.Windows.Forms.MessageBox.Show("Error starting processor ");
                        return;
                    }

                    disassemblyContents = new DisassemblyContents();
                    disassemblyContents.SetDisassemblyVariables(instructionSet, operationsToDo, false);

                    ProgressBarDlg progressBarDlg = new ProgressBarDlg(disassemblyContents.Disassemble,
                        disassemblyContents.GetProgress);

                    if (progressBarDlg.ShowDialog() == DialogResult.OK)
                    {
                        // Saved names and comments are applied to the new instructions before
                        // AddTab generates the listing, so they appear in the first drawing.
                        if (disassembleSerialized.instructions != null && disassembleSerialized.instructions.Count > 0)
                        {
                            for (int i = 0; i < disassembleSerialized.instructions.Count; i++)
                            {
                                int j;
                                // GetInstruction returns null for a saved address outside the
                                // reloaded images, as when an image has shrunk; it is skipped.
                                uint address = uint.Parse(disassembleSerialized.instructions[i].address, System.Globalization.NumberStyles.HexNumber);
                                IInstruction instructionSet2 = GetInstruction(disassemblyContents, address);
                                if (null == instructionSet2)
                                {
                                    continue;
                                }
                                if (disassembleSerialized.instructions[i].comments == null)
                                {
                                    instructionSet2.Comment = null;
                                }
                                else
                                {
                                    instructionSet2.Comment = new List<string>();
                                    for (j = 0; j < disassembleSerialized.instructions[i].comments.Count; j++)
                                    {
                                        instructionSet2.Comment.Add(disassembleSerialized.instructions[i].comments[j].Replace("\r\n", "").Replace("\n", ""));
                                    }
                                }

                                // The name is applied as saved, including null for an instruction
                                // saved with comments only.
                                instructionSet2.Name = disassembleSerialized.instructions[i].name;
                            }
                        }

                        // Only reached when the progress dialog returns OK; otherwise the contents
                        // are dropped.
                        AddTab(disassemblyContents);
                    }
                
                
            }
        }

        /// <summary>
        /// Shows the selected tab's subroutine, label and find-all panels and hides those of the
        /// other tabs. The three panel lists share their indexes with the tabs, so one loop serves
        /// all three.
        /// </summary>
        private void SwitchTabs()
        {
            if (tabControlDisassembles.SelectedIndex != -1)
            {
                // Mono raises SelectedIndexChanged while a tab page is added, before its lists are.
                for (int i = 0; i < mipsDisassemblerSubroutineControlsList.Count; i++)
                {
                    if (i == tabControlDisassembles.SelectedIndex)
                    {
                        mipsDisassemblerSubroutineControlsList[i].Visible = true;
                        mipsDisassemblerLabelControlsList[i].Visible = true;
                        mipsDisassemblerFindAllControlsList[i].Visible = true;
                    }
                    else
                    {
                        mipsDisassemblerSubroutineControlsList[i].Visible = false;
                        mipsDisassemblerLabelControlsList[i].Visible = false;
                        mipsDisassemblerFindAllControlsList[i].Visible = false;
                    }
                }
            }
        }

        private void tabControlDisassembles_SelectedIndexChanged(object sender, EventArgs e)
        {
            SwitchTabs();
        }

        /// <summary>
        /// Jumps to the address the right click stored in the item's Tag as a uint: an
        /// instruction's target, an exit, or a subroutine end.
        /// </summary>
        private void gotoAddressToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            MIPSDisassemblerControlsControl mipsDisassemblerControl = (MIPSDisassemblerControlsControl)toolStripMenuItem.GetCurrentParent().Tag;
            uint location = (uint)toolStripMenuItem.Tag;
            try
            {
                GoToAddress(mipsDisassemblerControl, location.ToString("X8"), null);
            }
            finally
            {
                Module.LockWindowUpdate(IntPtr.Zero);
            }
        }

        /// <summary>
        /// Cut is offered only for comment text. The row is committed here because a menu click
        /// raises no KeyUp.
        /// </summary>
        private void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MIPSDisassemblerControlsControl mipsDisassemblerControl;

            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            mipsDisassemblerControl = (MIPSDisassemblerControlsControl)toolStripMenuItem.GetCurrentParent().Tag;

            mipsDisassemblerControl.Cut();
            CommitCommentRow(mipsDisassemblerControl, false);
        }

        /// <summary>
        /// Copy leaves the text unchanged, so nothing needs committing.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MIPSDisassemblerControlsControl mipsDisassemblerControl;

            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            mipsDisassemblerControl = (MIPSDisassemblerControlsControl)toolStripMenuItem.GetCurrentParent().Tag;

            mipsDisassemblerControl.Copy();
        }

        /// <summary>
        /// Pastes clipboard text with line breaks removed, so the comment stays on one row, then
        /// commits the row because a menu click raises no KeyUp.
        /// </summary>
        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MIPSDisassemblerControlsControl mipsDisassemblerControl;

            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            mipsDisassemblerControl = (MIPSDisassemblerControlsControl)toolStripMenuItem.GetCurrentParent().Tag;

            if (Clipboard.ContainsText())
            {
                IDataObject iData = Clipboard.GetDataObject();
                if (iData.GetDataPresent(DataFormats.Text))
                {
                    String text = Clipboard.GetData(DataFormats.Text).ToString().Replace("\r\n", "").Replace("\n", "").Replace("\r", "");

                    if (mipsDisassemblerControl.SelectionStart != -1)
                    {
                        mipsDisassemblerControl.SelectedText = text;
                        CommitCommentRow(mipsDisassemblerControl, false);
                    }
                }
            }
        }

        /// <summary>
        /// A scroll-bar drag or click redraws from the new value; DrawRichTextBoxData also stores
        /// that value in Value.
        /// </summary>
        void vScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            VScrollBar vscrollbar = (VScrollBar)sender;
            MIPSDisassemblerJoinedControl mipsDisassemblerJoinedControl = (MIPSDisassemblerJoinedControl)vscrollbar.Tag;

            DrawRichTextBoxData(mipsDisassemblerJoinedControl, e.NewValue);
        }

        /// <summary>
        /// Refills the box with up to numberLines rows of setOfLines starting at offset, and
        /// colours them. When fewer rows remain the window is pulled back so the box stays full:
        /// with 100 rows, numberLines 20 and offset 90, rows 80 to 99 are shown and the scroll
        /// value becomes 80; with only 10 rows the window starts at 0. The scroll value ends equal
        /// to the first row shown.
        /// </summary>
        private void DrawRichTextBoxData(MIPSDisassemblerJoinedControl mipsDisassemblerJoinedControl, int offset)
        {
            mipsDisassemblerJoinedControl.vScrollBar.Value = offset;

            int numDisassemblyLines = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines.Count;

            Module.LockWindowUpdate(mipsDisassemblerJoinedControl.mipsDisassemblerControls.Handle);

            int currentLine = mipsDisassemblerJoinedControl.vScrollBar.Value;
            // The box's own scroll bars are switched off here; scrolling goes through vScrollBar
            // and redraws.
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.Text = "";
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.ScrollBars = RichTextBoxScrollBars.None;

            int[] stops = new int[] {sizeChars.Width * 9, sizeChars.Width * 9 * 2, sizeChars.Width * 9 * 4};
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.SelectionTabs = stops;

            // The end of the window; when it passes the row count, the start is moved back by the
            // same amount, but not below 0.
            int endLine = offset + numberLines;
            if (endLine > numDisassemblyLines)
            {
                endLine = numDisassemblyLines;
                offset = endLine - numberLines;
                if (offset < 0)
                {
                    offset = 0;
                }

                mipsDisassemblerJoinedControl.vScrollBar.Value = offset;
            }

            for (int i = offset; i < endLine; i++)
            {
                if (i != endLine - 1)
                {
                    mipsDisassemblerJoinedControl.mipsDisassemblerControls.AppendText(disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[i]);
                }
                else
                {
                    // The last row is added without its CRLF, so the box ends on text instead of
                    // an empty line and holds exactly the rows shown.
                    mipsDisassemblerJoinedControl.mipsDisassemblerControls.AppendText(disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines[i].Replace("\r\n", ""));
                }
            }

            // The instruction set returns coloured intervals as offsets into the box text; each
            // interval is selected through EM_SETSEL with its start and end index and then given
            // its colour.
            List<IColorIndexes> intervals = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].instructionSet.Colorize(mipsDisassemblerJoinedControl.mipsDisassemblerControls.Text);
            for (int i = 0; i < intervals.Count; i++)
            {
                Module.SendMessage(mipsDisassemblerJoinedControl.mipsDisassemblerControls.Handle, EM_SETSEL, 
                    intervals[i].Offset, intervals[i].Offset + intervals[i].Length);
                Color color = (Color)intervals[i].ColorValue;
                mipsDisassemblerJoinedControl.mipsDisassemblerControls.SelectionColor = color;
            }

            if (endLine == numDisassemblyLines)
            {
                mipsDisassemblerJoinedControl.mipsDisassemblerControls.Select(endLine - 1, 0);
            }
            else
            {
                mipsDisassemblerJoinedControl.mipsDisassemblerControls.Select(0, 0);
            }
            mipsDisassemblerJoinedControl.mipsDisassemblerControls.ScrollToCaret();

            Module.LockWindowUpdate(IntPtr.Zero);
        }

        /// <summary>
        /// Closes the selected tab; with no tab open nothing happens.
        /// </summary>
        private void closeDisassemblyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tabControlDisassembles.SelectedIndex == -1)
            {
                return;
            }
            
            RemoveTab(tabControlDisassembles.SelectedIndex);
        }

        /// <summary>
        /// Writes the selected tab's full listing, every row of setOfLines including '.' markers
        /// and comment rows, to a text file; each row already ends in CRLF.
        /// </summary>
        private void exportDisassemblyTotxtToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tabControlDisassembles.SelectedIndex == -1)
            {
                return;
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.Filter = "Disassembly Text files (*.txt)|*.txt";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.FileName = "disassembly.txt";
            saveFileDialog.RestoreDirectory = true;

            if (saveFileDialog.ShowDialog() == DialogResult.OK && saveFileDialog.FileName != "" && saveFileDialog.FileName != null)
            {
                StreamWriter streamWriter = new StreamWriter(saveFileDialog.FileName);
                List<string> array = disassemblyContentsArray[tabControlDisassembles.SelectedIndex].setOfLines;
                for (int i = 0; i < array.Count; i++)
                {
                    streamWriter.Write(array[i]);
                }
                streamWriter.Close();
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Closing the main window ends the program along with its open tabs.
            this.Close();
        }
    }
}
