using DortaTor.Csa.Evaluation.Analyzers.Interfaces;

namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// Marker interface for an analyzer that provides access to filters based on 
    /// the unit serial number.
    /// </summary>
    public interface IMultiUnitAnalyzer
    {
        /// <summary>
        /// Gets or sets the currently selected unit.
        /// </summary>
        string SelectedUnit { get; set; }

        /// <summary>
        ///  Gets or sets the entire collection of currently applied filters.
        /// </summary>
        string UnitFilters { get; set; }
    }
}
