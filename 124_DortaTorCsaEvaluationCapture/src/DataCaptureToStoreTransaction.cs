using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;

namespace DortaTor.Csa.Evaluation.Capture
{
    /// <summary>
    /// Transaction for pulling capture data and storing it as DataSet in a `IDataStore`,
    /// Includes functionality for running the capture itself.
    /// </summary>
    [Transaction(IsScriptable = true,
            ScriptedName = "DataCaptureToStore",
            UpdatesHardware = true,
            UpdatesDevice = true,
            UpdatesSoftware = true,
            HelpText = "Run a capture, pull capture data and place it as a DataSet in the DataStore.")]
    public class DataCaptureToStoreTransaction : DataCaptureTransactionBase
    {
        /// <summary>
        /// The store is held weakly so the transaction does not keep a discarded store alive. The
        /// store is then located again through storePath.
        /// </summary>
        private readonly WeakReference targetStore = new WeakReference(null);
        private string storePath;

        /// <summary>
        /// Transaction for pulling capture data and storing it as DataSet in a `IDataStore`,
        /// Includes functionality for running the capture itself.
        /// </summary>
        public DataCaptureToStoreTransaction()
        {
            UseWaitOnCapture = true;
        }

        /// <summary>
        /// The target data store to store the data in.
        /// </summary>
        public IDataStore TargetStore
        {
            get => targetStore.Target as IDataStore;
            set
            {
                targetStore.Target = value;
                // A store that is not an object node has no path, which leaves StorePath empty.
                storePath = (value as IObjectNode)?.GetPath() ?? string.Empty;
            }
        }

        #region Public Properties

        /// <summary>
        /// Indicates wether or not the current data should replace the previous.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "Indicates whether or not the current data should replace the previous.")]
        public bool ReplacePrevious { get; set; }

        /// <summary>
        /// Enable waiting for data capture or return immediately if no data is available.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, HelpText = "Enable waiting for data capture or return immediately if no data is available.")]
        public bool UseWaitOnCapture { get; set; }

        /// <summary>
        /// The path of the storeage container used to store the captured data.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 5, HelpText = "The path of the data store, or the path tail if it is sufficiently unique", DefaultValue = "")]
        public string StorePath
        {
            get => storePath;
            set
            {
                storePath = value;
                // Setting a path drops any store assigned earlier, so the path decides which store
                // is used.
                targetStore.Target = null;
            }
        }

        /// <summary>
        /// Merge option for a data set with the same name.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 6, HelpText = "Merge option if a data set with the same name already exists", DefaultValue = "None")]
        public MergeOption MergeMode { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Pull capture data that has been stored on the host side, and save it to a DataStore
        /// as a DataSet.
        /// </summary>
        /// <returns>
        /// Result description: "Completed successfully",
        /// or "Completed with Execptions: [Exception message]"
        /// </returns>
        protected override string PullCapture()
        {
            lock (LockObject)
            {
                var transaction = TransactionManager
                                    .TransactionBroker
                                    .Create<PullAllCaptureDataToStoreTransaction>();

                transaction.MaxSamples = MaxSamples;
                transaction.WaitTimeout = WaitTimeout;
                transaction.ReplacePrevious = ReplacePrevious;
                transaction.UseWaitOnCapture = UseWaitOnCapture;
                // The capture tag also becomes the name of the data set.
                transaction.DataSetName = Tag;
                transaction.StorePath = StorePath;
                transaction.Context = Context;
                transaction.MergeMode = MergeMode;
                TransactionManager
                    .ExecuteTransaction(transaction);

                // Rethrows any failure from the inner transaction, which aborts this transaction.
                transaction.TryThrow();
            }

            return HasException
                    ? $"Completed with Exceptions: {ErrorCause.Message}."
                    : "Completed Successfully";
        }
        #endregion
    }
}
