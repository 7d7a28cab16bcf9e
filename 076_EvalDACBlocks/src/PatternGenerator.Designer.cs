namespace EvalDAC.Blocks
{
  partial class PatternGenerator
  {
    #region Program Generated Members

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PatternGenerator));
      this.panel_container = new System.Windows.Forms.Panel();
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
      this.toolStripComboBox_connectedDevices = new System.Windows.Forms.ToolStripComboBox();
      this.toolStripButton_refreshConnectedDevices = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.label1 = new System.Windows.Forms.Label();
      this.pnlClient.SuspendLayout();
      this.pnlOutline.SuspendLayout();
      this.toolStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // pnlInput
      // 
      this.pnlInput.Location = new System.Drawing.Point(-1, 15);
      this.pnlInput.NodeMaxCount = 10;
      this.pnlInput.Size = new System.Drawing.Size(17, 199);
      this.pnlInput.NodeMouseDown += new BaseBlockControls.BlockPort.NodeMouseDownEventHandler(this.pnlInput_NodeMouseDown);
      this.pnlInput.NodeMouseUp += new BaseBlockControls.BlockPort.NodeMouseUpEventHandler(this.pnlInput_NodeMouseUp);
      // 
      // pnlHeader
      // 
      this.pnlHeader.Caption = "Data Pattern Generator";
      this.pnlHeader.Location = new System.Drawing.Point(-1, -1);
      this.pnlHeader.Size = new System.Drawing.Size(991, 17);
      // 
      // pnlClient
      // 
      this.pnlClient.Controls.Add(this.label1);
      this.pnlClient.Controls.Add(this.panel_container);
      this.pnlClient.Controls.Add(this.toolStrip1);
      this.pnlClient.Location = new System.Drawing.Point(15, 15);
      this.pnlClient.Size = new System.Drawing.Size(975, 199);
      // 
      // pnlResizer
      // 
      this.pnlResizer.Location = new System.Drawing.Point(39, 215);
      this.pnlResizer.ResizeStepSize = 1;
      this.pnlResizer.Size = new System.Drawing.Size(926, 9);
      // 
      // pnlOutline
      // 
      this.pnlOutline.Size = new System.Drawing.Size(991, 215);
      // 
      // panel_container
      // 
      this.panel_container.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel_container.ForeColor = System.Drawing.Color.Black;
      this.panel_container.Location = new System.Drawing.Point(0, 25);
      this.panel_container.Name = "panel_container";
      this.panel_container.Size = new System.Drawing.Size(975, 174);
      this.panel_container.TabIndex = 0;
      this.panel_container.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.panel_container_ControlAdded);
      // 
      // toolStrip1
      // 
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.toolStripComboBox_connectedDevices,
            this.toolStripButton_refreshConnectedDevices,
            this.toolStripSeparator1});
      this.toolStrip1.Location = new System.Drawing.Point(0, 0);
      this.toolStrip1.Name = "toolStrip1";
      this.toolStrip1.Size = new System.Drawing.Size(975, 25);
      this.toolStrip1.TabIndex = 1;
      this.toolStrip1.Text = "toolStrip1";
      // 
      // toolStripLabel1
      // 
      this.toolStripLabel1.ForeColor = System.Drawing.Color.Black;
      this.toolStripLabel1.Name = "toolStripLabel1";
      this.toolStripLabel1.Size = new System.Drawing.Size(150, 22);
      this.toolStripLabel1.Text = "Available Pattern Generators:";
      // 
      // toolStripComboBox_connectedDevices
      // 
      this.toolStripComboBox_connectedDevices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.toolStripComboBox_connectedDevices.Name = "toolStripComboBox_connectedDevices";
      this.toolStripComboBox_connectedDevices.Size = new System.Drawing.Size(121, 25);
      this.toolStripComboBox_connectedDevices.ToolTipText = "Available Pattern Generators";
      this.toolStripComboBox_connectedDevices.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_connectedDevices_SelectedIndexChanged);
      // 
      // toolStripButton_refreshConnectedDevices
      // 
      this.toolStripButton_refreshConnectedDevices.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButton_refreshConnectedDevices.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_refreshConnectedDevices.Image")));
      this.toolStripButton_refreshConnectedDevices.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toolStripButton_refreshConnectedDevices.Name = "toolStripButton_refreshConnectedDevices";
      this.toolStripButton_refreshConnectedDevices.Size = new System.Drawing.Size(23, 22);
      this.toolStripButton_refreshConnectedDevices.Text = "Refresh";
      this.toolStripButton_refreshConnectedDevices.Click += new System.EventHandler(this.toolStripButton_refreshConnectedDevices_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.ForeColor = System.Drawing.Color.Black;
      this.label1.Location = new System.Drawing.Point(264, 97);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(399, 26);
      this.label1.TabIndex = 2;
      this.label1.Text = "No devices found!\r\nConnect at least one Pattern Generator to a USB port on this " +
          "computer to continue.";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // PatternGenerator
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "PatternGenerator";
      this.Size = new System.Drawing.Size(991, 215);
      this.Load += new System.EventHandler(this.IXNEBEX2_Load);
      this.pnlClient.ResumeLayout(false);
      this.pnlClient.PerformLayout();
      this.pnlOutline.ResumeLayout(false);
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.ResumeLayout(false);

    }



    #endregion

    #region Class Specific Members

    #region Components

    private System.ComponentModel.IContainer components;

    #endregion

    #endregion

    private System.Windows.Forms.Panel panel_container;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripLabel toolStripLabel1;
    private System.Windows.Forms.ToolStripButton toolStripButton_refreshConnectedDevices;
    private System.Windows.Forms.ToolStripComboBox toolStripComboBox_connectedDevices;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.Label label1;
  }
}
