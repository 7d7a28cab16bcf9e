namespace DortaTor.Csa.Evaluation.Analyzers.Interfaces
{
    using DortaTor.Csa.Settings;

    /// <summary>
    /// Contract for updating the user assigned custom name
    /// </summary>
    public interface IAnalyzerUnitSettings : ISettingsProvider
    {
        /// <summary>
        /// Gets or sets the y axis filter overrides.  ("[field yaxis] : [groupfilter] : [groupfilter2] ...; ...").
        /// Only include overrides here.  If it is not pared then the default is utilized.
        /// For example "MagnitudeProperty:quantity:magnitude;PowerProperty:quantity:power";
        /// </summary>
        string YAxisUnitFilterOverrides { get; set; }

        /// <summary>
        /// Gets or sets the selected Y axis filter options for each field and mapped to one of the filter options ("[field yaxis] : [filter] ; ...").
        /// </summary>
        string YAxisSelectedUnitFilter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user has the ability to turn off normalizing all units into a single unit.
        /// </summary>
        bool AllowToggleMultipleUnitAxes { get; set; }
    }
}
