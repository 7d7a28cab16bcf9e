using DortaTor.Csa.Settings;

namespace DortaTor.Csa.Evaluation.Analyzers.Interfaces
{
    /// <summary>
    /// Settings for the clipping analysis.
    /// </summary>
    public interface ILinearClippingSettings : ISettingsProviderDetails
    {
        /// <summary>
        ///     Gets or sets a value indicating whether [trim leading and trailing zeros].
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if [trim leading and trailing zeros]; otherwise, <see langword="false" />.
        /// </value>
        bool TrimLeadingAndTrailingZeros { get; set; }
    }
}
