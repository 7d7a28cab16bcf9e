using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Analyzers.Interfaces
{
    /// <summary>
    /// Settings for the linearity analysis.
    /// </summary>
    public interface ILinearAnalysisSettings : ISettingsProviderDetails
    {
        /// <summary>
        ///     Gets or sets a value indicating whether [full codes].
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if [full codes]; otherwise, <see langword="false" />.
        /// </value>
        bool FullCodes { get; set; }

        /// <summary>
        ///     Gets or sets the truncation.
        /// </summary>
        /// <value>
        ///     The truncation.
        /// </value>
        int Truncation { get; set; }
        /// <summary>
        /// Number of passes averaged together.
        /// </summary>
        int AveragingIterations { get; set; }
    }
}
