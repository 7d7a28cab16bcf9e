/*
 * Mirrors the complex vectors of an IDataVectorProvider into a named DataSet held in an
 * IDataStore. The constructor subscribes to VectorsChanged and builds the first DataSet. Each
 * change event or Refresh call builds a new DataSet from fresh SampleDataAdaptor instances, swaps
 * it into the store and disposes the earlier adaptors. Dispose unsubscribes, takes the DataSet out
 * of the store and disposes the adaptors, and Refresh throws from then on.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using System.Linq;

namespace DortaTor.Vector.Common.SampleDataSupport
{
    public class DataStoreAdaptor : IDisposable
    {

        #region Constructors
        public DataStoreAdaptor(IDataStore dataStore, IDataVectorProvider vectorProvider, string dataSetName = "VectorGenerator", string sourcePathPrefix = "VectorGenerator")
        {
            dataStore.AssertNotNull(nameof(dataStore));
            vectorProvider.AssertNotNull(nameof(vectorProvider));
            dataSetName.AssertNotNullOrEmpty(nameof(dataSetName));
            sourcePathPrefix.AssertNotNullOrEmpty(nameof(sourcePathPrefix));

            this.DataStore = dataStore;
            this.VectorProvider = vectorProvider;
            this.dataSetName = dataSetName;
            this.sourcePathPrefix = sourcePathPrefix;

            // The handler delegate keeps this object reachable from the provider until Dispose
            // unsubscribes it.
            vectorProvider.VectorsChanged += this.HandleVectorsChanged;

            RebuildDataSet();
        }
        #endregion

        #region Implementation
        private readonly string dataSetName;
        private readonly string sourcePathPrefix;
        private bool isDisposed;
        private List<SampleDataAdaptor> adaptors;
        private DataSet dataSet;
        #endregion

        #region Dispose Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IDataStoreAdaptor

        public IDataStore DataStore { get; private set; }

        public IDataVectorProvider VectorProvider { get; private set; }

        public void Refresh()
        {
            if (this.isDisposed)
                throw new ObjectDisposedException(nameof(DataStoreAdaptor));

            this.RebuildDataSet();
        }
        #endregion

        #region Extends


        /// <summary>
        ///     Virtual disposable support method (only called is <see cref="Dispose()" /> is called).
        /// </summary>
        /// <param name="disposing">true if called from Dispose(), if false, called from a finalizer (Object.~Finalize()).</param>
        protected virtual void Dispose(bool disposing)
        {
            // Later calls return here, so the store and the adaptors are released only once.
            if (isDisposed) return;

            if (disposing)
            {
                VectorProvider.VectorsChanged -= this.HandleVectorsChanged;
            }

            dataSet?.RunIfNotNull(ds =>
                {
                    this.DataStore?.Remove(this.dataSet);
                    return;
                }
            );

            // Each adaptor from the last rebuild is disposed, and then the adaptor list and the
            // store and provider references are cleared.
            this.adaptors.ForEach(ad =>
            {
                ad.Dispose();
                return;
            });

            this.adaptors = null;
            this.DataStore = null;
            this.VectorProvider = null;

            isDisposed = true;
        }
        #endregion

        private void HandleVectorsChanged(object sender, EventArgs e)
        {
            RebuildDataSet();
        }

        private void RebuildDataSet()
        {
            var updatedDataSet = new DataSet{Name = dataSetName};
            // One SampleDataAdaptor is made per complex vector, tagged with the source path
            // prefix. Each series is stored under the SourcePath of its first DataHistory entry,
            // with the name RawSamples.
            var newAdaptors = this.VectorProvider.ComplexVectors.Select(cv=>new SampleDataAdaptor(cv, this.sourcePathPrefix)).ToList();
            newAdaptors.ForEach(ad=> updatedDataSet.StoreSeries(ad.Samples.DataHistory.First().SourcePath, "RawSamples", ad.Samples));

            // The new DataSet is fully built before the old one is removed. On the first call,
            // from the constructor, both fields are null, so nothing is removed.
            if (this.dataSet != null && this.adaptors != null)
            {
                this.DataStore.Remove(this.dataSet);
                // Old adaptors are disposed only after their DataSet has been taken out of the
                // store.
                this.adaptors.AsLocked(this.dataSet).ForEach(ad=>ad.Dispose());
            }
            this.adaptors = newAdaptors;
            this.dataSet = updatedDataSet;
            this.DataStore.Add(this.dataSet);
        }
    }
}
