/*
 * Joins the listing's text box, docked to fill, with a scroll bar docked on its right; the form
 * reaches both through the public fields to page through the listing.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MIPSDisassembler
{
    /// <summary>
    /// A disassembly tab's view: the listing's text box and, on its right, the scroll bar that
    /// runs over the whole listing.
    /// </summary>
    public class MIPSDisassemblerJoinedControl : UserControl
    {
        public MIPSDisassemblerControlsControl mipsDisassemblerControls;
        public VScrollBar vScrollBar;

        public MIPSDisassemblerJoinedControl()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.mipsDisassemblerControls = new MIPSDisassemblerControlsControl();
            this.vScrollBar = new VScrollBar();
            this.SuspendLayout();
            this.mipsDisassemblerControls.Dock = DockStyle.Fill;
            this.mipsDisassemblerControls.Name = "mipsDisassemblerControls";
            this.mipsDisassemblerControls.TabIndex = 0;
            this.vScrollBar.Dock = DockStyle.Right;
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.TabIndex = 1;
            this.Controls.Add(this.mipsDisassemblerControls);
            this.Controls.Add(this.vScrollBar);
            this.Name = "MIPSDisassemblerJoinedControl";
            this.Size = new Size(998, 384);
            this.ResumeLayout(false);
        }
    }
}
