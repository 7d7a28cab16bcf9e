using System;

using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Analyzers.Interfaces
{
    /// <summary>
    /// Histogram analysis settings, including the mode for testing with a grounded input.
    /// </summary>
    public interface IHistogramSettings : ISettingsProviderDetails
    {
        /// <summary>
        ///     Gets or sets a value indicating whether [grounded input testing].
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if [grounded input testing]; otherwise, <see langword="false" />.
        /// </value>
        bool GroundedInputTesting { get; set; }

        /// <summary>
        ///     Gets or sets the bits.
        /// </summary>
        /// <value>
        ///     The bits.
        /// </value>
        int GroundedInputBits { get; set; }

        /// <summary>
        ///     Gets or sets the bits.
        /// </summary>
        /// <value>
        ///     The bits.
        /// </value>
        [Obsolete("Bits is redundant, ensure resolution is set in data meta information", false)]
        int Bits { get; set; }

        /// <summary>
        ///     Gets or sets the maximum bins.
        /// </summary>
        /// <value>
        ///     The maximum bins.
        /// </value>
        int MaxBins { get; set; }
    }
}
