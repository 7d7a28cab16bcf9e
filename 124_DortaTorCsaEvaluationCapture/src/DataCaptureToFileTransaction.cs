using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Transactions;
using System;
using System.IO;

namespace DortaTor.Csa.Evaluation.Capture
{
    /// <summary>
    /// Transaction for pulling capture data and storing it as DataSet in a `IDataStore`,
    /// Includes functionality for running the capture itself.
    /// </summary>
    [Transaction(IsScriptable = true,
            ScriptedName = "DataCaptureToFile",
            UpdatesHardware = true,
            UpdatesDevice = true,
            UpdatesSoftware = true,
            HelpText = "Run a capture, pull capture data and save it to a file.")]
    public class DataCaptureToFileTransaction : DataCaptureTransactionBase
    {
        /// <summary>
        /// Transaction for pulling capture data and storing it as DataSet in a `IDataStore`,
        /// Includes functionality for running the capture itself.
        /// </summary>
        public DataCaptureToFileTransaction()
        {
        }
        #region Public Properties

        /// <summary>
        /// The path to export the data to,
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "The file path to export the data to.  Note: directories must already exist, the file ending is trimmed, ignored and replaced with *.csv, *.bin or .bin.gz depending on file format.", DefaultValue = "")]
        public string ExportPath { get; set; } = string.Empty;

        /// <summary>
        /// The export mode specifing how to open the file, options are 'Overwrite', 'Create', 'Iterate'
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 5, HelpText = "The export mode, e.g. 'Overwrite', 'Create', 'Iterate'.", DefaultValue = "Create")]
        public ExportMode ExportMode { get; set; } = ExportMode.Create;

        /// <summary>
        /// The file format, 0 for .csv, 1 for .bin and 2 for .bin.gz,
        /// defaults to 0.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, HelpText = "The file format.  0 for .csv, 1 for .bin and 2 for .bin.gz.", DefaultValue = "0")]
        public int FileFormat { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Pull capture data that has been stored on the host sibe and save it to a file.
        /// </summary>
        /// <returns>
        /// Result description: "Completed successfully",
        /// or "Completed with Execptions: [Exception message]"
        /// </returns>
        protected override string PullCapture()
        {
            // With no path given, a folder named after the context under the default export folder
            // is used. The trailing separator marks it as a folder.
            if (string.IsNullOrEmpty(ExportPath))
            {
                var filepath = Path.Combine(ApplicationDataPathSettings.DefaultExportDataFolder, Context.Name + "\\");
                FileSystem.EnsureDirectoryExists(filepath, ExceptionAction.Throw);
                ExportPath = filepath;
            }

            // Only one pull runs at a time on this transaction instance.
            lock (LockObject)
            {
                var transaction = TransactionManager
                                    .TransactionBroker
                                    .Create<PullAllCaptureDataToFileTransaction>();

                transaction.MaxSamples = MaxSamples;
                transaction.WaitTimeout = WaitTimeout;
                transaction.Context = Context;
                transaction.ExportPath = ExportPath;
                transaction.ExportMode = ExportMode;
                transaction.FileFormat = FileFormat;
                transaction.Tag = Tag;
                TransactionManager
                    .ExecuteTransaction(transaction);

                // A failure in the inner transaction is rethrown so that it becomes this
                // transaction's exception.
                if (transaction.HasException)
                {
                    throw transaction.ErrorCause;
                }
            }

            return HasException
                    ? $"Completed with Exceptions: {ErrorCause.Message}."
                    : "Completed Successfully";
        }
        #endregion
    }
}
