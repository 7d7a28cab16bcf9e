namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.LTE
{
    partial class ResourceMap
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer_doubleMouseUp = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip_payload = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.contextMenuStrip_payload.SuspendLayout();
            this.SuspendLayout();
            // 
            // timer_doubleMouseUp
            // 
            this.timer_doubleMouseUp.Tick += new System.EventHandler(this.timer_doubleMouseUp_Tick);
            // 
            // contextMenuStrip_payload
            // 
            this.contextMenuStrip_payload.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.propertiesToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.contextMenuStrip_payload.Name = "contextMenuStrip_payload";
            this.contextMenuStrip_payload.Size = new System.Drawing.Size(124, 48);
            this.contextMenuStrip_payload.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_payload_Opening);
            // 
            // propertiesToolStripMenuItem
            // 
            this.propertiesToolStripMenuItem.Image = global::DortaTor.Vector.AdvancedVectorGenerator.Properties.Resources.PropertiesHS;
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            this.propertiesToolStripMenuItem.Size = new System.Drawing.Size(123, 22);
            this.propertiesToolStripMenuItem.Text = "Properties";
            this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Image = global::DortaTor.Vector.AdvancedVectorGenerator.Properties.Resources.DeleteHS;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(123, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(30, -1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(637, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "To add a payload, click and drag the area to assign. Right-click on an existing pa" +
    "yload to edit or delete.";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ResourceMap
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.label1);
            this.Name = "ResourceMap";
            this.Size = new System.Drawing.Size(703, 314);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ResourceMap_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ResourceMap_MouseMove);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ResourceMap_MouseDoubleClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ResourceMap_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ResourceMap_MouseUp);
            this.SizeChanged += new System.EventHandler(this.ResourceMap_SizeChanged);
            this.contextMenuStrip_payload.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Timer timer_doubleMouseUp;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_payload;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem propertiesToolStripMenuItem;
        private System.Windows.Forms.Label label1;
    }
}
