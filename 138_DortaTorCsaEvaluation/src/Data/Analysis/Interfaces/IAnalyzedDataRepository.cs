namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// A repository that can hold analyzed data objects
    /// </summary>
    public interface IAnalyzedDataRepository
    {
        /// <summary>
        /// Try to get a piece of analyzed data using a source path as an index
        /// </summary>
        /// <param name="path">The analysis source path (usually a file name)</param>
        /// <param name="data">The retrieved data</param>
        /// <returns>True if the data was found</returns>
        bool TryGetAnalyzedDataByPath(string path, out object data);
    }

    /// <summary>
    /// A typed analyzed data repository
    /// </summary>
    /// <typeparam name="TData">The analyzed data type</typeparam>
    public interface IAnalyzedDataRepository<TData> : IAnalyzedDataRepository
    {
        /// <summary>
        /// Try to get a piece of analyzed data using a source path as an index
        /// </summary>
        /// <param name="path">The analysis source path (usually a file name)</param>
        /// <param name="data">The retrieved data</param>
        /// <returns>True if the data was found</returns>
        bool TryGetAnalyzedDataByPath(string path, out TData data);
    }
}
