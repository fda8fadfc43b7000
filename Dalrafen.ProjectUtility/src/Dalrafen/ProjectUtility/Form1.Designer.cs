namespace Dalrafen.ProjectUtility {
  partial class Form1 {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Projects:");
      this.menuStrip1 = new System.Windows.Forms.MenuStrip();
      this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.loginToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.filebasedProjectsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.revitServerProjectsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.externalModelsToProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.copyFromAnotherServerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.tagManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.aboutToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.treeView1 = new System.Windows.Forms.TreeView();
      this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.convertToRemoteRSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.convertToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.treeViewModels = new System.Windows.Forms.TreeView();
      this.bIM360ProjectsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.menuStrip1.SuspendLayout();
      this.statusStrip1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.contextMenuStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // menuStrip1
      // 
      this.menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
      this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.addToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.aboutToolStripMenuItem});
      this.menuStrip1.Location = new System.Drawing.Point(0, 0);
      this.menuStrip1.Name = "menuStrip1";
      this.menuStrip1.Padding = new System.Windows.Forms.Padding(8, 2, 0, 2);
      this.menuStrip1.Size = new System.Drawing.Size(741, 28);
      this.menuStrip1.TabIndex = 0;
      this.menuStrip1.Text = "menuStrip1";
      this.menuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
      // 
      // fileToolStripMenuItem
      // 
      this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loginToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
      this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
      this.fileToolStripMenuItem.Size = new System.Drawing.Size(44, 24);
      this.fileToolStripMenuItem.Text = "&File";
      // 
      // loginToolStripMenuItem
      // 
      this.loginToolStripMenuItem.Name = "loginToolStripMenuItem";
      this.loginToolStripMenuItem.Size = new System.Drawing.Size(121, 26);
      this.loginToolStripMenuItem.Text = "&Login";
      this.loginToolStripMenuItem.Click += new System.EventHandler(this.loginToolStripMenuItem_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(118, 6);
      // 
      // exitToolStripMenuItem
      // 
      this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
      this.exitToolStripMenuItem.Size = new System.Drawing.Size(121, 26);
      this.exitToolStripMenuItem.Text = "E&xit";
      this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
      // 
      // addToolStripMenuItem
      // 
      this.addToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.filebasedProjectsToolStripMenuItem,
            this.revitServerProjectsToolStripMenuItem,
            this.bIM360ProjectsToolStripMenuItem,
            this.toolStripSeparator2,
            this.externalModelsToProjectToolStripMenuItem,
            this.toolStripSeparator3,
            this.copyFromAnotherServerToolStripMenuItem});
      this.addToolStripMenuItem.Enabled = false;
      this.addToolStripMenuItem.Name = "addToolStripMenuItem";
      this.addToolStripMenuItem.Size = new System.Drawing.Size(49, 24);
      this.addToolStripMenuItem.Text = "&Add";
      // 
      // filebasedProjectsToolStripMenuItem
      // 
      this.filebasedProjectsToolStripMenuItem.Name = "filebasedProjectsToolStripMenuItem";
      this.filebasedProjectsToolStripMenuItem.Size = new System.Drawing.Size(260, 26);
      this.filebasedProjectsToolStripMenuItem.Text = "File-based Projects";
      this.filebasedProjectsToolStripMenuItem.Click += new System.EventHandler(this.filebasedProjectsToolStripMenuItem_Click);
      // 
      // revitServerProjectsToolStripMenuItem
      // 
      this.revitServerProjectsToolStripMenuItem.Name = "revitServerProjectsToolStripMenuItem";
      this.revitServerProjectsToolStripMenuItem.Size = new System.Drawing.Size(260, 26);
      this.revitServerProjectsToolStripMenuItem.Text = "&Revit Server Projects";
      this.revitServerProjectsToolStripMenuItem.Click += new System.EventHandler(this.revitServerProjectsToolStripMenuItem_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(257, 6);
      // 
      // externalModelsToProjectToolStripMenuItem
      // 
      this.externalModelsToProjectToolStripMenuItem.Name = "externalModelsToProjectToolStripMenuItem";
      this.externalModelsToProjectToolStripMenuItem.Size = new System.Drawing.Size(260, 26);
      this.externalModelsToProjectToolStripMenuItem.Text = "External Models To Project";
      this.externalModelsToProjectToolStripMenuItem.Click += new System.EventHandler(this.externalModelsToProjectToolStripMenuItem_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(257, 6);
      // 
      // copyFromAnotherServerToolStripMenuItem
      // 
      this.copyFromAnotherServerToolStripMenuItem.Name = "copyFromAnotherServerToolStripMenuItem";
      this.copyFromAnotherServerToolStripMenuItem.Size = new System.Drawing.Size(260, 26);
      this.copyFromAnotherServerToolStripMenuItem.Text = "&Copy From Another Server";
      this.copyFromAnotherServerToolStripMenuItem.Click += new System.EventHandler(this.copyFromAnotherServerToolStripMenuItem_Click);
      // 
      // toolsToolStripMenuItem
      // 
      this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tagManagerToolStripMenuItem});
      this.toolsToolStripMenuItem.Enabled = false;
      this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
      this.toolsToolStripMenuItem.Size = new System.Drawing.Size(56, 24);
      this.toolsToolStripMenuItem.Text = "&Tools";
      // 
      // tagManagerToolStripMenuItem
      // 
      this.tagManagerToolStripMenuItem.Name = "tagManagerToolStripMenuItem";
      this.tagManagerToolStripMenuItem.Size = new System.Drawing.Size(170, 26);
      this.tagManagerToolStripMenuItem.Text = "&Tag Manager";
      this.tagManagerToolStripMenuItem.Click += new System.EventHandler(this.tagManagerToolStripMenuItem_Click);
      // 
      // aboutToolStripMenuItem
      // 
      this.aboutToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem1});
      this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
      this.aboutToolStripMenuItem.Size = new System.Drawing.Size(53, 24);
      this.aboutToolStripMenuItem.Text = "&Help";
      // 
      // aboutToolStripMenuItem1
      // 
      this.aboutToolStripMenuItem1.Name = "aboutToolStripMenuItem1";
      this.aboutToolStripMenuItem1.Size = new System.Drawing.Size(125, 26);
      this.aboutToolStripMenuItem1.Text = "&About";
      this.aboutToolStripMenuItem1.Click += new System.EventHandler(this.aboutToolStripMenuItem1_Click);
      // 
      // statusStrip1
      // 
      this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
      this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
      this.statusStrip1.Location = new System.Drawing.Point(0, 502);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.Padding = new System.Windows.Forms.Padding(1, 0, 19, 0);
      this.statusStrip1.Size = new System.Drawing.Size(741, 22);
      this.statusStrip1.TabIndex = 1;
      this.statusStrip1.Text = "statusStrip1";
      // 
      // toolStripStatusLabel1
      // 
      this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
      this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
      // 
      // splitContainer1
      // 
      this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer1.Location = new System.Drawing.Point(0, 28);
      this.splitContainer1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.splitContainer1.Name = "splitContainer1";
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add(this.treeView1);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add(this.treeViewModels);
      this.splitContainer1.Size = new System.Drawing.Size(741, 474);
      this.splitContainer1.SplitterDistance = 246;
      this.splitContainer1.SplitterWidth = 5;
      this.splitContainer1.TabIndex = 2;
      // 
      // treeView1
      // 
      this.treeView1.ContextMenuStrip = this.contextMenuStrip1;
      this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.treeView1.Location = new System.Drawing.Point(0, 0);
      this.treeView1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.treeView1.Name = "treeView1";
      treeNode1.Name = "rootNode";
      treeNode1.Text = "Projects:";
      this.treeView1.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
      this.treeView1.ShowNodeToolTips = true;
      this.treeView1.Size = new System.Drawing.Size(246, 474);
      this.treeView1.TabIndex = 0;
      this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.onAfterProjectSelect);
      // 
      // contextMenuStrip1
      // 
      this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
      this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.convertToRemoteRSToolStripMenuItem,
            this.convertToFileToolStripMenuItem});
      this.contextMenuStrip1.Name = "contextMenuStrip1";
      this.contextMenuStrip1.Size = new System.Drawing.Size(221, 52);
      // 
      // convertToRemoteRSToolStripMenuItem
      // 
      this.convertToRemoteRSToolStripMenuItem.Name = "convertToRemoteRSToolStripMenuItem";
      this.convertToRemoteRSToolStripMenuItem.Size = new System.Drawing.Size(220, 24);
      this.convertToRemoteRSToolStripMenuItem.Text = "&Convert to RemoteRS";
      this.convertToRemoteRSToolStripMenuItem.Click += new System.EventHandler(this.onConvertToRemote);
      // 
      // convertToFileToolStripMenuItem
      // 
      this.convertToFileToolStripMenuItem.Name = "convertToFileToolStripMenuItem";
      this.convertToFileToolStripMenuItem.Size = new System.Drawing.Size(220, 24);
      this.convertToFileToolStripMenuItem.Text = "Convert To &File";
      this.convertToFileToolStripMenuItem.Click += new System.EventHandler(this.convertToFileToolStripMenuItem_Click);
      // 
      // treeViewModels
      // 
      this.treeViewModels.Dock = System.Windows.Forms.DockStyle.Fill;
      this.treeViewModels.Location = new System.Drawing.Point(0, 0);
      this.treeViewModels.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.treeViewModels.Name = "treeViewModels";
      this.treeViewModels.Size = new System.Drawing.Size(490, 474);
      this.treeViewModels.TabIndex = 0;
      // 
      // bIM360ProjectsToolStripMenuItem
      // 
      this.bIM360ProjectsToolStripMenuItem.Name = "bIM360ProjectsToolStripMenuItem";
      this.bIM360ProjectsToolStripMenuItem.Size = new System.Drawing.Size(260, 26);
      this.bIM360ProjectsToolStripMenuItem.Text = "&BIM360 Projects";
      this.bIM360ProjectsToolStripMenuItem.Click += new System.EventHandler(this.bIM360ProjectsToolStripMenuItem_Click);
      // 
      // Form1
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(741, 524);
      this.Controls.Add(this.splitContainer1);
      this.Controls.Add(this.statusStrip1);
      this.Controls.Add(this.menuStrip1);
      this.MainMenuStrip = this.menuStrip1;
      this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.Name = "Form1";
      this.Text = "Dalrafen: Project Utility";
      this.Load += new System.EventHandler(this.Form1_Load);
      this.Shown += new System.EventHandler(this.onFormShown);
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      this.statusStrip1.ResumeLayout(false);
      this.statusStrip1.PerformLayout();
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.contextMenuStrip1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    private System.Windows.Forms.MenuStrip menuStrip1;
    private System.Windows.Forms.StatusStrip statusStrip1;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.TreeView treeView1;
    private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem loginToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem filebasedProjectsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem revitServerProjectsToolStripMenuItem;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
    private System.Windows.Forms.TreeView treeViewModels;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripMenuItem externalModelsToProjectToolStripMenuItem;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    private System.Windows.Forms.ToolStripMenuItem convertToRemoteRSToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem convertToFileToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripMenuItem copyFromAnotherServerToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem tagManagerToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem bIM360ProjectsToolStripMenuItem;
  }
}
