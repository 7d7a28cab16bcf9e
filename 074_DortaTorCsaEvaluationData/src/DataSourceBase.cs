/*
 * Supplies the pull side of a data source whose items are counted per source filter. A binary
 * semaphore acts as a data-available flag: subclasses set it with SignalDataAvailable and each
 * pull consumes it. After DoPullData the flag is set again whenever ContinuousDataItemCount is
 * still above zero, so one flag covers any backlog. PullData fails at once when the flag is clear,
 * while WaitForAndPullData blocks on it up to a timeout. The empty string stands for the
 * unfiltered overloads, and every pull wraps DoPullData in OnPullDataRequest and
 * OnPullDataCompleted.
 */
using System;
using System.Diagnostics;
using System.Threading;
using DortaTor.Csa.Evaluation.Data.Exceptions;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Evaluation.Data
{
    public abstract class DataSourceBase<T> : IMultiDataSource<T>
    {
        private readonly object lockObj = new object();

        /// <summary>
        /// Initial count 0 and maximum 1 mean it starts unsignalled and holds at most one signal,
        /// so it works as a flag rather than an item counter.
        /// </summary>
        private readonly SemaphoreSlim dataAvailable = new SemaphoreSlim(0, 1);

        public abstract System.Collections.Generic.IEnumerable<string> SourceFilters
        {
            get;
        }

        public long TotalDataItemCount => GetTotalDataItemCount(string.Empty);

        public long ContinuousDataItemCount => GetContinuousDataItemCount(string.Empty);

        public event EventHandler<DataChangeEventArgs> DataChanged;

        public abstract long GetContinuousDataItemCount(string sourceFilter);

        public abstract long GetTotalDataItemCount(string sourceFilter);

        protected abstract T DoPullData(int count, string filter);

        protected abstract void DoClearData();

        public T PullData()
        {
            return PullData(string.Empty);
        }

        public T PullData(int count)
        {
            return PullData(string.Empty, count);
        }

        public T WaitForAndPullData(int maxCount, int waitTimeout)
        {
            return WaitForAndPullData(string.Empty, maxCount, waitTimeout);
        }

        // ReSharper disable once RedundantAssignment
        public T PullData(string sourceFilter)
        {
            T data = default(T);
            // This overload passes -1 as the count to both the request hook and DoPullData.
            OnPullDataRequest(-1);

            // Wait(0) does not block: it takes the flag if it is set and returns false otherwise.
            if (!dataAvailable.Wait(0))
            {
                throw new Csa.Exceptions.Exception<DataSourceExceptionArgs>(new DataSourceExceptionArgs(), "No data is available to pull!");
            }

            try
            {
                data = DoPullData(-1, sourceFilter);
            }
            finally
            {
                // The flag was consumed above, so it is restored in finally even when DoPullData
                // throws, as long as items remain. Without this, later pulls would fail although
                // data is still queued.
                if (ContinuousDataItemCount > 0)
                {
                    SignalDataAvailable();
                }
            }

            OnPullDataCompleted();

            return data;
        }

        /// <summary>
        /// Pulls <paramref name="count"/> number of items out of the data source.
        /// </summary>
        /// <returns>Returns a new <typeparamref name="T" /> that contains the data that was pulled.</returns>
        /// <param name="count">Specifies the maximum number of items to pull; must not be negative.</param>
        // ReSharper disable once RedundantAssignment
        public T PullData(string sourceFilter, int count)
        {
            T data = default(T);
            ExceptionHelpers.AssertParameterGreaterThanOrEqualTo(count, 0, "count");
            OnPullDataRequest(count);

            if (!dataAvailable.Wait(0))
            {
                throw new Csa.Exceptions.Exception<DataSourceExceptionArgs>(new DataSourceExceptionArgs(), "No data is available to pull!");
            }

            try
            {
                data = DoPullData(count, sourceFilter);
            }
            finally
            {
                lock (lockObj)
                {
                    // ReSharper disable once InconsistentlySynchronizedField
                    if (ContinuousDataItemCount > 0)
                    {
                        SignalDataAvailable();
                    }
                }
            }

            OnPullDataCompleted();

            return data;
        }

        /// <summary>
        /// Waits for and pulls up to <paramref name="maxCount"/> number of items out of the data source.
        /// </summary>
        /// <returns>Returns a new <typeparamref name="T" /> that contains the data that was pulled.</returns>
        /// <param name="maxCount">Specifies the maximum number of items to pull, or -1 to specify "all available".</param>
        /// <param name="waitTimeout">The number of milliseconds to wait for new data.</param>
        // ReSharper disable once RedundantAssignment
        public T WaitForAndPullData(string sourceFilter, int maxCount, int waitTimeout)
        {
            T ret = default(T);

            // -1 is accepted and is passed through as the all-available value; any lower value
            // throws.
            maxCount.AssertGreaterThanOrEqualTo(-1, "maxCount");

            Stopwatch sw = Stopwatch.StartNew();
            int waitRemaining = waitTimeout;
            // With a negative timeout the remaining time is never recomputed.
            bool waitForever = waitTimeout < 0;
            // Retries until DoPullData returns a non-null result or the time runs out.
            while (ret == null)
            {
                OnPullDataRequest(maxCount);

                // Once the elapsed time exceeds the timeout, the loop throws before waiting again.
                // For example, with a 1000 ms timeout, a failed first attempt taking 950 ms plus
                // the 100 ms sleep leaves -50 and ends with TimeoutException.
                if ((!waitForever && waitRemaining < 0) || !dataAvailable.Wait(waitRemaining))
                {
                    throw new TimeoutException("Timed out while waiting for new capture data!");
                }

                try
                {
                    lock (lockObj)
                    {
                        // Math.Min caps the request at the items currently queued. With 500 queued
                        // and maxCount 100 it pulls 100, and with 40 queued it pulls 40. With
                        // maxCount -1 the minimum is -1, which DoPullData receives as the
                        // all-available value.
                        int count = (int)Math.Min(ContinuousDataItemCount, maxCount);
                        ret = DoPullData(count, sourceFilter);
                        if (ContinuousDataItemCount > 0)
                        {
                            SignalDataAvailable();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    lock (lockObj)
                    {
                        if (ContinuousDataItemCount > 0)
                        {
                            SignalDataAvailable();
                        }
                    }

                    TraceLogger.WriteLine("Exception while waiting for new capture data, this is ignored.\n{0}", ex);
                    Thread.Sleep(100);
                }
                if (!waitForever)
                {
                    waitRemaining = waitTimeout - (int)sw.ElapsedMilliseconds;
                }
            }

            OnPullDataCompleted();
            return ret;
        }

        object IDataSource.PullData()
        {
            return PullData();
        }

        object IDataSource.PullData(int count)
        {
            return PullData(count);
        }

        object IDataSource.WaitForAndPullData(int maxCount, int waitTimeout)
        {
            return WaitForAndPullData(maxCount, waitTimeout);
        }

        object IMultiDataSource.PullData(string sourceFilter)
        {
            return PullData(sourceFilter);
        }

        object IMultiDataSource.PullData(string sourceFilter, int count)
        {
            return PullData(sourceFilter, count);
        }

        object IMultiDataSource.WaitForAndPullData(string sourceFilter, int maxCount, int waitTimeout)
        {
            return WaitForAndPullData(sourceFilter, maxCount, waitTimeout);
        }

        /// <summary>
        /// Clears only when the flag can be taken at once. DoClearData is then called repeatedly
        /// until no continuous items are left, and the flag stays consumed. OnDataCleared runs in
        /// either case.
        /// </summary>
        public void ClearData()
        {
            if (dataAvailable.Wait(0))
            {
                while (ContinuousDataItemCount > 0)
                {
                    DoClearData();
                }
            }

            OnDataCleared();
        }

        /// <summary>
        /// SemaphoreFullException means the flag is already set, so repeated signals collapse into
        /// one.
        /// </summary>
        protected void SignalDataAvailable()
        {
            lock (lockObj)
            {
                try
                {
                    dataAvailable.Release();
                }
                catch (SemaphoreFullException)
                {
                    // Already signalled
                }
            }
        }

        protected virtual void OnDataChanged()
        {
            new DataChangeEventArgs().Raise(this, ref DataChanged);
        }

        protected object LockObject => lockObj;

        protected virtual void OnPullDataRequest(int count)
        {
        }

        protected virtual void OnPullDataCompleted()
        {
        }

        protected virtual void OnDataCleared()
        {
        }
    }
}
