using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Analyzers.CommonFFT;
using DortaTor.Csa.Evaluation.Analyzers.Settings;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Factories;

namespace DortaTor.Csa.Evaluation.Analyzers.Tests
{
    /// <summary>
    /// Gives the analyzers by extension id, as the program's container does for the ids of the plug-in manifest:
    /// every request gets a new analyzer with its own settings.
    /// </summary>
    internal sealed class AnalyzerContainer : IGenericFactory
    {
        private readonly Dictionary<string, Func<object>> makers;

        private AnalyzerContainer()
        {
            makers = new Dictionary<string, Func<object>>
            {
                ["FFT"] = () => new CommonFFTAnalyzer(new FFTSettings()),
                ["Histogram"] = () => new HistogramAnalyzer(new HistogramSettings()),
                ["AccumulatingHistogram"] = () => new AccumulatingHistogramAnalyzer(new AccumulatingHistogramSettings()),
                ["INL"] = () => new INLAnalyzer(new LinearAnalysisSettings()),
                ["DNL"] = () => new DNLAnalyzer(new LinearAnalysisSettings()),
#pragma warning disable 618
                ["INLAveraging"] = () => new INLAveragingAnalyzer(new LinearAnalysisSettings()),
#pragma warning restore 618
                ["DNLAccumulating"] = () => new DNLAccumulatingAnalyzer(new LinearAnalysisSettings()),
                ["Waveform"] = () => new WaveformAnalyzer(new WaveformSettings()),
            };
            Factory = new SampleAnalyzerExtensionPoint(this);
        }

        public IAnalyzerFactory Factory { get; }

        public static AnalyzerContainer Create() => new AnalyzerContainer();

        public TService Create<TService>() => throw new NotSupportedException();

        public TService GetById<TService>(string id) => (TService)makers[id]();

        public void Release<TService>(TService instance)
        {
        }
    }

    /// <summary>
    /// Captured data as a capture hands it on: the samples with their meta information as the first history entry.
    /// </summary>
    internal static class Captures
    {
        public const decimal Fs = 100000000M;

        public static ISampleData Real(double[] codes, int resolution, BinaryNumberFormat format = BinaryNumberFormat.TwosComplement)
        {
            var info = new DataMetaInformation
            {
                SourcePath = "Board.Chip.Ch0",
                SourceId = 0,
                Resolution = resolution,
                Format = format,
                SampleCount = codes.Length,
            };
            return new SampleData(info, codes, Fs);
        }

        /// <summary>A sine of the given amplitude (codes) at a whole number of cycles, rounded to codes, with seeded Gaussian noise.</summary>
        public static double[] Sine(int n, double cycles, double amplitude, double noiseSigma = 0, int seed = 1, double offset = 0)
        {
            var random = new Random(seed);
            return Enumerable.Range(0, n)
                .Select(i => Math.Round(offset + amplitude * Math.Sin(2 * Math.PI * cycles * i / n + 0.3) + noiseSigma * Gauss(random)))
                .ToArray();
        }

        /// <summary>A complex (I, Q) tone of a whole number of cycles, as a DDC whose NCO was at the given frequency hands it on.</summary>
        public static ISampleData Complex(double cycles, double amplitude, double ncoHz)
        {
            int n = 8192;
            var iq = new double[2 * n];
            for (int i = 0; i < n; i++)
            {
                iq[2 * i] = Math.Round(amplitude * Math.Cos(2 * Math.PI * cycles * i / n));
                iq[2 * i + 1] = Math.Round(amplitude * Math.Sin(2 * Math.PI * cycles * i / n));
            }

            var info = new DataMetaInformation { SourcePath = "Board.Chip.DDC0", SourceId = 0, Resolution = 12, IsComplex = true, SampleCount = n };
            info["IsDDCOn"] = true;
            info["NcoFrequency"] = ncoHz;
            return new ComplexSampleData(info, iq, Fs, true);
        }

        public static double Result(ISampleAnalyzer analyzer, string name) =>
            Convert.ToDouble(analyzer.GetAnalysisResults().First(r => r.Name == name).Data);

        /// <summary>Compares curves point by point to 1e-9.</summary>
        internal sealed class Close : IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-9;

            public int GetHashCode(double obj) => 0;
        }

        private static double Gauss(Random r) => Math.Sqrt(-2 * Math.Log(1 - r.NextDouble())) * Math.Cos(2 * Math.PI * r.NextDouble());
    }
}
