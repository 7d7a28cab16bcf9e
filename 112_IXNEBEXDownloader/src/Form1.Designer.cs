namespace IXNEBEXDownloader
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel_units = new System.Windows.Forms.FlowLayoutPanel();
            this.label_noDevices = new System.Windows.Forms.Label();
            this.dataFileLoader = new DortaTor.Vector.Common.DataFileLoader();
            this.splitter_loader = new System.Windows.Forms.Splitter();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1080, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Text = "&About IXNEBEX...";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // panel_units
            // 
            this.panel_units.AutoScroll = true;
            this.panel_units.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_units.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.panel_units.WrapContents = false;
            this.panel_units.Location = new System.Drawing.Point(464, 24);
            this.panel_units.Name = "panel_units";
            this.panel_units.Size = new System.Drawing.Size(616, 575);
            this.panel_units.TabIndex = 1;
            // 
            // label_noDevices
            // 
            this.label_noDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_noDevices.Name = "label_noDevices";
            this.label_noDevices.TabIndex = 0;
            this.label_noDevices.Text = "No IXNEBEX hardware found. Connect a device to the computer.";
            this.label_noDevices.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dataFileLoader
            // 
            this.dataFileLoader.Dock = System.Windows.Forms.DockStyle.Left;
            this.dataFileLoader.Location = new System.Drawing.Point(0, 24);
            this.dataFileLoader.Name = "dataFileLoader";
            this.dataFileLoader.Size = new System.Drawing.Size(460, 575);
            this.dataFileLoader.TabIndex = 3;
            this.dataFileLoader.VectorsChanged += new System.EventHandler(this.dataFileLoader_VectorsChanged);
            // 
            // splitter_loader
            // 
            this.splitter_loader.Location = new System.Drawing.Point(460, 24);
            this.splitter_loader.Name = "splitter_loader";
            this.splitter_loader.Size = new System.Drawing.Size(4, 575);
            this.splitter_loader.TabIndex = 4;
            this.splitter_loader.TabStop = false;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 599);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1080, 22);
            this.statusStrip1.TabIndex = 2;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Text = "";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1080, 621);
            this.Controls.Add(this.panel_units);
            this.Controls.Add(this.label_noDevices);
            this.Controls.Add(this.splitter_loader);
            this.Controls.Add(this.dataFileLoader);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "IXNEBEX Downloader";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.FlowLayoutPanel panel_units;
        private System.Windows.Forms.Label label_noDevices;
        private DortaTor.Vector.Common.DataFileLoader dataFileLoader;
        private System.Windows.Forms.Splitter splitter_loader;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
    }
}
