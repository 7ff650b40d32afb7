/*
 * Builds a small modal form whose OK and Cancel buttons set DialogResult and answer to Enter and
 * Escape. The form itself neither parses nor checks the address text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MIPSDisassembler
{
    /// <summary>
    /// Asks for a hex address to go to. The caller reads textBoxAddress after ShowDialog returns
    /// OK.
    /// </summary>
    public class GotoAddressDlg : Form
    {
        private Label labelAddress;
        public TextBox textBoxAddress;
        private Button buttonOK;
        private Button buttonCancel;

        public GotoAddressDlg()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelAddress = new Label();
            this.textBoxAddress = new TextBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.labelAddress.AutoSize = true;
            this.labelAddress.Location = new Point(22, 19);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.TabIndex = 0;
            this.labelAddress.Text = "Address:";
            this.textBoxAddress.Location = new Point(108, 16);
            this.textBoxAddress.Name = "textBoxAddress";
            this.textBoxAddress.Size = new Size(181, 22);
            this.textBoxAddress.TabIndex = 1;
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(52, 60);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(102, 28);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(160, 60);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(102, 28);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleDimensions = new SizeF(8f, 16f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(320, 100);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxAddress);
            this.Controls.Add(this.labelAddress);
            this.Name = "GotoAddressDlg";
            this.Text = "Goto Address";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
