/*
 * Waits for a raw capture to file that was started under the same Tag, as a scriptable transaction
 * on a data capture device. It runs the device's WaitOnRawCaptureToFile sequence with Tag,
 * WaitTimeout and Blocking. When the sequence ends with an exception or a true result, it detaches
 * one RawCaptureFileInterceptor from the controller's aggregate processor and then rethrows any
 * error. A false result without an exception leaves the interceptor attached, so the wait can be
 * run again later.
 */
using System.ComponentModel;
using System.Linq;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    [Transaction(IsScriptable = true, ScriptedName = "WaitOnRawCaptureToFile", UpdatesHardware = true, UpdatesDevice = true, UpdatesSoftware = true,
        HelpText = "Wait for a capture to file to complete and cleanup.")]
    public class WaitOnRawCaptureToFileTransaction : Transaction<bool>, IContextAware
    {
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "1000", HelpText = "The length of time to wait for the capture to complete.")]
        public int WaitTimeout { get; set; } = 1000;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, DefaultValue = "untagged", HelpText = "This tag is used identify the capture to wait for.")]
        public string Tag { get; set; } = "untagged";

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "Block on the UI thread", DefaultValue = "true")]
        public bool Blocking { get; set; } = true;

        /// <summary>
        /// Selects which interceptor to detach; an empty value matches the first interceptor found,
        /// whatever its path.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, HelpText = "The file path data was captured to", DefaultValue = "")]
        public string ExportPath { get; set; } = string.Empty;

        public IObjectNode Context { get; set; }

        /// <summary>
        /// Empty, like DoUnlock, because this transaction takes no lock.
        /// </summary>
        protected override void DoLock(int milliTimeout)
        {
            
        }

        protected override void DoUnlock() {}

        protected override bool DoInvokeForResult()
        {
            var dataCaptureDevice = Context as IDataCaptureDevice;

            if (dataCaptureDevice == null)
            {
                throw new System.InvalidOperationException("The Context must be a IDataCaptureDevice");
            }

            DeviceSequenceTransaction transactionWaitOnRawCapture;

            if (!dataCaptureDevice.Sequences.TryGetSequence(DeviceSequenceId.WaitOnRawCaptureToFile, out transactionWaitOnRawCapture))
            {
                throw new System.InvalidOperationException($"The Context {Context.Name} must support {DeviceSequenceId.RawCaptureToFile} in order to capture to file!");
            }

            var baseController = dataCaptureDevice.CaptureController as DataCaptureControllerBase;

            if (baseController == null)
            {
                throw new System.InvalidOperationException("The IDataCaptureDevice does not support raw capture to file");
            }

            // All three values go to the sequence as one comma-separated scriptable property
            // string.
            transactionWaitOnRawCapture.SetScriptableProperties($"Tag={Tag}, WaitTimeout={WaitTimeout}, Blocking={Blocking}");

            TransactionManager.ExecuteTransaction(transactionWaitOnRawCapture);
            
            // Starts as false; cleanup happens only on a recorded exception or a true result.
            var results = false;

            if (transactionWaitOnRawCapture.HasException || (transactionWaitOnRawCapture.TryGetResult(out results) && results))
            {
                CleanUp(baseController);
                // Cleanup runs before TryThrow, so a failed capture does not leave its interceptor
                // attached while the exception propagates.
                transactionWaitOnRawCapture.TryThrow();
            }

            return results;
        }

        /// <summary>
        /// Removes at most one interceptor per call: the first one whose ExportPath matches
        /// case-insensitively, or simply the first one when ExportPath is empty. Tag plays no part
        /// in the match.
        /// </summary>
        private void CleanUp(DataCaptureControllerBase captureController)
        {
            // clean up the file processor on the aggregate.
            var fileProcessor = captureController.AggregateProcessor.Processors.OfType<RawCaptureFileInterceptor>().FirstOrDefault(fp => string.IsNullOrEmpty(ExportPath)|| fp.ExportPath.EqualsIgnoreCase(ExportPath));
            if (fileProcessor != null)
            {
                captureController.AggregateProcessor.Remove(fileProcessor);
            }
        }
    }
}
