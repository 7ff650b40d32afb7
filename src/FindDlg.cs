/*
 * Lays out a fixed-position find form. OK and Cancel close it through their DialogResult values,
 * and Enter and Escape press them through AcceptButton and CancelButton. Down starts checked, so a
 * search runs downward unless Up is chosen.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MIPSDisassembler
{
    /// <summary>
    /// Asks for the text to find and how: all at once, up or down, matching case, whole words.
    /// The caller reads the public controls after ShowDialog returns OK.
    /// </summary>
    public class FindDlg : Form
    {
        private Label labelFind;
        public TextBox textBoxFind;
        public CheckBox checkBoxFindAll;
        public RadioButton radioButtonUp;
        /// <summary>
        /// Private because a downward search is simply the case where radioButtonUp is not checked.
        /// </summary>
        private RadioButton radioButtonDown;
        public CheckBox checkBoxMatchCase;
        public CheckBox checkBoxMatchWholeWordsOnly;
        private Button buttonOK;
        private Button buttonCancel;

        public FindDlg()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelFind = new Label();
            this.textBoxFind = new TextBox();
            this.checkBoxFindAll = new CheckBox();
            this.radioButtonUp = new RadioButton();
            this.radioButtonDown = new RadioButton();
            this.checkBoxMatchCase = new CheckBox();
            this.checkBoxMatchWholeWordsOnly = new CheckBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.labelFind.AutoSize = true;
            this.labelFind.Location = new Point(12, 15);
            this.labelFind.Name = "labelFind";
            this.labelFind.TabIndex = 0;
            this.labelFind.Text = "Find what:";
            this.textBoxFind.Location = new Point(100, 12);
            this.textBoxFind.Name = "textBoxFind";
            this.textBoxFind.Size = new Size(260, 22);
            this.textBoxFind.TabIndex = 1;
            this.checkBoxMatchCase.AutoSize = true;
            this.checkBoxMatchCase.Location = new Point(15, 48);
            this.checkBoxMatchCase.Name = "checkBoxMatchCase";
            this.checkBoxMatchCase.TabIndex = 2;
            this.checkBoxMatchCase.Text = "Match case";
            this.checkBoxMatchWholeWordsOnly.AutoSize = true;
            this.checkBoxMatchWholeWordsOnly.Location = new Point(15, 74);
            this.checkBoxMatchWholeWordsOnly.Name = "checkBoxMatchWholeWordsOnly";
            this.checkBoxMatchWholeWordsOnly.TabIndex = 3;
            this.checkBoxMatchWholeWordsOnly.Text = "Match whole words only";
            this.checkBoxFindAll.AutoSize = true;
            this.checkBoxFindAll.Location = new Point(15, 100);
            this.checkBoxFindAll.Name = "checkBoxFindAll";
            this.checkBoxFindAll.TabIndex = 4;
            this.checkBoxFindAll.Text = "Find all";
            this.radioButtonUp.AutoSize = true;
            this.radioButtonUp.Location = new Point(230, 48);
            this.radioButtonUp.Name = "radioButtonUp";
            this.radioButtonUp.TabIndex = 5;
            this.radioButtonUp.Text = "Up";
            this.radioButtonDown.AutoSize = true;
            this.radioButtonDown.Checked = true;
            this.radioButtonDown.Location = new Point(290, 48);
            this.radioButtonDown.Name = "radioButtonDown";
            this.radioButtonDown.TabIndex = 6;
            this.radioButtonDown.TabStop = true;
            this.radioButtonDown.Text = "Down";
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(150, 130);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(102, 28);
            this.buttonOK.TabIndex = 7;
            this.buttonOK.Text = "OK";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(258, 130);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(102, 28);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new SizeF(8f, 16f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(375, 165);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.radioButtonDown);
            this.Controls.Add(this.radioButtonUp);
            this.Controls.Add(this.checkBoxFindAll);
            this.Controls.Add(this.checkBoxMatchWholeWordsOnly);
            this.Controls.Add(this.checkBoxMatchCase);
            this.Controls.Add(this.textBoxFind);
            this.Controls.Add(this.labelFind);
            this.Name = "FindDlg";
            this.Text = "Find";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
