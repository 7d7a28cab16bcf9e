/*
 * Interface layer of the FFT analysis. IFFTAnalysisWrapper carries the spectrum, its geometry and
 * its conversions, and the narrower interfaces add carrier, noise and Nyquist-zone figures on top.
 * Calculators, spur providers and iterator providers are generic over the analysis type, so each
 * can be typed to a concrete analysis. NToneFFTAnalysis implements the carrier and noise
 * interfaces by delegating to its helper analyzers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace Raldaren.FftAnalysis
{
    public interface IFFTAnalysisWrapper
    {
        Boolean IsComplex { get; }
        Boolean IsComplexToReal { get; }
        Boolean IsHalfSpectrum { get; }
        Symmetries SpectrumSymmetry { get; }
        double SampleRate { get; }
        double FullScaleAmplitude { get; }
        double[] PerformanceIntensiveAmplitudeSpectrumClone { get; }
        /// <summary>
        /// SpectralAnalysis.IndexOfMaxExcept zeroes the excluded bins through this property, reads
        /// it again to find the maximum, then restores the bins. An implementation must therefore
        /// return the same live array each time, not a fresh copy.
        /// </summary>
        double[] AmplitudeSpectrum { get; }
        ReadOnlyCollection<double> OriginalAmplitudeSpectrumDoNotMutate { get; }
        double[] PerformanceIntensivePhaseSpectrumClone { get; }
        ReadOnlyCollection<double> OriginalPhaseSpectrumDoNotMutate { get; }
        int AmplitudeSpectrumLength { get; }
        /// <summary>
        /// SpectralAnalysis.IndexOfMaxValue reads the spectrum only at the indices this yields, so
        /// other bins are never candidates. An empty sequence makes it return 0.
        /// </summary>
        IEnumerable<int> SpectrumIterator { get; }
        double SpectralLengthInHertz { get; }
        double TotalAmplitude { get; }
        double BinWidth { get; }
        Spur DCSpur { get; }
        int DCBin { get; }
        double DCFrequency { get; }
        double DCAmplitudeRaw { get; }
        double GetBinValue(int index);
        int FrequencyToBinLocation(double frequency);
        double BinLocationToFrequency(int binLocation);
        double CalculateSpurAmplitude(ISpur spur);
        void CalculateSpurAmplitudeCone(ISpur spur, out int leftBin, out int rightBin);
        double TransformFrequency(double frequency);
        double InverseTransform(double frequency);
        double Alias(double frequency);
        double ConvertRawAmplitudeToDBFS(double rawAmplitude);
        void Warn(FFTAnalysis.Warning warning);
        ReadOnlyCollection<FFTAnalysis.Warning> Warnings { get; }
    }

    public interface IHasKnownCarrierWave : IFFTAnalysisWrapper
    {
        // Carrier Wave Properties
        double CarrierWaveAmplitudeRaw { get; }
        double CarrierWaveAmplitudeDBFS { get; }

        double InconstantErrorRaw { get; }
        double InconstantErrorDBc { get; }

        double LargestSpurAmplitudeRaw { get; }
        double LargestSpurAmplitudeDBc { get; }

        double ConvertRawAmplitudeToDBc(double rawAmplitude);
    }

    public interface IHasNoiseAndCarrierWave : IHasKnownCarrierWave, IFFTAnalysisWrapper, IHasNoiseConcept
    {
        double TotalNoiseAmplitudeDBc { get; }
    }

    public interface IHasMultipleNyquistZones : IFFTAnalysisWrapper
    {
        int NyquistZones { get; }
    }

    public interface IHasNoiseConcept : IFFTAnalysisWrapper
    {
        double TotalNoiseAmplitudeRaw { get; }
        double TotalNoiseAmplitudeDBFS { get; }
        /// <summary>
        /// The bin index is a uint, so negative bins cannot be requested; the analyses read their
        /// average floor by asking for bin 0.
        /// </summary>
        double GetNoiseFloorAtBin(uint binLocation);
        double NoiseSpectralDensity { get; }
        double AvgBinNoise { get; }
    }

    /// <summary>
    /// One named figure of an analysis; NToneFFTAnalysis takes its THD, inconstant-error and
    /// carrier-amplitude calcs in this form.
    /// </summary>
    public interface IPerformanceSpecCalc<T> where T : IFFTAnalysisWrapper
    {
        double Calculate(T fftAnalysis);
        string Label { get; }
    }

    public interface IPhaseSpectrumProvider : IAmplitudeSpectrumProvider
    {
        double[] GetPhaseSpecturm(IFFTAnalysisWrapper fftAnalysis);
    }

    public interface ISpectrumIteratorProvider<T> where T : IFFTAnalysisWrapper
    {
        IEnumerable<int> GetSpectrumIterator(T fftAnalysis);
        double GetSpectralLengthInHertz(T fftAnalysis);
    }

    public enum Symmetries
    {
        SymmetricAboutDC,
        SymmetricAboutNyquist
    }
}
