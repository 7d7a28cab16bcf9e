/*
 * Records transactions into an in-memory macro while recording is on, then turns that macro into a
 * new script document. StartRecording creates the macro once and subscribes RecordTransaction to
 * the transaction manager's TransactionStarting event. Each qualifying transaction becomes a
 * MacroCommand that DoAddRecordedCommand places in the macro, always on the dispatcher thread.
 * StopRecording unsubscribes, saves the macro to a temp file through the macro manager, reads the
 * lines back and opens them as a new script through two transactions, then deletes the file and
 * clears the macro.
 */
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Scripting.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using DortaTor.Csa.Transactions;
using ApplicationDataPathSettings = DortaTor.Csa.ApplicationDataPathSettings;

namespace DortaTor.Csa.Evaluation.UI.Models
{
    /// <summary>
    /// Ace Macro recorder for scripting
    /// </summary>
    public class AceMacroScriptRecorder : ScriptRecorderBase
    {
        #region fields

        private readonly MacroManager macroManager;
        private readonly TransactionManager transactionManager;
        private Macro currentMacro;
        /// <summary>
        /// Target that RecordTransaction writes into: currentMacro when IsRecording is set true,
        /// null when it is set false, so a pause stops additions without discarding currentMacro.
        /// </summary>
        private Macro recordToMacro;
        private bool isRecording;
        /// <summary>
        /// Transactions with a deeper Level are ignored, and those at exactly this level are not
        /// expanded; int.MaxValue, never reassigned in this class, means no depth limit.
        /// </summary>
        private int recordDepth = int.MaxValue;

        #endregion

        #region constructor

        /// <summary>
        /// Initializes new instance of <see cref="AceMacroScriptRecorder"/>
        /// </summary>
        /// <param name="macroManager"></param>
        /// <param name="transactionManager"></param>
        public AceMacroScriptRecorder(MacroManager macroManager, TransactionManager transactionManager)
        {
            this.macroManager = macroManager;
            this.transactionManager = transactionManager;
            // Starts true, but recordToMacro stays null until StartRecording goes through the
            // IsRecording setter, so nothing is recorded before then.
            this.isRecording = true;

            ScriptLanguage = "ACE Macro";
            ScriptTypeId = "ACE Macro";
            FileFilter = FilterEntries.AllMacros;
        }

        #endregion

        /// <summary>
        /// Determines if the recorder is recording or not.
        /// </summary>
        public override bool IsRecording
        {
            get => isRecording;

            set
            {
                isRecording = value;
                // Resuming reattaches the same currentMacro, so commands recorded before a pause
                // are kept.
                recordToMacro = isRecording ? currentMacro : null;
            }
        }

        protected Macro RecordToMacro
        {
            get => recordToMacro;

            set => recordToMacro = value;
        }

        /// <summary>
        /// Start recording a new <see cref="Macro"/> for ace.
        /// </summary>
        public override void StartRecording()
        {
            // Only the first start after a stop creates a macro and subscribes; calling again
            // while a macro exists just resumes, which also keeps the handler from being attached
            // twice.
            if (currentMacro == null)
            {
                // Picks a name suffix from existing macros with the default prefix: with none the
                // name is "Untitled Macro", with two matches it becomes "Untitled Macro_2".
                var sameNameRecorders = macroManager.Macros.Count(m => m.Name.StartsWith("Untitled Macro"));

                currentMacro = new Macro
                {
                    Name = "Untitled Macro" + (sameNameRecorders == 0 ? string.Empty : ("_" + sameNameRecorders))
                };

                transactionManager.TransactionStarting += RecordTransaction;
            }

            IsRecording = true;
        }

        /// <summary>
        /// Stop recording the current <see cref="Macro"/>.
        /// </summary>
        public override void StopRecording()
        {
            // Setting this first nulls recordToMacro, so adds already queued on the dispatcher see
            // the mismatch and drop their command.
            IsRecording = false;

            transactionManager.TransactionStarting -= RecordTransaction;

            // The macro manager saves to a file, so a randomly named temp file carries the script
            // text back for reading.
            var tempPath = Path.Combine(ApplicationDataPathSettings.TempDataFolder, Path.GetRandomFileName());

            // doesn't look at application setting so we HAVE to add this here
            tempPath = ApplyDefaultExtension(tempPath);
            try
            {
                // A false result skips opening the script; the finally block still deletes the
                // file and clears currentMacro.
                if (!macroManager.SaveMacro(currentMacro, tempPath))
                {
                    return;
                }

                var lines = File.ReadLines(tempPath).ToList();

                OpenNewScriptWithContent(lines);
            }
            catch (Exception ex)
            {
                // Failures while saving, reading or opening are reported to the validation
                // messages if set and logged, not rethrown.
                ValidationMessage?.AddError(this, "Script Recorder", ValidationMessageCode.Failed, "Error occurred recording macro script, see AppTrace for more details: " + ex.Message);
                TraceLogger.WriteLine($@"Error Reading Macro: {ex}");
            }
            finally
            {
                FileSystem.DeleteFile(tempPath, ExceptionAction.LogAndContinue);

                // Clearing the macro makes the next StartRecording build a new one and subscribe
                // again.
                currentMacro = null;
            }
        }

        /// <summary>
        /// Add a new Macro command. Overrides can replace how records are handled.
        /// </summary>
        /// <param name="toRecord"></param>
        protected virtual void DoAddRecordedCommand(MacroCommand toRecord)
        {
            if (toRecord.Level == 0)
            {
                recordToMacro.MacroCommands.Add(toRecord);
            }
            else
            {
                // A nested command goes right after the last command already recorded from the
                // same thread, keeping it beside that thread's earlier commands when threads
                // interleave.
                var lastRootLevel = recordToMacro.MacroCommands.LastOrDefault(mc => mc.OriginalThreadId == toRecord.OriginalThreadId);
                var lastRootLevelIndex = lastRootLevel != null ? recordToMacro.MacroCommands.IndexOf(lastRootLevel) + 1 : -1;

                // No match gives -1 and a match at the end gives Count; both fall back to Add.
                // Example: threads [A, B, A, B] and a nested A command: the last A is at 2, so it
                // is inserted at 3, before the final B.
                if (lastRootLevelIndex >= 0 && lastRootLevelIndex < recordToMacro.MacroCommands.Count)
                {
                    // Inserting at lastRootLevelIndex puts it directly after the matched command.
                    recordToMacro.MacroCommands.Insert(lastRootLevelIndex, toRecord);
                }
                else
                {
                    recordToMacro.MacroCommands.Add(toRecord);
                }
            }
        }

        /// <summary>
        /// Record transaction
        /// </summary>
        private void RecordTransaction(object sender, TransactionEventArgs args)
        {
            // Ignored when there is no target, recording is off, the transaction is deeper than
            // recordDepth or it is marked silent.
            if (recordToMacro == null || !IsRecording || args.Level > recordDepth || args.IsSilent) return;

            args.Transaction.Expand = args.Level < recordDepth;
 
            // create a macro command
            var toRecord = new MacroCommand(args.Transaction, args.ThreadId, args.Level);

            // A skipped command whose target is neither the root nor attached to a parent is
            // dropped.
            if (toRecord.Skip && toRecord.TargetContext != null)
            {
                if (!toRecord.TargetContext.IsRootNode() && toRecord.TargetContext.Parent == null)
                {
                    return;
                }
            }

            // Events raised off the UI thread are queued to the dispatcher, so every change this
            // handler makes to the command list happens on the dispatcher thread.
            if (System.Windows.Application.Current.Dispatcher.Thread.ManagedThreadId != System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                // Captures the target so a queued add is discarded if, by the time it runs, the
                // target is null or a different macro.
                var targetMacro = recordToMacro;
                Action<MacroCommand> action = (t) =>
                {
                    if (recordToMacro != null && recordToMacro == targetMacro)
                    {
                        DoAddRecordedCommand(toRecord);
                    }
                };
                System.Windows.Application.Current.Dispatcher.BeginInvoke(action, toRecord);
            }
            else
            {
                DoAddRecordedCommand(toRecord);
            }
        }

        /// <summary>
        /// Open a new script with the given content.
        /// </summary>
        /// <param name="content"></param>
        private void OpenNewScriptWithContent(IEnumerable<string> content)
        {
            // Creates an empty ACE Macro script and returns its path; a failure is wrapped in an
            // InvalidOperationException with this message.
            var resultPath = ExceptionExtensions.ThrowOnError(() =>
                {
                    var openScriptTransaction = TransactionManager.TransactionBroker.Create<OpenScriptTransaction>();

                    openScriptTransaction.AsNew = true;
                    openScriptTransaction.ScriptTypeId = "ACE Macro";
                    openScriptTransaction.Encoding = "UTF8";

                    TransactionManager.ExecuteTransaction(openScriptTransaction);
                    openScriptTransaction.TryThrow();
                    return openScriptTransaction.Result;
                },
                ex => new InvalidOperationException("Error Opening New Script", ex));

            ExceptionExtensions.ThrowOnError(() =>
                {
                    var navigateTransaction = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();

                    navigateTransaction.Path = resultPath;

                    // The lines are pushed into the script node before navigation executes; if the
                    // context is not a ScriptNode the content is not applied.
                    var scriptModel = navigateTransaction.Context as ScriptNode;

                    scriptModel?.UpdateScriptLines(content);

                    TransactionManager.ExecuteTransaction(navigateTransaction);
                    navigateTransaction.TryThrow();
                    return true;
                },
                ex => new InvalidOperationException("Error Opening Recorded Script", ex));
        }
    }
}
