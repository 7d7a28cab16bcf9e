using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Data.Analysis
{
    /// <summary>
    /// Base class that provides the basic sample analyzer implementation
    /// </summary>
    public abstract class MultiAnalyzerBase : AnalyzerBase, IMultiAnalyzer<IXyAnalysisData>, IMultiAnalyzerResults
    {
        /// <summary>
        /// Gets the results dictionary for analysis
        /// </summary>
        public virtual Dictionary<string, IDeviceParameterCollection> ResultsDictionary { get; } = new Dictionary<string, IDeviceParameterCollection>();

        /// <summary>
        /// Results data sorted by unique key
        /// </summary>
        private readonly StringKeyDictionary<IXyAnalysisData> resultData = new StringKeyDictionary<IXyAnalysisData>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiAnalyzerBase"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        protected MultiAnalyzerBase(ISettingsProvider settings)
            : base(settings)
        {
        }
        
        /// <summary>
        /// Gets the analysis results of all analyzed sources combined in one collection.
        /// </summary>
        /// <returns>The parameter collection of the results.</returns>
        public override IDeviceParameterCollection GetAnalysisResults()
        {
            // Every stored source collection is merged into one result, so a source that was never
            // given a parameter with an index and path contributes nothing here.
            return new MultipleDeviceParameterCollection(ResultsDictionary.Values.ToArray());
        }


        /// <summary>
        /// Get the analyzed data, in case that there are more than one available use GetMultiAnalyzedData
        /// </summary>
        /// <returns>the data</returns>
        public IXyAnalysisData GetAnalyzedData()
        {
            IXyAnalysisData result = null;

            // The callback gets the position and the item. The second item throws before it is
            // assigned, so this only succeeds for zero or one item. With none, null is returned.
            GetMultiAnalyzedData().ForEach((i, d) =>
            {
                if (i > 0)
                {
                    throw new InvalidOperationException("More than one data item is available, call GetMultiAnalyzedData instead!");
                }

                result = d;
            });

            return result;
        }

        /// <summary>
        /// Gets all analyzed data by analyzer keys (file paths)
        /// </summary>
        /// <returns>All analyzed data</returns>
        public IEnumerable<IXyAnalysisData> GetMultiAnalyzedData()
        {
            // The list is ordered by key, which is the source path, so callers see the same order
            // however the items were added. It is copied into a read-only list so later changes to
            // the store do not show up in it.
            return resultData.OrderBy(d => d.Key).Select(d => d.Value).ToList().AsReadOnly();
        }

        /// <summary>
        /// Gets the keys of the analyzed data, which are also file paths
        /// </summary>
        /// <returns>Keys or the analyzed data</returns>
        public IEnumerable<string> GetMultiAnalyzedPaths()
        {
            // This uses the same key order as GetMultiAnalyzedData, so the paths match those items
            // position by position.
            return resultData.OrderBy(d => d.Key).Select(d => d.Key).ToList().AsReadOnly();
        }

        IEnumerable<object> IMultiAnalyzer.GetMultiAnalyzedData()
        {
            return GetMultiAnalyzedData();
        }

        void IMultiDataTarget.ProcessMultiple(IEnumerable<object> data)
        {
            // Cast throws on the first element that is not ISampleData, and that happens when the
            // sequence is enumerated inside ProcessMultiple.
            ProcessMultiple(data.Cast<ISampleData>());
        }

        /// <summary>
        /// Handles sample data processing
        /// </summary>
        /// <param name="data">The sample data to process</param>
        public override void ProcessData(ISampleData data)
        {
            // A single item goes through the multi-item path, so derived classes only have to
            // implement ProcessMultiple.
            ProcessMultiple(Enumerable.Repeat(data, 1));
        }

        /// <summary>
        /// Processes multiple sample data
        /// </summary>
        /// <param name="data">The sample data to process</param>
        public abstract void ProcessMultiple(IEnumerable<ISampleData> data);

        /// <summary>
        /// Try to get the analyzed multi data by key
        /// </summary>
        /// <param name="path">the analyzed data key, which is also the file path of the analyzed drag file</param>
        /// <param name="data">the analyzed data</param>
        /// <returns>if data is available</returns>
        public bool TryGetAnalyzedDataByPath(string path, out IXyAnalysisData data)
        {
            return DoTryGetAnalyzedDataByPath(path, out data);
        }

        /// <summary>
        /// Gets an analyzer result object for multi data targets, the object type is dependend on the concrete analyzer type
        /// </summary>
        /// <param name="path">the analyzed data key, which is also the file path of the analyzed drag file</param>
        /// <param name="data">the analyzed data</param>
        /// <returns>if data is available</returns>
        public bool TryGetAnalyzedDataByPath(string path, out object data)
        {
            return DoTryGetAnalyzedDataByPath(path, out data);
        }

        /// <summary>
        /// Gets the base analyzed data type for all sample data types
        /// </summary>
        /// <returns>Data that contains at least a one dimension sample variable with data</returns>
        protected override object DoGetAnalyzedData()
        {
            return GetAnalyzedData();
        }

        /// <summary>
        /// Adds the parameter to collection.
        /// </summary>
        /// <typeparam name="TData">The data type that is passed.</typeparam>
        /// <param name="name">The name of the parameter to add.</param>
        /// <param name="data">The data to add.</param>
        /// <param name="validator">The associated validator.</param>
        /// <param name="index">An index paramater (ex: element number) to uniquely identify the paramater</param>
        protected override void AddParameterToCollection<TData>(string name, TData data, IValidator<TData> validator, int index)
        {
            base.AddParameterToCollection(name, data, validator, index);
            // These overloads have no source path, so the parameter goes only into the base
            // collection and never into ResultsDictionary.
            TraceLogger.WriteLine("Results dictionary is not updated and the results wizard will not display results");
        }

        /// <summary>
        /// Adds the parameter to collection.
        /// </summary>
        /// <typeparam name="TData">The data type that is passed.</typeparam>
        /// <param name="name">The name of the parameter to add.</param>
        /// <param name="id">The unique parameter ID for this parameter.</param>
        /// <param name="data">The data to add.</param>
        /// <param name="validator">The associated validator.</param>
        /// <param name="index">An index paramater (ex: element number) to uniquely identify the paramater</param>
        protected override void AddParameterToCollection<TData>(string name, string id, TData data, IValidator<TData> validator, int index)
        {
            base.AddParameterToCollection(name, id, data, validator, index);
            TraceLogger.WriteLine("Results dictionary is not updated and the results wizard will not display results");
        }

        /// <summary>
        /// Adds the parameter to collection.
        /// </summary>
        /// <param name="name">The name of the parameter to add.</param>
        /// <param name="id">The unique parameter ID for this parameter.</param>
        /// <param name="data">The double data to add.</param>
        /// <param name="validator">The associated validator.</param>
        /// <param name="index">An index paramater (ex: element number) to uniquely identify the paramater</param>
        protected override void AddParameterToCollection(string name, string id, double data, IValidator<double> validator, int index)
        {
            base.AddParameterToCollection(name, id, data, validator, index);
            TraceLogger.WriteLine("Results dictionary is not updated and the results wizard will not display results");
        }
        
        /// <summary>
        /// Used for assigning a parameter to an endpoint
        /// </summary>
        protected virtual void AddParameterToCollection<TData>(string name, string id, TData data, IValidator<TData> validator, int index, string sourcePath) where TData : IEquatable<TData>
        {
            // An index of -1 marks a parameter that is not tied to a source. It only goes to the
            // base collection and is left out of ResultsDictionary.
            if (index == -1)
                AddParameterToCollection(name, id, data, validator, index);
            else
            {
                // The index is put in front of the id, so the same id can appear for several
                // indexes. For example, index 2 and id "gain" give "2-gain". The per-source entry
                // below keeps the plain id.
                this.AddParameterToCollection(name, index + "-" + id, data, validator, index);

                IDeviceParameterCollection channelData;
                // Each source path gets its own collection the first time it is used. Later
                // parameters for that path are added to the same collection.
                if (!ResultsDictionary.TryGetValue(sourcePath, out channelData))
                {
                    channelData = new DeviceParameterCollection();
                    ResultsDictionary.Add(sourcePath, channelData);
                }

                ((DeviceParameterCollection)channelData).Add(new AnalysisResultParameter<TData>(name, id, data, validator, index));
            }
        }

        /// <summary>
        /// Used for assigning a parameter to an endpoint
        /// </summary>
        protected virtual void AddParameterToCollection(string name, string id, double data, IValidator<double> validator, int index, string sourcePath)
        {
            AddParameterToCollection<double>(name, id, data, validator, index, sourcePath);
        }

        /// <summary>
        /// Stores the result data in the internal key value dictionary
        /// </summary>
        /// <param name="sourcePath">the result key</param>
        /// <param name="data">the data to store</param>
        protected void AddResultData(string sourcePath, IXyAnalysisData data)
        {
            // Add throws when the key is already present. Use UpdateResultData to replace an
            // entry.
            resultData.Add(sourcePath, data);
        }

        /// <summary>
        /// Replaces the result data stored in the internal key value dictionary
        /// </summary>
        /// <param name="sourcePath">the result key</param>
        /// <param name="data">the data to store</param>
        protected void UpdateResultData(string sourcePath, IXyAnalysisData data)
        {
            resultData[sourcePath] = data;
        }

        /// <summary>
        /// Clears all stored result data
        /// </summary>
        protected void ClearResultData()
        {
            resultData.Clear();
        }

        private bool DoTryGetAnalyzedDataByPath<T>(string path, out T data)
        {
            try
            {
                // A missing key, or a stored value that does not cast to T, is caught and reported
                // as false instead of being thrown.
                data = (T)(object)resultData[path];
                return true;
            }
            catch
            {
                data = default(T);
                return false;
            }
        }
    }
}
