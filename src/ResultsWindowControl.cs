/*
 * A user control holding a tab control docked to fill it, with two placeholder tabs and no
 * behavior beyond layout and disposal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MIPSDisassembler
{
    public class ResultsWindowControl : UserControl
    {
        private TabControl tabControlResults;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private System.ComponentModel.Container components;

        /// <summary>
        /// If InitializeComponent throws, the finally disposes the partly built control before the
        /// exception propagates.
        /// </summary>
        public ResultsWindowControl()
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

        /// <summary>
        /// Components are disposed first, and the finally makes base disposal run even if that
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
            this.tabControlResults = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            this.tabControlResults.SuspendLayout();
            this.SuspendLayout();
            this.tabControlResults.Controls.Add(this.tabPage1);
            this.tabControlResults.Controls.Add(this.tabPage2);
            this.tabControlResults.Dock = DockStyle.Fill;
            this.tabControlResults.Location = new Point(0, 0);
            this.tabControlResults.Name = "tabControlResults";
            this.tabControlResults.SelectedIndex = 0;
            this.tabControlResults.Size = new Size(416, 318);
            this.tabControlResults.TabIndex = 0;
            this.tabPage1.Location = new Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(408, 289);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            this.tabPage2.Location = new Point(4, 25);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(3);
            this.tabPage2.Size = new Size(192, 71);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            this.AutoScaleDimensions = new SizeF(8f, 16f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tabControlResults);
            this.Name = "ResultsWindowControl";
            this.Size = new Size(416, 318);
            this.tabControlResults.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
