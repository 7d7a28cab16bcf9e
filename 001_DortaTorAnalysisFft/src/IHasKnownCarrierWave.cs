namespace DortaTor.Analysis.Fft
{
    /// <summary>
    /// An analysis with a known carrier, against which dBc figures are taken.
    /// </summary>
    public interface IHasKnownCarrierWave : IFFTAnalysisWrapper
    {
        /// <summary>
        /// Linear amplitude; its dBFS form appears on the next line.
        /// </summary>
        double CarrierWaveAmplitudeRaw { get; }
        double CarrierWaveAmplitudeDBFS { get; }

        /// <summary>
        /// Linear error amplitude; SINAD is the negative of its dBc value.
        /// </summary>
        double InconstantErrorRaw { get; }
        double InconstantErrorDBc { get; }
        /// <summary>
        /// SFDR is the negative of LargestSpurAmplitudeDBc.
        /// </summary>
        double LargestSpurAmplitudeRaw { get; }
        double LargestSpurAmplitudeDBc { get; }
        /// <summary>
        /// Converts raw amplitude to dBc values.
        /// </summary>
        /// <param name="rawAmplitude">Amplitude in linear volts.</param>
        /// <returns>dBc values</returns>
        double ConvertRawAmplitudeToDBc(double rawAmplitude);
    }
}
