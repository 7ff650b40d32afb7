using System;
using System.Drawing;
using System.Windows.Forms;

namespace MIPSDisassembler
{
    /// <summary>
    /// Modal prompt for a single value. The label and text box are public so the caller can set the
    /// description and read textBoxValue after ShowDialog returns.
    /// </summary>
    public class InputDlg : Form
    {
        public Label labelDescription;
        public Label labelValue;
        public TextBox textBoxValue;
        private Button buttonOK;
        private Button buttonCancel;
        private System.ComponentModel.Container components;

        public InputDlg()
        {
            // The flag stays false if InitializeComponent throws, so the half-built form is
            // disposed before the exception leaves the constructor.
            bool flag = false;
            try
            {
                this.InitializeComponent();
                flag = true;
            }
            finally
            {
                if (!flag)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// The components container is released first. Base disposal still runs if that throws.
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
            if (this.components == null)
                return;
            System.IDisposable disposable = (System.IDisposable)this.components;
            if (disposable != null)
                disposable.Dispose();
        }

        private void InitializeComponent()
        {
            this.labelDescription = new Label();
            this.labelValue = new Label();
            this.textBoxValue = new TextBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.labelDescription.AutoSize = true;
            Size size;
            SizeF scaleDimensions;
            Size size2;
            Point point40;
            Size size40;
            Point point50;
            Size size51;
            Point p60;
            Size s70;
            Point p80;
            Size s90;
            Point point100 = new Point(22, 19);
            this.labelDescription.Location = point100;
            this.labelDescription.Name = "labelDescription";
            s90 = new Size(79, 17);
            this.labelDescription.Size = s90;
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "Description";
            this.labelValue.AutoSize = true;
            p80 = new Point(25, 54);
            this.labelValue.Location = p80;
            this.labelValue.Name = "labelValue";
            s70 = new Size(48, 17);
            this.labelValue.Size = s70;
            this.labelValue.TabIndex = 1;
            this.labelValue.Text = "Value:";
            p60 = new Point(108, 54);
            this.textBoxValue.Location = p60;
            this.textBoxValue.Name = "textBoxValue";
            size51 = new Size(181, 22);
            this.textBoxValue.Size = size51;
            this.textBoxValue.TabIndex = 2;
            this.buttonOK.DialogResult = DialogResult.OK;
            point50 = new Point(52, 97);
            this.buttonOK.Location = point50;
            this.buttonOK.Name = "buttonOK";
            size40 = new Size(102, 28);
            this.buttonOK.Size = size40;
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            point40 = new Point(160, 97);
            this.buttonCancel.Location = point40;
            this.buttonCancel.Name = "buttonCancel";
            size2 = new Size(102, 28);
            this.buttonCancel.Size = size2;
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.AcceptButton = (IButtonControl)this.buttonOK;
            scaleDimensions = new SizeF(8f, 16f);
            this.AutoScaleDimensions = scaleDimensions;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = (IButtonControl)this.buttonCancel;
            size = new Size(320, 141);
            this.ClientSize = size;
            this.Controls.Add((Control)this.buttonCancel);
            this.Controls.Add((Control)this.buttonOK);
            this.Controls.Add((Control)this.textBoxValue);
            this.Controls.Add((Control)this.labelValue);
            this.Controls.Add((Control)this.labelDescription);
            this.Name = "InputDlg";
            this.Text = "Input Dialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
