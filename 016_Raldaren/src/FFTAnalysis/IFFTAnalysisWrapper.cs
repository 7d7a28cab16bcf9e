/*
 * Describes what an FFT analysis exposes: flags for the sample format, the spectrum symmetry, the
 * sample rate and the full-scale amplitude. The amplitude spectrum is available both as a mutable
 * array and as a read-only collection. It also provides conversions between frequencies and bin
 * indices. A spur's amplitude and its cone of bins can be requested by spur or by center bin, and
 * raw amplitudes can be converted to dBFS.
 */
using System;
using System.Collections.Generic;
using FFTAnalysis.Singletons;

namespace FFTAnalysis
{
    public interface IFFTAnalysisWrapper
    {
        bool IsComplex { get; }
        bool IsComplexToReal { get; }
        bool IsHalfSpectrum { get; }
        Symmetries SpectrumSymmetry { get; }
        double SampleRate { get; }
        double FullScaleAmplitude { get; }
        double[] PerformanceIntensiveAmplitudeSpectrumClone { get; }
        System.Collections.ObjectModel.ReadOnlyCollection<double> OriginalAmplitudeSpectrumDoNotMutate { get; }
        int AmplitudeSpectrumLength { get; }
        IEnumerable<Int32> SpectrumIterator { get; }
        double SpectralLengthInHertz { get; }
        double TotalAmplitude { get; }
        double BinWidth { get; }
        Spur DCSpur { get; }
        Int32 DCBin { get; }
        double DCFrequency { get; }
        double DCAmplitudeRaw { get; }
        double GetBinValue(Int32 index);
        Int32 FrequencyToBinLocation(double frequency);
        double BinLocationToFrequency(Int32 binLocation);
        double CalculateSpurAmplitude(ISpur spur);
        void CalculateSpurAmplitudeCone(ISpur spur, out Int32 leftBin, out Int32 rightBin);
        void CalculateSpurAmplitudeCone(Int32 centerBin, out Int32 leftBin, out Int32 rightBin);
        double TransformFrequency(double frequency);
        double Alias(double frequency);
        double ConvertRawAmplitudeToDBFS(double rawAmplitude);
    }
}
