using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.Vector.Common;
using NationalInstruments.UI.WindowsForms;
using Xunit;

namespace DortaTor.Vector.Generator.Tones.Tests
{
    /// <summary>
    /// The tone generators as the vector loader finds them by their file name prefix: a saved
    /// configuration builds the panel, the panel builds the vector, and the loader's graph shows
    /// the tones in its spectrum.
    /// </summary>
    public class TonesTests
    {
        public TonesTests()
        {
            PluginFinderBase.AddPluginRepositories(new[] { AppDomain.CurrentDomain.BaseDirectory });
        }

        private static T LoadPanel<T>(DataFileLoader loader, string element) where T : Control
        {
            loader.LoadVectorConfig("<?xml version=\"1.0\"?><VectorConfigurationFile>" + element + "</VectorConfigurationFile>");
            return (T)loader.Controls.Find("panel_parent", true)[0].Controls[0];
        }

        /// <summary>
        /// The frequencies (Hz) of the strongest spectrum lines that the loader's graph draws for
        /// the vectors, highest first in strength.
        /// </summary>
        private static double[] SpectrumPeaks(IDataVectorProvider provider, int count)
        {
            Type graphType = typeof(DataFileLoader).Assembly.GetType("DortaTor.Vector.Common.Form_graph");
            using (var graph = (Form)Activator.CreateInstance(graphType, true))
            {
                foreach (var pair in provider.ComplexVectors)
                {
                    if (pair.IsComplex)
                        graphType.GetMethod("LoadComplexVector").Invoke(graph, new object[] { pair.InPhase.Data, pair.Quadrature.Data, "I", "Q", Math.Pow(2, pair.InPhase.Resolution), pair.InPhase.SampleRate });
                    else
                        graphType.GetMethod("LoadVector").Invoke(graph, new object[] { pair.InPhase.Data, "I", Math.Pow(2, pair.InPhase.Resolution), pair.InPhase.SampleRate });
                }
                graph.Show();
                Application.DoEvents();
                var spectrum = (WaveformGraph)graphType.GetField("waveformGraph_freqDomain", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(graph);
                var plot = spectrum.Plots[0];
                var points = Enumerable.Range(0, plot.Count).Select(i => { plot.GetPoint(i, out double x, out double y); return new { x, y }; }).ToArray();
                return points.Where((p, i) => i > 0 && i < points.Length - 1 && p.y > points[i - 1].y && p.y >= points[i + 1].y)
                             .OrderByDescending(p => p.y).Take(count).Select(p => p.x).ToArray();
            }
        }

        [Fact]
        public void SingleToneBuildsItsVectorAndTheSpectrumShowsTheTone()
        {
            using (var loader = new DataFileLoader())
            {
                var panel = LoadPanel<DataFileLoader_SingleTone>(loader,
                    "<SingleTone Frequency=\"10000000\" Amplitude=\"-6\" SampleRate=\"100000000\" Samples=\"4096\" Resolution=\"14\" Complex=\"true\" />");

                // 10 MHz at 100 MHz over 4096 samples: 409 whole cycles, 9.985 MHz.
                Assert.Equal("Actual: 9.985MHz, 409 cycles", panel.Status);
                var vectors = loader.LoadedFiles;
                Assert.Equal(new[] { "1I: Single Tone", "1Q: Single Tone" }, vectors.Select(v => v.ToString()));
                Assert.Equal(4096, vectors[0].Data.Length);
                Assert.Equal(Math.Floor(8191.0 * Math.Pow(10, -6 / 20.0)), vectors[0].Data.Max(), 0);
                Assert.Equal(100e6, vectors[0].SampleRate);

                // An I/Q pair shows the tone on its own side of the spectrum.
                double peak = Assert.Single(SpectrumPeaks(loader, 1));
                Assert.Equal(409 / 4096.0 * 100e6, peak, 0);
                Assert.Contains("<SingleTone Frequency=\"10000000\" Amplitude=\"-6\"", loader.SaveVectorConfig());
            }
        }

        [Fact]
        public void MultiToneSpectrumShowsEveryTone()
        {
            using (var loader = new DataFileLoader())
            {
                var panel = LoadPanel<DataFileLoader_MultiTone>(loader,
                    "<MultiTone SampleRate=\"1000000\" Samples=\"1000\"><Tone Frequency=\"50000\" /><Tone Frequency=\"-120000\" Amplitude=\"-6\" /></MultiTone>");

                Assert.Equal("2 tones", panel.Status);
                var data = Assert.Single(loader.LoadedFiles).Data;
                // Two tones at 0 dB share full scale: each gets half of 32767.
                Assert.True(data.Max() <= 32767 && data.Max() > 16383);

                // A real vector shows each tone at its frequency's magnitude, the 0 dB one strongest.
                var peaks = SpectrumPeaks(loader, 4).Where(f => f > 0).ToArray();
                Assert.Equal(new[] { 51000.0, 121000.0 }, peaks);
            }
        }

        [Fact]
        public void AToneAboveHalfTheSampleRateIsReported()
        {
            using (var loader = new DataFileLoader())
            {
                var single = LoadPanel<DataFileLoader_SingleTone>(loader, "<Square Frequency=\"60000000\" SampleRate=\"100000000\" />");
                Assert.Equal("Sample Rate should be ≥ 120MHz", single.Status);

                var multi = new DataFileLoader_MultiTone(new MultiTone(), loader);
                multi.AddTone(1e6, 0, 0);
                multi.AddTone(70e6, 0, 0);
                Assert.StartsWith("Sine 70MHz", multi.Status);
                Assert.EndsWith("Sample Rate should be ≥ 140MHz", multi.Status);
            }
        }
    }
}
