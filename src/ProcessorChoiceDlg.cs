/*
 * Lets the user pick a processor from configuration data and enter hex start addresses. LoadTabs
 * creates one tab per configFile.tab entry, and each tab switch refills the list with that tab's
 * processor names in GetprocessorRows order. The OK handler maps the selected list index back into
 * the same row array and parses the addresses. On any invalid input it keeps the dialog open;
 * callers read the three properties after an OK result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MIPSDisassembler
{
    public class ProcessorChoiceDlg : Form
    {
        /// <summary>
        /// Its tab collection drives the tabs, and each tab page index equals its index in this
        /// collection.
        /// </summary>
        private disassembler configFile;
        private SplitContainer splitContainerListviewAddress;
        private TextBox textBoxStartAddress;
        private Label labelStartingAddress;
        /// <summary>
        /// Written only by buttonOK_Click, once a processor row has been chosen.
        /// </summary>
        private disassembler.processorRow processorReturnRow;
        public CheckBox checkBoxTLB;
        private TextBox textBoxTLBAddress;
        /// <summary>
        /// Hold the parsed addresses. The TLB one keeps its previous value, initially 0, when the
        /// TLB box is unchecked.
        /// </summary>
        private uint processorReturnStartAddress;
        private uint processorReturnStartAddressTLB;
        private TabControl tabControlProcessorChoice;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private ListView listViewProcessorChoice;
        private SplitContainer splitContainerProcessorChoice;
        private Button buttonCancel;
        private Button buttonOK;
        private System.ComponentModel.Container components;

        public ProcessorChoiceDlg(disassembler configFile)
        {
            // configFile must be set before LoadTabs reads it; on failure the partly built form is
            // disposed.
            bool flag = false;
            try
            {
                this.configFile = configFile;
                this.InitializeComponent();
                this.LoadTabs();
                flag = true;
            }
            finally
            {
                if (!flag)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Components are disposed first, then the base form in a finally so it runs even if that
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        private void DisposeComponents()
        {
            if (this.components != null)
                this.components.Dispose();
        }

        private void InitializeComponent()
        {
            this.tabControlProcessorChoice = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            this.listViewProcessorChoice = new ListView();
            this.splitContainerProcessorChoice = new SplitContainer();
            this.splitContainerListviewAddress = new SplitContainer();
            this.textBoxTLBAddress = new TextBox();
            this.checkBoxTLB = new CheckBox();
            this.textBoxStartAddress = new TextBox();
            this.labelStartingAddress = new Label();
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.tabControlProcessorChoice.SuspendLayout();
            this.splitContainerProcessorChoice.Panel1.SuspendLayout();
            this.splitContainerProcessorChoice.Panel2.SuspendLayout();
            this.splitContainerProcessorChoice.SuspendLayout();
            this.splitContainerListviewAddress.Panel1.SuspendLayout();
            this.splitContainerListviewAddress.Panel2.SuspendLayout();
            this.splitContainerListviewAddress.SuspendLayout();
            this.SuspendLayout();
            this.tabControlProcessorChoice.Controls.Add(this.tabPage1);
            this.tabControlProcessorChoice.Controls.Add(this.tabPage2);
            this.tabControlProcessorChoice.Dock = DockStyle.Top;
            this.tabControlProcessorChoice.Location = new Point(0, 0);
            this.tabControlProcessorChoice.Name = "tabControlProcessorChoice";
            this.tabControlProcessorChoice.SelectedIndex = 0;
            this.tabControlProcessorChoice.Size = new Size(478, 24);
            this.tabControlProcessorChoice.TabIndex = 0;
            this.tabControlProcessorChoice.SelectedIndexChanged += new System.EventHandler(this.tabControlProcessorChoice_SelectedIndexChanged);
            this.tabPage1.Location = new Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(470, 0);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            this.tabPage2.Location = new Point(4, 25);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(3);
            this.tabPage2.Size = new Size(470, 0);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            this.listViewProcessorChoice.Dock = DockStyle.Fill;
            this.listViewProcessorChoice.FullRowSelect = true;
            this.listViewProcessorChoice.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.listViewProcessorChoice.HideSelection = false;
            this.listViewProcessorChoice.Location = new Point(0, 0);
            this.listViewProcessorChoice.MultiSelect = false;
            this.listViewProcessorChoice.Name = "listViewProcessorChoice";
            this.listViewProcessorChoice.Size = new Size(478, 256);
            this.listViewProcessorChoice.TabIndex = 1;
            this.listViewProcessorChoice.UseCompatibleStateImageBehavior = false;
            this.splitContainerProcessorChoice.Dock = DockStyle.Fill;
            this.splitContainerProcessorChoice.Location = new Point(0, 24);
            this.splitContainerProcessorChoice.Name = "splitContainerProcessorChoice";
            this.splitContainerProcessorChoice.Orientation = Orientation.Horizontal;
            this.splitContainerProcessorChoice.Panel1.Controls.Add(this.splitContainerListviewAddress);
            this.splitContainerProcessorChoice.Panel2.Controls.Add(this.buttonCancel);
            this.splitContainerProcessorChoice.Panel2.Controls.Add(this.buttonOK);
            this.splitContainerProcessorChoice.Size = new Size(478, 337);
            this.splitContainerProcessorChoice.SplitterDistance = 300;
            this.splitContainerProcessorChoice.TabIndex = 2;
            this.splitContainerListviewAddress.Dock = DockStyle.Fill;
            this.splitContainerListviewAddress.Location = new Point(0, 0);
            this.splitContainerListviewAddress.Name = "splitContainerListviewAddress";
            this.splitContainerListviewAddress.Orientation = Orientation.Horizontal;
            this.splitContainerListviewAddress.Panel1.Controls.Add(this.listViewProcessorChoice);
            this.splitContainerListviewAddress.Panel2.Controls.Add(this.textBoxTLBAddress);
            this.splitContainerListviewAddress.Panel2.Controls.Add(this.checkBoxTLB);
            this.splitContainerListviewAddress.Panel2.Controls.Add(this.textBoxStartAddress);
            this.splitContainerListviewAddress.Panel2.Controls.Add(this.labelStartingAddress);
            this.splitContainerListviewAddress.Size = new Size(478, 300);
            this.splitContainerListviewAddress.SplitterDistance = 256;
            this.splitContainerListviewAddress.TabIndex = 2;
            this.textBoxTLBAddress.Location = new Point(324, 4);
            this.textBoxTLBAddress.Name = "textBoxTLBAddress";
            this.textBoxTLBAddress.Size = new Size(138, 22);
            this.textBoxTLBAddress.TabIndex = 3;
            this.textBoxTLBAddress.Text = "7F000000";
            this.checkBoxTLB.AutoSize = true;
            this.checkBoxTLB.Location = new Point(262, 4);
            this.checkBoxTLB.Name = "checkBoxTLB";
            this.checkBoxTLB.Size = new Size(56, 21);
            this.checkBoxTLB.TabIndex = 2;
            this.checkBoxTLB.Text = "TLB";
            this.checkBoxTLB.UseVisualStyleBackColor = true;
            this.checkBoxTLB.CheckedChanged += new System.EventHandler(this.checkBoxTLB_CheckedChanged);
            this.textBoxStartAddress.Location = new Point(117, 5);
            this.textBoxStartAddress.Name = "textBoxStartAddress";
            this.textBoxStartAddress.Size = new Size(138, 22);
            this.textBoxStartAddress.TabIndex = 1;
            this.textBoxStartAddress.Text = "80000000";
            this.labelStartingAddress.AutoSize = true;
            this.labelStartingAddress.Location = new Point(12, 6);
            this.labelStartingAddress.Name = "labelStartingAddress";
            this.labelStartingAddress.Size = new Size(98, 17);
            this.labelStartingAddress.TabIndex = 0;
            this.labelStartingAddress.Text = "Start Address:";
            this.labelStartingAddress.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(198, 6);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(108, 28);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonOK.Location = new Point(84, 6);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(108, 28);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(8f, 16f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(478, 361);
            this.Controls.Add(this.splitContainerProcessorChoice);
            this.Controls.Add(this.tabControlProcessorChoice);
            this.Name = "ProcessorChoiceDlg";
            this.Text = "Processor";
            this.tabControlProcessorChoice.ResumeLayout(false);
            this.splitContainerProcessorChoice.Panel1.ResumeLayout(false);
            this.splitContainerProcessorChoice.Panel2.ResumeLayout(false);
            this.splitContainerProcessorChoice.ResumeLayout(false);
            this.splitContainerListviewAddress.Panel1.ResumeLayout(false);
            this.splitContainerListviewAddress.Panel2.ResumeLayout(false);
            this.splitContainerListviewAddress.Panel2.PerformLayout();
            this.splitContainerListviewAddress.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void SelectedTabChanged()
        {
            // ListView.Clear removes columns as well as items.
            this.listViewProcessorChoice.Clear();
            // An index of -1 means no tab is selected, and the list is left empty.
            if (this.tabControlProcessorChoice.SelectedIndex != -1)
            {
                disassembler.processorRow[] processorRowArray = this.configFile.tab[this.tabControlProcessorChoice.SelectedIndex].GetprocessorRows();
                for (int i = 0; i < processorRowArray.Length; i++)
                {
                    disassembler.processorRow processorRow = processorRowArray[i];
                    this.listViewProcessorChoice.Items.Add(processorRow.name);
                }
                // Selecting the first item lets OK succeed without a click; an empty tab leaves no
                // selection.
                if (this.listViewProcessorChoice.Items.Count > 0)
                    this.listViewProcessorChoice.Items[0].Selected = true;
            }
        }

        private void tabControlProcessorChoice_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SelectedTabChanged();
        }

        private void LoadTabs()
        {
            // Tabs are added in configFile.tab order so SelectedIndex can index that collection
            // directly.
            this.tabControlProcessorChoice.TabPages.Clear();
            for (int i = 0; i < this.configFile.tab.Count; i++)
            {
                this.tabControlProcessorChoice.TabPages.Add(this.configFile.tab[i].name);
            }
            this.tabControlProcessorChoice.SelectedIndex = 0;
            // The explicit call fills the list even when setting the index raises no
            // SelectedIndexChanged event.
            this.SelectedTabChanged();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (this.tabControlProcessorChoice.SelectedIndex != -1)
            {
                int index;
                disassembler.tabRow tabRow = this.configFile.tab[this.tabControlProcessorChoice.SelectedIndex];
                // Setting DialogResult to None keeps the dialog open so the user can correct the
                // choice.
                if (this.listViewProcessorChoice.Items.Count == 0 || this.listViewProcessorChoice.SelectedItems.Count == 0)
                {
                    MessageBox.Show("No processor selected");
                    this.DialogResult = DialogResult.None;
                }
                else
                {
                    // List item positions match GetprocessorRows order, so this index selects the
                    // matching row.
                    index = this.listViewProcessorChoice.SelectedItems[0].Index;
                    this.processorReturnRow = tabRow.GetprocessorRows()[index];
                    if (this.textBoxStartAddress.Text != null)
                    {
                        try
                        {
                            // HexNumber parsing into int reads 8 digits as two's complement:
                            // "80000000" gives -2147483648, and the cast to uint yields
                            // 0x80000000. Empty or non-hex text, or more than 8 digits, throws and
                            // is reported.
                            this.processorReturnStartAddress = (uint)int.Parse(this.textBoxStartAddress.Text, System.Globalization.NumberStyles.HexNumber);
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("Invalid start address, must be hex");
                            this.DialogResult = DialogResult.None;
                            return;
                        }
                    }
                    // The TLB address is parsed only while the box is checked.
                    if (this.checkBoxTLB.Checked && this.textBoxTLBAddress.Text != null)
                    {
                        try
                        {
                            this.processorReturnStartAddressTLB = (uint)int.Parse(this.textBoxTLBAddress.Text, System.Globalization.NumberStyles.HexNumber);
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("Invalid tlb address, must be hex");
                            this.DialogResult = DialogResult.None;
                            return;
                        }
                    }
                    // The OK button has no DialogResult of its own, so this assignment is what
                    // closes the dialog with OK.
                    this.DialogResult = DialogResult.OK;
                }
            }
        }

        public disassembler.processorRow ProcessorReturnRow
        {
            get
            {
                return this.processorReturnRow;
            }
        }

        public uint ProcessorReturnStartAddress
        {
            get
            {
                return this.processorReturnStartAddress;
            }
        }

        public uint ProcessorReturnStartAddressTlb
        {
            get
            {
                return this.processorReturnStartAddressTLB;
            }
        }

        /// <summary>
        /// Enables the TLB address box only while TLB is checked.
        /// </summary>
        private void checkBoxTLB_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            if (checkBox.Checked)
            {
                this.textBoxTLBAddress.Enabled = true;
            }
            else
            {
                this.textBoxTLBAddress.Enabled = false;
            }
        }
    }
}
