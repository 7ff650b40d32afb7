using System;
using System.Drawing;
using System.Windows.Forms;

namespace MIPSDisassembler
{
    /// <summary>
    /// User control filled entirely by a docked tab control with two default pages.
    /// </summary>
    public class ResultsWindowControl : UserControl
    {
        private TabControl tabControlResults;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private System.ComponentModel.Container components;

        public ResultsWindowControl()
        {
            // If InitializeComponent throws, the partly built control is disposed before the
            // exception propagates.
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
        /// Frees the components container, then always runs base disposal.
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
            this.tabControlResults = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            this.tabControlResults.SuspendLayout();
            this.SuspendLayout();
            this.tabControlResults.Controls.Add((Control)this.tabPage1);
            this.tabControlResults.Controls.Add((Control)this.tabPage2);
            this.tabControlResults.Dock = DockStyle.Fill;
            Size size;
            SizeF scaleDimensions;
            Size size2;
            Padding p30;
            Point point40;
            Size size41;
            Padding p50;
            Point point60;
            Size size61;
            Point point70 = new Point(0, 0);
            this.tabControlResults.Location = point70;
            this.tabControlResults.Name = "tabControlResults";
            this.tabControlResults.SelectedIndex = 0;
            size61 = new Size(416, 318);
            this.tabControlResults.Size = size61;
            this.tabControlResults.TabIndex = 0;
            point60 = new Point(4, 25);
            this.tabPage1.Location = point60;
            this.tabPage1.Name = "tabPage1";
            p50 = new Padding(3);
            this.tabPage1.Padding = p50;
            size41 = new Size(408, 289);
            this.tabPage1.Size = size41;
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            point40 = new Point(4, 25);
            this.tabPage2.Location = point40;
            this.tabPage2.Name = "tabPage2";
            p30 = new Padding(3);
            this.tabPage2.Padding = p30;
            size2 = new Size(192, 71);
            this.tabPage2.Size = size2;
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            scaleDimensions = new SizeF(8f, 16f);
            this.AutoScaleDimensions = scaleDimensions;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add((Control)this.tabControlResults);
            this.Name = "ResultsWindowControl";
            size = new Size(416, 318);
            this.Size = size;
            this.tabControlResults.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
