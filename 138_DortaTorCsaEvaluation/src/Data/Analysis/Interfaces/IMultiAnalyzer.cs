using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// A multi-instance ISampleAnalyzer where a separate custom analyzer is used for each device
    /// Specified using the <see cref="IMultiDataTarget{ISampleData}.CreateDataTarget(string)"/> method.
    /// </summary>
    public interface IMultiAnalyzer : ISampleAnalyzer, IMultiDataTarget<ISampleData>
    {
        /// <summary>
        /// Get the multi-analyzed data from each custom analyzer instance
        /// </summary>
        /// <returns>A sequence of analyzed data objects</returns>
        IEnumerable<object> GetMultiAnalyzedData();

        /// <summary>
        /// Get the analyzer paths from each custom analyzer instance
        /// </summary>
        /// <returns>A sequence of source paths</returns>
        IEnumerable<string> GetMultiAnalyzedPaths();
    }

    /// <summary>
    /// Analysis results kept for each custom analyzer instance
    /// </summary>
    public interface IMultiAnalyzerResults
    {
        /// <summary>
        /// Analysis results indexed by key
        /// </summary>
        Dictionary<string, IDeviceParameterCollection> ResultsDictionary { get; }
    }

    /// <summary>
    /// A multi-instance ISampleAnalyzer where a separate custom analyzer is used for each device
    /// Specified using the <see cref="IMultiDataTarget{ISampleData}.CreateDataTarget(string)"/> method.
    /// </summary>
    /// <typeparam name="TData">The type of data returned by the custom analyzers</typeparam>
    public interface IMultiAnalyzer<TData> : IMultiAnalyzer, ISampleAnalyzer<TData>
    {
        /// <summary>
        /// Get the multi-analyzed data from each custom analyzer instance
        /// </summary>
        /// <returns>A sequence of analyzed data objects</returns>
        new IEnumerable<TData> GetMultiAnalyzedData();
    }
}
