namespace DortaTor.Csa.Evaluation.Chips.Data.Transactions
{
    /// <summary>
    /// Defines the spur units.
    /// </summary>
    public enum SpurUnits
    {
        /// <summary>
        /// Spur unit is bins.
        /// </summary>
        Bins,

        /// <summary>
        /// Spur unit is frequency in MHz.
        /// </summary>
        MHz,
    }

    /// <summary>
    /// Defines the spur settings ids.
    /// </summary>
    public enum SpurSettingsId
    {
        /// <summary>
        /// Fast fourier transform spur settings.
        /// </summary>
        FFT,

        /// <summary>
        /// Averaging FFT spur settings.
        /// </summary>
        AveragingFFT,

        /// <summary>
        /// FFT Multi fft spur settings.
        /// </summary>
        MultiFFT
    }
}
