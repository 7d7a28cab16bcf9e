/*
 * Plots real and complex sample vectors against time and draws their spectra in a second graph.
 * LoadVector and LoadComplexVector each add time-domain plots and legend entries, then append one
 * entry to the vectors list. redraw_fft rebuilds every frequency plot from that list. It runs only
 * when the coupling selection changes, which first happens when Form_graph_Load selects the first
 * item, so vectors loaded after that appear in the frequency graph only once the coupling is
 * changed again. The pan, zoom and reset buttons switch each graph's default mouse interaction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.UI;
using NationalInstruments.Analysis;
using NationalInstruments.Analysis.Math;
using NationalInstruments.Analysis.SpectralMeasurements;
using NationalInstruments.Analysis.Dsp;
using NationalInstruments.Analysis.Dsp.Filters;

namespace DortaTor.Vector.Common
{
    /// <summary>
    /// Form graph is a graphing  component using National Instruments Graphing.
    /// </summary>
    internal partial class Form_graph : Form
    {

        /// <summary>
        /// One entry per load call, with an I/Q pair stored as a single ComplexVector, so each call
        /// yields exactly one spectrum plot in redraw_fft.
        /// </summary>
        private List<Vector> vectors = new List<Vector>();

        /// <summary>
        /// Set by the first complex load and never cleared; it makes the absolute frequency axis
        /// span negative frequencies as well.
        /// </summary>
        private bool hasComplex = false;

        /// <summary>
        /// Picked by plot index modulo 4. The designer's empty plot already holds index 0 of the
        /// time graph, so the first loaded vector gets index 1 and is drawn in Lime.
        /// </summary>
        private Color[] acceptablePlotColors = new Color[] { Color.Red, Color.Lime, Color.DodgerBlue, Color.Yellow};

        public Form_graph()
        {
            InitializeComponent();
            // Subscribed after InitializeComponent because the axis object is created there.
            yAxis_TimeDomain.RangeChanged += yAxis_TimeDomain_RangeChanged;
        }

        /// <summary>
        /// The labels report the range of the y-axis shared by all time-domain plots, formatted
        /// with no decimals, so 1023.6 shows as 1024; they are not computed from the samples.
        /// </summary>
        private void yAxis_TimeDomain_RangeChanged(Object sender, EventArgs e)
        {
            toolStripLabel_max.Text = "Maximum Value: " + waveformGraph_timeDomain.Plots[0].YAxis.Range.Maximum.ToString("F0");
            toolStripLabel_min.Text = "Minimum Value: " + waveformGraph_timeDomain.Plots[0].YAxis.Range.Minimum.ToString("F0");
        }

        private void Form_graph_Load(object sender, EventArgs e)
        {
            // Moving from no selection to index 0 raises SelectedIndexChanged, which draws the
            // first spectra for the vectors already loaded.
            toolStripComboBox_coupling.SelectedIndex = 0;
            
        }

        /// <summary>
        /// With no sample rate, the vector gets Samplerate 1 and is plotted against sample numbers;
        /// otherwise it is plotted against seconds.
        /// </summary>
        public void LoadVector(double[] data, string title, double fullscale_value = 1, double sample_rate = Double.NaN)
        {
            RealVector vect = new RealVector();
            vect.data = data;
            vect.Title = title;
            vect.Fullscale = fullscale_value;

            // Xaxis is the x-axis the time domain plot is drawn against
            XAxis Xaxis;
            // Without a sample rate the x-axis shows sample numbers instead of time
            if (sample_rate.Equals(Double.NaN))
            {
                // No sample rate
                vect.IsAbsolute = false;
                // Double.Equals treats NaN as equal to NaN, so the default argument reaches this
                // branch, where == would never match.
                vect.Samplerate = 1;

                Xaxis = xAxis_samples;
            }
            else
            {
                // Yes sample rate
                vect.IsAbsolute = true;
                vect.Samplerate = sample_rate;

                Xaxis = xAxis_time;
            }
            // Only the chosen axis is made visible; both start hidden in the designer.
            Xaxis.Visible = true;


            this.Text = title;

            // Samples start at x = 0 with spacing 1/Samplerate, so at 1000 Hz the points fall at
            // 0, 0.001, 0.002 s.
            int plotIndex = waveformGraph_timeDomain.Plots.Add(new WaveformPlot(Xaxis, yAxis_TimeDomain));
            // Sets the X and Y of the waveform data
            waveformGraph_timeDomain.Plots[plotIndex].PlotY(data, 0.0, 1 / vect.Samplerate);

            // Assigns color to the vector
            vect.LineColor = acceptablePlotColors[plotIndex % acceptablePlotColors.Length];
            //set waveform color
            waveformGraph_timeDomain.Plots[plotIndex].LineColor = vect.LineColor;

            legend1.Items.Add(new LegendItem(waveformGraph_timeDomain.Plots[plotIndex], title));

            vectors.Add(vect);
            

        }

        public void LoadComplexVector(double[] dataI, double[] dataQ, string titleI, string titleQ, double fullscale_value = 1, double sample_rate = Double.NaN)
        {
            ComplexVector vect = new ComplexVector();
            vect.data = NationalInstruments.ComplexDouble.ComposeArray(dataI, dataQ);
            vect.Title = titleI + "/" + titleQ;
            vect.Fullscale = fullscale_value;

            // Makes the absolute frequency axis symmetric around zero on the next redraw.
            hasComplex = true;

            XAxis Xaxis;
            if (sample_rate.Equals(Double.NaN))
            {
                vect.IsAbsolute = false;
                vect.Samplerate = 1;

                Xaxis = xAxis_samples;
            }
            else
            {
                vect.IsAbsolute = true;
                vect.Samplerate = sample_rate;

                Xaxis = xAxis_time;
            }

            
            Xaxis.Visible = true;

            int plotIndexI = waveformGraph_timeDomain.Plots.Add(new WaveformPlot(Xaxis, yAxis_TimeDomain));
            int plotIndexQ = waveformGraph_timeDomain.Plots.Add(new WaveformPlot(Xaxis, yAxis_TimeDomain));
            

            waveformGraph_timeDomain.Plots[plotIndexI].PlotY(dataI, 0.0, 1 / vect.Samplerate);
            waveformGraph_timeDomain.Plots[plotIndexQ].PlotY(dataQ, 0.0, 1 / vect.Samplerate);

            vect.LineColor = acceptablePlotColors[plotIndexI % acceptablePlotColors.Length];
            waveformGraph_timeDomain.Plots[plotIndexI].LineColor = vect.LineColor;
            // The Q plot takes the next colour in the cycle, but this colour is not stored in the
            // vector.
            waveformGraph_timeDomain.Plots[plotIndexQ].LineColor = acceptablePlotColors[plotIndexQ % acceptablePlotColors.Length];
            

            legend1.Items.Add(new LegendItem(waveformGraph_timeDomain.Plots[plotIndexI], titleI));
            legend1.Items.Add(new LegendItem(waveformGraph_timeDomain.Plots[plotIndexQ], titleQ));

            vectors.Add(vect);
        }


        /// <summary>
        /// Rebuilds the frequency graph from scratch each time; the designer's plot is cleared too.
        /// </summary>
        private void redraw_fft()
        {
            try
            {

                // Removing before adding keeps exactly one subscription however many times the
                // redraw runs.
                AnalysisWarning.Warning -= AnalysisWarning_Warning;
                AnalysisWarning.Warning += AnalysisWarning_Warning;

                waveformGraph_freqDomain.Plots.Clear();

                double maxFS = 0;

                foreach (Vector vect in vectors)
                {
                    // Amplitudes of the FFT result
                    double[] ampls;
                    // Frequency Step
                    double df;
                    

                    double avg = 0;
                    
                    avg = vect.GetAverage();
                    // Overwritten on each pass, so the label ends up showing the last vector's
                    // average.
                    toolStripLabel_avg.Text = "Average Value: " + avg.ToString("F3");

                    // Make sure avg is a power of 2 like 2,4,8,16,...,64,...,128,...
                    if (avg > 0)
                        avg = Math.Pow(2, Math.Floor(Math.Log(avg, 2) + 0.5));
                    else
                        avg = -1 * Math.Pow(2, Math.Floor(Math.Log(Math.Abs(avg), 2) + 0.5));

                    // The rounded average is used only for this zero test. A nonzero average such
                    // as 0.1 rounds to 0.125 and keeps AC coupling. An average of exactly 0 gives
                    // Log of 0 = negative infinity and Pow = 0, so the plain spectrum is used.
                    if (toolStripComboBox_coupling.SelectedItem.ToString() == "AC" && avg != 0.0)
                        ampls = vect.GetACSpectrumAmplitudes();
                    else
                        ampls = vect.GetSpectrumAmplitudes();

                    // The spectrum is plotted from -Samplerate/2 in steps of df. For 1000 Hz and
                    // 500 amplitudes, df = 2 and x runs from -500 to 498.
                    df = (vect.Samplerate / ampls.Length);

                    // Converts type to dB FS
                    // If the fullscale is 1, we don't know what the fullscale is, so it's arbitrary.
                    if (vect.Fullscale != 1.0)
                    {
                        for (int k=0; k < ampls.Length; ++k)
                        {
                            // Scales against a quarter of the full-scale value. With Fullscale 4,
                            // an amplitude of 1 gives 20·log10(1/1) = 0 dB.
                            ampls[k] = 20 * Math.Log10(ampls[k] / (vect.Fullscale / 4));
                        }
                    }

                    // Initializes and sets the x values and y values
                    WaveformPlot wp = null;
                    // Three cases: a known rate uses Hz on the dB axis, a known full scale uses
                    // relative frequency on the dB axis, and otherwise raw amplitudes use a
                    // logarithmic axis.
                    if (vect.IsAbsolute)
                    {
                        wp = new WaveformPlot(xAxis_freq_absolute, yAxis_freq_dB);
                        yAxis_freq_dB.Visible = true;
                        xAxis_freq_absolute.Visible = true;
                        // The highest sample rate among absolute vectors sets the width of the Hz
                        // axis.
                        if (vect.Samplerate > maxFS)
                            maxFS = vect.Samplerate;
                    }
                    else if (vect.Fullscale != 1.0)
                    {
                        wp = new WaveformPlot(xAxis_freq_relative, yAxis_freq_dB);
                        yAxis_freq_dB.Visible = true;
                        xAxis_freq_relative.Visible = true;
                    }
                    else
                    {
                        wp = new WaveformPlot(xAxis_freq_relative, yAxis_freq_arb);
                        yAxis_freq_arb.Visible = true;
                        xAxis_freq_relative.Visible = true;
                    }

                    // Without a sample rate, Samplerate is 1, so the x values run from -0.5. The
                    // relative axis is fixed to 0–0.5, so only the positive half shows.
                    int plotIndex = waveformGraph_freqDomain.Plots.Add(wp);
                    waveformGraph_freqDomain.Plots[plotIndex].PlotY(ampls, -1 * vect.Samplerate / 2, df);
                    waveformGraph_freqDomain.Plots[plotIndex].LineColor = vect.LineColor;
                }

                
                // With only real vectors, the axis shows 0 to maxFS/2; once any complex vector
                // exists, it shows -maxFS/2 to maxFS/2.
                if(xAxis_freq_absolute.Visible && !hasComplex)
                    xAxis_freq_absolute.Range = new Range(0, maxFS / 2);
                else if (xAxis_freq_absolute.Visible && hasComplex)
                    xAxis_freq_absolute.Range = new Range((-1 * maxFS / 2), maxFS / 2);

                
            }
            catch (Exception err)
            {
                // Plots added before the failure stay on the graph.
                MessageBox.Show(err.Message);
            }

        }

        private void AnalysisWarning_Warning(object sender, AnalysisWarningEventArgs e)
        {
            MessageBox.Show(e.Message);
        }


        /// <summary>
        /// Any exception is caught inside redraw_fft, so the default cursor is restored afterwards.
        /// </summary>
        private void toolStripComboBox_coupling_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            redraw_fft();
            this.Cursor = Cursors.Default;
        }

        private void waveformGraph_timeDomain_PlotDataChanged(object sender, XYPlotDataChangedEventArgs e)
        {

        }

        /// <summary>
        /// Pan and zoom buttons exclude each other; unchecking either returns the graph to ZoomXY.
        /// </summary>
        private void toolStripButton_freq_pan_Click(object sender, EventArgs e)
        {
            
            if (toolStripButton_freq_pan.Checked == false)
            {
                toolStripButton_freq_zoom.Checked = false;
                waveformGraph_freqDomain.InteractionModeDefault = GraphDefaultInteractionMode.PanXY;
                toolStripButton_freq_pan.Checked = true;
            }
            else
            {
                waveformGraph_freqDomain.InteractionModeDefault = GraphDefaultInteractionMode.ZoomXY;
                toolStripButton_freq_pan.Checked = false;
            }
        }

        private void toolStripButton_freq_zoom_Click(object sender, EventArgs e)
        {
            if (toolStripButton_freq_zoom.Checked == false)
            {
                toolStripButton_freq_pan.Checked = false;
                waveformGraph_freqDomain.InteractionModeDefault = GraphDefaultInteractionMode.ZoomAroundPoint;
                toolStripButton_freq_zoom.Checked = true;
            }
            else
            {
                waveformGraph_freqDomain.InteractionModeDefault = GraphDefaultInteractionMode.ZoomXY;
                toolStripButton_freq_zoom.Checked = false;
            }
        }

        /// <summary>
        /// Clears both toggles before undoing any pan or zoom.
        /// </summary>
        private void toolStripButton_freqReset_Click(object sender, EventArgs e)
        {
            waveformGraph_freqDomain.InteractionModeDefault = GraphDefaultInteractionMode.ZoomXY;
            toolStripButton_freq_zoom.Checked = false;
            toolStripButton_freq_pan.Checked = false;
            waveformGraph_freqDomain.ResetZoomPan();
        }

        /// <summary>
        /// Same toggle logic as the frequency-graph buttons, applied to the time graph.
        /// </summary>
        private void toolStripButton_timePan_Click(object sender, EventArgs e)
        {
            if (toolStripButton_timePan.Checked == false)
            {
                toolStripButton_timeZoom.Checked = false;
                waveformGraph_timeDomain.InteractionModeDefault = GraphDefaultInteractionMode.PanXY;
                toolStripButton_timePan.Checked = true;
            }
            else
            {
                waveformGraph_timeDomain.InteractionModeDefault = GraphDefaultInteractionMode.ZoomXY;
                toolStripButton_timePan.Checked = false;
            }
        }

        private void toolStripButton_timeZoom_Click(object sender, EventArgs e)
        {
            if (toolStripButton_timeZoom.Checked == false)
            {
                toolStripButton_timePan.Checked = false;
                waveformGraph_timeDomain.InteractionModeDefault = GraphDefaultInteractionMode.ZoomAroundPoint;
                toolStripButton_timeZoom.Checked = true;
            }
            else
            {
                waveformGraph_timeDomain.InteractionModeDefault = GraphDefaultInteractionMode.ZoomXY;
                toolStripButton_timeZoom.Checked = false;
            }
        }

        /// <summary>
        /// Returns the time graph to ZoomXY and its original scale.
        /// </summary>
        private void toolStripButton_timeReset_Click(object sender, EventArgs e)
        {
            waveformGraph_timeDomain.InteractionModeDefault = GraphDefaultInteractionMode.ZoomXY;
            toolStripButton_timeZoom.Checked = false;
            toolStripButton_timePan.Checked = false;
            waveformGraph_timeDomain.ResetZoomPan();
        }


    }
}
