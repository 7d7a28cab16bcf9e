/*
 * A bordered panel that shows one backend parameter as a tank level from 0 to the parameter's bit
 * width. Values from the device arrive through ParameterPropertyChanged and ChangeState, which
 * turn a run of low set bits into a level. A level the user drags arrives through StateChanged,
 * which writes the matching bit pattern back. For read-only parameters, dragging the tank is
 * turned off.
 */
using System;
using System.Windows.Forms;
using DortaTor.HSC.SPI.Backend;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

namespace DortaTor.HSC.SPI.GUI
{
    public sealed class ThermometerElement : UIElement
    {
        private Label label1;
        private Tank tank1;
        private int parameterWidth;

        public ThermometerElement(Parameter parameter, System.Drawing.Point p, System.Drawing.Size s, System.Drawing.Color cl)
        {
            this.Param = parameter;
            this.DefBackColor = cl;
            // The handler casts the sender to Parameter and the args to PropertyChangedEventArgs,
            // so those types are required.
            parameter.PropertyChanged += ParameterPropertyChanged;

            this.InitializeComponent();

            this.Location = p;

            this.Name = parameter.Name;
            this.Size = s;
            this.BackColor = this.DefBackColor;
            this.label1.Text = parameter.Name;

            if (parameter.Access == ParameterAccess.R)
                tank1.InteractionMode = LinearNumericPointerInteractionModes.None;

            // The parameter's width in bits is the sum of its bit fields, for example 4 + 4 = 8.
            foreach (BitField b in parameter.BitField)
            {
                parameterWidth += b.Width;
            }

            DortaTor.HSC.SPI.Backend.Numeric range;

            if (parameter.Constraints == null)
            {
                range = new DortaTor.HSC.SPI.Backend.Numeric();
                range.RangeHigh = (UInt64)(Math.Pow(2, Convert.ToInt32(parameterWidth)) - 1);
                range.RangeLow = 0;
            }
            else
                range = (DortaTor.HSC.SPI.Backend.Numeric)parameter.Constraints;
            // This replaces the fixed 0..8 range from InitializeComponent, giving one level per
            // bit; a 4-bit parameter gets 0..4.
            tank1.Range = new NationalInstruments.UI.Range(0, parameterWidth);

            //enable cross-thread call checks
            Control.CheckForIllegalCrossThreadCalls = true;
        }

        protected override
            void OnHovering(object sender, EventArgs e)
        {
            base.OnHovering(sender, e);
        }

        /// <summary>
        /// A value whose set bits form an unbroken run from bit 0 maps to the run's length: 0→0,
        /// 1→1, 3→2, up to 255→8. For example, 7 gives level 3. Any other value, such as 5 or 256,
        /// turns the panel red and drives the level to 0.
        /// </summary>
        private void ChangeState(UInt64 b)
        {
            uint i;
            switch (b)
            {
                case 0:
                    i = 0;
                    break;
                case 1:
                    i = 1;
                    break;
                case 3:
                    i = 2;
                    break;
                case 7:
                    i = 3;
                    break;
                case 15:
                    i = 4;
                    break;
                case 31:
                    i = 5;
                    break;
                case 63:
                    i = 6;
                    break;
                case 127:
                    i = 7;
                    break;
                case 255:
                    i = 8;
                    break;
                default:
                    i = 0;
                    this.BackColor = System.Drawing.Color.Red;
                    // If the tank already shows 0, the method returns here so the red stays; the
                    // match check below would otherwise restore the default colour.
                    if (this.tank1.Value == i)
                        return;
                    break;
            }
            // The colour goes back to the default only when the level already matches. After a new
            // level is set, the panel keeps its current colour until a later update finds a match.
            if (this.tank1.Value == i)
            {
                this.BackColor = this.DefBackColor;
                return;
            }
            this.tank1.Value = i;
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.tank1 = new NationalInstruments.UI.WindowsForms.Tank();

            ((System.ComponentModel.ISupportInitialize)(this.tank1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Margin = new System.Windows.Forms.Padding(0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(114, 28);
            this.label1.TabIndex = 2;
            this.label1.Text = "caption\r\nline2";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // tank1
            // 
            this.tank1.CaptionVisible = false;
            this.tank1.FillColor = System.Drawing.SystemColors.MenuHighlight;
            this.tank1.InteractionMode = NationalInstruments.UI.LinearNumericPointerInteractionModes.DragPointer | NationalInstruments.UI.LinearNumericPointerInteractionModes.SnapPointer;
            this.tank1.Location = new System.Drawing.Point(3, 40);
            this.tank1.Name = "tank1";
            this.tank1.Range = new NationalInstruments.UI.Range(0, 8);
            this.tank1.ScalePosition = NationalInstruments.UI.NumericScalePosition.Right;
            this.tank1.Size = new System.Drawing.Size(114, 28);
            this.tank1.TabIndex = 3;
            this.tank1.TankStyle = NationalInstruments.UI.TankStyle.Raised3D;
            this.tank1.AfterChangeValue += StateChanged;
            
            // 
            // ThermometerElement
            // 
            this.BackColor = System.Drawing.SystemColors.Highlight;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.tank1);
            this.Controls.Add(this.label1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ThermometerElement2";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(120, 70);

            this.MouseEnter += OnHovering;
            ((System.ComponentModel.ISupportInitialize)(this.tank1)).EndInit();
            this.ResumeLayout(false);

        }

        private void ParameterPropertyChanged(object sender, EventArgs e)
        {
            if ((((System.ComponentModel.PropertyChangedEventArgs)e).PropertyName.Equals("CurrentValue")))
                ChangeState(((Parameter)sender).CurrentValue);
        }

        private void StateChanged(object sender, NationalInstruments.UI.ActionEventArgs e)
        {
            // OnAccessor means the level was set from code (ChangeState); writing it would echo the
            // device value back to it.
            if(e.Action == NationalInstruments.UI.Action.MouseButtonPressed || e.Action == NationalInstruments.UI.Action.OnAccessor)
                return;
            this.BackColor = System.Drawing.Color.Yellow;
            // Level n is written as 2^n − 1, the inverse of ChangeState; level 3 writes 7 (binary
            // 111). The yellow stays until the device reports the matching value and ChangeState
            // restores the default colour.
            Param.WriteParameter((UInt32)(Math.Pow(2, this.tank1.Value) - 1));
        }
    }
}
