namespace DortaTor.IXNEBEX.Interfaces
{
    public partial class VectorSelectionBox
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox comboBox_dataVector;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.TextBox textBox_fixedVector;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>
        /// Disposes the image list and tooltip, which were created inside components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both the combo box and the read-only text box sit at (0,0); FixedVector decides which
        /// one is visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VectorSelectionBox));
            this.comboBox_dataVector = new System.Windows.Forms.ComboBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.textBox_fixedVector = new System.Windows.Forms.TextBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBox_dataVector
            // 
            this.comboBox_dataVector.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_dataVector.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBox_dataVector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dataVector.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox_dataVector.FormattingEnabled = true;
            this.comboBox_dataVector.ItemHeight = 15;
            this.comboBox_dataVector.Location = new System.Drawing.Point(0, 0);
            this.comboBox_dataVector.Name = "comboBox_dataVector";
            this.comboBox_dataVector.Size = new System.Drawing.Size(189, 21);
            this.comboBox_dataVector.TabIndex = 0;
            this.comboBox_dataVector.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBox_dataVector_DrawItem);
            this.comboBox_dataVector.DropDown += new System.EventHandler(this.comboBox_dataVector_DropDown);
            this.comboBox_dataVector.SelectionChangeCommitted += new System.EventHandler(this.comboBox_dataVector_SelectionChangeCommitted);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.BackColor = System.Drawing.SystemColors.Control;
            this.pictureBox1.Image = global::DortaTor.IXNEBEX.Interfaces.Properties.Resources.eventlogInfo;
            this.pictureBox1.Location = new System.Drawing.Point(195, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(21, 21);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.DoubleClick += new System.EventHandler(this.pictureBox1_DoubleClick);
            // 
            // textBox_fixedVector
            // 
            this.textBox_fixedVector.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_fixedVector.Location = new System.Drawing.Point(0, 0);
            this.textBox_fixedVector.Name = "textBox_fixedVector";
            this.textBox_fixedVector.ReadOnly = true;
            this.textBox_fixedVector.Size = new System.Drawing.Size(583, 20);
            this.textBox_fixedVector.TabIndex = 2;
            this.textBox_fixedVector.Visible = false;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Fuchsia;
            this.imageList1.Images.SetKeyName(0, "Check");
            this.imageList1.Images.SetKeyName(1, "Warn");
            this.imageList1.Images.SetKeyName(2, "Critical");
            this.imageList1.Images.SetKeyName(3, "Information");
            this.imageList1.Images.SetKeyName(4, "SuccessComplete");
            this.imageList1.Images.SetKeyName(5, "NoAction");
            this.imageList1.Images.SetKeyName(6, "Serious");
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 10000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.IsBalloon = true;
            this.toolTip1.ReshowDelay = 100;
            // 
            // VectorSelectionBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.comboBox_dataVector);
            this.Controls.Add(this.textBox_fixedVector);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "VectorSelectionBox";
            this.Size = new System.Drawing.Size(216, 21);
            this.Load += new System.EventHandler(this.VectorSelectionBox_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
