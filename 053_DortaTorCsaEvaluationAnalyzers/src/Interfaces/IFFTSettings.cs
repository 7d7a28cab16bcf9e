using System;

using DortaTor.Csa.Analysis.Enumerations;
using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Analyzers.Interfaces
{
    /// <summary>
    /// Spectrum analysis settings that an analyzer reads together with its settings header and
    /// name.
    /// </summary>
    public interface IFFTSettings : ISettingsProviderDetails
    {
        /// <summary>
        ///     Gets or sets the window.
        /// </summary>
        /// <value>
        ///     The window.
        /// </value>
        SignalWindowingMode Window { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [use scaled windowing].
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if [use scaled windowing]; otherwise, <see langword="false" />.
        /// </value>
        bool UseScaledWindowing { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [use dc offset correction].
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if [use dc offset correction]; otherwise, <see langword="false" />.
        /// </value>
        bool UseDCOffsetCorrection { get; set; }

        /// <summary>
        ///     Gets or sets the fundamental provider.
        /// </summary>
        /// <value>
        ///     The fundamental provider.
        /// </value>
        FundamentalProvider FundamentalProvider { get; set; }
        /// <summary>
        ///     Gets or sets a value indicating whether [use custom band calculation].
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if [use custom band calculation]; otherwise, <see langword="false" />.
        /// </value>
        bool UseCustomBandCalculation { get; set; }
        /// <summary>
        ///     Gets or sets the name of the over ride worst other.
        /// </summary>
        /// <value>
        ///     The name of the over ride worst other.
        /// </value>
        string OverrideWorstOtherLabel { get; set; }
        /// <summary>
        ///     Gets or sets the preset.
        /// </summary>
        /// <value>
        ///     The preset.
        /// </value>
        FFTAnalysisKind Preset { get; set; }
        /// <summary>
        ///     Gets or sets the number of harmonics.
        /// </summary>
        /// <value>
        ///     The number of harmonics.
        /// </value>
        int NumberOfHarmonics { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [prefer full scale power].
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if [prefer full scale power]; otherwise, <see langword="false" />.
        /// </value>
        bool PreferFullScalePower { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [prefer full scale thd].
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if [prefer full scale thd]; otherwise, <see langword="false" />.
        /// </value>
        bool PreferFullScaleThd { get; set; }

        /// <summary>
        /// Whether the dynamic range result is hidden.
        /// </summary>
        bool HideDynamicRange { get; set; }

        bool Normalize { get; set; }

        /// <summary>
        /// Number of spectra averaged together.
        /// </summary>
        int AveragingIterations { get; set; }

        /// <summary>
        /// Number of grid lines drawn on the spectrum plot.
        /// </summary>
        int GridLineCount { get; set; }

        /// <summary>
        /// Superseded by the per-channel value. Using it produces a compiler warning, not an error.
        /// </summary>
        [Obsolete("Use SpectrumLeftBoundFraction setting in DataMetaInformation to set property per channel instead.")]
        double SpectrumLeftBoundFraction { get; set; }

        /// <summary>
        /// Superseded by the per-channel value. Using it produces a compiler warning, not an error.
        /// </summary>
        [Obsolete("Use SpectrumRightBoundFraction setting in DataMetaInformation to set property per channel instead.")]
        double SpectrumRightBoundFraction { get; set; }
    }
}
