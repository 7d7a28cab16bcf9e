/*
 * Starts a raw capture that streams a data capture device's raw data to a file, as a scriptable
 * transaction whose Context must be that device. It first checks that the device offers the
 * RawCaptureToFile sequence, uses a DataCaptureControllerBase controller and is not bypassing the
 * demuxer. It then attaches a RawCaptureFileInterceptor to the controller's aggregate processor
 * under Tag. Next it can save a session file beside the export path, then runs the device's
 * sequence with the same Tag and returns the sequence's string result. After a successful start
 * the interceptor stays attached, and a WaitOnRawCaptureToFile transaction with a matching path
 * detaches it later.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Sessions.Transactions;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    [Transaction(IsScriptable = true, ScriptedName = "AsyncRawCaptureToFile", UpdatesHardware = true, UpdatesDevice = true, UpdatesSoftware = true,
        HelpText = "Run a capture streaming the raw data to a binary file.")]
    public class AsyncRawCaptureToFileTransaction : Transaction<string>, IContextAware
    {
        /// <summary>
        /// Source of file streams for each interceptor this transaction creates; the constructor
        /// rejects null.
        /// </summary>
        private IFileStreamProvider provider;
        /// <summary>
        /// Held for the transaction's lifetime, so repeated invocations in Iterate mode reuse the
        /// same namer instance when choosing session file names.
        /// </summary>
        private UniqueNamer uniqueNamer = new UniqueNamer();

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The file path to export the data to. Note: directories must already exist, the file ending is trimmed, ignored and replaced with *.bin or .bin.gz depending on whether compression is used.", DefaultValue = "")]
        public string ExportPath { get; set; } = string.Empty;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "untagged", HelpText = "This tag is used to later identify any data produced as a result of this capture.")]
        public string Tag { get; set; } = "untagged";

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "Use gzip file compression", DefaultValue = "false")]
        public bool UseCompression { get; set; } = false;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, HelpText = "Redirect/consume raw capture data and prevent further processing", DefaultValue = "true")]
        public bool Redirect { get; set; } = true;

        /// <summary>
        /// Passed to the interceptor unchanged; Append is the only value that also changes the
        /// stream mode, to FileMode.Append.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 4, HelpText = "The export mode. Available options are: Overwrite, Append, Create and Iterate.", DefaultValue = "Overwrite")]
        public ExportMode ExportMode { get; set; }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 5, HelpText = "Export a session file with the capture data.", DefaultValue = "true")]
        public bool ExportSessionFile { get; set; } = true;

        public AsyncRawCaptureToFileTransaction(IFileStreamProvider provider)
        {
            provider.AssertNotNull(nameof(provider));
            this.provider = provider;
        }

        public IObjectNode Context { get; set; }

        /// <summary>
        /// This transaction takes no lock, so DoLock and DoUnlock are empty.
        /// </summary>
        protected override void DoLock(int milliTimeout) {}

        protected override void DoUnlock() {}

        protected override string DoInvokeForResult()
        {
            var dataCaptureDevice = Context as IDataCaptureDevice;

            if (dataCaptureDevice == null)
            {
                throw new InvalidOperationException("The Context must be a IDataCaptureDevice");
            }
            
            DeviceSequenceTransaction transactionRawCapture;

            if (!dataCaptureDevice.Sequences.TryGetSequence(DeviceSequenceId.RawCaptureToFile, out transactionRawCapture))
            {
                throw new InvalidOperationException($"The Context {Context.Name} must support {DeviceSequenceId.RawCaptureToFile} in order to capture to file!");
            }

            var baseController = dataCaptureDevice.CaptureController as DataCaptureControllerBase;

            if (baseController == null)
            {
                throw new InvalidOperationException("The IDataCaptureDevice does not support raw capture to file");
            }

            // The exception text says raw capture to file cannot be guaranteed while the demuxer
            // is bypassed, so the transaction stops before anything is attached.
            if (dataCaptureDevice.ChannelConfiguration.BypassDemuxer)
            {
                throw new InvalidOperationException("The IDataCaptureDevice is bypassing the demuxer and raw capture to file cannot be guaranteed!");
            }

            // Overwrite, Create and Iterate all open with FileMode.Create, which truncates an
            // existing file; only Append keeps the existing content.
            var fileIOMode = ExportMode == ExportMode.Append ? FileMode.Append : FileMode.Create;
            
            var fileProcessor = new RawCaptureFileInterceptor(provider, ExportMode)
            {
                ExportPath = ExportPath,
                UseCompression = UseCompression,
                FileStreamParameters = new FileStreamParameters(fileIOMode, FileAccess.Write, FileShare.None)
            };

            // The interceptor is added before the capture starts so that no data is missed. When
            // Redirect is true, the data is consumed here and not passed on for further
            // processing. WaitOnRawCaptureToFile removes it later, or this method when the
            // session file or the capture start fails.
            baseController.AggregateProcessor.Add(fileProcessor, Tag, Redirect);

            try
            {
                // The session file is saved before the capture sequence starts, so a failed save
                // means the capture never runs and the catch below detaches the interceptor.
                DoExportSessionFile();

                // The sequence gets the same Tag the interceptor was added under.
                transactionRawCapture.SetScriptableProperties($"Tag={Tag}");

                TransactionManager.ExecuteTransaction(transactionRawCapture);

                // A failure recorded by the sequence is raised here, so a failed start also
                // reaches the catch and detaches the interceptor.
                transactionRawCapture.TryThrow();
            }
            catch
            {
                baseController.AggregateProcessor.Remove(fileProcessor);
                // Rethrown unchanged after cleanup, so the caller sees the original failure.
                throw;
            }
            
            var fileName = string.Empty;

            // The file name comes from the sequence result; the bool returned by TryGetResult is
            // not checked.
            transactionRawCapture.TryGetResult(out fileName);

            return fileName;
        }

        /// <summary>
        /// Saves the current session as a .cso file in the export directory under the export file's
        /// base name; for example, ExportPath C:\cap\run.bin gives C:\cap\run.cso. Create mode
        /// skips the save when that file already exists, Iterate asks the namer for new names until
        /// no file exists at the path, and Overwrite and Append use the path as is.
        /// </summary>
        private void DoExportSessionFile()
        {
            if (ExportSessionFile)
            {
                string sessionPath = Path.Combine(Path.GetDirectoryName(ExportPath), Path.ChangeExtension(Path.GetFileName(ExportPath), ".cso"));
                if (ExportMode == ExportMode.Create && File.Exists(sessionPath))
                {
                    return;
                }

                if (ExportMode == ExportMode.Iterate)
                {
                    while(File.Exists(sessionPath))
                    {
                        // The split cuts only at the literal .cso extension at the end of the path.
                        string[] split = Regex.Split(sessionPath, @"\.cso$");
                        string nextUnique = uniqueNamer.CheckAndRename(split[0]);
                        sessionPath = String.Join(string.Empty, new string[] { nextUnique, ".cso" });
                    }
                }
                // The save runs as its own transaction, created by the broker and executed through
                // the TransactionManager, and TryThrow passes its failure on to
                // DoInvokeForResult's catch.
                var transactionSaveAs = TransactionManager.TransactionBroker.Create<SaveSessionAsTransaction>();
                transactionSaveAs.FilePath = sessionPath;


                TransactionManager.ExecuteTransaction(transactionSaveAs);

                transactionSaveAs.TryThrow();
            }
        }
    }
}
