namespace DortaTor.IXNEBEX.EvalBoard.AD9789
{
    partial class Form_busPreview
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.busDiagram1 = new DortaTor.UI.BusDiagram.BusDiagram();
            this.SuspendLayout();
            // 
            // busDiagram1
            // 
            this.busDiagram1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.busDiagram1.BackColor = System.Drawing.Color.White;
            this.busDiagram1.ChannelHeight = 30;
            this.busDiagram1.ChannelLabelsVisible = true;
            this.busDiagram1.ChannelMargin = new System.Windows.Forms.Padding(10);

            // Channels
            DortaTor.UI.BusDiagram.SingleChannel channelDCO = new DortaTor.UI.BusDiagram.SingleChannel();
            channelDCO.ChannelMode = DortaTor.UI.BusDiagram.SingleChannel.eChannelMode.Single;
            channelDCO.Text = "DCO";

            DortaTor.UI.BusDiagram.SingleChannel channelFS = new DortaTor.UI.BusDiagram.SingleChannel();
            channelFS.ChannelMode = DortaTor.UI.BusDiagram.SingleChannel.eChannelMode.Single;
            channelFS.Text = "FS";

            DortaTor.UI.BusDiagram.SingleChannel channelD0123 = new DortaTor.UI.BusDiagram.SingleChannel();
            channelD0123.ChannelMode = DortaTor.UI.BusDiagram.SingleChannel.eChannelMode.Single;
            channelD0123.Text = "D[3:0]";

            DortaTor.UI.BusDiagram.SingleChannel channelD4567 = new DortaTor.UI.BusDiagram.SingleChannel();
            channelD4567.ChannelMode = DortaTor.UI.BusDiagram.SingleChannel.eChannelMode.Single;
            channelD4567.Text = "D[7:4]";

            DortaTor.UI.BusDiagram.SingleChannel channelD89AB = new DortaTor.UI.BusDiagram.SingleChannel();
            channelD89AB.ChannelMode = DortaTor.UI.BusDiagram.SingleChannel.eChannelMode.Single;
            channelD89AB.Text = "D[11:8]";

            DortaTor.UI.BusDiagram.SingleChannel channelDCDEF = new DortaTor.UI.BusDiagram.SingleChannel();
            channelDCDEF.ChannelMode = DortaTor.UI.BusDiagram.SingleChannel.eChannelMode.Single;
            channelDCDEF.Text = "D[15:12]";

            this.busDiagram1.Channels.Add(channelDCO);
            this.busDiagram1.Channels.Add(channelFS);
            this.busDiagram1.Channels.Add(channelD0123);
            this.busDiagram1.Channels.Add(channelD4567);
            this.busDiagram1.Channels.Add(channelD89AB);
            this.busDiagram1.Channels.Add(channelDCDEF);

            this.busDiagram1.Location = new System.Drawing.Point(12, 12);
            this.busDiagram1.Name = "busDiagram1";
            this.busDiagram1.Size = new System.Drawing.Size(850, 450);
            this.busDiagram1.TabIndex = 0;

            // 
            // Form_busPreview
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(874, 474);
            this.Controls.Add(this.busDiagram1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "Form_busPreview";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Bus Preview";
            this.Load += new System.EventHandler(this.Form_busPreview_Load);
            this.ResumeLayout(false);
        }

        #endregion

        public DortaTor.UI.BusDiagram.BusDiagram busDiagram1;
    }
}
