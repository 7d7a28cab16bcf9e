using System;

namespace DortaTor.Analysis.Fft
{
    /// <summary>
    /// The noise figures this interface exposes; noise floor, total noise and density are supplied
    /// by an INoiseFloorCalc.
    /// </summary>
    public interface IHasNoiseConcept : IFFTAnalysisWrapper
    {
        /// <summary>
        /// The integration of the amplitude spectrum including all signals.
        /// This equals the integration of the amplitude spectrum of the theoretical sqrt distribution convolved with the
        /// amplitude response of the given Ln2FftMagnitudeWindow.
        /// </summary>
        double TotalNoiseAmplitudeRaw { get; }

        /// <summary>
        /// Convert above to dBFS, which equals the negative value of the SNRFS.
        /// </summary>
        double TotalNoiseAmplitudeDBFS { get; }

        /// <summary>
        /// The noise the given bin.
        /// </summary>
        /// <param name="binLocation">The central bin to consider for noise.</param>
        double GetNoiseFloorAtBin(uint binLocation);

        /// <summary>
        /// Total noise amplitude / bins per hertz.
        /// </summary>
        double NoiseSpectralDensity { get; }

        /// <summary>
        /// noise at the zero bin.
        /// </summary>
        double AvgBinNoise { get; }

        /// <summary>
        /// Whether to subtract the noise energy at the spur from the spur energy or not.
        /// </summary>
        bool SubtractNoiseFromSpurAmplitude { get; }
    }
}
