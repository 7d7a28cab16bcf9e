namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    using DortaTor.Csa.Evaluation.Data.Interfaces;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Interface for defining data analysis that accumulates sample analyzers.  Accepts any <see cref="ISampleAnalyzer"/> to a maximum number of <see cref="Capacity"/>.
    /// </summary>
    /// <typeparam name="TData">The type of the analysis results.</typeparam>
    [Obsolete("Use IAccumulatingAnalyzerV2<TData> instead")]
    public interface IAccumulatingAnalyzer<TData> : IAccumulatingAnalyzer
    {
        /// <summary>
        /// Gets the analysis data.
        /// </summary>
        /// <returns>A list of the specified type.</returns>
        new IEnumerable<TData> GetNextMultiAnalyzedData();
    }

    /// <summary>
    /// Interface for defining data analysis that accumulates sample analyzers.  Accepts any <see cref="ISampleAnalyzer"/> to a maximum number of <see cref="Capacity"/>.
    /// </summary>
    /// <typeparam name="TData">The type of the analysis results.</typeparam>
    public interface IAccumulatingAnalyzerV2<TData> : IAccumulatingAnalyzer, IMultiAnalyzer<TData>
    {
        /// <summary>
        /// Gets the analysis data.
        /// </summary>
        /// <returns>A list of the specified type.</returns>
        new IEnumerable<TData> GetNextMultiAnalyzedData();
    }

    /// <summary>
    /// Interface for defining data analysis that accumulates sample analyzers.  Accepts any <see cref="ISampleAnalyzer"/> to a maximum number of <see cref="Capacity"/>.
    /// </summary>
    public interface IAccumulatingAnalyzer : IMultiAnalyzer, IDataTarget<ISampleData>, IMultiDataTarget<ISampleData>
    {
        /// <summary>
        /// Number of captures to accumulate until this analyzer can return a result.
        /// Value of <see langword="null"/> means it will accumulate indefinitely and never return any data.
        /// </summary>
        int? Capacity { get; }

        /// <summary>
        /// Gets the latest multi analysis accumulated by the analyzer.
        /// </summary>
        /// <returns>Returns nothing if the analyzer has not accumulated enough <see cref="ISampleAnalyzer"/> to determine and data.</returns>
        IEnumerable<object> GetNextMultiAnalyzedData();

        /// <summary>
        /// Reset the accumulator to 0 captures.
        /// </summary>
        void Reset();
    }
}
