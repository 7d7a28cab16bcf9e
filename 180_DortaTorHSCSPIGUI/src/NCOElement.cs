/*
 * Edits a frequency tuning word in one of two ways: directly in hex, or by entering a frequency
 * shift and a DAC frequency from which the word is computed. Either way the word is written to the
 * parameter. The constructor sums the bit-field widths to size the hex field and its range.
 * CurrentValue changes on the parameter are pushed back into the hex field, which clears the
 * yellow pending highlight once the reported value matches the field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

using DortaTor.HSC.SPI.Backend;

namespace DortaTor.HSC.SPI.GUI
{
    /// <summary>
    /// Version of the numberscroll element meant for AD9361's NCO
    /// </summary>
    public sealed class NCOElement : UIElement
    {
        private Label label1;
        private Label label2;
        private NumericEdit numericEdit2;
        private Label label3;
        private NumericEdit numericEdit3;
        private Label label4;
        private Label label5;
        private NumericEdit fShift;

        /// <summary>
        /// the width of the bitfield / word length
        /// </summary>
        private short parameterWidth;

        public NCOElement(Parameter parameter, System.Drawing.Point p, System.Drawing.Size s, Color cl)
        {
            Param = parameter;
            DefBackColor = cl;

            parameter.PropertyChanged += ParameterPropertyChanged;

            // The word width is the sum of all bit-field widths; it sets both the hex digit count
            // and the upper bound 2^width-1 below.
            foreach (var bitField in parameter.BitField)
            {
                parameterWidth += bitField.Width;
            }

            InitializeComponent();

            // One hex digit per four bits replaces the 10-digit mode set in InitializeComponent; a
            // 32-bit word shows 8 digits.
            numericEdit3.FormatMode = NumericFormatMode.CreateHexadecimalMode(parameterWidth / 4, true);

            numericEdit3.Range = new Range(0, Math.Pow(2, parameterWidth) - 1);

            Location = p;

            Name = parameter.Name;

            Width = s.Width;

            BackColor = DefBackColor;
        }

        #region Helper Methods

        private void ChangeState(ulong b)
        {
            // A matching value means the earlier write has come back, so the yellow highlight is
            // cleared. A different value is copied into the field instead, and StateChanged
            // returns early when that change is reported as OnAccessor, so nothing is written
            // back.
            if (numericEdit3.Value == b)
            {
                BackColor = DefBackColor;
            }
            else
            {
                numericEdit3.Value = b;
            }
        }

        #endregion Helper Methods

        #region Component Designer generated code

        private void InitializeComponent()
        {
            label1 = new System.Windows.Forms.Label();
            fShift = new NationalInstruments.UI.WindowsForms.NumericEdit();
            label2 = new System.Windows.Forms.Label();
            numericEdit2 = new NationalInstruments.UI.WindowsForms.NumericEdit();
            label3 = new System.Windows.Forms.Label();
            numericEdit3 = new NationalInstruments.UI.WindowsForms.NumericEdit();
            label4 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(fShift)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(numericEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(numericEdit3)).BeginInit();
            SuspendLayout();
            // 
            // label1
            // 
            label1.BackColor = System.Drawing.Color.Transparent;
            label1.Location = new System.Drawing.Point(3, 3);
            label1.Margin = new System.Windows.Forms.Padding(0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(112, 28);
            label1.TabIndex = 4;
            label1.Text = "F Shift";
            label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // fShift
            // 
            fShift.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S0'Hz'", true);
            fShift.Location = new System.Drawing.Point(3, 44);
            fShift.Name = "fShift";
            fShift.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            fShift.Size = new System.Drawing.Size(112, 20);
            fShift.TabIndex = 3;
            fShift.AfterChangeValue += Frequency_AfterChangeValue;
            // 
            // label2
            // 
            label2.BackColor = System.Drawing.Color.Transparent;
            label2.Location = new System.Drawing.Point(121, 3);
            label2.Margin = new System.Windows.Forms.Padding(0);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(112, 28);
            label2.TabIndex = 6;
            label2.Text = "F DAC";
            label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // numericEdit2
            // 
            numericEdit2.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S0'Hz'", true);
            numericEdit2.Location = new System.Drawing.Point(123, 44);
            numericEdit2.Name = "numericEdit2";
            numericEdit2.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceValue;
            numericEdit2.Range = new NationalInstruments.UI.Range(0D, 2500000000D);
            numericEdit2.Size = new System.Drawing.Size(112, 20);
            numericEdit2.TabIndex = 5;
            numericEdit2.AfterChangeValue += Frequency_AfterChangeValue;
            // 
            // label3
            // 
            label3.BackColor = System.Drawing.Color.Transparent;
            label3.Location = new System.Drawing.Point(239, 3);
            label3.Margin = new System.Windows.Forms.Padding(0);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(112, 28);
            label3.TabIndex = 8;
            label3.Text = "NCO\r\nFTW";
            label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // numericEdit3
            // 
            numericEdit3.CoercionMode = NationalInstruments.UI.NumericCoercionMode.ToInterval;
            numericEdit3.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateHexadecimalMode(10, true);
            numericEdit3.Location = new System.Drawing.Point(243, 44);
            numericEdit3.Name = "numericEdit3";
            numericEdit3.Size = new System.Drawing.Size(112, 20);
            numericEdit3.TabIndex = 7;
            numericEdit3.AfterChangeValue += StateChanged;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(106, 3);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(12, 13);
            label4.TabIndex = 9;
            label4.Text = "/";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(236, 3);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(16, 13);
            label5.TabIndex = 10;
            label5.Text = "->";
            // 
            // NCOElement
            // 
            BackColor = System.Drawing.Color.Transparent;
            BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            Controls.Add(label5);
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(numericEdit3);
            Controls.Add(label2);
            Controls.Add(numericEdit2);
            Controls.Add(label1);
            Controls.Add(fShift);
            Margin = new System.Windows.Forms.Padding(0);
            Name = "NCOElement";
            Padding = new System.Windows.Forms.Padding(3);
            Size = new System.Drawing.Size(360, 70);
            ((System.ComponentModel.ISupportInitialize)(fShift)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(numericEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(numericEdit3)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion Component Designer generated code

        #region Event Handlers

        /// <summary>
        /// event handler for changing in frequency displacement.
        /// checks if the value is withing the allowed tone range
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Frequency_AfterChangeValue(object sender, AfterChangeNumericValueEventArgs e)
        {
            // A write happens only when the DAC frequency is positive and the shift lies within
            // plus or minus half of it; otherwise the element turns yellow and nothing is written.
            if (numericEdit2.Value > 0 && fShift.Value >= -numericEdit2.Value / 2 && fShift.Value <= numericEdit2.Value / 2)
            {
                BackColor = DefBackColor;

                // Negative shifts wrap to the top of the word range. With width 32 and a 1 GHz
                // DAC, +250 MHz gives 0.25 × 4294967295, truncated to 1073741823. -250 MHz gives
                // 0.75 × 4294967295, truncated to 3221225471.
                if (fShift.Value >= 0)
                {
                    // write fShift/fDac*(2^width-1)
                    Param.WriteParameter((ulong)(fShift.Value / numericEdit2.Value * (Math.Pow(2, parameterWidth) - 1)));
                }
                else
                {
                    // write (1-abs(fShift)/fDac)*(2^width-1)
                    Param.WriteParameter((ulong)((1 - Math.Abs(fShift.Value) / numericEdit2.Value) * (Math.Pow(2, parameterWidth) - 1)));
                }
            }
            else
            {
                BackColor = Color.Yellow;
            }
        }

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

        /// <summary>
        /// gets called when the value of the numeric edit is changed
        /// highlights the element and writes the value to the parameter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StateChanged(object sender, AfterChangeNumericValueEventArgs e)
        {
            if (e.Action == NationalInstruments.UI.Action.OnAccessor)
                return;

            // Only real edits are written, and the yellow highlight stays until ChangeState sees
            // the parameter report the same value.
            if (e.OldValue != e.NewValue)
            {
                BackColor = Color.Yellow;

                Param.WriteParameter((ulong)numericEdit3.Value);
            }
        }

        #endregion Event Handlers
    }
}
