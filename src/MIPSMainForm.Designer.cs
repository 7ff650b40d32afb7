namespace MIPSDisassembler
{
    partial class MIPSMainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newDisassemblyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveDisassemblyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openDisassemblyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportDisassemblyTotxtToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeDisassemblyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.tabControlDisassembles = new System.Windows.Forms.TabControl();
            this.splitContainerBottom = new System.Windows.Forms.SplitContainer();
            this.tabControlViews = new System.Windows.Forms.TabControl();
            this.tabPageSubRoutines = new System.Windows.Forms.TabPage();
            this.tabPageLabels = new System.Windows.Forms.TabPage();
            this.tabPageFindAll = new System.Windows.Forms.TabPage();
            this.contextMenuStripTabHeaderRightClick = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripRichTextBox = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gotoXREFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gotoAddressToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTipRichTextBox = new System.Windows.Forms.ToolTip(this.components);
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuMain.SuspendLayout();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.splitContainerBottom.Panel2.SuspendLayout();
            this.splitContainerBottom.SuspendLayout();
            this.tabControlViews.SuspendLayout();
            this.contextMenuStripTabHeaderRightClick.SuspendLayout();
            this.contextMenuStripRichTextBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuMain
            // 
            this.menuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuMain.Location = new System.Drawing.Point(0, 0);
            this.menuMain.Name = "menuMain";
            this.menuMain.Size = new System.Drawing.Size(1006, 28);
            this.menuMain.TabIndex = 0;
            this.menuMain.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newDisassemblyToolStripMenuItem,
            this.toolStripSeparator2,
            this.saveDisassemblyToolStripMenuItem,
            this.openDisassemblyToolStripMenuItem,
            this.toolStripSeparator3,
            this.exportDisassemblyTotxtToolStripMenuItem,
            this.closeDisassemblyToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(44, 24);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // newDisassemblyToolStripMenuItem
            // 
            this.newDisassemblyToolStripMenuItem.Name = "newDisassemblyToolStripMenuItem";
            this.newDisassemblyToolStripMenuItem.Size = new System.Drawing.Size(249, 24);
            this.newDisassemblyToolStripMenuItem.Text = "New Disassembly";
            this.newDisassemblyToolStripMenuItem.Click += new System.EventHandler(this.newDisassemblyToolStripMenuItem_Click);
            // 
            // saveDisassemblyToolStripMenuItem
            // 
            this.saveDisassemblyToolStripMenuItem.Name = "saveDisassemblyToolStripMenuItem";
            this.saveDisassemblyToolStripMenuItem.Size = new System.Drawing.Size(249, 24);
            this.saveDisassemblyToolStripMenuItem.Text = "Save Disassembly";
            this.saveDisassemblyToolStripMenuItem.Click += new System.EventHandler(this.saveDisassemblyToolStripMenuItem_Click);
            // 
            // openDisassemblyToolStripMenuItem
            // 
            this.openDisassemblyToolStripMenuItem.Name = "openDisassemblyToolStripMenuItem";
            this.openDisassemblyToolStripMenuItem.Size = new System.Drawing.Size(249, 24);
            this.openDisassemblyToolStripMenuItem.Text = "Open Disassembly";
            this.openDisassemblyToolStripMenuItem.Click += new System.EventHandler(this.openDisassemblyToolStripMenuItem_Click);
            // 
            // exportDisassemblyTotxtToolStripMenuItem
            // 
            this.exportDisassemblyTotxtToolStripMenuItem.Name = "exportDisassemblyTotxtToolStripMenuItem";
            this.exportDisassemblyTotxtToolStripMenuItem.Size = new System.Drawing.Size(249, 24);
            this.exportDisassemblyTotxtToolStripMenuItem.Text = "Export Disassembly to .txt";
            this.exportDisassemblyTotxtToolStripMenuItem.Click += new System.EventHandler(this.exportDisassemblyTotxtToolStripMenuItem_Click);
            // 
            // closeDisassemblyToolStripMenuItem
            // 
            this.closeDisassemblyToolStripMenuItem.Name = "closeDisassemblyToolStripMenuItem";
            this.closeDisassemblyToolStripMenuItem.Size = new System.Drawing.Size(249, 24);
            this.closeDisassemblyToolStripMenuItem.Text = "Close Disassembly";
            this.closeDisassemblyToolStripMenuItem.Click += new System.EventHandler(this.closeDisassemblyToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(249, 24);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 28);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.tabControlDisassembles);
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.splitContainerBottom);
            this.splitContainerMain.Size = new System.Drawing.Size(1006, 727);
            this.splitContainerMain.SplitterDistance = 399;
            this.splitContainerMain.TabIndex = 1;
            // 
            // tabControlDisassembles
            // 
            this.tabControlDisassembles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlDisassembles.Location = new System.Drawing.Point(0, 0);
            this.tabControlDisassembles.Name = "tabControlDisassembles";
            this.tabControlDisassembles.SelectedIndex = 0;
            this.tabControlDisassembles.Size = new System.Drawing.Size(1006, 399);
            this.tabControlDisassembles.TabIndex = 1;
            this.tabControlDisassembles.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tabControlDisassembles_MouseUp);
            this.tabControlDisassembles.SelectedIndexChanged += new System.EventHandler(this.tabControlDisassembles_SelectedIndexChanged);
            // 
            // splitContainerBottom
            // 
            this.splitContainerBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerBottom.Location = new System.Drawing.Point(0, 0);
            this.splitContainerBottom.Name = "splitContainerBottom";
            // 
            // splitContainerBottom.Panel2
            // 
            this.splitContainerBottom.Panel2.Controls.Add(this.tabControlViews);
            this.splitContainerBottom.Size = new System.Drawing.Size(1006, 324);
            this.splitContainerBottom.SplitterDistance = 500;
            this.splitContainerBottom.TabIndex = 0;
            // 
            // tabControlViews
            // 
            this.tabControlViews.Controls.Add(this.tabPageSubRoutines);
            this.tabControlViews.Controls.Add(this.tabPageLabels);
            this.tabControlViews.Controls.Add(this.tabPageFindAll);
            this.tabControlViews.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlViews.Location = new System.Drawing.Point(0, 0);
            this.tabControlViews.Name = "tabControlViews";
            this.tabControlViews.SelectedIndex = 0;
            this.tabControlViews.Size = new System.Drawing.Size(502, 324);
            this.tabControlViews.TabIndex = 0;
            // 
            // tabPageSubRoutines
            // 
            this.tabPageSubRoutines.Location = new System.Drawing.Point(4, 25);
            this.tabPageSubRoutines.Name = "tabPageSubRoutines";
            this.tabPageSubRoutines.Size = new System.Drawing.Size(494, 295);
            this.tabPageSubRoutines.TabIndex = 0;
            this.tabPageSubRoutines.Text = "Subroutines";
            this.tabPageSubRoutines.UseVisualStyleBackColor = true;
            // 
            // tabPageLabels
            // 
            this.tabPageLabels.Location = new System.Drawing.Point(4, 25);
            this.tabPageLabels.Name = "tabPageLabels";
            this.tabPageLabels.Size = new System.Drawing.Size(494, 295);
            this.tabPageLabels.TabIndex = 1;
            this.tabPageLabels.Text = "Labels";
            this.tabPageLabels.UseVisualStyleBackColor = true;
            // 
            // tabPageFindAll
            // 
            this.tabPageFindAll.Location = new System.Drawing.Point(4, 25);
            this.tabPageFindAll.Name = "tabPageFindAll";
            this.tabPageFindAll.Size = new System.Drawing.Size(494, 295);
            this.tabPageFindAll.TabIndex = 3;
            this.tabPageFindAll.Text = "Find All";
            this.tabPageFindAll.UseVisualStyleBackColor = true;
            // 
            // contextMenuStripTabHeaderRightClick
            // 
            this.contextMenuStripTabHeaderRightClick.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.closeToolStripMenuItem});
            this.contextMenuStripTabHeaderRightClick.Name = "contextMenuStripTabHeaderRightClick";
            this.contextMenuStripTabHeaderRightClick.Size = new System.Drawing.Size(144, 28);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(143, 24);
            this.closeToolStripMenuItem.Text = "Close Tab";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // contextMenuStripRichTextBox
            // 
            this.contextMenuStripRichTextBox.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.renameAddressToolStripMenuItem,
            this.gotoXREFToolStripMenuItem,
            this.gotoAddressToolStripMenuItem});
            this.contextMenuStripRichTextBox.Name = "contextMenuStripRichTextBox";
            this.contextMenuStripRichTextBox.Size = new System.Drawing.Size(190, 148);
            // 
            // cutToolStripMenuItem
            // 
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.Size = new System.Drawing.Size(189, 24);
            this.cutToolStripMenuItem.Text = "Cut";
            this.cutToolStripMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(189, 24);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(189, 24);
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // renameAddressToolStripMenuItem
            // 
            this.renameAddressToolStripMenuItem.Name = "renameAddressToolStripMenuItem";
            this.renameAddressToolStripMenuItem.Size = new System.Drawing.Size(189, 24);
            this.renameAddressToolStripMenuItem.Text = "Rename Address";
            this.renameAddressToolStripMenuItem.Click += new System.EventHandler(this.renameAddressToolStripMenuItem_Click);
            // 
            // gotoXREFToolStripMenuItem
            // 
            this.gotoXREFToolStripMenuItem.Name = "gotoXREFToolStripMenuItem";
            this.gotoXREFToolStripMenuItem.Size = new System.Drawing.Size(189, 24);
            this.gotoXREFToolStripMenuItem.Text = "Goto XREF";
            this.gotoXREFToolStripMenuItem.Click += new System.EventHandler(this.gotoXREFToolStripMenuItem_Click);
            // 
            // gotoAddressToolStripMenuItem
            // 
            this.gotoAddressToolStripMenuItem.Name = "gotoAddressToolStripMenuItem";
            this.gotoAddressToolStripMenuItem.Size = new System.Drawing.Size(189, 24);
            this.gotoAddressToolStripMenuItem.Text = "Goto Address";
            this.gotoAddressToolStripMenuItem.Click += new System.EventHandler(this.gotoAddressToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(246, 6);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(246, 6);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(246, 6);
            // 
            // MIPSMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1006, 755);
            this.Controls.Add(this.splitContainerMain);
            this.Controls.Add(this.menuMain);
            this.MainMenuStrip = this.menuMain;
            this.Name = "MIPSMainForm";
            this.Text = "Disassembler by ZenteFen (tools.example) Sept. 6, 2011";
            this.Load += new System.EventHandler(this.MIPSMainForm_Load);
            this.menuMain.ResumeLayout(false);
            this.menuMain.PerformLayout();
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            this.splitContainerMain.ResumeLayout(false);
            this.splitContainerBottom.Panel2.ResumeLayout(false);
            this.splitContainerBottom.ResumeLayout(false);
            this.tabControlViews.ResumeLayout(false);
            this.contextMenuStripTabHeaderRightClick.ResumeLayout(false);
            this.contextMenuStripRichTextBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ContextMenuStrip contextMenuStripTabHeaderRightClick;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveDisassemblyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeDisassemblyToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripRichTextBox;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem renameAddressToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gotoXREFToolStripMenuItem;
        private System.Windows.Forms.TabControl tabControlViews;
        private System.Windows.Forms.TabPage tabPageSubRoutines;
        private System.Windows.Forms.TabPage tabPageLabels;
        private System.Windows.Forms.TabPage tabPageFindAll;
        private System.Windows.Forms.ToolStripMenuItem gotoAddressToolStripMenuItem;
        private System.Windows.Forms.TabControl tabControlDisassembles;
        private System.Windows.Forms.ToolTip toolTipRichTextBox;
        private System.Windows.Forms.ToolStripMenuItem exportDisassemblyTotxtToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.MenuStrip menuMain;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newDisassemblyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openDisassemblyToolStripMenuItem;
        private System.Windows.Forms.SplitContainer splitContainerMain;
        private System.Windows.Forms.SplitContainer splitContainerBottom;
    }
}
