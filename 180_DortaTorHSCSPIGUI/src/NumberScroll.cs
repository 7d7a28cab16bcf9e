/*
 * Shows one parameter as a captioned numeric field. Its display format and allowed range come from
 * the parameter's unit and constraints, or from its bit width when it has no constraints. User
 * edits turn the element yellow and are written to the parameter. CurrentValue notifications
 * update the field, and a reported value equal to the field restores the default background.
 * Read-only parameters get a field that cannot be edited.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;
using DortaTor.HSC.SPI.Backend;

namespace DortaTor.HSC.SPI.GUI
{

    /// <summary>
    /// this is the numeric box UI element which
    /// describes all parameters on a panel
    /// </summary>
    public sealed class NumberScroll : UIElement
    {
        private Label label1;

        private NumericEdit numericEdit1;

        /// <summary>
        /// global for passing the parameter bit field width
        /// saves time
        /// </summary>
        private int parameterWidth;

        /// <summary>
        /// defined in this file, the actual GUI element built together
        /// associated parameter
        /// size
        /// point of displacement
        /// default color for theme bafflement
        /// </summary>
        public NumberScroll(Parameter parameter, System.Drawing.Point p, System.Drawing.Size s, Color cl)
        {
            Param = parameter;

            DefBackColor = cl;

            parameter.PropertyChanged += ParameterPropertyChanged;

            InitializeComponent();

            Location = p;

            Name = parameter.Name;

            Size = s;

            BackColor = DefBackColor;

            numericEdit1.Name = parameter.Name;

            label1.Text = parameter.Name;

            if (parameter.Access == ParameterAccess.R)
            {
                numericEdit1.InteractionMode = NumericEditInteractionModes.NoEdit;
            }

            //Find the width of the underlying parameter:
            foreach (var bitField in parameter.BitField)
            {
                //The width of each bit field is added together to get the parameter width
                parameterWidth += bitField.Width;
            }
            DortaTor.HSC.SPI.Backend.Numeric parameterConstraints;
            // Without constraints the range is the full unsigned span of the bit width, for
            // example 0 to 255 for 8 bits.
            if (parameter.Constraints == null)
            {
                parameterConstraints = new DortaTor.HSC.SPI.Backend.Numeric()
                {
                    RangeHigh = (ulong)(Math.Pow(2, Convert.ToInt32(parameterWidth)) - 1),
                    RangeLow = 0
                };
            }
            else
            {
                // Constraints are expected to be DortaTor.HSC.SPI.Backend.Numeric here.
                parameterConstraints = (DortaTor.HSC.SPI.Backend.Numeric)(parameter.Constraints);
            }

            NumericFormatMode numericFormat;

            switch (parameterConstraints.Unit)
            {
                case NumericUnit.Binary:
                    numericFormat = NumericFormatMode.CreateBinaryMode(parameterWidth);
                    break;
                case NumericUnit.Amps:
                    numericFormat = NumericFormatMode.CreateEngineeringMode("S'A'", true);
                    break;
                case NumericUnit.Hertz:
                    numericFormat = NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
                    break;
                case NumericUnit.Volts:
                    numericFormat = NumericFormatMode.CreateEngineeringMode("S'V'", true);
                    break;
                case NumericUnit.Watts:
                    numericFormat = NumericFormatMode.CreateEngineeringMode("S'W'", true);
                    break;
                case NumericUnit.Decimal:
                    numericFormat = NumericFormatMode.CreateSimpleDoubleMode();
                    break;
                case NumericUnit.Hex:
                case NumericUnit.SignedBinary:
                default:
                    // The hex digit count is ceil(log16(RangeHigh)); a RangeHigh of 4095 gives
                    // log16 of about 2.9999 and so 3 digits.
                    numericFormat = NumericFormatMode.CreateHexadecimalMode((int)Math.Ceiling(Math.Log10(parameterConstraints.RangeHigh) / Math.Log10(16)), true);
                    // For SignedBinary the field also gets a SignedBinary coercion mode built from
                    // the width, 2^(width-1)+|RangeLow| and RangeHigh.
                    if (parameterConstraints.Unit == NumericUnit.SignedBinary)
                        numericEdit1.CoercionMode = new SignedBinary((byte)parameterWidth, (long)Math.Pow(2, parameterWidth - 1) + Math.Abs(parameterConstraints.RangeLow), (long)parameterConstraints.RangeHigh);
                    break;
            }

            numericEdit1.FormatMode = numericFormat;
            // Signed values are edited on a range that starts at 0: width 8 with RangeLow -100
            // gives 0 to 128 + 100 = 228. Every other unit uses RangeLow to RangeHigh directly.
            if (parameterConstraints.Unit == NumericUnit.SignedBinary)
                numericEdit1.Range = new Range(0, (long)Math.Pow(2, parameterWidth - 1) + Math.Abs(parameterConstraints.RangeLow));
            else
                numericEdit1.Range = new Range(parameterConstraints.RangeLow, (long)parameterConstraints.RangeHigh);

            // This is a process-wide static switch on Control, not a per-element setting. With it
            // set, touching a control from a thread other than the one that created it raises an
            // exception, so PropertyChanged must be raised on the UI thread for ChangeState to
            // update the field.
            CheckForIllegalCrossThreadCalls = true;
        }

        protected override void OnHovering(object sender, EventArgs e)
        {
            base.OnHovering(sender, e);
        }

        #region Helper Methods

        private void ChangeState(ulong b)
        {
            // Equal means the written value has come back, so the highlight set by StateChanged is
            // cleared. A different value is copied into the field, and StateChanged skips that
            // change when it is reported as OnAccessor.
            if (numericEdit1.Value == b)
            {
                BackColor = DefBackColor;
            }
            else
            {
                numericEdit1.Value = b;
            }
        }

        #endregion Helper Methods

        #region Component Designer generated code

        private void InitializeComponent()
        {
            label1 = new System.Windows.Forms.Label();
            numericEdit1 = new NationalInstruments.UI.WindowsForms.NumericEdit();
            ((System.ComponentModel.ISupportInitialize)numericEdit1).BeginInit();
            SuspendLayout();
            // 
            // label1
            // 
            label1.BackColor = System.Drawing.Color.Transparent;
            label1.Dock = System.Windows.Forms.DockStyle.Top;
            label1.Location = new System.Drawing.Point(3, 3);
            label1.Margin = new System.Windows.Forms.Padding(0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(114, 28);
            label1.TabIndex = 2;
            label1.Text = "caption\r\nline2";
            label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // numericEdit1
            // 
            numericEdit1.AutoSize = true;
            numericEdit1.CoercionMode = NationalInstruments.UI.NumericCoercionMode.ToInterval;
            numericEdit1.Dock = System.Windows.Forms.DockStyle.Bottom;
            numericEdit1.Location = new System.Drawing.Point(3, 47);
            numericEdit1.Name = "numericEdit1";
            numericEdit1.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            numericEdit1.Size = new System.Drawing.Size(114, 20);
            numericEdit1.TabIndex = 0;
            numericEdit1.AfterChangeValue += StateChanged;
            // 
            // NumberScroll
            // 
            BackColor = System.Drawing.SystemColors.Highlight;
            BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            Controls.Add(label1);
            Controls.Add(numericEdit1);
            Margin = new System.Windows.Forms.Padding(0);
            Name = "NumberScroll";
            Padding = new System.Windows.Forms.Padding(3);
            Size = new System.Drawing.Size(120, 70);
            MouseEnter += OnHovering;
            ((System.ComponentModel.ISupportInitialize)numericEdit1).EndInit();
            ResumeLayout(false);
            PerformLayout();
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

        private void StateChanged(object sender, ActionEventArgs e)
        {
            // Only changes not reported as OnAccessor count as user edits. Unlike the OldValue
            // check in NCOElement, every such change is written, and the value goes through a uint
            // cast.
            if (e.Action == NationalInstruments.UI.Action.OnAccessor)
                return;

            {
                BackColor = Color.Yellow;

                Param.WriteParameter((uint)numericEdit1.Value);
            }
        }

        #endregion Event Handlers
    }
}
