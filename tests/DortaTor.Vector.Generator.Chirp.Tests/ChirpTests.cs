using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.Vector.Common;
using NationalInstruments.UI.WindowsForms;
using Xunit;

namespace DortaTor.Vector.Generator.Chirp.Tests
{
    /// <summary>
    /// The chirp generator as the vector loader finds it by its file name prefix: a saved
    /// configuration builds the panel, the panel builds the vector, and the loader's graph shows
    /// the sweep in its spectrum.
    /// </summary>
    public class ChirpTests
    {
        public ChirpTests()
        {
            // Registering the folder the tests run from lets the loader find the chirp plug-in
            // there.
            PluginFinderBase.AddPluginRepositories(new[] { AppDomain.CurrentDomain.BaseDirectory });
        }

        private static DataFileLoader_Chirp LoadPanel(DataFileLoader loader, string element)
        {
            loader.LoadVectorConfig("<?xml version=\"1.0\"?><VectorConfigurationFile>" + element + "</VectorConfigurationFile>");
            // The panel is the first control inside the control named panel_parent, which is
            // searched for through all nested controls.
            return (DataFileLoader_Chirp)loader.Controls.Find("panel_parent", true)[0].Controls[0];
        }

        [Fact]
        public void ChirpBuildsItsVectorAndTheSpectrumCoversTheSweep()
        {
            using (var loader = new DataFileLoader())
            {
                var panel = LoadPanel(loader, "<Chirp StartFrequency=\"1000000\" StopFrequency=\"4000000\" SampleRate=\"100000000\" Samples=\"8192\" Amplitude=\"-6\" />");

                Assert.Equal("Sweep: 1MHz to 4MHz in 8192 samples", panel.Status);
                var vector = Assert.Single(loader.LoadedFiles);
                Assert.Equal("1: Chirp", vector.ToString());
                Assert.Equal(8192, vector.Data.Length);
                // An amplitude of -6 dB scales the full-scale value 32767 by 10^(-6/20), about
                // 0.501. That gives about 16422.4, so the peak sample is 16422.
                Assert.Equal(Math.Floor(32767 * Math.Pow(10, -6 / 20.0)), vector.Data.Max(), 0);

                // Form_graph is not public, so its type, constructor, method and field are reached
                // by reflection.
                Type graphType = typeof(DataFileLoader).Assembly.GetType("DortaTor.Vector.Common.Form_graph");
                using (var graph = (Form)Activator.CreateInstance(graphType, true))
                {
                    graphType.GetMethod("LoadVector").Invoke(graph, new object[] { vector.Data, "Chirp", Math.Pow(2, vector.Resolution), vector.SampleRate });
                    graph.Show();
                    Application.DoEvents();
                    var plot = ((WaveformGraph)graphType.GetField("waveformGraph_freqDomain", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(graph)).Plots[0];
                    var points = Enumerable.Range(0, plot.Count).Select(i => { plot.GetPoint(i, out double x, out double y); return new { x, y }; }).ToArray();
                    double top = points.Max(p => p.y);
                    // The lines within 6 dB of the strongest span the sweep.
                    var strong = points.Where(p => p.x >= 0 && p.y > top - 6).Select(p => p.x).ToArray();
                    // A 1 MHz to 4 MHz sweep puts the strong bins between about 1 and 4 MHz. The
                    // ranges leave room for bin width and spread at the sweep's edges.
                    Assert.InRange(strong.Min(), 0.9e6, 1.2e6);
                    Assert.InRange(strong.Max(), 3.8e6, 4.1e6);
                }
            }
        }

        [Fact]
        public void AComplexChirpHasItsQInQuadratureWithItsI()
        {
            using (var loader = new DataFileLoader())
            {
                LoadPanel(loader, "<Chirp StartFrequency=\"1000000\" StopFrequency=\"4000000\" SampleRate=\"100000000\" Samples=\"1024\" Complex=\"true\" />");

                var vectors = loader.LoadedFiles;
                Assert.Equal(new[] { "1I: Chirp", "1Q: Chirp" }, vectors.Select(v => v.ToString()));
                // A quadrature pair keeps a constant envelope: I² + Q² is the peak squared at every sample.
                for (int i = 0; i < 1024; i++)
                    Assert.Equal(32767, Math.Sqrt(vectors[0].Data[i] * vectors[0].Data[i] + vectors[1].Data[i] * vectors[1].Data[i]), 0);
            }
        }

        [Fact]
        public void AStopFrequencyAboveHalfTheSampleRateIsReported()
        {
            using (var loader = new DataFileLoader())
            {
                var panel = LoadPanel(loader, "<Chirp StartFrequency=\"1000000\" StopFrequency=\"80000000\" SampleRate=\"100000000\" />");

                // A stop frequency of 80 MHz needs a sample rate of at least twice that, 160 MHz,
                // but only 100 MHz is given.
                Assert.Equal("Sample Rate should be ≥ 160MHz", panel.Status);
            }
        }
    }
}
