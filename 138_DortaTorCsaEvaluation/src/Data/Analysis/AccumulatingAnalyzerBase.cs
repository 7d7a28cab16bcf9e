namespace DortaTor.Csa.Evaluation.Data.Analysis
{
    using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
    using DortaTor.Csa.Settings;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Implementation of a sample analyzer with an accumulating analysis output.
    /// </summary>
    public abstract class AccumulatingAnalyzerBase : MultiAnalyzerBase, IAccumulatingAnalyzerV2<IXyAnalysisData>
    {
        private readonly StringKeyDictionary<IXyAnalysisData> nextResultsData = new StringKeyDictionary<IXyAnalysisData>();
        private int? capacity;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccumulatingAnalyzerBase"/> class.
        /// </summary>
        /// <param name="settings">The program settings.</param>
        public AccumulatingAnalyzerBase(ISettingsProvider settings)
            : base(settings)
        {
        }

        /// <summary>
        /// Gets or sets maximum amount of Sample data entries to accumulate from the beginning.
        /// </summary>
        /// <exception cref="NotSupportedException">The sample data capacity must be greater than zero for an accumulating analyzer.</exception>
        public int? Capacity
        {
            // A null capacity means no limit and is returned as is. Zero or a negative value is
            // only detected when it is read, because the setter does not validate.
            get => this.capacity > 0 || this.capacity is null
                ? this.capacity
                : throw new NotSupportedException("The sample data capacity must be greater than zero for an accumulating analyzer.");
            protected set => this.capacity = value;
        }

        /// <summary>
        /// Gets the next available analyzed data from accumulating analysis.
        /// </summary>
        /// <returns>The next available analyzed sample data.</returns>
        public virtual IEnumerable<IXyAnalysisData> GetNextMultiAnalyzedData()
        {
            // Results are returned ordered by source path key, so the output order does not depend
            // on the order they were added. The list is materialized, so later changes to the
            // dictionary do not affect the returned sequence.
            return this.nextResultsData.OrderBy(d => d.Key).Select(d => d.Value).ToList();
        }

        /// <summary>
        /// The non-generic interface shares the same ordered snapshot as the typed overload.
        /// </summary>
        IEnumerable<object> IAccumulatingAnalyzer.GetNextMultiAnalyzedData()
        {
            return this.GetNextMultiAnalyzedData();
        }

        /// <summary>
        /// Reset the member's internal state when stop is requested.
        /// </summary>
        public abstract void Reset();

        protected void ClearNextResultData()
        {
            this.nextResultsData.Clear();
        }

        protected void AddNextResultData(string sourcePath, IXyAnalysisData data)
        {
            // Add is used rather than an indexer, so the key rules of StringKeyDictionary apply to
            // a second result for the same source path. Call ClearNextResultData between
            // acquisitions.
            this.nextResultsData.Add(sourcePath, data);
        }

        protected void UpdateNextResultData(string sourcePath, IXyAnalysisData data)
        {
            this.nextResultsData[sourcePath] = data;
        }
    }
}
