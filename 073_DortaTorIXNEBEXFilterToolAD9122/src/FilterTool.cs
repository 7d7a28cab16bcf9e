/*
 * Computes and plots the frequency response of a chain of up to three halfband-shaped FIR stages
 * that feed a DAC, using hard-coded integer tap tables. Each stage doubles the data rate. Every
 * control handler ends in redraw_graph, which rebuilds all curves from scratch from the data
 * clock, the enabled stages and the chosen center frequencies. recalc_centerfreqs derives the rate
 * after each stage and the DAC rate. Writing those rates raises their ValueChanged handlers, which
 * rebuild the center-frequency lists, so it runs before redraw_graph. Stages can only be enabled
 * in order, and the current settings are also shown as register byte strings in the 0x1C–0x1E text
 * boxes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DortaTor.Vector.Common;
using NationalInstruments;
using NationalInstruments.Analysis.Dsp.Filters;
using NationalInstruments.Analysis.SpectralMeasurements;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;

namespace DortaTor.IXNEBEX.FilterTool.AD9122
{
    public partial class FilterTool : UserControl
    {
        /// <summary>
        /// Optional sample vectors; either may be null. redraw_graph reads only the one named by
        /// the selected data source, and only after a null check.
        /// </summary>
        DataVector IDataVector;
        DataVector QDataVector;

        /// <summary>
        /// Without vectors both stay null, so only the impulse source can be plotted. Setting
        /// SelectedIndex to 0 raises SelectedIndexChanged, whose handler draws the graph once,
        /// before Load runs.
        /// </summary>
        public FilterTool()
        {
            InitializeComponent();
            IDataVector = null;
            QDataVector = null;
            comboBox_dataSource.SelectedIndex = 0;
        }

        /// <summary>
        /// Stores the caller's vectors as given. A redraw that uses one rescales, in place,
        /// whatever array its Data property returns.
        /// </summary>
        public FilterTool(DataVector Ivector, DataVector Qvector)
        {
            InitializeComponent();
            this.IDataVector = Ivector;
            this.QDataVector = Qvector;
            comboBox_dataSource.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds every curve from scratch: stage spectra, the sin(x)/x curve, the optional data
        /// spectrum, the cascaded response, and both passband readouts. It reads only control state
        /// and the two vector fields, so it can be called any number of times in any order after
        /// the rates are set.
        /// </summary>
        private void redraw_graph()
        {
            // Every other tap is zero except the center tap, and the center tap is exactly half
            // the sum. For filter 2: -2+17-75+238-660+2530 = 2048, twice that is 4096, plus the
            // center 4096 gives 8192.
            double[] filter1_tapvalues = { -4, 0, 13, 0, -33, 0, 70, 0, -135, 0, 241, 0, -403, 0, 644, 0, -997, 0, 1515, 0, -2309, 0, 3667, 0, -6639, 0, 20754, 32768, 20754, 0, -6639, 0, 3667, 0, -2309, 0, 1515, 0, -997, 0, 644, 0, -403, 0, 241, 0, -135, 0, 70, 0, -33, 0, 13, 0, -4 };
            double[] filter2_tapvalues = { -2, 0, 17, 0, -75, 0, 238, 0, -660, 0, 2530, 4096, 2530, 0, -660, 0, 238, 0, -75, 0, 17, 0, -2 };
            double[] filter3_tapvalues = { -39, 0, 273, 0, -1102, 0, 4964, 8192, 4964, 0, -1102, 0, 273, 0, -39 };

            double[] data;
            // The single nonzero sample becomes exactly 1.0 after the division below.
            data = new double[32767];   // Load impulse
            data[0] = 65535;

            // Each stage gets its own filter object, so no filter state carries over between
            // stages or between redraws.
            FirDirectFilter filter1 = new NationalInstruments.Analysis.Dsp.Filters.FirDirectFilter(filter1_tapvalues);
            FirDirectFilter filter2 = new NationalInstruments.Analysis.Dsp.Filters.FirDirectFilter(filter2_tapvalues);
            FirDirectFilter filter3 = new NationalInstruments.Analysis.Dsp.Filters.FirDirectFilter(filter3_tapvalues);

            // Get sum of taps
            double tapsum1 = 0;
            // foreach converts each double tap to Int32 explicitly, which is exact because every
            // tap is a whole number. The sums come to 65536, 8192 and 16384.
            foreach (Int32 _tap in filter1_tapvalues)
            {
                double tap = _tap;
                tapsum1 += tap;
            }
            double tapsum2 = 0;
            foreach (Int32 _tap in filter2_tapvalues)
            {
                double tap = _tap;
                tapsum2 += tap;
            }
            double tapsum3 = 0;
            foreach (Int32 _tap in filter3_tapvalues)
            {
                double tap = _tap;
                tapsum3 += tap;
            }
            // Normalize the impulse
            double[] impulse = new double[0];
            // impulse is the same array as data, so this loop also rescales data. data is only
            // read again if a vector source replaces it.
            impulse = data;                               
            for (int i = 0; i < impulse.Length; i++)
            {
                impulse[i] /= 65535;
            }

            // Get filter outputs (by passing impulse through filter)
            double[] filter1_output = new double[0];
            double[] filter2_output = new double[0];
            double[] filter3_output = new double[0];

            // All three stages filter the same impulse independently. Each output is that stage's
            // own impulse response, not the cascade; the cascade is formed later by adding dB
            // values.
            filter1_output = filter1.FilterData(impulse);
            filter2_output = filter2.FilterData(impulse);
            filter3_output = filter3.FilterData(impulse);

            // Normalize the filter outputs
            for (int i = 0; i < filter1_output.Length; i++)
            {
                // Dividing by the tap sum gives each stage a gain of exactly 1 (0 dB) at DC.
                filter1_output[i] /= tapsum1;
            }
            for (int i = 0; i < filter2_output.Length; i++)
            {
                filter2_output[i] /= tapsum2;
            }
            for (int i = 0; i < filter3_output.Length; i++)
            {
                filter3_output[i] /= tapsum3;
            }

            double[] filter1_spectrum = new double[0];
            double[] filter2_spectrum = new double[0];
            double[] filter3_spectrum = new double[0];
            // Starting bin spacing. When filter 1 is enabled, the spectrum call below overwrites
            // it. Filters 2 and 3, the sin(x)/x curve, the passband search and the overall plot
            // all use this value.
            double spectrum_freq_inc = numericEdit_afterFilter1freq.Value / filter1_output.Length;
            if (checkBox_filter1_enable.Checked == true)          // Post this state to the screen
            {
                double[] amplitudes;
                double[] phases;
                double[] rawspectrum;
                // The sample period is one period at the rate after filter 1. The call returns the
                // one-sided amplitudes and, through the out parameter, the bin spacing.
                Measurements.AmplitudePhaseSpectrum(filter1_output, false, (1 / numericEdit_afterFilter1freq.Value), out amplitudes, out phases, out spectrum_freq_inc);
                // Builds a two-sided copy centered on index l. Bin i goes to both l+i and l-i, so
                // with l=4 bins 1..3 land at 5..7 and 3..1.
                rawspectrum = new double[amplitudes.Length * 2];
                int i;
                int l = amplitudes.Length;
                for (i = 1; i < amplitudes.Length; i++)
                {
                    rawspectrum[l + i] = amplitudes[i];
                    rawspectrum[l - i] = amplitudes[i];
                }
                // The center takes bin 1 rather than bin 0. Index 0 stays 0, which becomes
                // -Infinity after the log.
                rawspectrum[l] = amplitudes[1];
                // The buffer is eight two-sided widths, wide enough to hold the offset and the
                // shifted images.
                filter1_spectrum = new double[rawspectrum.Length * 8];
                // The start index is a fixed 3.5 two-sided widths plus the chosen center frequency
                // in bins. SelectedIndex/16 × 8 × data clock equals SelectedIndex × 0.25 × the
                // rate after filter 1, which is the value the combo shows. Example: a 1 MHz clock
                // with entry 2 gives 1 MHz.
                i = (int)(3.5 * rawspectrum.Length + numericEdit_sampleFrequency.Value * 8 * (comboBox_filter1CenterFreq.SelectedIndex / 16.0) / spectrum_freq_inc);
                // Bins before the start are -Infinity dB. They vanish from the plot and force the
                // cascade sum to -Infinity there.
                for (int j = 0; j < i; j++)
                {
                    filter1_spectrum[j] = Double.NegativeInfinity;
                }
                // Five back-to-back copies of the two-sided spectrum, in dB relative to the fixed
                // constant. Each copy checks the bound, so a large center offset truncates the
                // images instead of writing past the end.
                for (int j = 0; j < rawspectrum.Length; j++)
                {
                    if (i >= filter1_spectrum.Length) break;
                    filter1_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                }
                for (int j = 0; j < rawspectrum.Length; j++)
                {
                    if (i >= filter1_spectrum.Length) break;
                    filter1_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                }
                for (int j = 0; j < rawspectrum.Length; j++)
                {
                    if (i >= filter1_spectrum.Length) break;
                    filter1_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                }
                for (int j = 0; j < rawspectrum.Length; j++)
                {
                    if (i >= filter1_spectrum.Length) break;
                    filter1_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                }
                for (int j = 0; j < rawspectrum.Length; j++)
                {
                    if (i >= filter1_spectrum.Length) break;
                    filter1_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                }
                // Whatever the five copies did not reach is -Infinity.
                for (int j = i; j < filter1_spectrum.Length; j++)
                {
                    filter1_spectrum[j] = Double.NegativeInfinity;
                }
                // The x scale starts at -8 × data clock with spacing spectrum_freq_inc. The
                // visible axis is limited to 0..DAC rate in numericEdit_samplerate_ValueChanged.
                waveformPlot_filter1.PlotY(filter1_spectrum, -8 * numericEdit_sampleFrequency.Value, spectrum_freq_inc);
                waveformPlot_filter1.Visible = true;
            }
            else
            {
                waveformPlot_filter1.Visible = false;
            }
            if (checkBox_filter2_enable.Checked == true)          // Post this state to the screen
            {
                double[] amplitudes;
                double[] phases;
                double[] rawspectrum;
                double filter2_freq_inc;
                // The sample period is one period at the rate after filter 2. filter2_freq_inc
                // receives this call's spacing, but the offset and the plot below use
                // spectrum_freq_inc.
                Measurements.AmplitudePhaseSpectrum(filter2_output, false, (1 / numericEdit_afterFilter2freq.Value), out amplitudes, out phases, out filter2_freq_inc);
                rawspectrum = new double[amplitudes.Length * 2];
                int i;
                int l = amplitudes.Length;
                for (i = 1; i < amplitudes.Length; i++)
                {
                    rawspectrum[l + i] = amplitudes[i];
                    rawspectrum[l - i] = amplitudes[i];
                }
                rawspectrum[l] = amplitudes[1];
                filter2_spectrum = new double[rawspectrum.Length * 8];
                // The base offset is 3 two-sided widths. The center term works out to
                // SelectedIndex × data clock / 2, matching the combo entry SelectedIndex × 0.125 ×
                // the rate after filter 2.
                i = (int)(3 * rawspectrum.Length + numericEdit_sampleFrequency.Value * 8 * (comboBox_filter2CenterFreq.SelectedIndex / 16.0) / spectrum_freq_inc);
                for (int j = 0; j < i; j++)
                {
                    filter2_spectrum[j] = Double.NegativeInfinity;
                }
                // Each source bin is written twice, stretching the spectrum by 2. Three stretched
                // copies are placed back to back, each write checked against the end.
                for (int j = 0; j < rawspectrum.Length; j++)
                {
                    if (i >= filter2_spectrum.Length) break;
                    filter2_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                    if (i >= filter2_spectrum.Length) break;
                    filter2_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                }
                for (int j = 0; j < rawspectrum.Length; j++)
                {
                    if (i >= filter2_spectrum.Length) break;
                    filter2_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                    if (i >= filter2_spectrum.Length) break;
                    filter2_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                }
                for (int j = 0; j < rawspectrum.Length; j++)
                {
                    if (i >= filter2_spectrum.Length) break;
                    filter2_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                    if (i >= filter2_spectrum.Length) break;
                    filter2_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                }
                for (int j = i; j < filter2_spectrum.Length; j++)
                {
                    filter2_spectrum[j] = Double.NegativeInfinity;
                }
                waveformPlot_filter2.PlotY(filter2_spectrum, -8 * numericEdit_sampleFrequency.Value, spectrum_freq_inc);
                waveformPlot_filter2.Visible = true;
            }
            else
            {
                waveformPlot_filter2.Visible = false;
            }
            if (checkBox_filter3_enable.Checked == true)          // Post this state to the screen
            {
                double[] amplitudes;
                double[] phases;
                double[] rawspectrum;
                double filter3_freq_inc;
                // Filter 3 is analysed at the DAC sample rate, which equals 8 × data clock only
                // while all three stages are enabled.
                Measurements.AmplitudePhaseSpectrum(filter3_output, false, (1 / numericEdit_samplerate.Value), out amplitudes, out phases, out filter3_freq_inc);
                rawspectrum = new double[amplitudes.Length * 2];
                int i;
                int l = amplitudes.Length;
                for (i = 1; i < amplitudes.Length; i++)
                {
                    rawspectrum[l + i] = amplitudes[i];
                    rawspectrum[l - i] = amplitudes[i];
                }
                rawspectrum[l] = amplitudes[1];
                filter3_spectrum = new double[rawspectrum.Length * 8];
                // The base offset is 2 two-sided widths plus SelectedIndex × DAC rate / 8,
                // matching the filter-3 combo entries.
                i = (int)(2 * rawspectrum.Length + numericEdit_samplerate.Value * (comboBox_filter3CenterFreq.SelectedIndex / 8.0) / spectrum_freq_inc);
                for (int j = 0; j < i; j++)
                {
                    filter3_spectrum[j] = Double.NegativeInfinity;
                }
                // Each source bin is written four times, stretching by 4. Two stretched copies
                // follow, each write checked against the end.
                for (int j = 0; j < rawspectrum.Length; j++)
                {
                    if (i >= filter3_spectrum.Length) break;
                    filter3_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                    if (i >= filter3_spectrum.Length) break;
                    filter3_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                    if (i >= filter3_spectrum.Length) break;
                    filter3_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                    if (i >= filter3_spectrum.Length) break;
                    filter3_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                }
                for (int j = 0; j < rawspectrum.Length; j++)
                {
                    if (i >= filter3_spectrum.Length) break;
                    filter3_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                    if (i >= filter3_spectrum.Length) break;
                    filter3_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                    if (i >= filter3_spectrum.Length) break;
                    filter3_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                    if (i >= filter3_spectrum.Length) break;
                    filter3_spectrum[i++] = 20 * Math.Log10(rawspectrum[j] / 4.316201948111378e-05);
                }
                waveformPlot_filter3.PlotY(filter3_spectrum, -8 * numericEdit_sampleFrequency.Value, spectrum_freq_inc);
                waveformPlot_filter3.Visible = true;
            }
            else
            {
                waveformPlot_filter3.Visible = false;
            }

            // The buffer is eight times the impulse length. Entries below the midpoint are set to
            // 0 dB, so they add nothing to the overall curve.
            double[] sinxresponse = new double[impulse.Length * 8];
            int k1 = sinxresponse.Length / 2;
            for (int i = 0; i < k1; i++)
            {
                sinxresponse[i] = 0;
            }
            // From the midpoint on, each bin's frequency is -8 × clock + k1 × spacing, and the
            // value is 20·log10(sin x / x) with x = π·f / DAC rate. At f = DAC rate / 2, x = π/2
            // and the ratio is 2/π, about -3.92 dB.
            while (k1 < sinxresponse.Length)
            {
                double f = (-8 * numericEdit_sampleFrequency.Value) + (k1 * spectrum_freq_inc);
                // The curve stops one bin short of the DAC rate. Everything after that is
                // -Infinity.
                if (f >= numericEdit_samplerate.Value - spectrum_freq_inc)
                {
                    break;
                }
                double f_rad = f / numericEdit_samplerate.Value * Math.PI;
                sinxresponse[k1] = 20 * Math.Log10(Math.Sin(f_rad) / f_rad);
                k1++;
            }
            while (k1 < sinxresponse.Length)
            {
                sinxresponse[k1] = double.NegativeInfinity;
                k1++;
            }
            waveformPlot_sinx.PlotY(sinxresponse, -8 * numericEdit_sampleFrequency.Value, spectrum_freq_inc);

            // A vector is plotted only when the selection is past the impulse entry and the vector
            // named by the item text is non-null. Otherwise no data curve is drawn.
            if (comboBox_dataSource.SelectedIndex > 0 && !((((string)comboBox_dataSource.SelectedItem) == "I Data Vector" && IDataVector == null) || (((string)comboBox_dataSource.SelectedItem) == "Q Data Vector" && QDataVector == null)))
            {
                if (((string)comboBox_dataSource.SelectedItem) == "I Data Vector")
                {
                    data = IDataVector.Data;
                }
                else if (((string)comboBox_dataSource.SelectedItem) == "Q Data Vector")
                {
                    data = QDataVector.Data;
                }

                // Normalize the data
                for (int i = 0; i < data.Length; i++)
                {
                    // Moves the samples so mid-scale is at 0 and full span is 1. For example,
                    // 65535 becomes 32768/65535 ≈ 0.5, and 0 becomes about -0.49.
                    data[i] -= 32767;
                    data[i] /= 65535;
                }

                double[] amplitudes;
                double[] phases;
                double[] rawspectrum;
                double data_freq_inc;
                // The data spectrum keeps its own bin spacing, so the passband search and the
                // overall plot below still use filter 1's.
                Measurements.AmplitudePhaseSpectrum(data, false, (2 / numericEdit_samplerate.Value), out amplitudes, out phases, out data_freq_inc);
                // The data spectrum, in dB with no reference divisor, sits exactly halfway through
                // a buffer 32 times its length. The first 16·l bins and the bins after the data
                // are -Infinity. The sample period passed above is two DAC periods.
                rawspectrum = new double[amplitudes.Length * 32];
                int k = amplitudes.Length * 16;
                for (int j = 0; j < k; j++)
                {
                    rawspectrum[j] = Double.NegativeInfinity;
                }
                for (int j = k; j < k + amplitudes.Length; j++)
                {
                    rawspectrum[j] =  (20 * Math.Log10(amplitudes[j - k] ));
                }
                for (int j = k + amplitudes.Length; j < rawspectrum.Length; j++)
                {
                    rawspectrum[j] = Double.NegativeInfinity;
                }
                // Plotted from the same -8 × clock origin but with the data's own spacing.
                waveformPlot_data.PlotY(rawspectrum, -8 * numericEdit_sampleFrequency.Value, data_freq_inc);
            }

            // Overall response WITHOUT sin(x)/x response
            double[] overallresponse = new double[0];
            // Adding dB values multiplies the stage gains. Filter 2 is added only when enabled,
            // and filter 3 only when filters 2 and 3 are both enabled. With filter 1 off the array
            // stays empty, so the plot is empty and both passbands are reported as zero.
            if (checkBox_filter1_enable.Checked == true)
            {
                overallresponse = new double[filter1_spectrum.Length];
                for (int i = 0; i < overallresponse.Length; i++)
                {
                    overallresponse[i] = filter1_spectrum[i];
                    if (checkBox_filter2_enable.Checked == true)
                    {
                        overallresponse[i] += filter2_spectrum[i];
                        if (checkBox_filter3_enable.Checked == true)
                        {
                            overallresponse[i] += filter3_spectrum[i];
                        }
                    }
                }
            }

            // Calculate passband frequencies
            double passband1start = 0;
            double passband1end = 0;
            // Finds the first bin where the response rises through -0.01 dB. A bin index m maps to
            // m × spacing − 8 × data clock Hz.
            int m = 1;
            while (m < overallresponse.Length)
            {
                if ((overallresponse[m - 1] <= -0.01) && (overallresponse[m] >= -0.01))
                {
                    passband1start = (m * spectrum_freq_inc) + (-8.0 * numericEdit_sampleFrequency.Value);
                    break;
                }
                m++;
            }
            // The falling edge is searched for only after a rising edge is found. If the response
            // never falls back, the end becomes 8 × data clock.
            if (m < overallresponse.Length)
            {
                while (m < overallresponse.Length)
                {
                    if ((overallresponse[m - 1] >= -0.01) && (overallresponse[m] <= -0.01))
                    {
                        passband1end = (m * spectrum_freq_inc) + (-8 * numericEdit_sampleFrequency.Value);
                        break;
                    }
                    m++;
                }
                if (m == overallresponse.Length) passband1end = (numericEdit_sampleFrequency.Value * 8);
            }
            // Both edges are clamped to 0 and the end is capped at the DAC rate. The start has no
            // upper cap.
            passband1start = Math.Max(0, passband1start);
            passband1end = Math.Min(Math.Max(0, passband1end),numericEdit_samplerate.Value);
            // Equal edges, including both still 0 when no edge was found, mean no passband. The
            // readouts are zeroed and the band shading is hidden.
            if (passband1start == passband1end)
            {
                numericEdit_passband1width.Value = 0;
                numericEdit_passband1start.Value = 0;
                numericEdit_passband1end.Value = 0;
                xyRangeAnnotation_passband1.Visible = false;
            }
            else
            {
                // Any exception while writing the readouts or the annotation range hides the
                // shading instead of leaving the handler.
                try
                {
                    numericEdit_passband1start.Value = Math.Max(0, passband1start);
                    numericEdit_passband1end.Value = Math.Max(0, passband1end);
                    numericEdit_passband1width.Value = numericEdit_passband1end.Value - numericEdit_passband1start.Value;
                    xyRangeAnnotation_passband1.XRange = new NationalInstruments.UI.Range(passband1start, passband1end);
                    xyRangeAnnotation_passband1.Visible = true;
                }
                catch (Exception)
                {
                    xyRangeAnnotation_passband1.Visible = false;
                }
            }

            double passband2start = 0;
            double passband2end = 0;
            if (passband1end > 0)
            {
                // Turns passband1end back into a bin index so the second search resumes after the
                // first band. Example: 1 MHz clock, 1 kHz spacing, end 0.4 MHz gives m = (0.4e6 +
                // 8e6) / 1e3 = 8400.
                m = (int)(-(((-8.0 * numericEdit_sampleFrequency.Value) - passband1end) / spectrum_freq_inc));
                // Cycle through the rest of the data
                while (m < overallresponse.Length)
                {
                    if ((overallresponse[m - 1] <= -0.01) && (overallresponse[m] >= -0.01))
                    {
                        passband2start = (m * spectrum_freq_inc) + (-8.0 * numericEdit_sampleFrequency.Value);
                        break;
                    }
                    m++;
                }
                if (m < overallresponse.Length)
                {
                    while (m < overallresponse.Length)
                    {
                        if ((overallresponse[m - 1] >= -0.01) && (overallresponse[m] <= -0.01))
                        {
                            passband2end = (m * spectrum_freq_inc) + (-8 * numericEdit_sampleFrequency.Value);
                            break;
                        }
                        m++;
                    }
                    if (m == overallresponse.Length) passband2end = (numericEdit_sampleFrequency.Value * 8);
                }
            }
            passband2start = Math.Max(0, passband2start);
            passband2end = Math.Min(Math.Max(0, passband2end), numericEdit_samplerate.Value);
            // Besides empty bands, a second band starting above the DAC rate is also hidden,
            // because the start was never capped. All of its labels and readouts are hidden with
            // it.
            if ((passband2start == passband2end) || (passband2start > numericEdit_samplerate.Value))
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
                    numericEdit_passband2start.Value = Math.Max(0, passband2start);
                    numericEdit_passband2end.Value = Math.Max(0, passband2end);
                    numericEdit_passband2width.Value = numericEdit_passband2end.Value - numericEdit_passband2start.Value;
                    xyRangeAnnotation_passband2.XRange = new NationalInstruments.UI.Range(passband2start, passband2end);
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


            // sin(x)/x is added only after both passband searches. The reported passbands
            // therefore never include its droop; only the plotted overall curve does.
            if (checkBox_enableSinx.Checked == true)
            {
                for (int i = 0; i < overallresponse.Length; i++)
                {
                    overallresponse[i] += sinxresponse[i];
                }
            }
            waveformPlot_overall.PlotY(overallresponse, -8 * numericEdit_sampleFrequency.Value, spectrum_freq_inc);
        }

        /// <summary>
        /// Only redraws; no other state changes.
        /// </summary>
        private void comboBox_interpolation_SelectionChangeCommitted(object sender, EventArgs e)
        {
            redraw_graph();
        }

        /// <summary>
        /// The path arrows are painted on the control itself, so a resize must invalidate to
        /// repaint them.
        /// </summary>
        private void Form_filtertool_Resize(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        /// <summary>
        /// Draws thick black arrows for the signal path at fixed pixel positions that match the
        /// designer layout, without scaling. Each disabled stage routes the arrow down to y=128 and
        /// right to x=750, next to the DAC sample rate box.
        /// </summary>
        private void Form_filtertool_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            g.SmoothingMode = SmoothingMode.AntiAlias;
            Pen p = new Pen(Color.Black, 10);
            p.StartCap = LineCap.Round;
            p.EndCap = LineCap.ArrowAnchor;
            Pen p2 = new Pen(Color.Black,10);
            p2.EndCap = LineCap.ArrowAnchor;
            Pen p3 = new Pen(Color.Black, 10);
            p3.StartCap = LineCap.Round;
            p3.EndCap = LineCap.Square;
            if (checkBox_filter1_enable.Checked == true)
            {
                g.DrawLine(p, 50, 100, 120, 100);
                if (checkBox_filter2_enable.Checked == true)
                {
                    g.DrawLine(p, 285, 70, 363, 70);
                    if (checkBox_filter3_enable.Checked == true)
                    {
                        g.DrawLine(p, 525, 70, 610, 70);
                        g.DrawLine(p3, 765, 70, 800, 70);
                        g.DrawLine(p2, 800, 70, 800, 100);
                    }
                    else
                    {
                        g.DrawLine(p3, 560, 70, 560, 128);
                        g.DrawLine(p2, 560, 128, 750, 128);
                    }
                }
                else
                {
                    g.DrawLine(p3, 315, 70, 315, 128);
                    g.DrawLine(p2, 315, 128, 750, 128);
                }
            }
            else
            {
                g.DrawLine(p3, 50, 100, 50, 128);
                g.DrawLine(p2, 50, 128, 750, 128);
            }
            p2.Dispose();
            p.Dispose();
            p3.Dispose();
        }

        /// <summary>
        /// Unchecking filter 1 also unchecks filter 2. That raises filter 2's handler, which
        /// unchecks filter 3 in turn, and each handler recalculates and redraws.
        /// </summary>
        private void checkBox_filter1_enable_CheckedChanged(object sender, EventArgs e)
        {
            label2.Enabled = checkBox_filter1_enable.Checked;
            comboBox_filter1CenterFreq.Enabled = checkBox_filter1_enable.Checked;
            legendItem_filter1.Visible = checkBox_filter1_enable.Checked;
            if (checkBox_filter1_enable.Checked == true)
            {
                groupBox_filter2.Enabled = true;
                // The value is written as "0x0" plus the decimal value of SelectedIndex << 1.
                // Indexes 0..3 give "0x00" to "0x06".
                textBox_reg1C.Text = "0x0" + (comboBox_filter1CenterFreq.SelectedIndex << 1).ToString();
            }
            else
            {
                checkBox_filter2_enable.Checked = false;
                groupBox_filter2.Enabled = false;
                textBox_reg1C.Text = "0x01";
            }
            // The rates must be updated before redraw_graph, which reads them.
            recalc_centerfreqs();
            this.Invalidate();
            redraw_graph();
        }

        private void checkBox_filter2_enable_CheckedChanged(object sender, EventArgs e)
        {
            label3.Enabled = checkBox_filter2_enable.Checked;
            comboBox_filter2CenterFreq.Enabled = checkBox_filter2_enable.Checked; 
            legendItem_filter2.Visible = checkBox_filter2_enable.Checked;
            if (checkBox_filter2_enable.Checked == true)
            {
                groupBox_filter3.Enabled = true;
                int filter2bits = comboBox_filter2CenterFreq.SelectedIndex;
                // The index goes into bits 4–6 and bits 1–3. For index 3: 0x30 | 0x06 gives
                // "0x36".
                textBox_reg1D.Text = "0x" + ((filter2bits << 4) | (filter2bits << 1)).ToString("X2");
            }
            else
            {
                checkBox_filter3_enable.Checked = false;
                groupBox_filter3.Enabled = false;
                textBox_reg1D.Text = "0x01";
            }
            recalc_centerfreqs();
            this.Invalidate();
            redraw_graph();
        }

        private void numericEdit_sampleFrequency_ValueChanged(object sender, EventArgs e)
        {
            // The designer range has a floor of 0.001, so zero only disables the filter chain if
            // the value is set from code.
            if (numericEdit_sampleFrequency.Value == 0)
            {
                groupBox_filter1.Enabled = false;
            }
            else
            {
                groupBox_filter1.Enabled = true;
            }
            recalc_centerfreqs();
            redraw_graph();
        }

        /// <summary>
        /// The rate after filter 1 is 2 × clock and after filter 2 is 4 × clock, whether or not
        /// they are enabled. The DAC rate doubles once for each enabled stage, checked from filter
        /// 3 downward, which relies on stages being enabled in order. Example: 1 MHz with filters 1
        /// and 2 enabled gives a DAC rate of 4 MHz.
        /// </summary>
        private void recalc_centerfreqs()
        {
            numericEdit_afterFilter1freq.Value = numericEdit_sampleFrequency.Value * 2;
            numericEdit_afterFilter2freq.Value = numericEdit_sampleFrequency.Value * 4;
            if (checkBox_filter3_enable.Checked == true)
            {
                numericEdit_samplerate.Value = numericEdit_sampleFrequency.Value * 8; return;
            }
            if (checkBox_filter2_enable.Checked == true)
            {
                numericEdit_samplerate.Value = numericEdit_sampleFrequency.Value * 4; return;
            }
            if (checkBox_filter1_enable.Checked == true)
            {
                numericEdit_samplerate.Value = numericEdit_sampleFrequency.Value * 2; return;
            }
            numericEdit_samplerate.Value = numericEdit_sampleFrequency.Value;

        }

        private void checkBox_filter3_enable_CheckedChanged(object sender, EventArgs e)
        {
            label4.Enabled = checkBox_filter3_enable.Checked;
            comboBox_filter3CenterFreq.Enabled = checkBox_filter3_enable.Checked;
            legendItem_filter3.Visible = checkBox_filter3_enable.Checked;
            // Here the graph is redrawn before the register text is updated. The text does not
            // affect the graph, so the order is harmless.
            recalc_centerfreqs();
            this.Invalidate();
            redraw_graph();
            if (checkBox_filter3_enable.Checked == false) textBox_reg1E.Text = "0x01";
            else
            {
                int filter3bits = comboBox_filter3CenterFreq.SelectedIndex;
                textBox_reg1E.Text = "0x" + ((filter3bits << 4) | (filter3bits << 1)).ToString("X2");
            }
        }

        /// <summary>
        /// Runs the clock handler once so the derived rates, center-frequency lists and graph exist
        /// when the control is first shown.
        /// </summary>
        private void Form_filtertool_Load(object sender, EventArgs e)
        {
            numericEdit_sampleFrequency_ValueChanged(null, null);
        }

        /// <summary>
        /// SelectionChangeCommitted fires only on user choices. Restoring an index in the
        /// list-rebuild handlers therefore does not rewrite the register text.
        /// </summary>
        private void comboBox_filter1CenterFreq_SelectionChangeCommitted(object sender, EventArgs e)
        {
            redraw_graph();
            textBox_reg1C.Text = "0x0" + (comboBox_filter1CenterFreq.SelectedIndex << 1).ToString();
        }

        private void comboBox_filter2CenterFreq_SelectionChangeCommitted(object sender, EventArgs e)
        {
            redraw_graph();
            int filter2bits =  comboBox_filter2CenterFreq.SelectedIndex;
            textBox_reg1D.Text = "0x" + ((filter2bits << 4) | (filter2bits << 1)).ToString("X2");
        }

        private void comboBox_filter3CenterFreq_SelectionChangeCommitted(object sender, EventArgs e)
        {
            redraw_graph();
            int filter3bits = comboBox_filter3CenterFreq.SelectedIndex;
            textBox_reg1E.Text = "0x" + ((filter3bits << 4) | (filter3bits << 1)).ToString("X2");
        }

        /// <summary>
        /// Items.Clear drops the selection, so the old index is saved first. The list always has 8
        /// entries, so a restored index stays valid. Example: an 8 MHz DAC rate gives 0, 1 MHz, 2
        /// MHz … 7 MHz. The x axis is also reset to 0..DAC rate.
        /// </summary>
        private void numericEdit_samplerate_ValueChanged(object sender, EventArgs e)
        {
            int selected = comboBox_filter3CenterFreq.SelectedIndex;
            comboBox_filter3CenterFreq.Items.Clear();
            comboBox_filter3CenterFreq.Items.Add("0 MHz");
            comboBox_filter3CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_samplerate.Value) * 0.125));
            comboBox_filter3CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_samplerate.Value) * 0.25));
            comboBox_filter3CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_samplerate.Value) * 0.375));
            comboBox_filter3CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_samplerate.Value) * 0.5));
            comboBox_filter3CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_samplerate.Value) * 0.625));
            comboBox_filter3CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_samplerate.Value) * 0.75));
            comboBox_filter3CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_samplerate.Value) * 0.875));
            if (selected == -1)
            {
                comboBox_filter3CenterFreq.SelectedIndex = 0;
            }
            else
            {
                comboBox_filter3CenterFreq.SelectedIndex = selected;
            }
            this.waveformGraph1.XAxes[0].Range = new Range(0, numericEdit_samplerate.Value);
        }

        /// <summary>
        /// Four entries in quarter steps of the rate after filter 1. For example, 2 MHz gives 0,
        /// 500 kHz, 1 MHz and 1.5 MHz. The previous index is kept, or index 0 when nothing was
        /// selected.
        /// </summary>
        private void numericEdit_afterFilter1freq_ValueChanged(object sender, EventArgs e)
        {
            int selected = comboBox_filter1CenterFreq.SelectedIndex;
            comboBox_filter1CenterFreq.Items.Clear();
            comboBox_filter1CenterFreq.Items.Add("0 MHz");
            comboBox_filter1CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_afterFilter1freq.Value) * 0.25));
            comboBox_filter1CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_afterFilter1freq.Value) * 0.5));
            comboBox_filter1CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_afterFilter1freq.Value) * 0.75));
            if (selected == -1)
            {
                comboBox_filter1CenterFreq.SelectedIndex = 0;
            }
            else
            {
                comboBox_filter1CenterFreq.SelectedIndex = selected;
            }
        }

        /// <summary>
        /// Eight entries in eighth steps of the rate after filter 2. The previous index is kept in
        /// the same way.
        /// </summary>
        private void numericEdit_afterFilter2freq_ValueChanged(object sender, EventArgs e)
        {
            int selected = comboBox_filter2CenterFreq.SelectedIndex;
            comboBox_filter2CenterFreq.Items.Clear();
            comboBox_filter2CenterFreq.Items.Add("0 MHz");
            comboBox_filter2CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_afterFilter2freq.Value) * 0.125));
            comboBox_filter2CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_afterFilter2freq.Value) * 0.25));
            comboBox_filter2CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_afterFilter2freq.Value) * 0.375));
            comboBox_filter2CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_afterFilter2freq.Value) * 0.5));
            comboBox_filter2CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_afterFilter2freq.Value) * 0.625));
            comboBox_filter2CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_afterFilter2freq.Value) * 0.75));
            comboBox_filter2CenterFreq.Items.Add(String.Format(EngineeringFormatInfo.Default, "{0:S'Hz'}", (numericEdit_afterFilter2freq.Value) * 0.875));
            if (selected == -1)
            {
                comboBox_filter2CenterFreq.SelectedIndex = 0;
            }
            else
            {
                comboBox_filter2CenterFreq.SelectedIndex = selected;
            }
        }

        /// <summary>
        /// Index 0 is the impulse, which has no separate data curve. Any later entry shows the data
        /// plot, although redraw_graph only fills it when the matching vector exists.
        /// </summary>
        private void comboBox_dataSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox_dataSource.SelectedIndex == 0)
            {
                waveformPlot_data.Visible = false;
            }
            else
            {
                waveformPlot_data.Visible = true;
            }
            redraw_graph();
        }

        /// <summary>
        /// The sin(x)/x curve is computed on every redraw. This checkbox only controls its
        /// visibility and whether it is added to the overall curve.
        /// </summary>
        private void checkBox_enableSinx_CheckedChanged(object sender, EventArgs e)
        {
            waveformPlot_sinx.Visible = checkBox_enableSinx.Checked;
            legendItem_sinx.Visible = checkBox_enableSinx.Checked;
            redraw_graph();
        }

        /// <summary>
        /// Does nothing; clock changes are handled in the ValueChanged handler.
        /// </summary>
        private void numericEdit_sampleFrequency_AfterChangeValue(object sender, NationalInstruments.UI.AfterChangeNumericValueEventArgs e)
        {

        }

    }
}
