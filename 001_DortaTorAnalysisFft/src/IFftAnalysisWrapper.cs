using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace DortaTor.Analysis.Fft
{
    /// <summary>
    /// The shared view of an FFT result; spur, noise and spec calculators read only through this
    /// interface.
    /// </summary>
    public interface IFFTAnalysisWrapper
    {
        /// <summary>
        /// Whether the samples are composed of imaginary numbers or not (are they complex)
        /// </summary>
        bool IsComplex { get; }

        /// <summary>
        /// True if IsComplex is true and gets converted to real samples, False otherwise.
        /// </summary>
        bool IsComplexToReal { get; }

        /// <summary>
        /// True if this Fft analysis is based on the first half of the amplitude spectrum instead of the entire thing.
        /// This will only be true if the spectrum symmetry chosen was Symmetries.SymmetricAboutDC and the time data
        /// is real only.
        /// </summary>
        bool IsHalfSpectrum { get; }

        /// <summary>
        /// The compensation factor of a given window, this can be calculated by dividing 1.0 from the gain of the given
        /// window.
        /// </summary>
        double WindowScaleCompensation { get; }

        /// <summary>
        /// The symmetry type of the spectrum, either Symmetries.SymmetricAboutDC or Symmetries.SymmetricAboutNyquist.
        /// </summary>
        Symmetries SpectrumSymmetry { get; }

        /// <summary>
        /// The sample rate used for calculating a raw frequency.
        /// </summary>
        double SampleRate { get; }

        /// <summary>
        /// The full scale amplitude this analysis can handle.
        /// </summary>
        double FullScaleAmplitude { get; }

        /// <summary>
        /// The windowed amplitude spectrum this analysis was done on.
        /// </summary>
        double[] PerformanceIntensiveAmplitudeSpectrumClone { get; }

        /// <summary>
        /// The raw amplitude spectrum this analysis was done on.
        /// </summary>
        double[] AmplitudeSpectrum { get; }

        /// <summary>
        /// The raw original amplitude spectrum, useful without modification for COSINAD.
        /// </summary>
        ReadOnlyCollection<double> OriginalAmplitudeSpectrumDoNotMutate { get; }


        /// <summary>
        /// The phase data from the FFT analysis.
        /// </summary>
        double[] PerformanceIntensivePhaseSpectrumClone { get; }
        /// <summary>
        /// The original phase spectrum data.
        /// </summary>
        ReadOnlyCollection<double> OriginalPhaseSpectrumDoNotMutate { get; }

        /// <summary>
        /// The stored length of the amplitude spectrum, with division of 2 if Symmetries.SymmetricAboutDC.
        /// </summary>
        int AmplitudeSpectrumLength { get; }

        /// <summary>
        /// An enumerable which defines how to loop over the spectrum based on what symmetry was chosen.
        /// Usually called in NToneFFTAnalysis, but can be used to modularize other things (COSINAD) by
        /// pulling up to IFFTAnalysisWrapper.
        /// </summary>
        IEnumerable<Int32> SpectrumIterator { get; }

        /// <summary>
        /// Calculates the spectral length based on the sample length and sample rate.
        /// </summary>
        double SpectralLengthInHertz { get; }

        /// <summary>
        /// The amplitude spectrum added up.
        /// </summary>
        double TotalAmplitude { get; }

        /// <summary>
        /// Resolution of the analysis.  Should not be confused with seperability bandwidth.
        /// </summary>
        double BinWidth { get; }
       
        /// <summary>
        /// Information piece the DC Bin/Frquency/Amplitude actually. 
        /// </summary>
        Spur DCSpur { get; }

        /// <summary>
        /// DC bin specifically, i.e. the first bin 0.
        /// </summary>
        int DCBin { get; }

        /// <summary>
        /// DC Frequency specifically, i.e. 0 Hz.
        /// </summary>
        double DCFrequency { get; }

        /// <summary>
        /// The raw value from the (windowed) amplitude spectrum at the given index.
        /// </summary>
        double DCAmplitudeRaw { get; }

        /// <summary>
        /// The raw value from the amplitude spectrum at the given index.
        /// </summary>
        /// <param name="index">Any value between 0 and the length of the amplitude spectrum.</param>
        /// <returns>The raw value from the amplitude spectrum at the given index.</returns>
        double GetBinValue(int index);

        /// <summary>
        /// Converts a frequency value to bin location(s).
        /// </summary>
        /// <param name="frequency">Frequency to convert to bin location</param>
        /// <returns>The bin location which contains the remains from the input frequency.</returns>
        int FrequencyToBinLocation(double frequency);

        /// <summary>
        /// Converts a bin value to frequency.
        /// </summary>
        /// <param name="binLocation">The bin to convert to frequency</param>
        /// <returns>The frequency which resides at or around the given bin.</returns>
        double BinLocationToFrequency(Int32 binLocation);

        /// <summary>
        /// Calculates the amplitude of the data at the given spur.
        /// </summary>
        /// <param name="spur">The spur to retrieve an amplitude from.</param>
        /// <returns>The amplitude found around the given spur.</returns>
        double CalculateSpurAmplitude(ISpur spur);

        /// <summary>
        /// Calculates the left and right bins that make up the spur, setting the spur's left and right bins
        /// in the process.
        /// </summary>
        /// <param name="spur">The spur to calculate the left and right bins.</param>
        /// <param name="leftBin">The left bin on either side of the spur.</param>
        /// <param name="rightBin">The right bin on either side of the spur.</param>
        void CalculateSpurAmplitudeCone(ISpur spur, out int leftBin, out int rightBin);

        /// <summary>
        /// If needed, 2nd/4th Nyquist zones or some other frequency transformation is applied here.
        /// No actual aliasing is applied.
        /// </summary>
        /// <param name="frequency">The frequency to be transformed.  Only positive frequencies for now.</param>
        /// <returns>A transformed frequency value.</returns>
        double TransformFrequency(double frequency);

        /// <summary>
        /// Inverse transforms the given frequency.  Takes in a 2nd nyquist zone frequency and gives first
        /// zone frequency.  Takes 4th nyquist zone frequency and gives second.  Etc.
        /// </summary>
        /// <param name="frequency">The frequency to uninvert.</param>
        /// <returns>A frequency that has been moved down to the 1st nyquist zone.</returns>
        double InverseTransform(double frequency);

        /// <summary>
        /// If needed, alias the given frequency so that it reflects the actual frequency when the
        /// sample rate is too low.
        /// </summary>
        /// <param name="frequency">The original frequency before aliasing.</param>
        /// <returns>The actual aliased frequency.</returns>
        double Alias(double frequency);

        /// <summary>
        /// Converts raw amplitude to dBFS values.
        /// </summary>
        /// <param name="rawAmplitude">Amplitude in linear volts.</param>
        /// <returns>dBFS values</returns>
        double ConvertRawAmplitudeToDBFS(double rawAmplitude);

        /// <summary>
        /// Adds the given warning to the list of warnings.
        /// </summary>
        /// <param name="warning">The warning to add to the list if it currently does not exist in it.</param>
        void Warn(Warning warning);

        /// <summary>
        /// Read-only, so warnings can be added only through Warn, which drops duplicates.
        /// </summary>
        ReadOnlyCollection<Warning> Warnings { get; }
    }
}
