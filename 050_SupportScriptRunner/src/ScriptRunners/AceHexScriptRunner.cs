using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Transactions;
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text.RegularExpressions;

namespace Support.ScriptRunner.ScriptRunners
{
    /// <summary>
    /// A class to run scripts of type ACE hex
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Scripting.StandardScriptRunner" />
    public class AceHexScriptRunner : StandardScriptRunner
    {
        // The object store instance to be used when attempting to execute the script
        private readonly ObjectStore objectStore;

        // The written regex pattern to use on lines from the script
        private readonly Regex aceHexCommandPattern = new Regex(@"(.*(?=\s(?=W|R)))\s((?<=\s)W|R)(.*)");

        // Set when the last script read produced an exception or a command error
        private Boolean executionErrorOccurred;

        /// <summary>
        /// Gets a value indicating whether this instance can execute script locally (in process)
        /// </summary>
        public override bool CanExecuteInProcess { get; } = true;

        /// <summary>
        /// Initializes a new instance of the AceHexScriptRunner class.
        /// </summary>
        /// <param name="objectStore">The object store instance to be used when attempting to execute the script</param>
        public AceHexScriptRunner(ObjectStore objectStore)
        {
            // Checked here because every register command resolves its context path through this
            // store.
            objectStore.AssertNotNull(nameof(objectStore));
            this.objectStore = objectStore;

            // The language and the type ID must match the ScriptTypeId that callers pass, for
            // example "ACE Hex" from CreateNewScriptBase.
            this.ScriptLanguage = "ACE Hex";
            this.ScriptTypeId = "ACE Hex";
            this.FileFilter = FilterEntry.Create("ACE Hex", ".acehex");
        }

        /// <summary>
        /// Gets a boolean value indicating if the script runner can be executed out of process
        /// </summary>
        public override bool CanExecuteOutOfProcess { get; }

        /// <summary>
        /// Executes the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="output">The TextWriter where output should be written.</param>
        /// <param name="libraryPaths">Additional script library paths to be added to execution context (may be null or empty)</param>
        /// <param name="inProcess">When true script executes in process, otherwise out of process</param>
        /// <exception cref="System.NotSupportedException">Thrown when calling Execute in Out-of-Process mode</exception>
        /// <returns>Result of the execution as a raw <see cref="System.Object"/>. The actual type is dependent on the script language.</returns>
        public override Object Execute(String expression, TextWriter output = null, String[] libraryPaths = null, Boolean inProcess = false)
        {
            // An empty expression is rejected before any temp file is written.
            expression.AssertNotNullOrEmpty(nameof(expression));

            // Only in-process execution is supported, matching CanExecuteInProcess being true and
            // CanExecuteOutOfProcess staying false.
            if(!inProcess)
            {
                throw new NotSupportedException("This IScriptRunner does not support Out-of-Process execution!");
            }

            // Copy everything to a temp file and execute it as a file
            String filePath = this.CopyScriptToTemp(new StringReader(expression));
            // The temp file is deleted in the finally block, so it is removed even when execution
            // throws.
            try
            {
                // Call the real, IScriptRunner interface compatible method
                return this.Execute(new Uri(filePath), output, libraryPaths, true);
            }
            finally
            {
                // Cleanup temp file
                FileSystem.DeleteFile(filePath);
            }
        }

        /// <summary>
        /// Executes the specified script.
        /// </summary>
        /// <param name="script">TextReader containing the script to execute</param>
        /// <param name="output">The TextWriter where output should be written.</param>
        /// <param name="libraryPaths">Additional script library paths to be added to execution context (may be null or empty)</param>
        /// <param name="inProcess">When true script executes in process, otherwise out of process</param>
        /// <exception cref="System.NotSupportedException">Thrown when calling Execute in Out-of-Process mode</exception>
        /// <returns>Result of the execution as a raw <see cref="System.Object"/>. The actual type is dependent on the script language.</returns>
        public override Object Execute(TextReader script, TextWriter output = null, String[] libraryPaths = null, Boolean inProcess = false)
        {
            if(!inProcess)
            {
                throw new NotSupportedException("This IScriptRunner does not support Out-of-Process execution!");
            }

            try
            {
                // Look at the least of commands in the script
                String commandString;
                // Lines are processed one at a time, in file order. Each register read or write
                // completes before the next line is read.
                while((commandString = script.ReadLine()) != null)
                {
                    // Only leading whitespace is removed, so indented comments and blank lines are
                    // still skipped. Lines starting with "#" are comments.
                    String trimmedCommand = commandString.TrimStart();
                    if(!String.IsNullOrEmpty(trimmedCommand) && !trimmedCommand.StartsWithOrdinal("#"))
                    {
                        // Parse and handle the AceHex style command
                        this.ParseAceHexCommandString(trimmedCommand, out String commandOutput);
                        if(commandOutput.StartsWithOrdinal("ERROR"))
                        {
                            this.executionErrorOccurred = true;
                        }

                        // Write whatever output we produced
                        if(!String.IsNullOrEmpty(commandOutput))
                        {
                            // The output writer may be null, in which case results are silently
                            // discarded.
                            output?.WriteLine(commandOutput);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // Write the error to the terminal
                this.executionErrorOccurred = true;
                output?.WriteLine("An error occurred executing script: " + e.RootExceptionMessage().Replace(Environment.NewLine, " "));
            }
            catch
            {
                throw;
            }

            // Return DONE as it should be used instead of the exit status.
            return 1;
        }

        /// <summary>
        /// Executes the script at the specified file path.
        /// </summary>
        /// <param name="filePath">A path relative to the script library root.</param>
        /// <param name="output">The TextWriter where output should be written.</param>
        /// <param name="libraryPaths">Additional script library paths to be added to execution context (may be null or empty)</param>
        /// <param name="inProcess">When true script executes in process, otherwise out of process</param>
        /// <exception cref="System.NotSupportedException">Thrown when calling Execute in Out-of-Process mode</exception>
        /// <exception cref="System.InvalidOperationException">Thrown if script is already executing</exception>
        /// <returns>Result of the execution as a raw <see cref="System.Object"/>. The actual type is dependent on the script language.</returns>
        public override Object Execute(Uri filePath, TextWriter output = null, String[] libraryPaths = null, Boolean inProcess = false)
        {
            filePath.AssertNotNull(nameof(filePath));

            if(!inProcess)
            {
                throw new NotSupportedException("AceHexScriptRunner does not support Out-of-Process execution!");
            }

            // Only one script may execute at a time. A second call while Executing fails here,
            // before the file is opened.
            if(!this.TryUpdateStatus(ScriptRunnerStatus.Executing))
            {
                throw new InvalidOperationException("A script is already executing!");
            }

            // Prepare for results
            Boolean encounteredError = false;

            try
            {
                // The memory mapper will require a context to be established, which is the ObjectNode provided through the script.

                // Read in script file, command line by command line.
                using(StreamReader readStream = new StreamReader(filePath.LocalPath))
                {
                    // The call that reads the stream reports its own errors to output and does not
                    // rethrow them. Its return value is passed straight back to the caller.
                    this.executionErrorOccurred = false;
                    Object result = this.Execute(readStream, output, libraryPaths, true);
                    encounteredError = this.executionErrorOccurred;
                    return result;
                }
            }
            catch
            {
                encounteredError = true;
                throw;
            }
            finally
            {
                // We're done, so update status
                this.Status = encounteredError ? ScriptRunnerStatus.Failed : ScriptRunnerStatus.Succeded;
            }
        }

        /// <summary>
        /// Executes the supplied <see cref="IScriptNode"/>."/>.
        /// </summary>
        /// <param name="scriptNode">The <see cref="IScriptNode"/> to execute</param>
        /// <param name="output">The TextWriter where output should be written.</param>
        /// <exception cref="NotSupportedException">Thrown when has InProcess property is false</exception>
        /// <returns>Result of the execution as a raw <see cref="Object"/>. The actual type is dependent on the script language.</returns>
        public override Object Execute(IScriptNode scriptNode, TextWriter output = null)
        {
            scriptNode.AssertNotNull(nameof(scriptNode));

            if(!scriptNode.InProcess)
            {
                throw new NotSupportedException("AceHexScriptRunner does not support Out-of-Process execution!");
            }

            // If they didn't provide an output stream, then get the ScriptNode's
            if(output == null)
            {
                // With no writer supplied, results go to the script node's own log.
                output = scriptNode.GetLogWriter();
            }

            // If it's either an unsaved script or if the script has been modified
            if(scriptNode.FilePath == null || scriptNode.IsModified)
            {
                // Copy the scriptNode contents to a temporary file on disk
                String path = Path.Combine(ApplicationDataPathSettings.TempDataFolder, Path.GetRandomFileName());

                // Update the extension of the temp file to match our current SR
                path = this.ApplyDefaultExtension(path);

                // An unsaved or modified script is written to a temp file first, so the run sees
                // the editor contents rather than the stale file on disk.
                using(StreamWriter sw = new StreamWriter(path))
                {
                    scriptNode.ReadScriptTo(sw);
                }

                // Call the real file based IScriptRunner interface method
                try
                {
                    // The temp file is deleted in the finally block whether execution succeeds or
                    // throws.
                    return this.Execute(new Uri(path), output, scriptNode.LibraryPaths, scriptNode.InProcess);
                }
                finally
                {
                    // Delete temp file
                    FileSystem.DeleteFile(path);
                }
            }
            else
            {
                // Call the real file based IScriptRunner interface method
                return this.Execute(scriptNode.FilePath, output, scriptNode.LibraryPaths, scriptNode.InProcess);
            }
        }

        /// <summary>
        /// Asserts the script engine path exists and is valid
        /// </summary>
        /// <remarks>
        /// The Script Runner Host (<see cref="ScriptRunnerHost"/>) calls this method before performing any execution in the Script Runner 
        /// </remarks>
        /// <exception cref="InvalidOperationException">Thrown when ScriptEnginePath is NullOrEmpty, or doesn't exist on disk</exception>
        protected override void AssertScriptEnginePath()
        {
            // We don't have a script engine, so do nothing
        }

        // Parse the AceHex command string into something CSA can understand
        private void ParseAceHexCommandString(String commandString, out String commandOutput)
        {
            // Start from empty output so that a skipped or empty command writes nothing.
            commandOutput = String.Empty;

            if(String.IsNullOrEmpty(commandString))
            {
                return;
            }
            else if(!this.aceHexCommandPattern.IsMatch(commandString))
            {
                // A line that does not match produces an error message and does not stop the
                // script; later lines still run.
                commandOutput = "ERROR: Command " + commandString + " is not in the ACE Hex format and could not be parsed. Command exited without completing!";
                return;
            }

            //Parse the Context as the first half of the command string.
            Match commandStringMatch = this.aceHexCommandPattern.Match(commandString);
            // Group 1 is the context path. Because the pattern is greedy, the line splits at the
            // last whitespace followed by W or R. Example: "Dev.Ctx W 10 FF" gives group 1
            // "Dev.Ctx", group 2 "W" and group 3 " 10 FF".
            String contextPath = commandStringMatch.Groups[1].Value;

            // Try and find the Context object
            if(this.objectStore.TryGetObject(contextPath, out IObjectNode contextPathObject))
            {
                // Call to actually execute the AceHex command
                commandOutput = this.RunAceHexCommand(contextPathObject, commandStringMatch);
            }
            else
            {
                // An unknown context path is reported for this line only, and the script continues
                // with the next line.
                commandOutput = "ERROR: ACE Hex file requires a valid context to be resolved in order to execute. " +
                                "Check the supplied context path exists and is correct then re-run script.";
            }
        }

        // Executes an AceHex command. 'commandStringMatch' is the Regex result object containing the command as matched to isolate the three components of an AceHex command
        // Returns a detailed string suitable to return back to the user for written output or display purposes.
        private String RunAceHexCommand(IObjectNode context, Match commandStringMatch)
        {
            // Group 2 can only be "W" or "R", so anything that is not "R" is a write.
            if(commandStringMatch.Groups[2].Value.EqualsOrdinal("R"))      // commandComponent2 is the R/W. string compare
            {
                return this.RunAceHexReadCommand(context, commandStringMatch);
            }
            else
            {
                return this.RunAceHexWriteCommand(context, commandStringMatch);
            }
        }

        // Run a write AceHex command
        // Returns a detailed string of the outcome of the command execution
        private String RunAceHexWriteCommand(IObjectNode context, Match commandStringMatch)
        {
            // Setup
            Int32 intAddress = 0;
            Int32 intWriteData = 0;
            // The transaction is created outside the lambda, and the parsed values are captured in
            // locals, so the success message can report them.
            var writeRegisterTransaction = TransactionManager.TransactionBroker.Create<WriteRegisterTransaction>();

            // Common command error used by several attempts to execute.
            String commonCommandExecutionErrorMsg = "ERROR: Could not execute write command: " + commandStringMatch.Value + "" +
                            "\nCheck command syntax is correct and re-run script!\nSee AppTrace for more details.";

            // Attempt to execute
            if(!ExceptionExtensions.TryExecute(new Action(() =>
            {
                // Work out the write command components
                String cleanCommand = commandStringMatch.Groups[3].Value.TrimStart().TrimEnd();
                // Split with no arguments splits on any whitespace. Example: "10 FF" gives
                // ["10","FF"].
                String[] commandComponents = cleanCommand.Split(); // commandComponent2 is the regex ref for W/R, 3 is the R/W data
                String readAddress = commandComponents[0];
                // A missing data field makes this index throw. The throw is caught by TryExecute
                // and reported as the common error message.
                String writeData = commandComponents[1];

                // Convert ints
                if(!Int32.TryParse(readAddress, NumberStyles.HexNumber, new NumberFormatInfo(), out intAddress))
                {
                    throw new FormatException("Invalid write address: " + readAddress);
                }
                // Values are parsed as hex without a "0x" prefix. Example: "10" gives 16 and "FF"
                // gives 255, so the message reads "Write 255 to address 16 successful!".
                if(!Int32.TryParse(writeData, NumberStyles.HexNumber, new NumberFormatInfo(), out intWriteData))
                {
                    throw new FormatException("Invalid write data: " + writeData);
                }

                // Address and data
                writeRegisterTransaction.Context = context;
                writeRegisterTransaction.Address = intAddress;
                writeRegisterTransaction.Data = intWriteData;

                // Execute
                TransactionManager.ExecuteTransaction(writeRegisterTransaction);
                // A failure inside the transaction is turned into an exception here, so TryExecute
                // reports it instead of returning success.
                writeRegisterTransaction.TryThrow();
            }), true, "Exception occurred attempting to write register using AceHexScriptRunner."))
            // If there was an error, report it
            {
                // TryExecute returns false when the action threw. The message tells the user the
                // details are in AppTrace.
                return commonCommandExecutionErrorMsg;
            }

            // The write command was executed successfully, return log information to the user
            return "Write " + intWriteData + " to address " + intAddress + " successful!";
        }

        // Run a read AceHex command
        // Returns a detailed string of the outcome of the command execution        
        private String RunAceHexReadCommand(IObjectNode context, Match commandStringMatch)
        {
            // Setup
            Int32 intAddress = 0;
            // This is a raw read; its Result is appended unchanged to the success message.
            var readRegisterTransaction = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();

            // Common command error used by several attempts to execute.
            String commonCommandExecutionErrorMsg = "ERROR: Could not execute read command: " + commandStringMatch.Value + "" +
                            "\nCheck command syntax is correct and re-run script!\nSee AppTrace for more details.";

            // Attempt to execute
            if(!ExceptionExtensions.TryExecute(new Action(() =>
            {
                // Work out the read command components
                String readAddress = commandStringMatch.Groups[3].Value; // commandComponent2 is the regex ref for W/R, 3 is the R/W address

                //Convert the command string provided to dec hex and bin values
                if(!Int32.TryParse(readAddress, NumberStyles.HexNumber, new NumberFormatInfo(), out intAddress))
                {
                    throw new FormatException("Invalid read address: " + readAddress);
                }

                // Ensure address is written
                readRegisterTransaction.Context = context;
                // Group 3 keeps its leading space, which the HexNumber style allows. Example: "
                // 1A" gives address 26.
                readRegisterTransaction.Address = intAddress;

                // Execute the transaction
                TransactionManager.ExecuteTransaction(readRegisterTransaction);
                // A failure inside the transaction becomes an exception here, so the read is
                // reported through the common error message.
                readRegisterTransaction.TryThrow();
            }), true, "Exception occurred attempting to read register using AceHexScriptRunner."))
            // If there was an error, report it
            {
                // TryExecute returns false when the action threw, and the user gets the common
                // error message.
                return commonCommandExecutionErrorMsg;
            }

            // The read command was executed successfully, return log information to the user
            return "Read from address " + intAddress + " successful: " + readRegisterTransaction.Result;
        }
    }
}
