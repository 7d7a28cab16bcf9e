/*
 * Scriptable transaction that writes a text dump of the current eval system to FilePath through
 * EvalSystemStateDump. It requires an eval system to be loaded, reports a failed write as an
 * IOException, and afterwards checks that the file exists on disk.
 */
using System;
using System.IO;

using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control
{
    [Transaction(IsScriptable = true, ScriptedName = "CreateEvalSystemDump", UpdatesDevice = false, UpdatesHardware = false, HelpText = "Create a dump of the eval system to the specified file. Place file path in double quotes E.g (\"filepath\")")]
    public sealed class CreateEvalSystemDumpTransaction : Transaction
    {
        private IEvalSystemManager evalSystemManager;
        /// <summary>
        /// Starts as an empty string, and the setter rejects null, so this field is never null.
        /// </summary>
        private string filePath = string.Empty;

        public CreateEvalSystemDumpTransaction(IEvalSystemManager evalSystemManager)
        {
            ExceptionHelpers.AssertParameterNotNull(evalSystemManager, nameof(evalSystemManager));
            this.evalSystemManager = evalSystemManager;
        }

        [TransactionProperties(IsScriptable = true, HelpText = "Sets the dump file path")]
        public string FilePath
        {
            get
            {
                return this.filePath;
            }

            set
            {
                ExceptionHelpers.AssertParameterNotNull(value, nameof(value), "Session file path must not be null.");
                this.filePath = value;
            }
        }

        protected override void DoInvoke()
        {
            // Checked before the dump is built because EvalSystemStateDump refuses a null system.
            if (!this.evalSystemManager.HasSystem)
            {
                throw new InvalidOperationException("There is no eval system!");
            }

            var evalSystemDump = new EvalSystemStateDump(this.evalSystemManager.System);
            // The factory wraps a failure inside Dump in an IOException that carries the original
            // message and keeps the original as its inner exception.
            ExceptionExtensions.ThrowOnError<IOException>(() => { evalSystemDump.Dump(this.filePath); }, ex => new IOException($"Error occurred saving dump: {ex.Message}", ex));

            // A second check after the write, so a dump that left no file still fails the
            // transaction.
            if (!File.Exists(this.filePath))
            {
                throw new FileNotFoundException($"Failed to save dump to: {this.filePath}");
            }
        }
    }
}
