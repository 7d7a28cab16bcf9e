namespace DortaTor.Vector.Common
{
	partial class DataFileLoader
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataFileLoader));
			this.panel_parent = new System.Windows.Forms.Panel();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripButton_addFile = new System.Windows.Forms.ToolStripSplitButton();
			this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButton_removeSelected = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_removeAll = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton_graph = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.label_toBegin = new System.Windows.Forms.Label();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_parent
			// 
			this.panel_parent.AllowDrop = true;
			this.panel_parent.AutoScroll = true;
			this.panel_parent.BackColor = System.Drawing.SystemColors.Window;
			this.panel_parent.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel_parent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_parent.Location = new System.Drawing.Point(0, 25);
			this.panel_parent.Name = "panel_parent";
			this.panel_parent.Size = new System.Drawing.Size(901, 136);
			this.panel_parent.TabIndex = 1;
			this.panel_parent.Click += new System.EventHandler(this.panel_parent_Click);
			this.panel_parent.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.panel_parent_ControlAdded);
			this.panel_parent.DragDrop += new System.Windows.Forms.DragEventHandler(this.panel_parent_DragDrop);
			this.panel_parent.DragEnter += new System.Windows.Forms.DragEventHandler(this.panel_parent_DragEnter);
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButton_addFile,
			this.toolStripDropDownButton1,
			this.toolStripSeparator1,
			this.toolStripButton_removeSelected,
			this.toolStripButton_removeAll,
			this.toolStripButton_graph,
			this.toolStripSeparator2,
			this.toolStripSeparator3});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(901, 25);
			this.toolStrip1.TabIndex = 0;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolStripButton_addFile
			// 
			this.toolStripButton_addFile.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_addFile.Image")));
			this.toolStripButton_addFile.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton_addFile.Name = "toolStripButton_addFile";
			this.toolStripButton_addFile.Size = new System.Drawing.Size(109, 22);
			this.toolStripButton_addFile.Text = "Add Data File";
			this.toolStripButton_addFile.ButtonClick += new System.EventHandler(this.toolStripButton_addFile_ButtonClick);
			// 
			// toolStripDropDownButton1
			// 
			this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
			this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
			this.toolStripDropDownButton1.Size = new System.Drawing.Size(173, 22);
			this.toolStripDropDownButton1.Text = "Add Generated Waveform";
			this.toolStripDropDownButton1.DropDownOpening += new System.EventHandler(this.toolStripDropDownButton1_DropDownOpening);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripButton_removeSelected
			// 
			this.toolStripButton_removeSelected.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_removeSelected.Image")));
			this.toolStripButton_removeSelected.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton_removeSelected.Name = "toolStripButton_removeSelected";
			this.toolStripButton_removeSelected.Size = new System.Drawing.Size(117, 22);
			this.toolStripButton_removeSelected.Text = "Remove Selected";
			this.toolStripButton_removeSelected.Click += new System.EventHandler(this.toolStripButton_removeSelected_Click);
			// 
			// toolStripButton_removeAll
			// 
			this.toolStripButton_removeAll.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_removeAll.Image")));
			this.toolStripButton_removeAll.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton_removeAll.Name = "toolStripButton_removeAll";
			this.toolStripButton_removeAll.Size = new System.Drawing.Size(87, 22);
			this.toolStripButton_removeAll.Text = "Remove All";
			this.toolStripButton_removeAll.Click += new System.EventHandler(this.toolStripButton_removeAll_Click);
			// 
			// toolStripButton_graph
			// 
			this.toolStripButton_graph.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripButton_graph.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_graph.Image")));
			this.toolStripButton_graph.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton_graph.Name = "toolStripButton_graph";
			this.toolStripButton_graph.Size = new System.Drawing.Size(147, 22);
			this.toolStripButton_graph.Text = "Graph Selected Vectors";
			this.toolStripButton_graph.Click += new System.EventHandler(this.toolStripButton_graph_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.AddExtension = false;
			this.openFileDialog1.Multiselect = true;
			this.openFileDialog1.SupportMultiDottedExtensions = true;
			this.openFileDialog1.Title = "Add Data File";
			// 
			// label_toBegin
			// 
			this.label_toBegin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.label_toBegin.BackColor = System.Drawing.Color.White;
			this.label_toBegin.ForeColor = System.Drawing.Color.Gray;
			this.label_toBegin.Location = new System.Drawing.Point(3, 68);
			this.label_toBegin.Name = "label_toBegin";
			this.label_toBegin.Size = new System.Drawing.Size(893, 27);
			this.label_toBegin.TabIndex = 16;
			this.label_toBegin.Text = "To begin, load in a vector by selecting \"Add Data File\" or \"Add Generated Waveform\" from the toolbar above.";
			this.label_toBegin.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// DataFileLoader
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.label_toBegin);
			this.Controls.Add(this.panel_parent);
			this.Controls.Add(this.toolStrip1);
			this.Name = "DataFileLoader";
			this.Size = new System.Drawing.Size(901, 161);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Panel panel_parent;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton toolStripButton_removeSelected;
		private System.Windows.Forms.ToolStripButton toolStripButton_removeAll;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.ToolStripButton toolStripButton_graph;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
		private System.Windows.Forms.ToolStripSplitButton toolStripButton_addFile;
		private System.Windows.Forms.Label label_toBegin;
	}
}
