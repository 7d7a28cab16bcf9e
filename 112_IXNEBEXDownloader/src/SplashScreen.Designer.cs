namespace IXNEBEXDownloader
{
    partial class SplashScreen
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
			this.lTitle = new System.Windows.Forms.Label();
			this.lLoading = new System.Windows.Forms.Label();
			this.pAnalogLogo = new System.Windows.Forms.PictureBox();
			this.lVersionText = new System.Windows.Forms.Label();
			this.lVersion = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pAnalogLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// lTitle
			// 
			this.lTitle.AutoSize = true;
			this.lTitle.BackColor = System.Drawing.Color.Transparent;
			this.lTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 32F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lTitle.Location = new System.Drawing.Point(100, 19);
			this.lTitle.Name = "lTitle";
			this.lTitle.Size = new System.Drawing.Size(204, 51);
			this.lTitle.TabIndex = 0;
			this.lTitle.Text = "IXNEBEX Lite";
			this.lTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lLoading
			// 
			this.lLoading.AutoSize = true;
			this.lLoading.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lLoading.Location = new System.Drawing.Point(84, 74);
			this.lLoading.Name = "lLoading";
			this.lLoading.Size = new System.Drawing.Size(236, 26);
			this.lLoading.TabIndex = 1;
			this.lLoading.Text = "Loading, Please Wait...";
			// 
			// pAnalogLogo
			// 
			this.pAnalogLogo.Image = global::IXNEBEXDownloader.Properties.Resources.ADIlogo;
			this.pAnalogLogo.Location = new System.Drawing.Point(260, 164);
			this.pAnalogLogo.Name = "pAnalogLogo";
			this.pAnalogLogo.Size = new System.Drawing.Size(142, 60);
			this.pAnalogLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pAnalogLogo.TabIndex = 2;
			this.pAnalogLogo.TabStop = false;
			this.pAnalogLogo.WaitOnLoad = true;
			// 
			// lVersionText
			// 
			this.lVersionText.AutoSize = true;
			this.lVersionText.Location = new System.Drawing.Point(12, 211);
			this.lVersionText.Name = "lVersionText";
			this.lVersionText.Size = new System.Drawing.Size(45, 13);
			this.lVersionText.TabIndex = 3;
			this.lVersionText.Text = "Version:";
			// 
			// lVersion
			// 
			this.lVersion.AutoSize = true;
			this.lVersion.Location = new System.Drawing.Point(64, 211);
			this.lVersion.Name = "lVersion";
			this.lVersion.Size = new System.Drawing.Size(31, 13);
			this.lVersion.TabIndex = 4;
			this.lVersion.Text = "1.0.0";
			// 
			// SplashScreen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(249)))), ((int)(((byte)(250)))));
			this.ClientSize = new System.Drawing.Size(414, 236);
			this.ControlBox = false;
			this.Controls.Add(this.lVersion);
			this.Controls.Add(this.lVersionText);
			this.Controls.Add(this.pAnalogLogo);
			this.Controls.Add(this.lLoading);
			this.Controls.Add(this.lTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(414, 236);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(414, 236);
			this.Name = "SplashScreen";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SplashScreen";
			((System.ComponentModel.ISupportInitialize)(this.pAnalogLogo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lTitle;
        private System.Windows.Forms.Label lLoading;
        private System.Windows.Forms.PictureBox pAnalogLogo;
        private System.Windows.Forms.Label lVersionText;
        private System.Windows.Forms.Label lVersion;
    }
}
