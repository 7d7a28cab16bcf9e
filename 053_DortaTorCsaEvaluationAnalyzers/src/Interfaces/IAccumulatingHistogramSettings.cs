using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Analyzers.Interfaces
{
    /// <summary>
    /// Histogram settings that build up results over several captures.
    /// </summary>
    public interface IAccumulatingHistogramSettings : IHistogramSettings, ISettingsProviderDetails
    {
        /// <summary>
        ///     Gets or sets the number of captures.
        /// </summary>
        /// <value>
        ///     The number of captures.
        /// </value>
        int NumberOfCaptures { get; set; }
    }
}
