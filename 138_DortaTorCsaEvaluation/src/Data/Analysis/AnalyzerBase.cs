using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Settings;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using static DortaTor.Csa.EventArgsExtensions;
using static DortaTor.Csa.ValidationExtensions;

namespace DortaTor.Csa.Evaluation.Data.Analysis
{
    /// <summary>
    /// Abstract Analysis class that assists in providing analysis results with access control
    /// for array objects. This class makes it easier to add internal array objects to the
    /// results that can be read/updated in a thread-safe manner without having to create
    /// the access control objects in the derived class. The derived class can still access
    /// array objects within in the scope of abstract class to use AccessControl objects.
    /// </summary>
    public abstract class AnalyzerBase : ISampleAnalyzer
    {
        /// <summary>
        /// Object that controls resource access for shared resources.
        /// </summary>
        private readonly AccessProvider accessControl = new AccessProvider(AccessLevel.ReadWrite);
        /// <summary>
        /// Collection of all IDeviceParameter objects.
        /// </summary>
        private readonly DeviceParameterCollection resultsCollection = new DeviceParameterCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyzerBase"/> class.
        /// </summary>
        /// <param name="settings">The configurable settings.</param>
        protected AnalyzerBase(ISettingsProvider settings)
        {
            Settings = settings;
        }

        /// <summary>
        /// Event used to notify other objects that the anallyzed data has changed.
        /// </summary>
        public event EventHandler<DataChangeEventArgs> DataProcessChange;

        /// <summary>
        /// Gets the settings provider.
        /// </summary>
        public ISettingsProvider Settings { get; }

        /// <summary>
        /// Gets a collection of all <see cref="IDeviceParameter"/> objects.
        /// </summary>
        protected IDeviceParameterCollection ResultsCollection
        {
            // Each call returns a new read-only wrapper, so derived classes cannot change the
            // results through it.
            get { return new ReadOnlyDeviceParameterCollection(resultsCollection); }
        }

        /// <summary>
        /// Gets the current analyzed dataset.
        /// </summary>
        /// <returns>The current analyzed dataset.</returns>
        object ISampleAnalyzer.GetAnalyzedData()
        {
            return DoGetAnalyzedData();
        }

        /// <summary>
        /// Validates the received data and passes it on to the sample data processing.
        /// </summary>
        /// <param name="data">The sample data to process.</param>
        void IDataTarget.ProcessData(object data)
        {
            // The cast below throws InvalidCastException when the data is not ISampleData.
            data.AssertNotNull(nameof(data));
            ProcessData((ISampleData)data);
        }

        /// <summary>
        /// Gets analysis results.
        /// </summary>
        /// <returns>The current analysis results.</returns>
        public virtual IDeviceParameterCollection GetAnalysisResults()
        {
            return ResultsCollection;
        }

        /// <summary>
        /// Adds a results group for storing the date and time of the analysis.  Units is not part of this method.
        /// </summary>
        protected void AddDateTime()
        {
            // Only need one time instance
            var currentDateTime = DateTime.Now;
            // Date and time come from one DateTime.Now value, so both results describe the same
            // moment.
            var mustNotBeEmpty = new EmptyValidator<string>();

            // Index -1 marks these entries as not tied to a single index, so ResetResults(index)
            // removes them for every index.
            var testDate = new AnalysisResultParameter<string>("Date", "Date", currentDateTime.ToString("d"),
                                                                  mustNotBeEmpty, -1);

            resultsCollection.Add(testDate);

            var testTime = new AnalysisResultParameter<string>("Time", "Time", currentDateTime.ToString("T"),
                                                                  mustNotBeEmpty, -1);

            resultsCollection.Add(testTime);
        }

        /// <summary>
        /// Initializes access control for derived classes.
        /// Typically called after analysis is complete and results are added.
        /// </summary>
        protected void InitAccessControl()
        {
            // Only items present when this runs get the shared access control; results added later
            // need another call.
            foreach (IAccessControlledResource item in resultsCollection)
            {
                item.InitAccessControl(accessControl);
            }
        }

        /// <summary>
        /// Initializes access control for derived classes from string arrays.
        /// Typically called after analysis is complete and results are added.
        /// </summary>
        protected void InitAccessControl(IEnumerable<IAccessControlledResource> collection)
        {
            foreach (var item in collection)
            {
                item.InitAccessControl(accessControl);
            }
        }

        /// <summary>
        /// Adds all analysis results to a single collection.
        /// </summary>
        /// <param name="data">The data value.</param>
        /// <param name="validator">The data validator.</param>
        protected virtual void AddParameterToCollection(string name, string id, double data, IValidator<double> validator, int index)
        {
            AddParameterToCollection<double>(name, id, data, validator, index);
        }

        /// <summary>
        /// Each call adds a new parameter; repeated names or ids are passed straight to the
        /// collection.
        /// </summary>
        protected virtual void AddParameterToCollection<TData>(string name, string id, TData data, IValidator<TData> validator, int index) where TData: System.IEquatable<TData>
        {
            var cachedParameter = new AnalysisResultParameter<TData>(name, id, data, validator, index);
            resultsCollection.Add(cachedParameter);
        }

        [Obsolete("this method is deprecated, please use <TData> method instead.")]
        protected void AddParameterToCollection(string name, double data, IValidator<double> validator, int index)
        {
            AddParameterToCollection<double>(name, data, validator, index);
        }

        protected virtual void AddParameterToCollection<TData>(string name, TData data, IValidator<TData> validator, int index) where TData: System.IEquatable<TData>
        {
            // The name doubles as the id.
            var cachedParameter = new AnalysisResultParameter<TData>(name, name, data, validator, index);
            resultsCollection.Add(cachedParameter);
        }

        /// <summary>
        /// Resets all analysis results.
        /// </summary>
        protected virtual void ResetResults()
        {
            resultsCollection.Clear();
        }

        /// <summary>
        /// Removes results for the given index along with shared entries at index -1 and every
        /// non-indexed entry; results for other indexes stay.
        /// </summary>
        protected virtual void ResetResults(int index)
        {
            // Keys are gathered first because the collection cannot be changed while it is being
            // enumerated.
            var removeKeys = new List<string>();
            foreach (var item in resultsCollection)
            {
                if(item is IIndexedDeviceParameter param)
                {
                    if(param.Index == index || param.Index == -1)
                    {
                        removeKeys.Add(param.UniqueId);
                    }
                } 
                else
                {
                    removeKeys.Add(item.UniqueId);
                }
            }
            removeKeys.ForEach((p) =>
            {
                resultsCollection.Remove(p);
            });
        }

        /// <summary>
        /// Notifies the data process change.
        /// </summary>
        protected void OnDataProcessChange()
        {
            new DataChangeEventArgs().Raise(this, ref DataProcessChange);
        }

        /// <summary>
        /// Processes data and pushes through the analysis.  Calls OnAnalysisProcessingCompleted when complete.
        /// </summary>
        /// <param name="data">The data set.</param>
        public abstract void ProcessData(ISampleData data);

        /// <summary>
        /// Gets the current analyzed dataset.
        /// </summary>
        /// <returns>The current analyzed dataset.</returns>
        protected abstract object DoGetAnalyzedData();
    }
}
