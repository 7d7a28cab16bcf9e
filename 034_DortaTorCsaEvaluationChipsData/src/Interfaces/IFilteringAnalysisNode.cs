namespace DortaTor.Csa.Evaluation.Chips.Data.Interfaces
{
    /// <summary>
    /// Defines the <see cref="IFilteringAnalysisNode" />.
    /// </summary>
    public interface IFilteringAnalysisNode : IAnalysisNode
    {
        /// <summary>
        /// Sets current unit filter.
        /// </summary>
        /// <param name="analysisId">The analysis identifier.</param>
        /// <param name="unitFilter">The unit filter.</param>
        void SetSelectedUnitFilter(string analysisId, string unitFilter);
    }
}
