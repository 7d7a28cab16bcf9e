using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa;

namespace DortaTor.Csa.Evaluation.Data
{
    /// <summary>
    /// Holds all data to display a comparison graph.
    /// Stores and manipulates data in the comparison graph and notifies other classes.
    /// </summary>
    public class ComparisonManager
    {
        private DataStore dataStore;
        private DataSet graphDataSet;

        /// <summary>
        /// Ctor for <see cref="ComparisonManager"/>. Initializes internal values.
        /// </summary>
        public ComparisonManager()
        {
            this.dataStore = new DataStore();
            // The comparison data set lives in its own store as the first item, alongside the
            // captures added later.
            this.graphDataSet = new DataSet() { Name = "ComparisonDataSet" };
            this.dataStore.Add(graphDataSet);
        }

        /// <summary>
        /// <see cref="EventHandler"/> that is called when the data in the <see cref="ComparisonManager"/> is updated.
        /// </summary>
        public event EventHandler DataChanged;

        /// <summary>
        /// <see cref="IDataStore"/> that holds all of the data
        /// </summary>
        public IDataStore DataStore
        {
            get
            {
                return this.dataStore;
            }
        }

        /// <summary>
        /// <see cref="DataSet"/> that holds the graph data.
        /// </summary>
        public DataSet GraphDataSet
        {
            get
            {
                return this.graphDataSet;
            }
        }

        /// <summary>
        /// Adds the current data on the main graph to the comparison graph
        /// </summary>
        public void AddDataToComparison()
        {
            // Takes the newest capture, which is at index 0 of the history.
            var newDataSet = this.dataStore.History.FirstOrDefault();
            if (newDataSet == null)
            {
                throw new NullReferenceException("No data found in data store. Can not add data to the comparison.");
            }

            var samples = newDataSet.GetAllSeries<ISampleData>("RawSamples");
            foreach (var sample in samples)
            {
                // Series are keyed by the first source path of each sample; a sample with no
                // history gives a null key.
                this.graphDataSet.StoreSeries(sample.DataHistory.FirstOrDefault()?.SourcePath, "RawSamples", sample);
                foreach (var seriesType in newDataSet.SeriesTypeIds)
                {
                    var newSeries = newDataSet.GetSeries<IDataTarget>(sample.DataHistory.FirstOrDefault()?.SourcePath, seriesType);
                    if (newSeries != null)
                    {
                        this.graphDataSet.StoreSeries(sample.DataHistory.FirstOrDefault()?.SourcePath, seriesType, newSeries);
                    }
                }
            }
        }

        /// <summary>
        /// Raise <see cref="DataChanged"/> event with the event type and count.
        /// </summary>
        /// <param name="eventType"><see cref="ComparisonEventType"/> of the event.</param>
        /// <param name="count">Total count of series in the comparison.</param>
        public void RaiseDataChangedEvent(ComparisonEventType eventType, int count)
        {
            new ComparisonDataChangedEventArgs()
            {
                EventType = eventType,
                Count = count,
            }.Raise(this, ref this.DataChanged);
        }

        /// <summary>
        /// Clear all data in the comparison graph and raise <see cref="DataChanged"/> event.
        /// </summary>
        public void ClearAllData()
        {
            // The whole store is replaced rather than cleared, so anyone holding the old DataStore
            // reference will not see the new data.
            this.dataStore.Dispose();
            this.graphDataSet.Clear();
            this.dataStore = new DataStore();
            this.graphDataSet = new DataSet() { Name = "ComparisonDataSet" };
            this.dataStore.Add(graphDataSet);

            // Forces a full collection so large capture arrays are released at once rather than
            // waiting for memory pressure.
            GC.Collect();
            GC.GetTotalMemory(true);

            new ComparisonDataChangedEventArgs()
            {
                EventType = ComparisonEventType.Clear,
            }.Raise(this, ref this.DataChanged);
        }

        /// <summary>
        /// Delete a single series from the comparison graph and raise <see cref="DataChanged"/> event.
        /// </summary>
        /// <param name="seriesName">Name of the series to delete.</param>
        /// <param name="seriesType">Type of the series to delete.</param>
        public void DeleteSeries(string seriesName, string seriesType)
        {
            // Find the dataset that contains the series that needs to be deleted.
            var dataSet = this.FindDataSet(seriesName, out string sourcePath);

            // If the series is found (sourcePath is empty if not found)
            if (!string.IsNullOrEmpty(sourcePath))
            {
                // Remove the series from the graph data set
                this.GraphDataSet.RemoveSeries(sourcePath, seriesType);
                // The series is removed both from the comparison set and from the capture it came
                // from.
                dataSet.RemoveSeries(sourcePath, seriesType);

                // If the remaining seriestypes and sources are only the raw samples and the source,
                // then the raw samples needs to be removed from the dataset.
                // These series types and sources would also need to be removed from the graph data set.
                if (dataSet.SeriesTypeIds.Count() == 1 && dataSet.SeriesSources.Count() == 1)
                {
                    this.GraphDataSet.RemoveSeries(sourcePath, "RawSamples");
                    dataSet.Clear();
                    this.DataStore.Remove(dataSet);
                }

                // If the graph data set has no series, then clear all data.
                if (!this.GraphDataSet.SeriesSources.Any())
                {
                    // Resets everything, including the events, once the comparison graph has
                    // nothing left to show.
                    this.ClearAllData();
                }

                GC.Collect();
                GC.GetTotalMemory(true);

                new ComparisonDataChangedEventArgs()
                {
                    EventType = Enumerations.ComparisonEventType.Remove,
                    SeriesName = seriesName,
                    SeriesType = seriesType,
                }.Raise(this, ref this.DataChanged);
            }
        }

        /// <summary>
        /// Checks to see of the comparison <see cref="DataSet"/> contains a series
        /// with the name of <code>seriesName</code>.
        /// </summary>
        /// <param name="seriesName">Name of the series to check for].</param>
        /// <returns><code>true</code> if the series is found.</returns>
        public bool ContainsSeries(string seriesName)
        {
            this.FindDataSet(seriesName, out string sourcePath);
            if (string.IsNullOrEmpty(sourcePath))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the source path of the raw samples data in the dataset.
        /// </summary>
        public void SetSeriesSourcePath()
        {
            var mostRecentData = this.DataStore.History.FirstOrDefault();
            var sampleData = mostRecentData?.GetAllSeries<ISampleData>("RawSamples");

            // Sets the
            // Source path for the raw samples.
            sampleData?.ForEach(s =>
            {
                if (s is SampleData data)
                {
                    // Gives each raw sample the path "<dataSetName>_<sampleName>", the same form
                    // FindDataSet matches on; for example "Cap1" and "ChA" give "Cap1_ChA".
                    data.SetSourcePath(mostRecentData.Name + "_" + s.Name);
                }
            });
        }

        /// <summary>
        /// Adds pulled data to comparison graph.
        /// </summary>
        public void AddPulledData()
        {
            DataSet fakePullData = this.DataStore.History.FirstOrDefault();
            // Swaps the newest read-only capture for an editable copy under the same name; nothing
            // changes when it holds no read-only samples.
            if (TryReplaceReadOnly(fakePullData, out DataSet pullData))
            {
                this.DataStore.Remove(fakePullData);
                this.DataStore.Add(pullData);
            }
        }

        /// <summary>
        /// Replaces the DataSamples of <code>readOnlyDataSet</code> into regular DataSamples
        /// </summary>
        /// <param name="readOnlyDataSet">DataSet which contains a series of ReadOnlySampleData</param>
        /// <param name="replacedDataSet">DataSet upon which the new regular data samples are placed</param>
        /// <returns>If successful</returns>
        public bool TryReplaceReadOnly(DataSet readOnlyDataSet, out DataSet replacedDataSet)
        {
            var readOnlySample = readOnlyDataSet?.GetAllSeries<ReadOnlySampleData>();
            // The out value is always a new data set, even when the method returns false.
            replacedDataSet = new DataSet();

            if (readOnlySample != null && readOnlySample.Any())
            {
                replacedDataSet.Name = readOnlyDataSet.Name;
                foreach (var sample in readOnlySample)
                {
                    replacedDataSet.StoreSeries(readOnlyDataSet.Name + "_" + sample.Name, "RawSamples", sample.Clone() as ISampleData);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the dataset that has a series with the name of <code>seriesName</code>.
        /// </summary>
        /// <param name="seriesName">Name of the series to search for</param>
        /// <param name="sourcePath">Source path to the found dataset.</param>
        /// <returns>Found <see cref="DataSet"/></returns>
        private DataSet FindDataSet(string seriesName, out string sourcePath)
        {
            string dataSetSourcePath = string.Empty;
            sourcePath = string.Empty;

            // Complex series carry an in-phase or quadrature suffix after the sample name, so for
            // them a prefix match is accepted.
            bool complex = seriesName.EndsWithOrdinal("Quadrature") || seriesName.EndsWithOrdinal("In-Phase");

            var foundDataSet = this.DataStore.History.FirstOrDefault(d =>
            {
                if (seriesName.Contains(d.Name, true) && d.GetAllSeries<ISampleData>().Where(s =>
                {
                    var name = d.Name + "_" + s.Name;
                    // The match is case-insensitive; for example "Cap1_ChA In-Phase" matches the
                    // sample path "Cap1_ChA".
                    if (seriesName.EqualsOrdinal(name, true) || complex && seriesName.StartsWithOrdinal(name, true))
                    {
                        // Captured through the closure; the last sample that matches wins.
                        dataSetSourcePath = s.DataHistory.FirstOrDefault()?.SourcePath;
                        return true;
                    }
                    return false;
                }).Any())
                {
                    return true;
                }
                return false;
            });

            sourcePath = dataSetSourcePath;

            return foundDataSet;
        }
    }
}
