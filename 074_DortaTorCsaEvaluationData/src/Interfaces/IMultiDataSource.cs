using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    /// <summary>
    /// Source whose data is split by named filters, listed in SourceFilters.
    /// </summary>
    public interface IMultiDataSource : IDataSource
    {

        /// <summary>
        /// Values here are the sourceFilter arguments accepted by the filtered overloads.
        /// </summary>
        IEnumerable<string> SourceFilters { get; }

        /// <summary>
        /// Retrieves the data from this source with the specified <paramref name="sourceFilter"/>.
        /// </summary>
        /// <param name="sourceFilter">The filter for the source to pull the data for.</param>
        /// <returns>The source data.</returns>
        object PullData(string sourceFilter);


        /// <summary>
        /// Retrieves the specified number of data items from this source type for the given filter.
        /// </summary>
        /// <param name="sourceFilter">The filter for the source to pull the data for.</param>
        /// <param name="count">The number of data items to pull.</param>
        /// <returns>A collecion of additional data items, or <see langword="null"/> if no data item is available.</returns>
        object PullData(string sourceFilter, int count);


        /// <summary>
        ///  Blocks waiting for data to become available, then pulls at most <paramref name="maxCount"/> items from
        ///  the data source.
        /// </summary>
        /// <param name="sourceFilter">The filter for the source to pull the data for.</param>
        /// <param name="maxCount">The maximum number of data items to pull.</param>
        /// <param name="waitTimeout">The timeout (in milliseconds) to wait for new data.</param>
        /// <returns>The data pulled from the source.</returns>
        object WaitForAndPullData(string sourceFilter, int maxCount, int waitTimeout);


        /// <summary>
        ///  Gets a count of the items in this target with no "hole" in the middle.
        ///  This is a conservative count of the items that could be retrieved
        ///  by calling PullData().
        /// </summary>
        long GetContinuousDataItemCount(string sourceFilter);

        /// <summary>
        ///  Gets a count of the items in this target that can be retrieved
        ///  by calling PullData(), which may include several contiguous
        ///  blocks of data separated by other blocks.
        /// </summary>
        long GetTotalDataItemCount(string sourceFilter);
    }

    /// <summary>
    /// Typed form; the new members hide the object-returning filtered PullData overloads.
    /// </summary>
    public interface IMultiDataSource<T> : IMultiDataSource, IDataSource<T>
    {

        /// <summary>
        /// Retrieves the data from this source with the specified <paramref name="sourceFilter"/>.
        /// </summary>
        /// <param name="sourceFilter">The filter for the source to pull the data for.</param>
        /// <returns>The source data.</returns>
        new T PullData(string sourceFilter);


        /// <summary>
        /// Retrieves the specified number of data items from this source type for the given filter.
        /// </summary>
        /// <param name="sourceFilter">The filter for the source to pull the data for.</param>
        /// <param name="count">The number of data items to pull.</param>
        /// <returns>A collecion of additional data items, or <see langword="null"/> if no data item is available.</returns>
        new T PullData(string sourceFilter, int count);


        /// <summary>
        ///  Blocks waiting for data to become available, then pulls at most <paramref name="maxCount"/> items from
        ///  the data source.
        /// </summary>
        /// <param name="sourceFilter">The filter for the source to pull the data for.</param>
        /// <param name="maxCount">The maximum number of data items to pull.</param>
        /// <param name="waitTimeout">The timeout (in milliseconds) to wait for new data.</param>
        /// <returns>The data pulled from the source.</returns>
        new T WaitForAndPullData(string sourceFilter, int maxCount, int waitTimeout);

    }

    /// <summary>
    /// Target that accepts a batch of items in one call.
    /// </summary>
    public interface IMultiDataTarget : IDataTarget
    {
        void ProcessMultiple(IEnumerable<object> data);
    }


    /// <summary>
    /// Typed batch form alongside the object form inherited from IMultiDataTarget.
    /// </summary>
    public interface IMultiDataTarget<T> : IDataTarget<T>, IMultiDataTarget
    {
        void ProcessMultiple(IEnumerable<T> data);
    }


}
