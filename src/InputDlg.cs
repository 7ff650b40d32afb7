/*
 * Shows a small modal prompt with a description, a value label and a text box. Callers set the
 * public labels, show the form, and read textBoxValue.Text when it returns OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MIPSDisassembler
{
    public class InputDlg : Form
    {
        public Label labelDescription;
        public Label labelValue;
        public TextBox textBoxValue;
        private Button buttonOK;
        private Button buttonCancel;
        private System.ComponentModel.Container components;

        /// <summary>
        /// If InitializeComponent throws, flag stays false and the finally disposes the half-built
        /// form before the exception propagates.
        /// </summary>
        public InputDlg()
        {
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

        /// <summary>
        /// Both buttons carry a DialogResult, so a click closes the form with OK or Cancel without
        /// handlers. AcceptButton and CancelButton map Enter and Escape to them.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDescription = new Label();
            this.labelValue = new Label();
            this.textBoxValue = new TextBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.labelDescription.AutoSize = true;
            this.labelDescription.Location = new Point(22, 19);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new Size(79, 17);
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "Description";
            this.labelValue.AutoSize = true;
            this.labelValue.Location = new Point(25, 54);
            this.labelValue.Name = "labelValue";
            this.labelValue.Size = new Size(48, 17);
            this.labelValue.TabIndex = 1;
            this.labelValue.Text = "Value:";
            this.textBoxValue.Location = new Point(108, 54);
            this.textBoxValue.Name = "textBoxValue";
            this.textBoxValue.Size = new Size(181, 22);
            this.textBoxValue.TabIndex = 2;
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(52, 97);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(102, 28);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(160, 97);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(102, 28);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(8f, 16f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(320, 141);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxValue);
            this.Controls.Add(this.labelValue);
            this.Controls.Add(this.labelDescription);
            this.Name = "InputDlg";
            this.Text = "Input Dialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
