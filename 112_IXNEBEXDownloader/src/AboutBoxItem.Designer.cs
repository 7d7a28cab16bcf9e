namespace IXNEBEXDownloader
{
	partial class AboutBoxItem
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		public System.Windows.Forms.Label AssemblyName;
		public System.Windows.Forms.Label AssemblyVersion;
		private System.Windows.Forms.PictureBox pictureBox_expand;
		private System.Windows.Forms.RichTextBox RichTextBox_license;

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
			this.AssemblyName = new System.Windows.Forms.Label();
			this.AssemblyVersion = new System.Windows.Forms.Label();
			this.pictureBox_expand = new System.Windows.Forms.PictureBox();
			this.RichTextBox_license = new System.Windows.Forms.RichTextBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_expand)).BeginInit();
			this.SuspendLayout();
			// 
			// AssemblyName
			// 
			this.AssemblyName.AutoSize = true;
			this.AssemblyName.Location = new System.Drawing.Point(18, 0);
			this.AssemblyName.Name = "AssemblyName";
			this.AssemblyName.Size = new System.Drawing.Size(28, 13);
			this.AssemblyName.TabIndex = 0;
			this.AssemblyName.Text = "Text";
			this.AssemblyName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// AssemblyVersion
			// 
			this.AssemblyVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.AssemblyVersion.Location = new System.Drawing.Point(88, 0);
			this.AssemblyVersion.Name = "AssemblyVersion";
			this.AssemblyVersion.Size = new System.Drawing.Size(125, 13);
			this.AssemblyVersion.TabIndex = 1;
			this.AssemblyVersion.Text = "0.0.0.0";
			this.AssemblyVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// pictureBox_expand
			// 
			this.pictureBox_expand.Location = new System.Drawing.Point(3, 3);
			this.pictureBox_expand.Name = "pictureBox_expand";
			this.pictureBox_expand.Size = new System.Drawing.Size(9, 9);
			this.pictureBox_expand.TabIndex = 2;
			this.pictureBox_expand.TabStop = false;
			this.pictureBox_expand.Click += new System.EventHandler(this.pictureBox_expand_Click);
			this.pictureBox_expand.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_expand_Paint);
			// 
			// RichTextBox_license
			// 
			this.RichTextBox_license.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.RichTextBox_license.BackColor = System.Drawing.Color.White;
			this.RichTextBox_license.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.RichTextBox_license.Location = new System.Drawing.Point(21, 16);
			this.RichTextBox_license.Name = "RichTextBox_license";
			this.RichTextBox_license.ReadOnly = true;
			this.RichTextBox_license.Size = new System.Drawing.Size(192, 109);
			this.RichTextBox_license.TabIndex = 3;
			this.RichTextBox_license.Text = "{\\rtf1\\ansi{\\fonttbl\\f0\\fswiss Helvetica;}\\f0\\pard";
			// 
			// AboutBoxItem
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.AssemblyName);
			this.Controls.Add(this.RichTextBox_license);
			this.Controls.Add(this.pictureBox_expand);
			this.Controls.Add(this.AssemblyVersion);
			this.Name = "AboutBoxItem";
			this.Size = new System.Drawing.Size(216, 128);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_expand)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

	}
}
