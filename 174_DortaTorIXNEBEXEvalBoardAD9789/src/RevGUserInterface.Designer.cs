namespace DortaTor.IXNEBEX.EvalBoard.AD9789
{
    public partial class RevGUserInterface
    {
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBox_busWidth = new System.Windows.Forms.ComboBox();
            this.button_busPreview = new System.Windows.Forms.Button();
            this.groupBox_dataPlayback.SuspendLayout();
            this.SuspendLayout();
            // 
            // vectorSelectionBoxQ
            // 
            this.vectorSelectionBoxQ.Visible = false;
            // 
            // comboBox_busWidth
            // 
            this.comboBox_busWidth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_busWidth.Items.AddRange(new object[] {
            "4-bit",
            "8-bit",
            "16-bit",
            "32-bit"});
            this.comboBox_busWidth.Location = new System.Drawing.Point(90, 46);
            this.comboBox_busWidth.Name = "comboBox_busWidth";
            this.comboBox_busWidth.Size = new System.Drawing.Size(96, 21);
            this.comboBox_busWidth.TabIndex = 20;
            this.groupBox_dataPlayback.Controls.Add(this.comboBox_busWidth);
            // 
            // label1
            // 
            this.label1.Text = "Bus Width:";
            // 
            // label_Idatavector
            // 
            this.label_Idatavector.Text = "Data Vector:";
            // 
            // button_busPreview
            // 
            this.button_busPreview.Location = new System.Drawing.Point(95, 176);
            this.button_busPreview.Name = "button_busPreview";
            this.button_busPreview.Size = new System.Drawing.Size(83, 23);
            this.button_busPreview.TabIndex = 12;
            this.button_busPreview.Text = "Bus Preview";
            this.button_busPreview.UseVisualStyleBackColor = true;
            this.button_busPreview.Click += new System.EventHandler(this.button_busPreview_Click);
            // 
            // RevGUserInterface
            // 
            this.Controls.Add(this.button_busPreview);
            this.Name = "RevGUserInterface";
            this.groupBox_dataPlayback.ResumeLayout(false);
            this.groupBox_dataPlayback.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ComboBox comboBox_busWidth;
        private System.Windows.Forms.Button button_busPreview;
    }
}
