/*
 * A bordered panel with a caption label, bound to one backend parameter. The constructor
 * subscribes to the parameter's change notifications, builds the child controls, and then applies
 * the caller's position, size and colour. A change of the parameter's CurrentValue is passed on to
 * ChangeState.
 */
using System;
using System.Windows.Forms;
using DortaTor.HSC.SPI.Backend;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

namespace DortaTor.HSC.SPI.GUI
{
    public sealed class LEDArray : UIElement
    {
        private Label label1;
        private int parameterWidth;

        public LEDArray(Parameter parameter, System.Drawing.Point p, System.Drawing.Size s, System.Drawing.Color cl)
        {
            this.Param = parameter;
            this.DefBackColor = cl;
            // The handler casts the event args to PropertyChangedEventArgs and the sender to
            // Parameter, so the parameter must raise its event with those types.
            parameter.PropertyChanged += ParameterPropertyChanged;

            // InitializeComponent sets its own Name, Size and BackColor, so the caller's values
            // are assigned after it and replace those defaults.
            this.InitializeComponent();

            this.Location = p;

            this.Name = parameter.Name;
            this.Size = s;
            this.BackColor = this.DefBackColor;
            this.label1.Text = parameter.Name;

            // The parameter's width in bits is the sum of its bit fields; for example, fields of 3
            // and 5 bits give 8.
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

            //enable cross-thread call checks
            Control.CheckForIllegalCrossThreadCalls = true;
        }

        protected override
            void OnHovering(object sender, EventArgs e)
        {
            base.OnHovering(sender, e);
        }

        private void ChangeState(UInt64 b)
        {

        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();

            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Margin = new System.Windows.Forms.Padding(0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(234, 28);
            this.label1.TabIndex = 2;
            this.label1.Text = "caption\r\nline2";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // LEDArray
            // 
            this.BackColor = System.Drawing.SystemColors.Highlight;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.label1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "LEDArray";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(240, 70);

            this.MouseEnter += OnHovering;
            this.ResumeLayout(false);

        }

        private void ParameterPropertyChanged(object sender, EventArgs e)
        {
            // Notifications about any other property are ignored.
            if ((((System.ComponentModel.PropertyChangedEventArgs)e).PropertyName.Equals("CurrentValue")))
                ChangeState(((Parameter)sender).CurrentValue);
        }

        private void StateChanged(object sender, NationalInstruments.UI.ActionEventArgs e)
        {
            if (e.Action == NationalInstruments.UI.Action.MouseButtonPressed)
                return;
            this.BackColor = System.Drawing.Color.Yellow;
        }
    }
}
