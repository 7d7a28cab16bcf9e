/*
 * Shows a one-bit parameter as a labelled LED: the constructor sizes the label and LED to the
 * requested size and subscribes to the parameter, and each CurrentValue change turns the LED on or
 * off.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using NationalInstruments.UI.WindowsForms;

using DortaTor.HSC.SPI.Backend;

namespace DortaTor.HSC.SPI.GUI
{
    /// <summary>
    /// this class represents a one bit wide parameter -> LED
    /// </summary>
    public sealed class Indicator : UIElement
    {
        private Label label1;
        private Led led1;

        public Indicator(Parameter parameter, System.Drawing.Point p, System.Drawing.Size s, Color back, Color on, Color off)
        {
            InitializeComponent();

            Param = parameter;

            label1.Text = parameter.Name;

            // Six pixels are the left and right padding of 3 each, so both children fill the inner
            // width; a 120-pixel element gives 114.
            label1.Width = s.Width - 6;

            led1.Width = s.Width - 6;

            // Thirty-one covers the 3-pixel top padding and the 28-pixel label, so a 70-pixel
            // element gives a 39-pixel LED.
            led1.Height = s.Height - 31;

            led1.OnColor = on;

            led1.OffColor = off;

            Size = s;

            Location = p;

            BackColor = back;

            parameter.PropertyChanged += ParameterPropertyChanged;
        }

        protected override void OnHovering(object sender, EventArgs e)
        {
            base.OnHovering(sender, e);
        }

        /// <summary>
        /// Only 0 and 1 change the LED; any other value leaves it in its previous state.
        /// </summary>
        private void ChangeState(ulong v)
        {
            switch (v)
            {
                case 0:
                    led1.Value = false;
                    break;
                case 1:
                    led1.Value = true;
                    break;
            }
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            label1 = new Label();
            led1 = new Led();
            ((System.ComponentModel.ISupportInitialize)led1).BeginInit();
            SuspendLayout();
            // 
            // label1
            // 
            label1.BackColor = Color.Transparent;
            label1.Dock = DockStyle.Top;
            label1.Location = new System.Drawing.Point(3, 3);
            label1.Margin = new Padding(0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(114, 28);
            label1.TabIndex = 3;
            label1.Text = "caption";
            label1.TextAlign = ContentAlignment.TopCenter;
            // 
            // led1
            // 
            led1.Caption = "caption";
            led1.CaptionBackColor = SystemColors.Window;
            led1.CaptionPosition = NationalInstruments.UI.CaptionPosition.Left;
            led1.CaptionVerticalOrientation = NationalInstruments.UI.VerticalCaptionOrientation.Right;
            led1.CaptionVisible = false;
            led1.Dock = DockStyle.Bottom;
            led1.LedStyle = NationalInstruments.UI.LedStyle.Round3D;
            led1.Location = new System.Drawing.Point(3, 39);
            led1.Margin = new Padding(0);
            led1.Name = "led1";
            led1.Size = new System.Drawing.Size(114, 30);
            led1.TabIndex = 0;
            // 
            // Indicator
            // 
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BorderStyle = BorderStyle.Fixed3D;
            Controls.Add(label1);
            Controls.Add(led1);
            Margin = new Padding(0);
            Name = "Indicator";
            Padding = new Padding(3, 3, 3, 1);
            Size = new System.Drawing.Size(120, 70);
            MouseEnter += OnHovering;
            ((System.ComponentModel.ISupportInitialize)led1).EndInit();
            ResumeLayout(false);
        }

        #endregion Component Designer generated code

        #region Event Handlers

        /// <summary>
        /// event handler for parameter changing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ParameterPropertyChanged(object sender, EventArgs e)
        {
            if (((System.ComponentModel.PropertyChangedEventArgs)e).PropertyName == "CurrentValue")
            {
                ChangeState(((Parameter)sender).CurrentValue);
            }
        }

        #endregion Event Handlers
    }
}
