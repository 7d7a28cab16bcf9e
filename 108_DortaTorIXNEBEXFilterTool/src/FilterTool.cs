using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;
using NationalInstruments.Analysis.Dsp.Filters;
using NationalInstruments.Analysis.SpectralMeasurements;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.FilterTool
{
    /// <summary>
    /// All settings live in the child controls themselves, and redraw_graph reads them afresh on
    /// every call rather than caching anything.
    /// </summary>
    public class FilterTool : UserControl
    {
        IDataVector IDataVector;
        IDataVector QDataVector;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_sampleFrequency;
        private NationalInstruments.UI.WindowsForms.WaveformGraph waveformGraph1;
        private NationalInstruments.UI.WaveformPlot waveformPlot_filter1;
        private NationalInstruments.UI.XAxis xAxis1;
        private NationalInstruments.UI.YAxis yAxis1;
        private NationalInstruments.UI.WaveformPlot waveformPlot_filter2;
        private NationalInstruments.UI.WaveformPlot waveformPlot_filter3;
        private NationalInstruments.UI.WaveformPlot waveformPlot_overall;
        private System.Windows.Forms.GroupBox groupBox_filter1;
        private System.Windows.Forms.CheckBox checkBox_filter1_enable;
        private System.Windows.Forms.GroupBox groupBox_filter2;
        private System.Windows.Forms.CheckBox checkBox_filter2_enable;
        private System.Windows.Forms.GroupBox groupBox_filter3;
        private System.Windows.Forms.CheckBox checkBox_filter3_enable;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBox_filter1CenterFreq;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBox_filter2CenterFreq;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBox_filter3CenterFreq;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_afterFilter1freq;
        private System.Windows.Forms.Label label5;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_afterFilter2freq;
        private System.Windows.Forms.Label label6;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_samplerate;
        private System.Windows.Forms.Label label7;
        private NationalInstruments.UI.WindowsForms.Legend legend1;
        private NationalInstruments.UI.LegendItem legendItem_filter1;
        private NationalInstruments.UI.LegendItem legendItem_filter2;
        private NationalInstruments.UI.LegendItem legendItem_filter3;
        private NationalInstruments.UI.LegendItem legendItem_overall;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_passband1width;
        private NationalInstruments.UI.XYRangeAnnotation xyRangeAnnotation_passband1;
        private System.Windows.Forms.Label label11;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_passband1start;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_passband1end;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.ComboBox comboBox_dataSource;
        private System.Windows.Forms.CheckBox checkBox_enableSinx;
        private System.Windows.Forms.Label label8;
        private NationalInstruments.UI.WaveformPlot waveformPlot_sinx;
        private NationalInstruments.UI.LegendItem legendItem_sinx;
        private NationalInstruments.UI.WaveformPlot waveformPlot_data;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label15;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_passband2end;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_passband2start;
        private System.Windows.Forms.Label label16;
        private NationalInstruments.UI.WindowsForms.NumericEdit numericEdit_passband2width;
        private NationalInstruments.UI.XYRangeAnnotation xyRangeAnnotation_passband2;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox textBox_reg1C;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox textBox_reg1E;
        private System.Windows.Forms.TextBox textBox_reg1D;

        public FilterTool()
        {
            InitializeComponent();
            IDataVector = null;
            QDataVector = null;
            // Moving the index from -1 to 0 raises SelectedIndexChanged, which hides the data plot
            // and runs redraw_graph during construction.
            comboBox_dataSource.SelectedIndex = 0;
        }

        public FilterTool(IDataVector Ivector, IDataVector Qvector)
        {
            InitializeComponent();
            IDataVector = Ivector;
            QDataVector = Qvector;
            comboBox_dataSource.Items.Add("I Data Vector");
            comboBox_dataSource.Items.Add("Q Data Vector");
            comboBox_dataSource.SelectedIndex = 0;
        }

        /// <summary>
        /// Recomputes every plot and the passband readouts from the current control state; all
        /// spectra share an x origin of -8 × data clock and a bin width df, so array index k maps
        /// to frequency -8·fs + k·df.
        /// </summary>
        private void redraw_graph()
        {
            // Reference amplitude that every dB value is divided by before the logarithm, so it
            // sets where 0 dB falls on the plot.
            const double spectrum_ref = 4.316201948111378e-05;
            // Unit impulse of 32767 samples: the 65535 at index 0 is divided back to 1.0 below, so
            // each filter output is that filter's impulse response followed by zeros.
            double[] impulse = new double[32767];
            impulse[0] = 65535.0;
            // Each coefficient set is symmetric, and every other tap is zero except the center
            // one; the three sets add up to 65536, 8192 and 16384, which knorm1..3 compute below.
            double[] filter1_coeffs = { -4.0, 0.0, 13.0, 0.0, -33.0, 0.0, 70.0, 0.0, -135.0, 0.0, 241.0, 0.0, -403.0, 0.0, 644.0, 0.0, -997.0, 0.0, 1515.0, 0.0, -2309.0, 0.0, 3667.0, 0.0, -6639.0, 0.0, 20754.0, 32768.0, 20754.0, 0.0, -6639.0, 0.0, 3667.0, 0.0, -2309.0, 0.0, 1515.0, 0.0, -997.0, 0.0, 644.0, 0.0, -403.0, 0.0, 241.0, 0.0, -135.0, 0.0, 70.0, 0.0, -33.0, 0.0, 13.0, 0.0, -4.0 };
            double[] filter2_coeffs = { -2.0, 0.0, 17.0, 0.0, -75.0, 0.0, 238.0, 0.0, -660.0, 0.0, 2530.0, 4096.0, 2530.0, 0.0, -660.0, 0.0, 238.0, 0.0, -75.0, 0.0, 17.0, 0.0, -2.0 };
            double[] filter3_coeffs = { -39.0, 0.0, 273.0, 0.0, -1102.0, 0.0, 4964.0, 8192.0, 4964.0, 0.0, -1102.0, 0.0, 273.0, 0.0, -39.0 };

            FirDirectFilter filter1 = new FirDirectFilter(filter1_coeffs);
            FirDirectFilter filter2 = new FirDirectFilter(filter2_coeffs);
            FirDirectFilter filter3 = new FirDirectFilter(filter3_coeffs);

            // Dividing the outputs by the coefficient sums scales each filter to a DC gain of 1;
            // for example, filter3's taps add to 16384, twice its 8192 center tap.
            double knorm1 = 0.0, knorm2 = 0.0, knorm3 = 0.0;
            foreach (double c in filter1_coeffs)
                knorm1 += c;

            foreach (double c in filter2_coeffs)
                knorm2 += c;

            foreach (double c in filter3_coeffs)
                knorm3 += c;

            double[] testInput = new double[0];
            // testInput refers to the same array as impulse, so the scaling below changes impulse
            // itself.
            testInput = impulse;
            for (int i = 0; i < testInput.Length; i++)
                testInput[i] /= 65535.0;
            double[] output1 = new double[0];
            double[] output2 = new double[0];
            double[] output3 = new double[0];
        
            // All three filters see the same unit impulse, so the outputs are the three impulse
            // responses.
            output1 = filter1.FilterData(testInput);
            output2 = filter2.FilterData(testInput);
            output3 = filter3.FilterData(testInput);

            for (int i = 0; i < output1.Length; i++)
                output1[i] = output1[i] / knorm1;
            for (int i = 0; i < output2.Length; i++)
                output2[i] = output2[i] / knorm2;
            for (int i = 0; i < output3.Length; i++)
                output3[i] = output3[i] / knorm3;

            double[] spectrum1 = new double[0];
            double[] spectrum2 = new double[0];
            double[] spectrum3 = new double[0];

            // Initial bin width, used when filter 1 is off; when it is on, df is replaced by that
            // spectrum's delta, and filters 2 and 3 and every plot then use df for their offsets
            // and spacing.
            double df = numericEdit_afterFilter1freq.Value / output1.Length;

            if (checkBox_filter1_enable.Checked)
            {
                double[] amplitude, phase;
                double delta;
                // One-sided amplitude spectrum of the impulse response with dt = 1 / rate after
                // filter 1; delta is the returned bin spacing in Hz.
                Measurements.AmplitudePhaseSpectrum(output1, false, 1.0 / numericEdit_afterFilter1freq.Value, out amplitude, out phase, out delta);

                // Mirrors the one-sided amplitude around index center to form a two-sided image;
                // the center bin takes amplitude[1], and slot 0 stays 0.0, whose log becomes
                // negative infinity.
                double[] filterOutput = new double[amplitude.Length * 2];
                int center = amplitude.Length;
                for (int i = 1; i < amplitude.Length; i++)
                {
                    filterOutput[center + i] = amplitude[i];
                    filterOutput[center - i] = amplitude[i];
                }
                filterOutput[center] = amplitude[1];
                df = delta;
                // Eight image widths long, so the image can be laid down several times in a row.
                spectrum1 = new double[filterOutput.Length * 8];
                
                // Start bin is 3.5 image widths plus the selected center offset in bins. The
                // offset fs·8·index/16 equals index × fs/2, which matches the combo entries of k/4
                // of 2·fs; with a 1 MHz clock and index 1 it is 500 kHz divided by delta.
                int index = (int)((3.5) * filterOutput.Length + (numericEdit_sampleFrequency.Value * 8.0 * (comboBox_filter1CenterFreq.SelectedIndex / 16.0)) / delta);
                for (int i = 0; i < index; i++)
                    spectrum1[i] = double.NegativeInfinity;

                // Five back-to-back copies of the image stand for the periodic response; each
                // write checks the bound, so a large center offset truncates the copies rather
                // than overrunning the array.
                for (int i = 0; i < filterOutput.Length; i++)
                {
                    if (index >= spectrum1.Length)
                        break;

                    spectrum1[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                }

                for (int i = 0; i < filterOutput.Length; i++)
                {
                    if (index >= spectrum1.Length)
                        break;

                    spectrum1[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                }

                for (int i = 0; i < filterOutput.Length; i++)
                {
                    if (index >= spectrum1.Length)
                        break;

                    spectrum1[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                }

                for (int i = 0; i < filterOutput.Length; i++)
                {
                    if (index >= spectrum1.Length)
                        break;

                    spectrum1[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                }

                for (int i = 0; i < filterOutput.Length; i++)
                {
                    if (index >= spectrum1.Length)
                        break;

                    spectrum1[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                }

                // Bins after the last copy are set to negative infinity so they drop below the dB
                // axis.
                for (int i = index; i < spectrum1.Length; i++)
                    spectrum1[i] = double.NegativeInfinity;

                // The plot starts at -8 × data clock and steps by df, the same origin used for
                // every series.
                waveformPlot_filter1.PlotY(spectrum1, (-8.0 * numericEdit_sampleFrequency.Value), df);
                waveformPlot_filter1.Visible = true;
            }
            else
                waveformPlot_filter1.Visible = false;

            if (checkBox_filter2_enable.Checked)
            {
                double[] amplitude, phase;
                double delta;
                // Same spectrum as for filter 1, but with dt = 1 / rate after filter 2.
                Measurements.AmplitudePhaseSpectrum(output2, false, 1.0 / numericEdit_afterFilter2freq.Value, out amplitude, out phase, out delta);

                double[] filterOutput = new double[amplitude.Length * 2];
                int center = amplitude.Length;
                for (int i = 1; i < amplitude.Length; i++)
                {
                    filterOutput[center + i] = amplitude[i];
                    filterOutput[center - i] = amplitude[i];
                }
                filterOutput[center] = amplitude[1];

                spectrum2 = new double[filterOutput.Length * 8];
                // Start bin is 3 image widths plus index × fs/2 (fs·8·index/16) converted to bins
                // with df, which is filter 1's delta when filter 1 is on; the combo entries k/8 of
                // 4·fs give the same index × fs/2.
                int index = (int)((3.0) * filterOutput.Length + (((double)numericEdit_sampleFrequency.Value * 8.0) * ((comboBox_filter2CenterFreq.SelectedIndex / 16.0))) / df);
                for (int i = 0; i < index; i++)
                    spectrum2[i] = double.NegativeInfinity;

                // Each image sample is written twice, stretching the image to double width, and
                // three such passes follow one another.
                for (int i = 0; i < filterOutput.Length; i++)
                {
                    if (index >= spectrum2.Length)
                        break;

                    spectrum2[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                    if (index >= spectrum2.Length)
                        break;

                    spectrum2[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                }

                for (int i = 0; i < filterOutput.Length; i++)
                {
                    if (index >= spectrum2.Length)
                        break;

                    spectrum2[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                    if (index >= spectrum2.Length)
                        break;

                    spectrum2[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                }

                for (int i = 0; i < filterOutput.Length; i++)
                {
                    if (index >= spectrum2.Length)
                        break;

                    spectrum2[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                    if (index >= spectrum2.Length)
                        break;

                    spectrum2[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                }

                for (int i = index; i < spectrum2.Length; i++)
                    spectrum2[i] = double.NegativeInfinity;

                waveformPlot_filter2.PlotY(spectrum2, (-8.0 * numericEdit_sampleFrequency.Value), df);
                waveformPlot_filter2.Visible = true;
            }
            else
                waveformPlot_filter2.Visible = false;

            if (checkBox_filter3_enable.Checked)
            {
                double[] amplitude, phase;
                double delta;
                // Filter 3's spectrum uses dt = 1 / DAC sample rate.
                Measurements.AmplitudePhaseSpectrum(output3, false, 1.0 / (numericEdit_samplerate.Value), out amplitude, out phase, out delta);

                double[] filterOutput = new double[amplitude.Length * 2];
                int center = amplitude.Length;
                for (int i = 1; i < amplitude.Length; i++)
                {
                    filterOutput[center + i] = amplitude[i];
                    filterOutput[center - i] = amplitude[i];
                }
                filterOutput[center] = amplitude[1];

                spectrum3 = new double[filterOutput.Length * 8];
                // Start bin is 2 image widths plus samplerate·index/8 converted to bins, matching
                // the combo's entries at k/8 of the sample rate.
                int index = (int)((2.0) * (filterOutput.Length) + (((double)numericEdit_samplerate.Value) * ((comboBox_filter3CenterFreq.SelectedIndex / 8.0))) / df);
                for (int i = 0; i < index; i++)
                    spectrum3[i] = double.NegativeInfinity;

                // Each sample is written four times and two passes follow; no trailing fill comes
                // after them, so slots past the last write keep the array default of 0.0.
                for (int i = 0; i < filterOutput.Length; i++)
                {
                    if (index >= spectrum3.Length)
                        break;

                    spectrum3[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                    if (index >= spectrum3.Length)
                        break;

                    spectrum3[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                    if (index >= spectrum3.Length)
                        break;

                    spectrum3[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                    if (index >= spectrum3.Length)
                        break;

                    spectrum3[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                    if (index >= spectrum3.Length)
                        break;
                }

                for (int i = 0; i < filterOutput.Length; i++)
                {
                    if (index >= spectrum3.Length)
                        break;

                    spectrum3[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                    if (index >= spectrum3.Length)
                        break;

                    spectrum3[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                    if (index >= spectrum3.Length)
                        break;

                    spectrum3[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                    if (index >= spectrum3.Length)
                        break;

                    spectrum3[index++] = 20 * Math.Log10(filterOutput[i] / spectrum_ref);
                    if (index >= spectrum3.Length)
                        break;
                }

                waveformPlot_filter3.PlotY(spectrum3, (-8.0 * numericEdit_sampleFrequency.Value), df);
                waveformPlot_filter3.Visible = true;
            }
            else
                waveformPlot_filter3.Visible = false;

            // sin(x)/x curve on the same axis: the lower half of the array is 0 dB, and from the
            // midpoint on, each bin k gets 20·log10(sin(πx/fsr)/(πx/fsr)) with x = -8·fs + k·df
            // and fsr the DAC sample rate.
            double[] sine_corrector = new double[testInput.Length * 8];
            int zero_index = sine_corrector.Length / 2;
            for (int i = 0; i < zero_index; i++)
                sine_corrector[i] = 0.0;

            while (zero_index < sine_corrector.Length)
            {
                double x = ((-8.0 * numericEdit_sampleFrequency.Value) + (zero_index * df));
                // Bins at or above one df below the sample rate are set to negative infinity
                // instead of evaluated.
                if (x >= ((numericEdit_samplerate.Value) - df))
                {
                    sine_corrector[zero_index++] = double.NegativeInfinity;
                    continue;
                }

                double to_calc = (x / (numericEdit_samplerate.Value)) * Math.PI;
                sine_corrector[zero_index++] = 20.0 * Math.Log10(Math.Sin(to_calc) / to_calc);
            }

            waveformPlot_sinx.PlotY(sine_corrector, (-8.0 * numericEdit_sampleFrequency.Value), df);

            // Index 0 is the impulse entry, which has no overlay; the later entries exist only
            // with the two-vector constructor.
            if ((comboBox_dataSource.SelectedIndex > 0))
            {
                if (((string)comboBox_dataSource.SelectedItem) == "I Data Vector")
                    testInput = IDataVector.Data;
                else
                    if (((string)comboBox_dataSource.SelectedItem) == "Q Data Vector")
                        testInput = QDataVector.Data;

                double[] amplitude, phase;
                double delta;

                double[] filterData = new double[spectrum1.Length];
                // Shifts and scales the samples in place; for example, 65535 maps to about 0.5 and
                // 0 to about -0.5.
                for (int i = 0; i < testInput.Length; i++)
                {
                    testInput[i] -= 32767.0;
                    testInput[i] /= 65535.0;
                }
                // Uses dt = 2 / DAC sample rate, and the overlay is plotted with its own spacing
                // delta rather than df.
                Measurements.AmplitudePhaseSpectrum(testInput, false, 2.0 / numericEdit_samplerate.Value, out amplitude, out phase, out delta);

                // With A the amplitude length, the data occupies bins 16A to 17A of a 32A-bin
                // array, and every other bin is set to negative infinity.
                filterData = new double[amplitude.Length * 32];
                int dataStart = (amplitude.Length) * 16;

                for (int i = 0; i < dataStart; i++)
                    filterData[i] = double.NegativeInfinity;

                for (int i = dataStart; i < (dataStart + amplitude.Length); i++)
                    filterData[i] = 20.0 * Math.Log10(amplitude[i - dataStart]);

                for (int i = (dataStart + amplitude.Length); i < filterData.Length; i++)
                    filterData[i] = double.NegativeInfinity;

                waveformPlot_data.PlotY(filterData, (-8.0 * numericEdit_sampleFrequency.Value), delta);
            }

            // The overall response is the dB sum, i.e. the product of magnitudes, of the stages
            // enabled in order; it stays empty when filter 1 is off, and filter 3 only counts when
            // filter 2 is also on.
            double[] totalData = new double[0];
            if (checkBox_filter1_enable.Checked)
            {
                totalData = new double[spectrum1.Length];
                for (int i = 0; i < totalData.Length; i++)
                {
                    totalData[i] = spectrum1[i];
                    if (checkBox_filter2_enable.Checked)
                    {
                        totalData[i] += spectrum2[i];
                        if (checkBox_filter3_enable.Checked)
                        {
                            totalData[i] += spectrum3[i];
                        }
                    }
                }
            }

            double passband1_start = 0;
            double passband1_stop = 0;
            double passband2_start = 0;
            double passband2_stop = 0;
            int j;

            // The first rising crossing of the -0.01 dB line marks passband 1's start, converted
            // back to Hz with the shared origin and df.
            for (j = 1; j < totalData.Length; j++)
            {
                if (totalData[j - 1] <= -0.01 && totalData[j] >= -0.01)
                {
                    passband1_start = (j * df) + (-8.0 * numericEdit_sampleFrequency.Value);
                    break;
                }
            }

            // The stop is only searched when a start was found, and j continues from the start
            // bin.
            if (j < totalData.Length)
            {
                for (; j < totalData.Length; j++)
                {
                    if (totalData[j - 1] >= -0.01 && totalData[j] <= -0.01)
                    {
                        passband1_stop = (j * df) + (-8.0 * numericEdit_sampleFrequency.Value);
                        break;
                    }
                }

                // With no falling edge before the end, the band is taken to reach 8 × data clock,
                // and the clamp below then limits it to the sample rate.
                if (j == totalData.Length)
                    passband1_stop = ((double)numericEdit_sampleFrequency.Value * 8.0);
            }

            // Edges are clamped to the 0..DAC sample rate window shown on the x axis; if no start
            // was found both stay 0, and the equality test below hides the band.
            passband1_start = Math.Max(0,passband1_start);
            passband1_stop = Math.Min(Math.Max(0,passband1_stop), (double)numericEdit_samplerate.Value);

            if (passband1_start == passband1_stop)
            {
                numericEdit_passband1width.Value = 0;
                numericEdit_passband1start.Value = 0;
                numericEdit_passband1end.Value = 0;
                xyRangeAnnotation_passband1.Visible = false;
            }
            else
            {
                // Any exception while writing the readouts or the annotation range hides the band
                // instead of propagating.
                try
                {
                    numericEdit_passband1start.Value = Math.Max(0, passband1_start);
                    numericEdit_passband1end.Value = Math.Max(0, passband1_stop);
                    numericEdit_passband1width.Value = numericEdit_passband1end.Value - numericEdit_passband1start.Value;
                    xyRangeAnnotation_passband1.XRange = new Range(passband1_start, passband1_stop);
                    xyRangeAnnotation_passband1.Visible = true;
                }
                catch (Exception)
                {
                    xyRangeAnnotation_passband1.Visible = false;
                }
            }

            if (passband1_stop > 0)
            {
                // The second search starts at the bin of passband 1's stop, (stop + 8·fs) / df,
                // which is above 0 because the stop is positive.
                int temp = (int)((-(-8.0 * numericEdit_sampleFrequency.Value - passband1_stop)) / df);
                for (; temp < totalData.Length; temp++)
                {
                    if (totalData[temp - 1] <= -0.01 && totalData[temp] >= -0.01)
                    {
                        passband2_start = (temp * df) + (-8.0 * numericEdit_sampleFrequency.Value);
                        break;
                    }
                }

                // j picks up where the start search stopped, so the stop search begins at the
                // second band's start bin.
                j = temp;

                if (j < totalData.Length)
                {
                    for (; j < totalData.Length; j++)
                    {
                        if (totalData[j - 1] >= -0.01 && totalData[j] <= -0.01)
                        {
                            passband2_stop = (j * df) + (-8.0 * numericEdit_sampleFrequency.Value);
                            break;
                        }
                    }

                    if (j == totalData.Length)
                        passband2_stop = ((double)numericEdit_sampleFrequency.Value * 8.0);
                }
            }

            passband2_start = Math.Max(0, passband2_start);
            passband2_stop = Math.Min(Math.Max(0,passband2_stop), (double)numericEdit_samplerate.Value);

            // The second band is also hidden when it starts beyond the sample rate, together with
            // its labels and readouts.
            if ((passband2_start == passband2_stop) || (passband2_start > (double)numericEdit_samplerate.Value))
            {
                numericEdit_passband2width.Value = 0;
                numericEdit_passband2start.Value = 0;
                numericEdit_passband2end.Value = 0;
                xyRangeAnnotation_passband2.Visible = false;
                label9.Visible = false;
                label10.Visible = false;
                label15.Visible = false;
                label16.Visible = false;
                numericEdit_passband2start.Visible = false;
                numericEdit_passband2end.Visible = false;
                numericEdit_passband2width.Visible = false;
            }
            else
            {
                try
                {
                    numericEdit_passband2start.Value = Math.Max(0,passband2_start);
                    numericEdit_passband2end.Value = Math.Max(0, passband2_stop);
                    numericEdit_passband2width.Value = numericEdit_passband2end.Value - numericEdit_passband2start.Value;
                    xyRangeAnnotation_passband2.XRange = new Range(passband2_start, passband2_stop);
                    xyRangeAnnotation_passband2.Visible = true;
                    label9.Visible = true;
                    label10.Visible = true;
                    label15.Visible = true;
                    label16.Visible = true;
                    numericEdit_passband2start.Visible = true;
                    numericEdit_passband2end.Visible = true;
                    numericEdit_passband2width.Visible = true;
                }
                catch (Exception)
                {
                    xyRangeAnnotation_passband2.Visible = false;
                    label9.Visible = false;
                    label10.Visible = false;
                    label15.Visible = false;
                    label16.Visible = false;
                    numericEdit_passband2start.Visible = false;
                    numericEdit_passband2end.Visible = false;
                    numericEdit_passband2width.Visible = false;
                }
            }

            // The sin(x)/x curve is added into the overall trace only after both passband
            // searches, so the reported edges exclude it.
            if (checkBox_enableSinx.Checked)
            {
                for (int temp = 0; temp < totalData.Length; temp++)
                    totalData[temp] += sine_corrector[temp];
            }

            waveformPlot_overall.PlotY(totalData, (-8.0 * numericEdit_sampleFrequency.Value), df);
        }

        /// <summary>
        /// Redraws the graph when the committed selection changes.
        /// </summary>
        private void comboBox_interpolation_SelectionChangeCommitted(object sender, EventArgs e)
        {
            redraw_graph();
        }

        /// <summary>
        /// Forces a repaint so the connector arrows drawn in Paint follow the new size.
        /// </summary>
        private void Form_filtertool_Resize(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// Draws thick arrows at fixed pixel positions linking the enabled stages to the output;
        /// the path leaves after the last enabled stage, or goes straight from the input when
        /// filter 1 is off. Pens are disposed at the end.
        /// </summary>
        private void Form_filtertool_Paint(object sender, PaintEventArgs e)
        {
            System.Drawing.Graphics graph = e.Graphics;
            graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Pen arrow_pen = new Pen(Color.Black, 10);
            arrow_pen.StartCap = LineCap.Round;
            arrow_pen.EndCap = LineCap.ArrowAnchor;
            Pen arrow_pen2 = new Pen(Color.Black, 10);
            arrow_pen2.EndCap = LineCap.ArrowAnchor;
            Pen line_pen = new Pen(Color.Black, 10);
            line_pen.StartCap = LineCap.Round;
            line_pen.EndCap = LineCap.Square;

            if (checkBox_filter1_enable.Checked)
            {
                graph.DrawLine(arrow_pen, 50, 100, 120, 100);
                if (checkBox_filter2_enable.Checked)
                {
                    graph.DrawLine(arrow_pen, 285, 70, 363, 70);
                    if (checkBox_filter3_enable.Checked)
                    {
                        graph.DrawLine(arrow_pen, 525, 70, 610, 70);
                        graph.DrawLine(line_pen, 765, 70, 800, 70);
                        graph.DrawLine(arrow_pen2, 800, 70, 800, 100);
                    }
                    else
                    {
                        graph.DrawLine(line_pen, 560, 70, 560, 128);
                        graph.DrawLine(arrow_pen2, 560, 128, 750, 128);
                    }

                }
                else
                {
                    graph.DrawLine(line_pen, 315, 70, 315, 128);
                    graph.DrawLine(arrow_pen2, 315, 128, 750, 128);
                }
            }
            else
            {
                graph.DrawLine(line_pen, 50, 100, 50, 128);
                graph.DrawLine(arrow_pen2, 50, 128, 750, 128);
            }

            arrow_pen2.Dispose();
            arrow_pen.Dispose();
            line_pen.Dispose();
        }

        /// <summary>
        /// Enabling filter 1 unlocks filter 2's group; disabling it unchecks filter 2, which raises
        /// that box's handler and in turn turns off filter 3, so stages stay enabled only in order.
        /// </summary>
        private void checkBox_filter1_enable_CheckedChanged(object sender, EventArgs e)
        {
            label2.Enabled = checkBox_filter1_enable.Checked;
            comboBox_filter1CenterFreq.Enabled = checkBox_filter1_enable.Checked;
            legendItem_filter1.Visible = checkBox_filter1_enable.Checked;

            if (checkBox_filter1_enable.Checked)
            {
                groupBox_filter2.Enabled = true;
                // The register value is the index shifted left once, written in decimal after
                // "0x0": indexes 0 to 3 give 0x00, 0x02, 0x04 and 0x06, and 0x01 is shown when the
                // stage is off.
                textBox_reg1C.Text = "0x0" + (comboBox_filter1CenterFreq.SelectedIndex << 1).ToString();
            }
            else
            {
                checkBox_filter2_enable.Checked = false;
                groupBox_filter2.Enabled = false;
                textBox_reg1C.Text = "0x01";
            }
            // Rates are recomputed before the repaint and redraw so the spectra use the new sample
            // rate.
            recalc_centerfreqs();
            Invalidate();
            redraw_graph();
        }

        private void checkBox_filter2_enable_CheckedChanged(object sender, EventArgs e)
        {
            label3.Enabled = checkBox_filter2_enable.Checked;
            comboBox_filter2CenterFreq.Enabled = checkBox_filter2_enable.Checked;
            legendItem_filter2.Visible = checkBox_filter2_enable.Checked;
            int reg_val;
            if (checkBox_filter2_enable.Checked)
            {
                groupBox_filter3.Enabled = true;
                reg_val = comboBox_filter2CenterFreq.SelectedIndex;
                // The index goes into both bits 4–6 and bits 1–3: index 3 gives 0x30 | 0x06 =
                // 0x36, and index 7 gives 0x7E.
                textBox_reg1D.Text = "0x" + (((reg_val << 4) | (reg_val << 1)).ToString("X2"));
            }
            else
            {
                checkBox_filter3_enable.Checked = false;
                groupBox_filter3.Enabled = false;
                textBox_reg1D.Text = "0x01";
            }
            recalc_centerfreqs();
            Invalidate();
            redraw_graph();
        }

        /// <summary>
        /// Also called from Load with null arguments to set up the rates and plots.
        /// </summary>
        private void numericEdit_sampleFrequency_ValueChanged(object sender, EventArgs e)
        {
            if (numericEdit_sampleFrequency.Value == 0)
                groupBox_filter1.Enabled = false;
            else
                groupBox_filter1.Enabled = true;
            recalc_centerfreqs();
            redraw_graph();

        }

        /// <summary>
        /// The rate after filter 1 is 2·fs and after filter 2 is 4·fs whatever the enables. The DAC
        /// sample rate is fs doubled once per enabled stage, checked from filter 3 down; for
        /// example, 1 MHz with filters 1 and 2 on gives 4 MHz. Setting these values raises their
        /// ValueChanged handlers, which rebuild the center-frequency lists.
        /// </summary>
        private void recalc_centerfreqs()
        {
            numericEdit_afterFilter1freq.Value = (numericEdit_sampleFrequency.Value) * 2;
            numericEdit_afterFilter2freq.Value = (numericEdit_sampleFrequency.Value) * 4;

            if (checkBox_filter3_enable.Checked)
            {
                numericEdit_samplerate.Value = (numericEdit_sampleFrequency.Value) * 8;
                return;
            }

            if (checkBox_filter2_enable.Checked)
            {
                numericEdit_samplerate.Value = (numericEdit_sampleFrequency.Value) * 4;
                return;
            }

            if (checkBox_filter1_enable.Checked)
            {
                numericEdit_samplerate.Value = (numericEdit_sampleFrequency.Value) * 2;
                return;
            }

            numericEdit_samplerate.Value = (numericEdit_sampleFrequency.Value);
        }

        private void checkBox_filter3_enable_CheckedChanged(object sender, EventArgs e)
        {
            label4.Enabled = checkBox_filter3_enable.Checked;
            comboBox_filter3CenterFreq.Enabled = checkBox_filter3_enable.Checked;
            legendItem_filter3.Visible = checkBox_filter3_enable.Checked;
            recalc_centerfreqs();
            Invalidate();
            redraw_graph();
            // Here the register text is set after the redraw, using the same encoding as register
            // 0x1D.
            if (checkBox_filter3_enable.Checked == false)
            {
                textBox_reg1E.Text = "0x01";
            }
            else
            {
                int reg_val = comboBox_filter3CenterFreq.SelectedIndex;
                textBox_reg1E.Text = "0x" + (((reg_val << 4) | (reg_val << 1)).ToString("X2"));
            }
        }

        private void Form_filtertool_Load(object sender, EventArgs e)
        {
            numericEdit_sampleFrequency_ValueChanged(null, null);
        }

        /// <summary>
        /// Uses the same register encoding as checkBox_filter1_enable_CheckedChanged.
        /// </summary>
        private void comboBox_filter1CenterFreq_SelectionChangeCommitted(object sender, EventArgs e)
        {
            redraw_graph();
            textBox_reg1C.Text = "0x0" + (comboBox_filter1CenterFreq.SelectedIndex << 1).ToString();
        }

        private void comboBox_filter2CenterFreq_SelectionChangeCommitted(object sender, EventArgs e)
        {
            redraw_graph();
            int reg_val = comboBox_filter2CenterFreq.SelectedIndex;
            textBox_reg1D.Text = "0x" + (((reg_val << 4) | (reg_val << 1)).ToString("X2"));
        }

        private void comboBox_filter3CenterFreq_SelectionChangeCommitted(object sender, EventArgs e)
        {
            redraw_graph();
            int reg_val = comboBox_filter3CenterFreq.SelectedIndex;
            textBox_reg1E.Text = "0x" + (((reg_val << 4) | (reg_val << 1)).ToString("X2"));
        }

        /// <summary>
        /// Rebuilds filter 3's list as k/8 of the DAC sample rate for k = 0..7, keeps the previous
        /// index (0 when nothing was selected), and sets the x axis to 0..sample rate.
        /// </summary>
        private void numericEdit_samplerate_ValueChanged(object sender, EventArgs e)
        {
            int selected = comboBox_filter3CenterFreq.SelectedIndex;
            comboBox_filter3CenterFreq.Items.Clear();
            comboBox_filter3CenterFreq.Items.Add("0 MHz");
            comboBox_filter3CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_samplerate.Value * 0.125));
            comboBox_filter3CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_samplerate.Value * 0.25));
            comboBox_filter3CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_samplerate.Value * 0.375));
            comboBox_filter3CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_samplerate.Value * 0.5));
            comboBox_filter3CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_samplerate.Value * 0.625));
            comboBox_filter3CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_samplerate.Value * 0.75));
            comboBox_filter3CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_samplerate.Value * 0.875));

            if (selected == -1)
                comboBox_filter3CenterFreq.SelectedIndex = 0;
            else
                comboBox_filter3CenterFreq.SelectedIndex = selected;

            waveformGraph1.XAxes[0].Range = new Range(0, (double)numericEdit_samplerate.Value);
        }

        /// <summary>
        /// Filter 1 offers four centers at k/4 of the rate after filter 1; the old index is
        /// restored afterwards because Clear drops the selection.
        /// </summary>
        private void numericEdit_afterFilter1freq_ValueChanged(object sender, EventArgs e)
        {
            int selected = comboBox_filter1CenterFreq.SelectedIndex;
            comboBox_filter1CenterFreq.Items.Clear();
            comboBox_filter1CenterFreq.Items.Add("0 MHz");
            comboBox_filter1CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_afterFilter1freq.Value * 0.25));
            comboBox_filter1CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_afterFilter1freq.Value * 0.50));
            comboBox_filter1CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_afterFilter1freq.Value * 0.75));
        
            if (selected == -1)
                comboBox_filter1CenterFreq.SelectedIndex = 0;
            else
                comboBox_filter1CenterFreq.SelectedIndex = selected;
        }

        /// <summary>
        /// Eight centers at k/8 of the rate after filter 2, restoring the old index as above.
        /// </summary>
        private void numericEdit_afterFilter2freq_ValueChanged(object sender, EventArgs e)
        {
            int selected = comboBox_filter2CenterFreq.SelectedIndex;
            comboBox_filter2CenterFreq.Items.Clear();
            comboBox_filter2CenterFreq.Items.Add("0 MHz");
            comboBox_filter2CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_afterFilter2freq.Value * 0.125));
            comboBox_filter2CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_afterFilter2freq.Value * 0.25));
            comboBox_filter2CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_afterFilter2freq.Value * 0.375));
            comboBox_filter2CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_afterFilter2freq.Value * 0.5));
            comboBox_filter2CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_afterFilter2freq.Value * 0.625));
            comboBox_filter2CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_afterFilter2freq.Value * 0.75));
            comboBox_filter2CenterFreq.Items.Add(String.Format(NationalInstruments.EngineeringFormatInfo.Default, "{0:S'Hz'}", (double)numericEdit_afterFilter2freq.Value * 0.875));
        
            if (selected == -1)
                comboBox_filter2CenterFreq.SelectedIndex = 0;
            else
                comboBox_filter2CenterFreq.SelectedIndex = selected;
        }

        /// <summary>
        /// Hides the data overlay for the impulse entry; for the other entries, redraw_graph fills
        /// in the data spectrum.
        /// </summary>
        private void comboBox_dataSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox_dataSource.SelectedIndex == 0)
                waveformPlot_data.Visible = false;
            else
                waveformPlot_data.Visible = true;

            redraw_graph();
        }

        /// <summary>
        /// Shows the sin(x)/x plot and its legend entry; when checked, redraw_graph also adds the
        /// curve into the overall trace.
        /// </summary>
        private void checkBox_enableSinx_CheckedChanged(object sender, EventArgs e)
        {
            waveformPlot_sinx.Visible = checkBox_enableSinx.Checked;
            legendItem_sinx.Visible = checkBox_enableSinx.Checked;
            redraw_graph();
        }

        private void numericEdit_sampleFrequency_AfterChangeValue(object sender, AfterChangeNumericValueEventArgs e)
        {

        }

        /// <summary>
        /// Releases the designer container only on an explicit dispose, then lets the base control
        /// release its children.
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
        /// Builds the layout. The data clock starts at 1 MHz, with inputs below 0.001 Hz coerced
        /// up. Groups 2 and 3 and all center-frequency lists start disabled, and the register boxes
        /// read 0x01. All six plots share xAxis1 and the fixed -80..0 dB yAxis1.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.numericEdit_sampleFrequency = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.waveformGraph1 = new NationalInstruments.UI.WindowsForms.WaveformGraph();
            this.xyRangeAnnotation_passband1 = new NationalInstruments.UI.XYRangeAnnotation();
            this.xAxis1 = new NationalInstruments.UI.XAxis();
            this.yAxis1 = new NationalInstruments.UI.YAxis();
            this.xyRangeAnnotation_passband2 = new NationalInstruments.UI.XYRangeAnnotation();
            this.waveformPlot_sinx = new NationalInstruments.UI.WaveformPlot();
            this.waveformPlot_filter1 = new NationalInstruments.UI.WaveformPlot();
            this.waveformPlot_filter2 = new NationalInstruments.UI.WaveformPlot();
            this.waveformPlot_filter3 = new NationalInstruments.UI.WaveformPlot();
            this.waveformPlot_overall = new NationalInstruments.UI.WaveformPlot();
            this.waveformPlot_data = new NationalInstruments.UI.WaveformPlot();
            this.groupBox_filter1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox_filter1CenterFreq = new System.Windows.Forms.ComboBox();
            this.checkBox_filter1_enable = new System.Windows.Forms.CheckBox();
            this.groupBox_filter2 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBox_filter2CenterFreq = new System.Windows.Forms.ComboBox();
            this.checkBox_filter2_enable = new System.Windows.Forms.CheckBox();
            this.groupBox_filter3 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox_filter3CenterFreq = new System.Windows.Forms.ComboBox();
            this.checkBox_filter3_enable = new System.Windows.Forms.CheckBox();
            this.numericEdit_afterFilter1freq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label5 = new System.Windows.Forms.Label();
            this.numericEdit_afterFilter2freq = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label6 = new System.Windows.Forms.Label();
            this.numericEdit_samplerate = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label7 = new System.Windows.Forms.Label();
            this.legend1 = new NationalInstruments.UI.WindowsForms.Legend();
            this.legendItem_sinx = new NationalInstruments.UI.LegendItem();
            this.legendItem_filter1 = new NationalInstruments.UI.LegendItem();
            this.legendItem_filter2 = new NationalInstruments.UI.LegendItem();
            this.legendItem_filter3 = new NationalInstruments.UI.LegendItem();
            this.legendItem_overall = new NationalInstruments.UI.LegendItem();
            this.numericEdit_passband1width = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label11 = new System.Windows.Forms.Label();
            this.numericEdit_passband1start = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.numericEdit_passband1end = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.comboBox_dataSource = new System.Windows.Forms.ComboBox();
            this.checkBox_enableSinx = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.numericEdit_passband2end = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.numericEdit_passband2start = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label16 = new System.Windows.Forms.Label();
            this.numericEdit_passband2width = new NationalInstruments.UI.WindowsForms.NumericEdit();
            this.label17 = new System.Windows.Forms.Label();
            this.textBox_reg1C = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.textBox_reg1E = new System.Windows.Forms.TextBox();
            this.textBox_reg1D = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_sampleFrequency)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.waveformGraph1)).BeginInit();
            this.groupBox_filter1.SuspendLayout();
            this.groupBox_filter2.SuspendLayout();
            this.groupBox_filter3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_afterFilter1freq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_afterFilter2freq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_samplerate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.legend1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband1width)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband1start)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband1end)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband2end)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband2start)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband2width)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 52);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(116, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Data Clock Frequency:";
            // 
            // numericEdit_sampleFrequency
            // 
            this.numericEdit_sampleFrequency.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_sampleFrequency.Location = new System.Drawing.Point(12, 68);
            this.numericEdit_sampleFrequency.Name = "numericEdit_sampleFrequency";
            this.numericEdit_sampleFrequency.OutOfRangeMode = NationalInstruments.UI.NumericOutOfRangeMode.CoerceToRange;
            this.numericEdit_sampleFrequency.Range = new NationalInstruments.UI.Range(0.001, double.PositiveInfinity);
            this.numericEdit_sampleFrequency.Size = new System.Drawing.Size(113, 20);
            this.numericEdit_sampleFrequency.TabIndex = 1;
            this.numericEdit_sampleFrequency.Value = 1000000;
            this.numericEdit_sampleFrequency.AfterChangeValue += new NationalInstruments.UI.AfterChangeNumericValueEventHandler(this.numericEdit_sampleFrequency_AfterChangeValue);
            this.numericEdit_sampleFrequency.ValueChanged += new System.EventHandler(this.numericEdit_sampleFrequency_ValueChanged);
            // 
            // waveformGraph1
            // 
            this.waveformGraph1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.waveformGraph1.Annotations.AddRange(new NationalInstruments.UI.XYAnnotation[] {
            this.xyRangeAnnotation_passband1,
            this.xyRangeAnnotation_passband2});
            this.waveformGraph1.InteractionMode = ((NationalInstruments.UI.GraphInteractionModes)((((((((NationalInstruments.UI.GraphInteractionModes.ZoomX | NationalInstruments.UI.GraphInteractionModes.ZoomY) | NationalInstruments.UI.GraphInteractionModes.ZoomAroundPoint) | NationalInstruments.UI.GraphInteractionModes.PanX) | NationalInstruments.UI.GraphInteractionModes.PanY) | NationalInstruments.UI.GraphInteractionModes.DragCursor) | NationalInstruments.UI.GraphInteractionModes.DragAnnotationCaption) | NationalInstruments.UI.GraphInteractionModes.EditRange)));
            this.waveformGraph1.Location = new System.Drawing.Point(12, 229);
            this.waveformGraph1.Name = "waveformGraph1";
            this.waveformGraph1.PlotAreaColor = System.Drawing.Color.White;
            this.waveformGraph1.Plots.AddRange(new NationalInstruments.UI.WaveformPlot[] {
            this.waveformPlot_sinx,
            this.waveformPlot_filter1,
            this.waveformPlot_filter2,
            this.waveformPlot_filter3,
            this.waveformPlot_overall,
            this.waveformPlot_data});
            this.waveformGraph1.Size = new System.Drawing.Size(738, 168);
            this.waveformGraph1.TabIndex = 4;
            this.waveformGraph1.XAxes.AddRange(new NationalInstruments.UI.XAxis[] {
            this.xAxis1});
            this.waveformGraph1.YAxes.AddRange(new NationalInstruments.UI.YAxis[] {
            this.yAxis1});
            // 
            // xyRangeAnnotation_passband1
            // 
            this.xyRangeAnnotation_passband1.ArrowColor = System.Drawing.Color.Black;
            this.xyRangeAnnotation_passband1.ArrowVisible = false;
            this.xyRangeAnnotation_passband1.Caption = "Passband";
            this.xyRangeAnnotation_passband1.CaptionAlignment = new NationalInstruments.UI.AnnotationCaptionAlignment(NationalInstruments.UI.BoundsAlignment.None, -40F, 0F);
            this.xyRangeAnnotation_passband1.CaptionForeColor = System.Drawing.Color.Black;
            this.xyRangeAnnotation_passband1.InteractionMode = NationalInstruments.UI.AnnotationInteractionMode.None;
            this.xyRangeAnnotation_passband1.RangeFillColor = System.Drawing.Color.Green;
            this.xyRangeAnnotation_passband1.RangeFillStyle = NationalInstruments.UI.FillStyle.VerticalGradient;
            this.xyRangeAnnotation_passband1.RangeLineColor = System.Drawing.Color.Transparent;
            this.xyRangeAnnotation_passband1.RangeLineStyle = NationalInstruments.UI.LineStyle.None;
            this.xyRangeAnnotation_passband1.XAxis = this.xAxis1;
            this.xyRangeAnnotation_passband1.XRange = new NationalInstruments.UI.Range(0.05, 0.45);
            this.xyRangeAnnotation_passband1.YAxis = this.yAxis1;
            this.xyRangeAnnotation_passband1.YRange = new NationalInstruments.UI.Range(-80, 0);
            // 
            // xAxis1
            // 
            this.xAxis1.EditRangeNumericFormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.xAxis1.InteractionMode = NationalInstruments.UI.ScaleInteractionMode.None;
            this.xAxis1.MajorDivisions.GridColor = System.Drawing.Color.Gainsboro;
            this.xAxis1.MajorDivisions.GridLineStyle = NationalInstruments.UI.LineStyle.Dot;
            this.xAxis1.MajorDivisions.GridVisible = true;
            this.xAxis1.MajorDivisions.LabelFormat = new NationalInstruments.UI.FormatString(NationalInstruments.UI.FormatStringMode.Engineering, "S'Hz'");
            this.xAxis1.Mode = NationalInstruments.UI.AxisMode.Fixed;
            this.xAxis1.Range = new NationalInstruments.UI.Range(0, 1);
            // 
            // yAxis1
            // 
            this.yAxis1.Caption = "dB";
            this.yAxis1.Mode = NationalInstruments.UI.AxisMode.Fixed;
            this.yAxis1.Range = new NationalInstruments.UI.Range(-80, 0);
            // 
            // xyRangeAnnotation_passband2
            // 
            this.xyRangeAnnotation_passband2.ArrowColor = System.Drawing.Color.Black;
            this.xyRangeAnnotation_passband2.ArrowVisible = false;
            this.xyRangeAnnotation_passband2.Caption = "Passband";
            this.xyRangeAnnotation_passband2.CaptionAlignment = new NationalInstruments.UI.AnnotationCaptionAlignment(NationalInstruments.UI.BoundsAlignment.None, -40F, 0F);
            this.xyRangeAnnotation_passband2.CaptionForeColor = System.Drawing.Color.Black;
            this.xyRangeAnnotation_passband2.InteractionMode = NationalInstruments.UI.AnnotationInteractionMode.None;
            this.xyRangeAnnotation_passband2.RangeFillColor = System.Drawing.Color.Green;
            this.xyRangeAnnotation_passband2.RangeFillStyle = NationalInstruments.UI.FillStyle.VerticalGradient;
            this.xyRangeAnnotation_passband2.RangeLineColor = System.Drawing.Color.Transparent;
            this.xyRangeAnnotation_passband2.RangeLineStyle = NationalInstruments.UI.LineStyle.None;
            this.xyRangeAnnotation_passband2.XAxis = this.xAxis1;
            this.xyRangeAnnotation_passband2.XRange = new NationalInstruments.UI.Range(0.05, 0.45);
            this.xyRangeAnnotation_passband2.YAxis = this.yAxis1;
            this.xyRangeAnnotation_passband2.YRange = new NationalInstruments.UI.Range(-80, 0);
            // 
            // waveformPlot_sinx
            // 
            this.waveformPlot_sinx.LineColor = System.Drawing.Color.Fuchsia;
            this.waveformPlot_sinx.LineColorPrecedence = NationalInstruments.UI.ColorPrecedence.UserDefinedColor;
            this.waveformPlot_sinx.Visible = false;
            this.waveformPlot_sinx.XAxis = this.xAxis1;
            this.waveformPlot_sinx.YAxis = this.yAxis1;
            // 
            // waveformPlot_filter1
            // 
            this.waveformPlot_filter1.LineColor = System.Drawing.Color.ForestGreen;
            this.waveformPlot_filter1.LineColorPrecedence = NationalInstruments.UI.ColorPrecedence.UserDefinedColor;
            this.waveformPlot_filter1.LineStyle = NationalInstruments.UI.LineStyle.Dot;
            this.waveformPlot_filter1.XAxis = this.xAxis1;
            this.waveformPlot_filter1.YAxis = this.yAxis1;
            // 
            // waveformPlot_filter2
            // 
            this.waveformPlot_filter2.LineColor = System.Drawing.Color.Red;
            this.waveformPlot_filter2.LineColorPrecedence = NationalInstruments.UI.ColorPrecedence.UserDefinedColor;
            this.waveformPlot_filter2.LineStyle = NationalInstruments.UI.LineStyle.Dot;
            this.waveformPlot_filter2.XAxis = this.xAxis1;
            this.waveformPlot_filter2.YAxis = this.yAxis1;
            // 
            // waveformPlot_filter3
            // 
            this.waveformPlot_filter3.LineColor = System.Drawing.Color.RoyalBlue;
            this.waveformPlot_filter3.LineColorPrecedence = NationalInstruments.UI.ColorPrecedence.UserDefinedColor;
            this.waveformPlot_filter3.LineStyle = NationalInstruments.UI.LineStyle.Dot;
            this.waveformPlot_filter3.XAxis = this.xAxis1;
            this.waveformPlot_filter3.YAxis = this.yAxis1;
            // 
            // waveformPlot_overall
            // 
            this.waveformPlot_overall.LineColor = System.Drawing.Color.Black;
            this.waveformPlot_overall.LineColorPrecedence = NationalInstruments.UI.ColorPrecedence.UserDefinedColor;
            this.waveformPlot_overall.XAxis = this.xAxis1;
            this.waveformPlot_overall.YAxis = this.yAxis1;
            // 
            // waveformPlot_data
            // 
            this.waveformPlot_data.LineColor = System.Drawing.Color.DarkOrange;
            this.waveformPlot_data.LineColorPrecedence = NationalInstruments.UI.ColorPrecedence.UserDefinedColor;
            this.waveformPlot_data.XAxis = this.xAxis1;
            this.waveformPlot_data.YAxis = this.yAxis1;
            // 
            // groupBox_filter1
            // 
            this.groupBox_filter1.Controls.Add(this.label2);
            this.groupBox_filter1.Controls.Add(this.comboBox_filter1CenterFreq);
            this.groupBox_filter1.Controls.Add(this.checkBox_filter1_enable);
            this.groupBox_filter1.Location = new System.Drawing.Point(131, 12);
            this.groupBox_filter1.Name = "groupBox_filter1";
            this.groupBox_filter1.Size = new System.Drawing.Size(142, 95);
            this.groupBox_filter1.TabIndex = 5;
            this.groupBox_filter1.TabStop = false;
            this.groupBox_filter1.Text = "Filter 1";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Enabled = false;
            this.label2.Location = new System.Drawing.Point(3, 39);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(94, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Center Frequency:";
            // 
            // comboBox_filter1CenterFreq
            // 
            this.comboBox_filter1CenterFreq.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_filter1CenterFreq.Enabled = false;
            this.comboBox_filter1CenterFreq.FormattingEnabled = true;
            this.comboBox_filter1CenterFreq.Location = new System.Drawing.Point(9, 55);
            this.comboBox_filter1CenterFreq.Name = "comboBox_filter1CenterFreq";
            this.comboBox_filter1CenterFreq.Size = new System.Drawing.Size(127, 21);
            this.comboBox_filter1CenterFreq.TabIndex = 1;
            this.comboBox_filter1CenterFreq.SelectionChangeCommitted += new System.EventHandler(this.comboBox_filter1CenterFreq_SelectionChangeCommitted);
            // 
            // checkBox_filter1_enable
            // 
            this.checkBox_filter1_enable.AutoSize = true;
            this.checkBox_filter1_enable.Location = new System.Drawing.Point(6, 19);
            this.checkBox_filter1_enable.Name = "checkBox_filter1_enable";
            this.checkBox_filter1_enable.Size = new System.Drawing.Size(59, 17);
            this.checkBox_filter1_enable.TabIndex = 0;
            this.checkBox_filter1_enable.Text = "Enable";
            this.checkBox_filter1_enable.UseVisualStyleBackColor = true;
            this.checkBox_filter1_enable.CheckedChanged += new System.EventHandler(this.checkBox_filter1_enable_CheckedChanged);
            // 
            // groupBox_filter2
            // 
            this.groupBox_filter2.Controls.Add(this.label3);
            this.groupBox_filter2.Controls.Add(this.comboBox_filter2CenterFreq);
            this.groupBox_filter2.Controls.Add(this.checkBox_filter2_enable);
            this.groupBox_filter2.Enabled = false;
            this.groupBox_filter2.Location = new System.Drawing.Point(372, 12);
            this.groupBox_filter2.Name = "groupBox_filter2";
            this.groupBox_filter2.Size = new System.Drawing.Size(142, 95);
            this.groupBox_filter2.TabIndex = 6;
            this.groupBox_filter2.TabStop = false;
            this.groupBox_filter2.Text = "Filter 2";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Enabled = false;
            this.label3.Location = new System.Drawing.Point(6, 39);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(94, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Center Frequency:";
            // 
            // comboBox_filter2CenterFreq
            // 
            this.comboBox_filter2CenterFreq.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_filter2CenterFreq.Enabled = false;
            this.comboBox_filter2CenterFreq.FormattingEnabled = true;
            this.comboBox_filter2CenterFreq.Location = new System.Drawing.Point(9, 55);
            this.comboBox_filter2CenterFreq.Name = "comboBox_filter2CenterFreq";
            this.comboBox_filter2CenterFreq.Size = new System.Drawing.Size(127, 21);
            this.comboBox_filter2CenterFreq.TabIndex = 3;
            this.comboBox_filter2CenterFreq.SelectionChangeCommitted += new System.EventHandler(this.comboBox_filter2CenterFreq_SelectionChangeCommitted);
            // 
            // checkBox_filter2_enable
            // 
            this.checkBox_filter2_enable.AutoSize = true;
            this.checkBox_filter2_enable.Location = new System.Drawing.Point(6, 19);
            this.checkBox_filter2_enable.Name = "checkBox_filter2_enable";
            this.checkBox_filter2_enable.Size = new System.Drawing.Size(59, 17);
            this.checkBox_filter2_enable.TabIndex = 1;
            this.checkBox_filter2_enable.Text = "Enable";
            this.checkBox_filter2_enable.UseVisualStyleBackColor = true;
            this.checkBox_filter2_enable.CheckedChanged += new System.EventHandler(this.checkBox_filter2_enable_CheckedChanged);
            // 
            // groupBox_filter3
            // 
            this.groupBox_filter3.Controls.Add(this.label4);
            this.groupBox_filter3.Controls.Add(this.comboBox_filter3CenterFreq);
            this.groupBox_filter3.Controls.Add(this.checkBox_filter3_enable);
            this.groupBox_filter3.Enabled = false;
            this.groupBox_filter3.Location = new System.Drawing.Point(613, 12);
            this.groupBox_filter3.Name = "groupBox_filter3";
            this.groupBox_filter3.Size = new System.Drawing.Size(142, 95);
            this.groupBox_filter3.TabIndex = 7;
            this.groupBox_filter3.TabStop = false;
            this.groupBox_filter3.Text = "Filter 3";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Enabled = false;
            this.label4.Location = new System.Drawing.Point(3, 39);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(94, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Center Frequency:";
            // 
            // comboBox_filter3CenterFreq
            // 
            this.comboBox_filter3CenterFreq.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_filter3CenterFreq.Enabled = false;
            this.comboBox_filter3CenterFreq.FormattingEnabled = true;
            this.comboBox_filter3CenterFreq.Location = new System.Drawing.Point(6, 55);
            this.comboBox_filter3CenterFreq.Name = "comboBox_filter3CenterFreq";
            this.comboBox_filter3CenterFreq.Size = new System.Drawing.Size(127, 21);
            this.comboBox_filter3CenterFreq.TabIndex = 5;
            this.comboBox_filter3CenterFreq.SelectionChangeCommitted += new System.EventHandler(this.comboBox_filter3CenterFreq_SelectionChangeCommitted);
            // 
            // checkBox_filter3_enable
            // 
            this.checkBox_filter3_enable.AutoSize = true;
            this.checkBox_filter3_enable.Location = new System.Drawing.Point(6, 19);
            this.checkBox_filter3_enable.Name = "checkBox_filter3_enable";
            this.checkBox_filter3_enable.Size = new System.Drawing.Size(59, 17);
            this.checkBox_filter3_enable.TabIndex = 1;
            this.checkBox_filter3_enable.Text = "Enable";
            this.checkBox_filter3_enable.UseVisualStyleBackColor = true;
            this.checkBox_filter3_enable.CheckedChanged += new System.EventHandler(this.checkBox_filter3_enable_CheckedChanged);
            // 
            // numericEdit_afterFilter1freq
            // 
            this.numericEdit_afterFilter1freq.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_afterFilter1freq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_afterFilter1freq.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.Indicator;
            this.numericEdit_afterFilter1freq.Location = new System.Drawing.Point(279, 28);
            this.numericEdit_afterFilter1freq.Name = "numericEdit_afterFilter1freq";
            this.numericEdit_afterFilter1freq.Range = new NationalInstruments.UI.Range(0, double.PositiveInfinity);
            this.numericEdit_afterFilter1freq.Size = new System.Drawing.Size(87, 20);
            this.numericEdit_afterFilter1freq.TabIndex = 9;
            this.numericEdit_afterFilter1freq.ValueChanged += new System.EventHandler(this.numericEdit_afterFilter1freq_ValueChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(279, 12);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(68, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Data Rate 1:";
            // 
            // numericEdit_afterFilter2freq
            // 
            this.numericEdit_afterFilter2freq.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_afterFilter2freq.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_afterFilter2freq.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.Indicator;
            this.numericEdit_afterFilter2freq.Location = new System.Drawing.Point(520, 28);
            this.numericEdit_afterFilter2freq.Name = "numericEdit_afterFilter2freq";
            this.numericEdit_afterFilter2freq.Range = new NationalInstruments.UI.Range(0, double.PositiveInfinity);
            this.numericEdit_afterFilter2freq.Size = new System.Drawing.Size(87, 20);
            this.numericEdit_afterFilter2freq.TabIndex = 11;
            this.numericEdit_afterFilter2freq.ValueChanged += new System.EventHandler(this.numericEdit_afterFilter2freq_ValueChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(520, 12);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(68, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Data Rate 2:";
            // 
            // numericEdit_samplerate
            // 
            this.numericEdit_samplerate.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_samplerate.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_samplerate.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.Indicator;
            this.numericEdit_samplerate.Location = new System.Drawing.Point(761, 120);
            this.numericEdit_samplerate.Name = "numericEdit_samplerate";
            this.numericEdit_samplerate.Range = new NationalInstruments.UI.Range(0, double.PositiveInfinity);
            this.numericEdit_samplerate.Size = new System.Drawing.Size(87, 20);
            this.numericEdit_samplerate.TabIndex = 13;
            this.numericEdit_samplerate.ValueChanged += new System.EventHandler(this.numericEdit_samplerate_ValueChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(757, 104);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(96, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "DAC Sample Rate:";
            // 
            // legend1
            // 
            this.legend1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.legend1.Items.AddRange(new NationalInstruments.UI.LegendItem[] {
            this.legendItem_sinx,
            this.legendItem_filter1,
            this.legendItem_filter2,
            this.legendItem_filter3,
            this.legendItem_overall});
            this.legend1.Location = new System.Drawing.Point(756, 229);
            this.legend1.Name = "legend1";
            this.legend1.Size = new System.Drawing.Size(87, 168);
            this.legend1.TabIndex = 14;
            // 
            // legendItem_sinx
            // 
            this.legendItem_sinx.Source = this.waveformPlot_sinx;
            this.legendItem_sinx.Text = "sin(x)/x";
            this.legendItem_sinx.Visible = false;
            // 
            // legendItem_filter1
            // 
            this.legendItem_filter1.Source = this.waveformPlot_filter1;
            this.legendItem_filter1.Text = "Filter 1";
            this.legendItem_filter1.Visible = false;
            // 
            // legendItem_filter2
            // 
            this.legendItem_filter2.Source = this.waveformPlot_filter2;
            this.legendItem_filter2.Text = "Filter 2";
            this.legendItem_filter2.Visible = false;
            // 
            // legendItem_filter3
            // 
            this.legendItem_filter3.Source = this.waveformPlot_filter3;
            this.legendItem_filter3.Text = "Filter 3";
            this.legendItem_filter3.Visible = false;
            // 
            // legendItem_overall
            // 
            this.legendItem_overall.Source = this.waveformPlot_overall;
            this.legendItem_overall.Text = "Overall";
            // 
            // numericEdit_passband1width
            // 
            this.numericEdit_passband1width.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericEdit_passband1width.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_passband1width.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_passband1width.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.Indicator;
            this.numericEdit_passband1width.Location = new System.Drawing.Point(444, 178);
            this.numericEdit_passband1width.Name = "numericEdit_passband1width";
            this.numericEdit_passband1width.Size = new System.Drawing.Size(89, 20);
            this.numericEdit_passband1width.TabIndex = 15;
            // 
            // label11
            // 
            this.label11.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(378, 181);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(60, 13);
            this.label11.TabIndex = 16;
            this.label11.Text = "Bandwidth:";
            // 
            // numericEdit_passband1start
            // 
            this.numericEdit_passband1start.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericEdit_passband1start.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_passband1start.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_passband1start.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.Indicator;
            this.numericEdit_passband1start.Location = new System.Drawing.Point(100, 178);
            this.numericEdit_passband1start.Name = "numericEdit_passband1start";
            this.numericEdit_passband1start.Size = new System.Drawing.Size(89, 20);
            this.numericEdit_passband1start.TabIndex = 17;
            // 
            // numericEdit_passband1end
            // 
            this.numericEdit_passband1end.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericEdit_passband1end.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_passband1end.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_passband1end.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.Indicator;
            this.numericEdit_passband1end.Location = new System.Drawing.Point(283, 178);
            this.numericEdit_passband1end.Name = "numericEdit_passband1end";
            this.numericEdit_passband1end.Size = new System.Drawing.Size(89, 20);
            this.numericEdit_passband1end.TabIndex = 18;
            // 
            // label12
            // 
            this.label12.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(12, 181);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(82, 13);
            this.label12.TabIndex = 19;
            this.label12.Text = "Passband Start:";
            // 
            // label13
            // 
            this.label13.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(195, 181);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(82, 13);
            this.label13.TabIndex = 20;
            this.label13.Text = "Passband Stop:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(9, 12);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(70, 13);
            this.label14.TabIndex = 21;
            this.label14.Text = "Data Source:";
            // 
            // comboBox_dataSource
            // 
            this.comboBox_dataSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dataSource.FormattingEnabled = true;
            this.comboBox_dataSource.Items.AddRange(new object[] {
            "Impulse"});
            this.comboBox_dataSource.Location = new System.Drawing.Point(12, 28);
            this.comboBox_dataSource.Name = "comboBox_dataSource";
            this.comboBox_dataSource.Size = new System.Drawing.Size(113, 21);
            this.comboBox_dataSource.TabIndex = 22;
            this.comboBox_dataSource.SelectedIndexChanged += new System.EventHandler(this.comboBox_dataSource_SelectedIndexChanged);
            // 
            // checkBox_enableSinx
            // 
            this.checkBox_enableSinx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBox_enableSinx.AutoSize = true;
            this.checkBox_enableSinx.Location = new System.Drawing.Point(749, 203);
            this.checkBox_enableSinx.Name = "checkBox_enableSinx";
            this.checkBox_enableSinx.Size = new System.Drawing.Size(99, 17);
            this.checkBox_enableSinx.TabIndex = 23;
            this.checkBox_enableSinx.Text = "Display Sin(x)/x";
            this.checkBox_enableSinx.UseVisualStyleBackColor = true;
            this.checkBox_enableSinx.CheckedChanged += new System.EventHandler(this.checkBox_enableSinx_CheckedChanged);
            // 
            // label8
            // 
            this.label8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(539, 181);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(100, 13);
            this.label8.TabIndex = 24;
            this.label8.Text = "(-0.01dB Passband)";
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(539, 207);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(100, 13);
            this.label9.TabIndex = 31;
            this.label9.Text = "(-0.01dB Passband)";
            // 
            // label10
            // 
            this.label10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(195, 207);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(82, 13);
            this.label10.TabIndex = 30;
            this.label10.Text = "Passband Stop:";
            // 
            // label15
            // 
            this.label15.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(12, 207);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(82, 13);
            this.label15.TabIndex = 29;
            this.label15.Text = "Passband Start:";
            // 
            // numericEdit_passband2end
            // 
            this.numericEdit_passband2end.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericEdit_passband2end.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_passband2end.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_passband2end.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.Indicator;
            this.numericEdit_passband2end.Location = new System.Drawing.Point(283, 204);
            this.numericEdit_passband2end.Name = "numericEdit_passband2end";
            this.numericEdit_passband2end.Size = new System.Drawing.Size(89, 20);
            this.numericEdit_passband2end.TabIndex = 28;
            // 
            // numericEdit_passband2start
            // 
            this.numericEdit_passband2start.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericEdit_passband2start.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_passband2start.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_passband2start.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.Indicator;
            this.numericEdit_passband2start.Location = new System.Drawing.Point(100, 204);
            this.numericEdit_passband2start.Name = "numericEdit_passband2start";
            this.numericEdit_passband2start.Size = new System.Drawing.Size(89, 20);
            this.numericEdit_passband2start.TabIndex = 27;
            // 
            // label16
            // 
            this.label16.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(378, 207);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(60, 13);
            this.label16.TabIndex = 26;
            this.label16.Text = "Bandwidth:";
            // 
            // numericEdit_passband2width
            // 
            this.numericEdit_passband2width.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.numericEdit_passband2width.BackColor = System.Drawing.SystemColors.Control;
            this.numericEdit_passband2width.FormatMode = NationalInstruments.UI.NumericFormatMode.CreateEngineeringMode("S'Hz'", true);
            this.numericEdit_passband2width.InteractionMode = NationalInstruments.UI.NumericEditInteractionModes.Indicator;
            this.numericEdit_passband2width.Location = new System.Drawing.Point(444, 204);
            this.numericEdit_passband2width.Name = "numericEdit_passband2width";
            this.numericEdit_passband2width.Size = new System.Drawing.Size(89, 20);
            this.numericEdit_passband2width.TabIndex = 25;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(12, 155);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(76, 13);
            this.label17.TabIndex = 32;
            this.label17.Text = "Register 0x1C:";
            // 
            // textBox_reg1C
            // 
            this.textBox_reg1C.Location = new System.Drawing.Point(94, 152);
            this.textBox_reg1C.Name = "textBox_reg1C";
            this.textBox_reg1C.ReadOnly = true;
            this.textBox_reg1C.Size = new System.Drawing.Size(60, 20);
            this.textBox_reg1C.TabIndex = 33;
            this.textBox_reg1C.Text = "0x01";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(160, 155);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(77, 13);
            this.label18.TabIndex = 34;
            this.label18.Text = "Register 0x1D:";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(309, 155);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(76, 13);
            this.label19.TabIndex = 36;
            this.label19.Text = "Register 0x1E:";
            // 
            // textBox_reg1E
            // 
            this.textBox_reg1E.Location = new System.Drawing.Point(391, 152);
            this.textBox_reg1E.Name = "textBox_reg1E";
            this.textBox_reg1E.ReadOnly = true;
            this.textBox_reg1E.Size = new System.Drawing.Size(60, 20);
            this.textBox_reg1E.TabIndex = 37;
            this.textBox_reg1E.Text = "0x01";
            // 
            // textBox_reg1D
            // 
            this.textBox_reg1D.Location = new System.Drawing.Point(243, 152);
            this.textBox_reg1D.Name = "textBox_reg1D";
            this.textBox_reg1D.ReadOnly = true;
            this.textBox_reg1D.Size = new System.Drawing.Size(60, 20);
            this.textBox_reg1D.TabIndex = 35;
            this.textBox_reg1D.Text = "0x01";
            // 
            // FilterTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox_reg1E);
            this.Controls.Add(this.label19);
            this.Controls.Add(this.textBox_reg1D);
            this.Controls.Add(this.label18);
            this.Controls.Add(this.textBox_reg1C);
            this.Controls.Add(this.label17);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.numericEdit_passband2end);
            this.Controls.Add(this.numericEdit_passband2start);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.numericEdit_passband2width);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.checkBox_enableSinx);
            this.Controls.Add(this.comboBox_dataSource);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.numericEdit_passband1end);
            this.Controls.Add(this.numericEdit_passband1start);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.numericEdit_passband1width);
            this.Controls.Add(this.legend1);
            this.Controls.Add(this.numericEdit_samplerate);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.numericEdit_afterFilter2freq);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.numericEdit_afterFilter1freq);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.groupBox_filter3);
            this.Controls.Add(this.groupBox_filter2);
            this.Controls.Add(this.groupBox_filter1);
            this.Controls.Add(this.waveformGraph1);
            this.Controls.Add(this.numericEdit_sampleFrequency);
            this.Controls.Add(this.label1);
            this.Name = "FilterTool";
            this.Size = new System.Drawing.Size(855, 409);
            this.Load += new System.EventHandler(this.Form_filtertool_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form_filtertool_Paint);
            this.Resize += new System.EventHandler(this.Form_filtertool_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_sampleFrequency)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.waveformGraph1)).EndInit();
            this.groupBox_filter1.ResumeLayout(false);
            this.groupBox_filter1.PerformLayout();
            this.groupBox_filter2.ResumeLayout(false);
            this.groupBox_filter2.PerformLayout();
            this.groupBox_filter3.ResumeLayout(false);
            this.groupBox_filter3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_afterFilter1freq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_afterFilter2freq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_samplerate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.legend1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband1width)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband1start)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband1end)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband2end)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband2start)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericEdit_passband2width)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
