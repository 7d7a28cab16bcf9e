namespace EvalDAC.Blocks
{
  partial class InvisibleNotificationReceiver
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
      this.SuspendLayout();
      // 
      // InvisibleNotificationReceiver
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(1, 1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "InvisibleNotificationReceiver";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Text = "InvisibleNotificationReceiver";
      this.Load += new System.EventHandler(this.InvisibleNotificationReceiver_Load);
      this.Activated += new System.EventHandler(this.InvisibleNotificationReceiver_Activated);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
