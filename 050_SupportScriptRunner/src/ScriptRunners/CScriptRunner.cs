using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Scripting;
using System;
using System.IO;

namespace Support.ScriptRunner.ScriptRunners
{
    /// <summary>
    /// A class to run C scripts
    /// </summary>
    /// <remarks>
    /// This script runner is currently in place as a barebones unimplemented asset used to allow the software to pre-emptively 
    /// make accomodations for it's usage in the future. 
    /// </remarks>
    public class CScriptRunner : StandardScriptRunner
    {
        /// <summary>
        /// Initializes a new instance of the CScriptRunner class.
        /// </summary>
        public CScriptRunner()
        {
            // The language and the type ID are both "C". This runner is selected when a caller
            // passes ScriptTypeId "C".
            this.ScriptLanguage = "C";
            this.ScriptTypeId = "C";
            // This filter pattern is "*.c", while the other runners pass a bare extension such as
            // ".cs".
            this.FileFilter = FilterEntry.Create("C Code", "*.c");
        }

        /// <summary>
        /// Gets a boolean value indicating if the script runner can be executed in process
        /// </summary>
        /// Method currently unimplemented. In place for future scripting language extension
        public override Boolean CanExecuteInProcess { get; }

        /// <summary>
        /// Gets a boolean value indicating if the script runner can be executed out of process
        /// </summary>
        /// Method currently unimplemented. In place for future scripting language extension
        public override Boolean CanExecuteOutOfProcess { get; }

        /// <summary>
        /// Executes the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="output">The TextWriter where output should be written.</param>
        /// <param name="libraryPaths">Additional script library paths to be added to execution context (may be null or empty)</param>
        /// <param name="inProcess">When true script executes in process, otherwise out of process</param>
        /// <returns>Result of the execution as a raw <see cref="Object"/>. The actual type is dependent on the script language.</returns>
        /// Method currently unimplemented. In place for future scripting language extension
        public override Object Execute(String expression, TextWriter output = null, String[] libraryPaths = null, Boolean inProcess = false)
        {
            // Every Execute overload returns 1 without reading its input or writing any output.
            return 1;
        }

        /// <summary>
        /// Executes the specified script.
        /// </summary>
        /// <param name="script">TextReader containing the script to execute</param>
        /// <param name="output">The TextWriter where output should be written.</param>
        /// <param name="libraryPaths">Additional script library paths to be added to execution context (may be null or empty)</param>
        /// <param name="inProcess">When true script executes in process, otherwise out of process</param>
        /// <returns>Result of the execution as a raw <see cref="Object"/>. The actual type is dependent on the script language.</returns>
        /// Method currently unimplemented. In place for future scripting language extension
        public override Object Execute(TextReader script, TextWriter output = null, String[] libraryPaths = null, Boolean inProcess = false)
        {
            // Nothing is read from the script, and output is never written.
            return 1;
        }

        /// <summary>
        /// Executes the script at the specified file path.
        /// </summary>
        /// <param name="filePath">A path to the script being executed</param>
        /// <param name="output">The TextWriter where output should be written.</param>
        /// <param name="libraryPaths">Additional script library paths to be added to execution context (may be null or empty)</param>
        /// <param name="inProcess">When true script executes in process, otherwise out of process</param>
        /// <returns>Result of the execution as a raw <see cref="Object"/>. The actual type is dependent on the script language.</returns>
        /// Method currently unimplemented. In place for future scripting language extension
        public override Object Execute(Uri filePath, TextWriter output = null, String[] libraryPaths = null, Boolean inProcess = false)
        {
            // The file path is not checked or opened.
            return 1;
        }

        /// <summary>
        /// Executes the supplied <see cref="IScriptNode"/>."/>.
        /// </summary>
        /// <param name="scriptNode">The <see cref="IScriptNode"/> to execute</param>
        /// <param name="output">The TextWriter where output should be written.</param>
        /// <returns>Result of the execution as a raw <see cref="Object"/>. The actual type is dependent on the script language.</returns>
        /// Method currently unimplemented. In place for future scripting language extension
        public override Object Execute(IScriptNode scriptNode, TextWriter output = null)
        {
            // The node is not read, and its status and log are left untouched.
            return 1;
        }

        /// <summary>
        /// Asserts the script engine path exists and is valid
        /// </summary>
        /// <remarks>
        /// The Script Runner Host (<see cref="ScriptRunnerHost"/>) calls this method before performing any execution in the Script Runner 
        /// </remarks>
        protected override void AssertScriptEnginePath()
        {
            // This script runner has no script engine, so do nothing
        }
    }
}
