/*
 * Builds a docked details list with Address and Line columns, full-row and single selection.
 * targets starts empty, and nothing in this control writes to it or to the list.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MIPSDisassembler
{
    /// <summary>
    /// Lists each row that Find all matched, with its address. targets holds the list's items
    /// by their 8-digit address.
    /// </summary>
    public class FindAllControl : UserControl
    {
        public ListView listView;
        public Dictionary<string, ListViewItem> targets = new Dictionary<string, ListViewItem>();

        public FindAllControl()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.listView = new ListView();
            this.SuspendLayout();
            this.listView.Dock = DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.HideSelection = false;
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.View = View.Details;
            this.listView.Columns.Add("Address", 120);
            this.listView.Columns.Add("Line", 400);
            this.Controls.Add(this.listView);
            this.Name = "FindAllControl";
            this.Size = new Size(494, 295);
            this.ResumeLayout(false);
        }
    }
}
