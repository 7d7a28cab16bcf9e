/*
 * Runs ACE macro scripts line by line inside the application process. Text and node inputs are
 * written to a temp file and passed to the Uri overload. That overload marks the runner as
 * executing, opens the file and hands the reader to the TextReader overload. The TextReader
 * overload runs the lines on the UI dispatcher, plays each one as a MacroCommand and writes
 * results or errors to output. A line addressing "@Subsystem.<board>" is rewritten to name the
 * subsystem holding a device called <board>; the matches are cached in genericSubsystemBoardPath
 * for the current run. Every request for out-of-process execution throws NotSupportedException.
 */
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Validation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace DortaTor.Csa.Evaluation.UI.Models
{
    /// <summary>
    /// Macro script runner for running .acem scripts.
    /// </summary>
    public class AceMacroScriptRunner : StandardScriptRunner
    {
        private readonly ObjectStore objectStore;

        private readonly MacroManager macroManager;

        /// <summary>
        /// Cache from board name to the name of the subsystem that holds that board;
        /// TryGetBoardSubsystem fills it and it is cleared at the end of the line loop.
        /// </summary>
        private StringKeyDictionary<string> genericSubsystemBoardPath = new StringKeyDictionary<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AceMacroScriptRunner"/> class.
        /// </summary>
        /// <param name="objectStore"><see cref="ObjectStore"/> instance.</param>
        /// <param name="macroManager">The <see cref="MacroManager"/>.</param>
        public AceMacroScriptRunner(ObjectStore objectStore, MacroManager macroManager)
        {
            objectStore.AssertNotNull(nameof(objectStore));
            this.objectStore = objectStore;
            this.macroManager = macroManager;
            ScriptLanguage = "ACE Macro";
            this.ScriptTypeId = "ACE Macro";
            this.FileFilter = Dialogs.FilterEntries.Macro;
        }

        /// <inheritdoc/>
        public override bool CanExecuteInProcess { get; } = true;

        /// <inheritdoc/>
        public override bool CanExecuteOutOfProcess => false;

        /// <inheritdoc/>
        public override object Execute(string expression, TextWriter output = null, string[] libraryPaths = null, bool inProcess = false)
        {
            expression.AssertNotNullOrEmpty(nameof(expression));
            if (inProcess == false)
            {
                throw new NotSupportedException("This IScriptRunner does not support Out-of-Process execution!");
            }

            // The text goes through a temp file so that the Uri overload can handle status
            // tracking; the finally block deletes the file whether the run succeeds or throws.
            var file = this.CopyScriptToTemp(new StringReader(expression));
            try
            {
                return this.Execute(new Uri(file), output, libraryPaths, true);
            }
            finally
            {
                FileSystem.DeleteFile(file, ExceptionAction.LogAndContinue);
            }
        }

        /// <inheritdoc/>
        public override object Execute(TextReader script, TextWriter output = null, string[] libraryPaths = null, bool inProcess = false)
        {
            if (inProcess == false)
            {
                throw new NotSupportedException("This IScriptRunner does not support Out-of-Process execution!");
            }

            // Each command is played with the previous line's command; it is set in a finally
            // block, so a line that failed still becomes the previous one.
            MacroCommand lastCommand = null;
            try
            {
                // Dispatcher.Invoke runs the whole loop synchronously on the UI thread, so the
                // caller is blocked until every line has run.
                Application.Current.Dispatcher.Invoke(() =>
                    {
                        string line;
                        // Counts every physical line, including blank, comment and skipped ones,
                        // so the reported line numbers match the file.
                        var lineCount = 0;
                        while ((line = script.ReadLine()) != null)
                        {
                            lineCount++;

                            // Markers are matched and removed case-insensitively, so "[SKIP]" is
                            // detected and taken out of the command text.
                            var skip = line.IndexOf("[skip]", StringComparison.OrdinalIgnoreCase) >= 0;
                            var breakpoint = line.IndexOf("[break]", StringComparison.OrdinalIgnoreCase) >= 0;
                            // Markers may appear anywhere, e.g. "[Skip] @B1.R:Read [break]"
                            // becomes "@B1.R:Read" with both flags set.
                            var commandLine = Regex.Replace(line, @"\[skip\]|\[break\]", string.Empty, RegexOptions.IgnoreCase).Trim();

                            // Blank lines and lines starting with "#" or "--" are ignored; they
                            // still add to lineCount.
                            if (string.IsNullOrEmpty(commandLine) || commandLine.StartsWithOrdinal("#") || commandLine.StartsWithOrdinal("--"))
                            {
                                continue;
                            }

                            // Handling Generic subsystem from macro file
                            if (!skip && this.CheckIfGenericSubsystem(commandLine, out var boardName))
                            {
                                // Earlier checks guarantee the key exists, but its value is empty
                                // when the matched subsystem has no name; break then stops the
                                // whole script without writing any message.
                                if (string.IsNullOrEmpty(this.genericSubsystemBoardPath[boardName]))
                                {
                                    // Unable to find matching subsystem from the board.
                                    break;
                                }

                                // With Board1 mapped to "SubA", "@Subsystem.Board1.Reg:Read"
                                // becomes "@SubA.Board1.Reg:Read"; every occurrence in the line is
                                // replaced.
                                commandLine = commandLine.Replace("@Subsystem.", "@" + this.genericSubsystemBoardPath[boardName] + ".");
                            }

                            var macroCommand = new MacroCommand(commandLine)
                                {
                                    Skip = skip,
                                    Breakpoint = breakpoint,
                                };

                            try
                            {
                                this.macroManager.PlayMacroCommand(null, macroCommand, lastCommand, false);

                                // do not check-for errors if command was skipped
                                var transaction = skip ? null : macroCommand.Transaction;
                                // Only commands whose transaction yields a result produce output;
                                // other lines just log success.
                                if (transaction != null && transaction.TryGetResult(out object result))
                                {
                                    switch (result)
                                    {
                                        // Strings are matched before IEnumerable so they print
                                        // whole and are not split into characters.
                                        case string stringResult:
                                            {
                                                output?.WriteLine($"Line {lineCount} : {result}");
                                                break;
                                            }

                                        case IEnumerable enumerableResult:
                                            {
                                                // Every item is followed by ", ", the last one
                                                // included, so [1, 2] prints "1, 2, " and an empty
                                                // sequence prints nothing after the colon.
                                                var builder = new StringBuilder(string.Empty);
                                                foreach (var listItem in enumerableResult)
                                                {
                                                    builder.Append(listItem);
                                                    builder.Append(", ");
                                                }

                                                output?.WriteLine($"Line {lineCount} : {builder}");
                                                break;
                                            }

                                        case ValidationResult validationResult:
                                            {
                                                // Validation results with no message type or an
                                                // empty message are not printed.
                                                if (validationResult.MessageType != Validation.ValidationMessageType.None && !string.IsNullOrEmpty(validationResult.Message))
                                                {
                                                    output?.WriteLine($"Line {lineCount} : Message Type = {validationResult.MessageType}, Message Code = {validationResult.MessageCode}, Message = {validationResult.Message}");
                                                }

                                                break;
                                            }

                                        default:
                                            {
                                                // Memory-map transactions returning BigInteger are
                                                // printed in hexadecimal, e.g. 16 prints as "10";
                                                // every other result uses its default text.
                                                output?.WriteLine(transaction is MemoryMapTransactionResultBase<BigInteger> ? $"Line {lineCount} : {result:X}" : $"Line {lineCount} : {result}");
                                                break;
                                            }
                                    }
                                }

                                TraceLogger.WriteLine($"Executed Successfully line {lineCount}: {commandLine}");
                            }
                            catch (Exception ex)
                            {
                                // A failing line is reported and the loop moves on to the next
                                // line; newlines are flattened so each error fits on one output
                                // line.
                                output?.WriteLine($"Error executing line {lineCount}'{commandLine}'. {ex.RootExceptionMessage().Replace(Environment.NewLine, " ")}");
                            }
                            finally
                            {
                                lastCommand = macroCommand;
                            }
                        }

                        // Clearing the cache forces boards to be looked up again in the object
                        // store on the next run.
                        this.genericSubsystemBoardPath.Clear();
                    });
                // The return value is 1 whether or not individual lines failed.
                return 1;
            }
            catch (Exception e)
            {
                // Exceptions that escape the dispatcher call are reported to output instead of
                // being rethrown.
                output?.WriteLine("An error occurred executing script: " + e.Message);
            }

            return 1;
        }

        /// <inheritdoc/>
        public override object Execute(Uri filePath, TextWriter output = null, string[] libraryPaths = null, bool inProcess = false)
        {
            filePath.AssertNotNull(nameof(filePath));
            if (inProcess == false)
            {
                throw new NotSupportedException("AceMacroScriptRunner does not support Out-of-Process execution!");
            }

            // Refuses to start while another run through this overload is still executing.
            if (!this.TryUpdateStatus(ScriptRunnerStatus.Executing))
            {
                throw new InvalidOperationException("A script is already executing!");
            }

            var successful = false;
            try
            {
                using (var sr = new StreamReader(filePath.LocalPath))
                {
                    var result = this.Execute(sr, output, libraryPaths, true);
                    successful = true;
                    // successful is set only after the reader overload returns, so an exception
                    // leaves it false for the finally block.
                    return result;
                }
            }
            finally
            {
                // successful is set only when the run returns, otherwise status returns to Idle here.
                this.Status = successful ? ScriptRunnerStatus.Finished : ScriptRunnerStatus.Idle;
            }
        }

        /// <inheritdoc/>
        public override object Execute(IScriptNode scriptNode, TextWriter output = null)
        {
            scriptNode.AssertNotNull(nameof(scriptNode));
            if (!scriptNode.InProcess)
            {
                throw new NotSupportedException("AceMacroScriptRunner does not support Out-of-Process execution!");
            }

            // Without an explicit writer, output goes to the node's own log writer.
            if (output == null)
            {
                output = scriptNode.GetLogWriter();
            }

            // An unsaved or edited node is dumped to a temp file with the default extension;
            // otherwise its saved file is run directly.
            if (scriptNode.FilePath == null || scriptNode.IsModified)
            {
                // Excute from scriptNode as the code may have changed after open
                var tempFileName = Path.Combine(ApplicationDataPathSettings.TempDataFolder, Path.GetRandomFileName());
                tempFileName = this.ApplyDefaultExtension(tempFileName);
                using (var sw = new StreamWriter(tempFileName))
                {
                    scriptNode.ReadScriptTo(sw);
                }

                try
                {
                    return this.Execute(new Uri(tempFileName), output, scriptNode.LibraryPaths, scriptNode.InProcess);
                }
                finally
                {
                    FileSystem.DeleteFile(tempFileName, ExceptionAction.LogAndContinue);
                }
            }

            return this.Execute(scriptNode.FilePath, output, scriptNode.LibraryPaths, scriptNode.InProcess);
        }

        private bool CheckIfGenericSubsystem(string commandLine, out string boardName)
        {
            boardName = string.Empty;
            if (this.TryGetContextAwarePath(commandLine, out string path))
            {
                var lsitpath = path.Split('.');
                if (lsitpath.Length > 1 && lsitpath[0].EqualsOrdinal("Subsystem"))
                {
                    // The path has a segment after "Subsystem"; a bare "@Subsystem:" is not
                    // treated as generic.
                    boardName = lsitpath[1];
                    // Checking the cache first means the store is searched once per board per run.
                    return this.genericSubsystemBoardPath.ContainsKey(boardName) || this.TryGetBoardSubsystem(boardName);
                }
            }

            return false;
        }

        private bool TryGetContextAwarePath(string commandLine, out string contextPath)
        {
            contextPath = string.Empty;
            commandLine = commandLine.TrimStart('>', ' ');
            // "Root::System" is removed before the colon search so that its double colon is not
            // taken as the path end.
            commandLine = commandLine.Replace(@"Root::System", string.Empty).TrimStart('.');
            var index = commandLine.IndexOf(':');
            // index > 1 requires at least one character between "@" and ":", so "@:" is rejected.
            var found = commandLine.StartsWith("@", StringComparison.InvariantCultureIgnoreCase) && index > 1;
            if (found)
            {
                contextPath = commandLine.Substring(1, index - 1);
            }

            return found;
        }

        private bool TryGetBoardSubsystem(string boardName)
        {
            // Looks only in the first EvalSystem under the root and keeps the subsystems with a
            // direct child device whose name matches exactly; a missing system or no match gives
            // an empty list.
            var list = this.objectStore.RootNode.Children.OfType<EvalSystem>().FirstOrDefault()?.Children.OfType<EvalSubsystem>().Where(subsystem => subsystem.Children.OfType<Devices.Interfaces.IDevice>().Any(d => d.Name.EqualsOrdinal(boardName)))?.ToList() ?? new List<EvalSubsystem>();
            if (!list.Any())
            {
                return false;
            }

            // When several subsystems match, the first one's name is cached.
            this.genericSubsystemBoardPath.Add(boardName, list.FirstOrDefault()?.Name);
            return true;
        }
    }
}
