/*
 * Gathers the series data of every SeriesItemSelectorParameter on the context device into a
 * DataSet named Tx Data. That set is stored in the device's Waveform Generator data store,
 * replacing an earlier Tx Data set. Each series is cloned, tagged with its index and parameter
 * name as source metadata, and given a lazy conversion that returns samples unchanged.
 */
using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.Parameters;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using Support.IIO.Chips;

namespace Support.IIO.Sequences
{
    /// <summary>
    /// This captures the current Data behind any SeriesItemSelectorParameter that is found to be on the Device.Parameters.
    /// This will not be found on an IDevice unless the implementation embeds this Sequence as part of a capture sequence.
    /// </summary>
    [ContextName("PreviewVectorsSequence")]
    public class PreviewVectorsSequence : DeviceSequenceTransaction
    {
        private const string DATASETNAME = "Tx Data";

        /// <summary>
        /// Held weakly so this sequence does not keep the ObjectStore alive; Store returns null
        /// once the store has been collected.
        /// </summary>
        private WeakReference weakObjectStore = new WeakReference(null);

        public PreviewVectorsSequence(ObjectStore store)
        {
            store.AssertNotNull(nameof(store));
            this.Store = store;
        }

        protected ObjectStore Store { get => weakObjectStore.Target as ObjectStore; set => weakObjectStore.Target = value; }

        /// <inheritdoc />
        protected override void DoInvoke()
        {
            if (!(this.Context is IDevice device)) throw new InvalidOperationException("The Context must be an IDevice!");

            // Takes the first IDataStore sub-node whose name contains Waveform Generator; nodes
            // with a null name fail the == true test and are skipped.
            var dataStore = (from s in this.Context.GetSubNodesOfType<IDataStore>()
                             where (s as IObjectNode).Name?.Contains("Waveform Generator", true) == true
                             select s).FirstOrDefault();

            if (dataStore is null) throw new InvalidOperationException("No Target Data Store was found!");

            var dataSet = new DataSet() { Name = DATASETNAME };


            // Sorting by name fixes the SourceId order: parameters named B and A give A SourceId 0
            // and B SourceId 1, and a parameter without series data still uses up its index.
            var parameters = (from s in device.Parameters.OfType<SeriesItemSelectorParameter>()
                              orderby s.Name
                              select s).ToList();

            // Identity converter, so the lazy conversion yields the original samples.
            SampleConverter defaultSampleConverter = (cf, cfInfo, ctInfo) =>
            {
                return cf;
            };

            for (int i = 0; i < parameters.Count; i++)
            {
                SeriesItemSelectorParameter p = parameters[i];
                if (p.TryGetSeriesData<ISampleData>(out ISampleData data))
                {
                    // Metadata and conversion are applied to the clone rather than to the instance
                    // the parameter returned.
                    data = (ISampleData)data.Clone();

                    IComplexSampleData csd = data as IComplexSampleData;

                    DataMetaInformation dmi = new DataMetaInformation(data.DataHistory.FirstOrDefault());
                    dmi.SourceId = i;
                    dmi.SourcePath = p.Name;

                    // Complex data gets the complex form of the lazy conversion.
                    if (csd is not null)
                    {
                        csd.ApplyLazyComplexConversion(dmi, defaultSampleConverter);
                    }
                    else
                    {
                        data.ApplyLazyConversion(dmi, defaultSampleConverter);
                    }

                    dataSet.StoreSeries(p.Name, "RawSamples", data);
                }

            }

            // Only the first set whose name matches Tx Data ignoring case is replaced; with no
            // match the new set is added.
            DataSet existingDataSet = dataStore.History.FirstOrDefault((ds) => ds.Name.EqualsIgnoreCase(DATASETNAME));

            if (existingDataSet == null) dataStore.Add(dataSet);
            else dataStore.Replace(existingDataSet, dataSet);
        }

        /// <summary>
        /// The clone gets its own WeakReference pointing at the same store target.
        /// </summary>
        protected override void InitializeClone(Transaction clone)
        {
            base.InitializeClone(clone);
            (clone as PreviewVectorsSequence).weakObjectStore = new WeakReference(this.weakObjectStore.Target);
        }

    }
}
