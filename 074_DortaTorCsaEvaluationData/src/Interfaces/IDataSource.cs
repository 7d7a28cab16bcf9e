/*
 * Pull-based source with a DataChanged event and total and continuous item counts. Data can be
 * pulled whole, by count, or after waiting up to a timeout, and the generic form re-declares each
 * pull to return T.
 */
using System;

namespace DortaTor.Csa.Evaluation.Data.Interfaces
{
    public interface IDataSource
    {
        event EventHandler<DataChangeEventArgs> DataChanged;

        long TotalDataItemCount { get; }
        long ContinuousDataItemCount { get; }

        object PullData();
        object PullData(int count);
        object WaitForAndPullData(int maxCount, int waitTimeout);

        /// <summary>
        ///  Clears all data from this IDataSource.
        /// </summary>
        void ClearData();

    }

    public interface IDataSource<T> : IDataSource
    {
        new T PullData();
        new T PullData(int count);
        new T WaitForAndPullData(int maxCount, int waitTimeout);
    }
}
