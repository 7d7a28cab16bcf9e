using System;
using System.Linq;
using System.Threading.Tasks;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Capture;

/// <summary>
///     A transaction that pulls capture data from a device and places it into a Dataset.
/// </summary>
[Transaction(IsScriptable = true, ScriptedName = "PullAllCaptureDataToStore", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Pull capture data and place it as a Dataset in the DataStore.")]
public class PullAllCaptureDataToStoreTransaction : Transaction<string>, IContextAware
{
    #region Variables

    private string storePath;
    /// <summary>
    /// The store is held weakly so this transaction does not keep a removed store alive; once
    /// collected, the getter yields null and the store is looked up again from StorePath.
    /// </summary>
    private WeakReference targetStore = new(null);

    #endregion

    #region Constructor

    /// <summary>
    ///     Initializes a new instance of the <see cref="PullAllCaptureDataToStoreTransaction" /> class.
    /// </summary>
    public PullAllCaptureDataToStoreTransaction()
    {
        // -1 means no sample limit; it also triggers clearing of continuous data after each pull.
        MaxSamples = -1;
        WaitTimeout = 2000;
        UseWaitOnCapture = true;
    }

    #endregion

    #region Properties

    /// <inheritdoc />
    public IObjectNode Context { get; set; }

    /// <summary>
    ///     Gets or sets the target store.
    /// </summary>
    /// <value>
    ///     The target store.
    /// </value>
    public IDataStore TargetStore
    {
        get => targetStore.Target as IDataStore;
        set
        {
            targetStore.Target = value;
            // Keeping the path in step lets the store be found again by path if the weak reference
            // is collected.
            storePath = value is IObjectNode objectNode ? objectNode.GetPath() : string.Empty;
        }
    }

    /// <summary>
    ///     Gets or sets the maximum number of samples to pull to the file.
    /// </summary>
    /// <value>
    ///     The maximum number of samples.
    /// </value>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The maximum number of samples to pull to the file.")]
    public int MaxSamples { get; set; }

    /// <summary>
    ///     Gets or sets the wait timeout.
    /// </summary>
    /// <value>
    ///     The time in milliseconds to wait for the capture to be done.
    /// </value>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The length of time to wait for data to become available to pull.")]
    public int WaitTimeout { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether on replace previous.
    /// </summary>
    /// <value>
    ///     Indicates whether or not the current data should replace the previous.
    ///     If <c>MergeMode</c> is set to <c>Iterate</c>, the current data will overwrite the previous independent of the
    ///     <c>ReplacePrevious</c> setting.
    /// </value>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "Indicates whether or not the current data should replace the previous.")]
    public bool ReplacePrevious { get; set; }

    /// <summary>
    ///     Gets or sets a value indicating whether to use the wait on capture transaction or not.
    /// </summary>
    /// <value>
    ///     <c>true</c> if wait on capture transaction should be used; otherwise, <c>false</c>.
    /// </value>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 3, HelpText = "Enable waiting for data capture or return immediately if no data is available.")]
    public bool UseWaitOnCapture { get; set; }

    /// <summary>
    ///     Gets or sets the name to be used for the captured data set.
    /// </summary>
    /// <value>
    ///     The name of the dataset.
    ///     Defaults to <c>DataSet</c> if no name is set.
    /// </value>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 4, HelpText = "The name to use for the dataset", DefaultValue = "DataSet")]
    public string DataSetName { get; set; }

    /// <summary>
    ///     Gets or sets the path of the target <c>DataStore</c>.
    /// </summary>
    /// <value>
    ///     The path of the data store, or the path tail if it is sufficiently unique.
    /// </value>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 5, HelpText = "The path of the data store, or the path tail if it is sufficiently unique", DefaultValue = "")]
    public string StorePath
    {
        get => storePath;
        set
        {
            storePath = value;
            // Dropping the cached store makes the next run resolve the store from the new path
            // instead of a stale object.
            targetStore.Target = null;
        }
    }

    /// <summary>
    ///     Gets or sets the merge mode of the data set to be merged in.
    /// </summary>
    /// <value>
    ///     The mode describing how to handle a data set with the same name already existing in the data map.
    /// </value>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 6, HelpText = "Merge option if a data set with the same name already exists", DefaultValue = "None")]
    public MergeOption MergeMode { get; set; }

    #endregion

    #region Methods

    /// <summary>
    ///     Performs the actual data pull.
    /// </summary>
    protected override string DoInvokeForResult()
    {
        var device = Context as IDataCaptureDevice;
        ExceptionHelpers.AssertParameterNotNull(device, nameof(device), "The Context must be an IDataCaptureDevice!");
        // Lookup order: an explicitly set store first, then a path search below the EvalSubsystem,
        // then the first store under the Context itself.
        var store = TargetStore ?? (!string.IsNullOrWhiteSpace(StorePath) ? FindStoreInSubSystem(Context, StorePath) : Context.GetSubNodesOfType<IDataStore>().FirstOrDefault());
        ExceptionHelpers.AssertParameterNotNull(store, nameof(store), "The Store is not set or cannot be found!");

        // Copy the devices data into a new data set;
        var dataSetName = string.IsNullOrWhiteSpace(DataSetName) ? "DataSet" : DataSetName;

        // Wait for the capture to complete
        if (UseWaitOnCapture && device.Sequences.TryGetSequence(DeviceSequenceId.WaitOnDataCapture, out var waitTrans))
        {
            var done = false;
            // The wait sequence is tagged with the raw DataSetName, which may be null or blank,
            // not the defaulted dataset name.
            waitTrans.SetScriptableProperties(StringExtensions.FormatCurrent("WaitTimeout={0}, Tag={1}", WaitTimeout, DataSetName));
            TransactionManager.ExecuteTransaction(waitTrans);
            waitTrans.TryThrow();

            // A missing result counts the same as false, so both end as a timeout.
            if (!waitTrans.TryGetResult(out done) || !done)
            {
                throw new TimeoutException("Timed out while waiting for capture to complete!");
            }
        }

        // Pull the data
        var activeChannels = device.Channels.Where(ch => ch.CaptureSettings.IsEnabled).ToList();
        var dataSet = new DataSet { Name = dataSetName };
        // Channels are pulled concurrently, so anything shared across iterations must be locked.
        Parallel.ForEach(activeChannels, ch =>
        {
            // This still waits up to WaitTimeout per channel even after the capture wait above, so
            // the worst case can be roughly twice the timeout.
            var sampleData = ch.WaitForAndPullData(DataSetName, MaxSamples, WaitTimeout);

            // Clear out the continuous data
            if (MaxSamples == -1 && ch.GetContinuousDataItemCount(DataSetName) > 0)
            {
                // Only unlimited pulls clear the channel, because a limited pull may leave samples
                // for a later call.
                ch.ClearData();
            }

            // Empty channels are skipped, so a dataset with no enabled data channels stays empty
            // but is still stored.
            if (sampleData.SampleCount != 0)
            {
                // DataSet is not assumed to be thread safe; the lock serializes StoreSeries from
                // the parallel loop.
                lock (dataSet)
                {
                    dataSet.StoreSeries(sampleData.DataHistory.First().SourcePath, "RawSamples", sampleData);
                }
            }
        });

        // Iterate always adds or replaces the newest entry and never merges by name, regardless of
        // ReplacePrevious.
        // Iterate is not (yet) a member of the data part's MergeOption, so it is matched by name.
        if (ReplacePrevious || MergeMode.ToString() == "Iterate")
        {
            // Store the current configuration under the root EvalSubsystem
            Context.FirstParentOfType<EvalSubsystem>()?.RunIfType<IXElementSerializable>(s => dataSet.StoreConfiguration(s));

            // History's first entry is taken as the most recent dataset.
            var previousData = store.History.FirstOrDefault();

            // If this is the first dataset or the previous one should not be replaced
            if (previousData == null || !ReplacePrevious)
            {
                store.Add(dataSet);
            }
            else
            {
                // Reuse the old name so that the merge will work
                dataSet.Name = previousData.Name;

                // Replacement targets the newest dataset whatever its name, not a dataset matching
                // DataSetName.
                store.Replace(previousData, dataSet);
            }
        }
        else
        {
            // Names match case-insensitively against the defaulted dataset name, so a blank
            // DataSetName matches datasets stored under the "DataSet" default.
            var oldDataSet = store.History.FirstOrDefault(d => d.Name.EqualsIgnoreCase(dataSetName));
            if (oldDataSet == null)
            {
                // Store the current configuration under the root EvalSubsystem
                Context.FirstParentOfType<EvalSubsystem>()?.RunIfType<IXElementSerializable>(s => dataSet.StoreConfiguration(s));

                // This is the first dataset with this name
                store.Add(dataSet);
            }
            else
            {
                // On merge the new dataset is discarded after its data is folded in, and its
                // configuration is never stored.
                oldDataSet.Merge(dataSet, MergeMode);
                return oldDataSet.Name;
            }
        }

        return dataSet.Name;
    }

    // Walks up to the node directly below the EvalSubsystem and searches its sub-nodes for a data store matching the path hint.
    private IDataStore FindStoreInSubSystem(IObjectNode node, string storePathHint)
    {
        // Stops at the child of EvalSubsystem, or at the root if there is none, so the search
        // covers that whole branch.
        while (node.Parent != null && !(node.Parent is EvalSubsystem))
        {
            node = node.Parent;
        }

        return node.GetSubNodesOfType<IDataStore>(storePathHint).FirstOrDefault();
    }
    #endregion
}
