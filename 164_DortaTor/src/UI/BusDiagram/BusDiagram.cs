/*
 * A WinForms control that draws a timing diagram with one horizontal band per channel. Each band
 * is built from transitions drawn as lines between a high rail at the band's top and a low rail at
 * its bottom. Everything is drawn in the Paint handler from the Channels collection and the sizing
 * fields, and setting the sizing or label properties repaints at once. Transition Start and Length
 * are pixel offsets from a left edge that moves right to make room for channel labels when they
 * are shown. With AutoSize on, painting also resizes the control to fit the channels.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace DortaTor.UI.BusDiagram
{
    public partial class BusDiagram : UserControl
    {
        // fields
        private int chHeight = 30;
        /// <summary>
        /// Top and Bottom are added around every band; Left places the label column, and Right is
        /// the gap after the widest label.
        /// </summary>
        private Padding chMargin = new Padding(10);
        private ChannelCollection channels = new ChannelCollection();
        private bool channelLabelsVisible = false;

        public BusDiagram()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Distance in pixels between a channel's high rail and its low rail.
        /// </summary>
        public int ChannelHeight
        {
            get
            {
                return this.chHeight;
            }
            set
            {
                this.chHeight = value;
                this.Refresh();
            }
        }

        public Padding ChannelMargin
        {
            get
            {
                return this.chMargin;
            }
            set
            {
                this.chMargin = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Content tells the designer to serialize the channels inside the collection rather than
        /// the collection reference.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public ChannelCollection Channels
        {
            get
            {
                return this.channels;
            }
            set
            {
                // Only replacing the collection repaints here; adding to it goes through
                // ChannelCollection, which has no link back to the control.
                this.channels = value;
                this.Invalidate();
                this.Update();
                this.Refresh();
            }
        }

        public bool ChannelLabelsVisible
        {
            get
            {
                return this.channelLabelsVisible;
            }
            set
            {
                this.channelLabelsVisible = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Passes straight through to the base; the paint handler reads it to decide whether to
        /// resize the control.
        /// </summary>
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
            }
        }


        private void BusDiagram_Paint(object sender, PaintEventArgs e)
        {
            // Pens and fonts are built on each paint and disposed at its end.
            Pen linePen = new Pen(Brushes.Black);
            Pen dottedLinePen = new Pen(Brushes.DarkGray);

            int startX = chMargin.Left;

            Font channelLabelFont = new Font("Verdana", 12);
            Font transitionLabelFont= new Font("Verdana", 10);


            // Get the Channel Labelw with the biggest width
            if (channelLabelsVisible)
            {
                int maxChannelLabelWidth = 0;
                for (int i = 0; i < channels.Count; i++)
                {
                    int currentChannelLabelWidth = (int)Math.Ceiling(e.Graphics.MeasureString(channels[i].Text, channelLabelFont).Width);
                    if (currentChannelLabelWidth > maxChannelLabelWidth)
                        maxChannelLabelWidth = currentChannelLabelWidth;
                }
                // With labels shown, drawing starts after the left margin, the widest label, the
                // right margin and another left margin. For example, margins of 10 and a 40-pixel
                // label give startX = 10 + 40 + 10 + 10 = 70.
                startX = chMargin.Left + maxChannelLabelWidth + chMargin.Right + chMargin.Left;
            }

            // Rightmost end (Start + Length) of any transition on any channel, in pixels
            // relative to startX; used only for auto-sizing.
            int channelMaxX = 0;

            //Process all Channels
            for (int j = 0; j < channels.Count; j++)
            {

                // top y coordinate for the current channel
                int curChTop = chMargin.Top + j * (chHeight + chMargin.Top + chMargin.Bottom);

                // print the channel labels
                if (channelLabelsVisible)
                {
                    // Each band starts at Top + j * (ChannelHeight + Top + Bottom); with defaults
                    // of 30 and 10 this gives 10, 60 and 110 for the first three channels, and the
                    // label sits at the band's top left.
                    e.Graphics.DrawString(channels[j].Text, channelLabelFont, Brushes.Black, chMargin.Left, curChTop);
                }

                // print all transitions
                for (int i = 0; i < channels[j].Transistions.Count; i++)
                {
                    // Bus, High, Low and HiZ draw in the transition's own color, while the slanted
                    // cases below use the black linePen whatever ForeColor is.
                    Pen transistionPen = new Pen(channels[j].Transistions[i].ForeColor);

                    switch (channels[j].Transistions[i].Value)
                    {
                        case SingleTransition.BusValues.Bus:
                            e.Graphics.DrawLine(transistionPen, startX + channels[j].Transistions[i].Start, curChTop,
                                startX + channels[j].Transistions[i].Start + channels[j].Transistions[i].Length, curChTop);
                            e.Graphics.DrawLine(transistionPen, startX + channels[j].Transistions[i].Start, curChTop + chHeight,
                                startX + channels[j].Transistions[i].Start + channels[j].Transistions[i].Length, curChTop + chHeight);
                            break;
                        case SingleTransition.BusValues.High:
                            e.Graphics.DrawLine(transistionPen, startX + channels[j].Transistions[i].Start, curChTop,
                                startX + channels[j].Transistions[i].Start + channels[j].Transistions[i].Length, curChTop);
                            break;
                        case SingleTransition.BusValues.Low:
                            e.Graphics.DrawLine(transistionPen, startX + channels[j].Transistions[i].Start, curChTop + chHeight,
                                startX + channels[j].Transistions[i].Start + channels[j].Transistions[i].Length, curChTop + chHeight);
                            break;
                        // A 4-pixel line along the band's middle at curChTop + ChannelHeight / 2,
                        // using integer division, so a height of 30 gives 15.
                        case SingleTransition.BusValues.HiZ:
                            Pen hiZPen = new Pen(transistionPen.Color, 4);
                            e.Graphics.DrawLine(hiZPen, startX + channels[j].Transistions[i].Start, curChTop + chHeight / 2,
                                startX + channels[j].Transistions[i].Start + channels[j].Transistions[i].Length, curChTop + chHeight / 2);
                            hiZPen.Dispose();
                            break;
                        // Two diagonals across the span form an X between the rails.
                        case SingleTransition.BusValues.BusCross:
                            e.Graphics.DrawLine(linePen, startX + channels[j].Transistions[i].Start, curChTop,
                                startX + channels[j].Transistions[i].Start + channels[j].Transistions[i].Length, curChTop + chHeight);
                            e.Graphics.DrawLine(linePen, startX + channels[j].Transistions[i].Start, curChTop + chHeight,
                                startX + channels[j].Transistions[i].Start + channels[j].Transistions[i].Length, curChTop);
                            break;
                        // The top-left line stops at the centre of the span and band, and the
                        // bottom-left line runs to the top-right corner, so the two meet at the
                        // centre and only the high side continues.
                        case SingleTransition.BusValues.BusToHigh:
                            e.Graphics.DrawLine(linePen, startX + channels[j].Transistions[i].Start, curChTop,
                                startX + channels[j].Transistions[i].Start + channels[j].Transistions[i].Length / 2, curChTop + chHeight / 2);
                            e.Graphics.DrawLine(linePen, startX + channels[j].Transistions[i].Start, curChTop + chHeight,
                                startX + channels[j].Transistions[i].Start + channels[j].Transistions[i].Length, curChTop);
                            break;
                        // Mirror of BusToHigh: the full diagonal ends on the low rail, and the
                        // bottom-left line stops at the centre.
                        case SingleTransition.BusValues.BusToLow:
                            e.Graphics.DrawLine(linePen, startX + channels[j].Transistions[i].Start, curChTop,
                                startX + channels[j].Transistions[i].Start + channels[j].Transistions[i].Length, curChTop + chHeight);
                            e.Graphics.DrawLine(linePen, startX + channels[j].Transistions[i].Start, curChTop + chHeight,
                                startX + channels[j].Transistions[i].Start + channels[j].Transistions[i].Length / 2, curChTop + chHeight / 2);
                            break;
                        case SingleTransition.BusValues.HighToLow:
                            e.Graphics.DrawLine(linePen, startX + channels[j].Transistions[i].Start, curChTop,
                                startX + channels[j].Transistions[i].Start + channels[j].Transistions[i].Length, curChTop + chHeight);
                            break;
                        case SingleTransition.BusValues.LowToHigh:
                            e.Graphics.DrawLine(linePen, startX + channels[j].Transistions[i].Start, curChTop + chHeight,
                                startX + channels[j].Transistions[i].Start + channels[j].Transistions[i].Length, curChTop);
                            break;
                    }


                    // An empty Text draws no label; otherwise the label is centred on the span and
                    // the band. For example, startX 70, Start 100, Length 100 and a 30-pixel label
                    // give x = 70 + 100 + 50 - 15 = 205.
                    if (channels[j].Transistions[i].Text != "")
                    {
                        SizeF labelSize = e.Graphics.MeasureString(channels[j].Transistions[i].Text, transitionLabelFont);

                        int startLabelX = startX + channels[j].Transistions[i].Start + (channels[j].Transistions[i].Length / 2) - (int)labelSize.Width / 2;
                        e.Graphics.DrawString(channels[j].Transistions[i].Text, transitionLabelFont, Brushes.Black, startLabelX, (float)curChTop + chHeight / 2 - labelSize.Height / 2f);
                    }

                    // channelMaxX keeps the furthest Start + Length over all channels processed so
                    // far.
                    if (channels[j].Transistions[i].Start + channels[j].Transistions[i].Length > channelMaxX)
                        channelMaxX = channels[j].Transistions[i].Start + channels[j].Transistions[i].Length;

                    transistionPen.Dispose();
                }
                // Runs once per channel inside the loop; under GrowAndShrink the width covers the
                // widest channel seen so far, while the other mode only ever grows the control. Setting
                // Width or Height here can trigger another paint.
                if (AutoSize)
                {
                    // Width is startX + channelMaxX + the control's own Padding.Right + 20; height
                    // is Top + Count * (ChannelHeight + Top + Bottom), e.g. 10 + 2 * 50 = 110 for
                    // two channels with default sizes.
                    if (AutoSizeMode == AutoSizeMode.GrowAndShrink)
                    {
                        this.Width = Math.Max(1, startX + channelMaxX +
                                           this.Padding.Right + 20);
                        this.Height = Math.Max(1, chMargin.Top +
                                           channels.Count * (chHeight + chMargin.Top + chMargin.Bottom));
                    }
                    else 
                    {
                        this.Width = Math.Max(this.Width, startX + channelMaxX +
                                          this.Padding.Right + 20);
                        this.Height = Math.Max(this.Height, chMargin.Top +
                                           channels.Count * (chHeight + chMargin.Top + chMargin.Bottom));
                    }
                }
            }

            linePen.Dispose();
            dottedLinePen.Dispose();
            channelLabelFont.Dispose();
            transitionLabelFont.Dispose();
        }

        /// <summary>
        /// components starts as null and InitializeComponent never sets it, so only the base
        /// disposal runs here unless other code assigns it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets a white background and a 238 by 63 default size and wires the Paint handler;
        /// SuspendLayout and ResumeLayout(false) apply these without an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BusDiagram
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "BusDiagram";
            this.Size = new System.Drawing.Size(238, 63);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.BusDiagram_Paint);
            this.ResumeLayout(false);

        }
    }
}
