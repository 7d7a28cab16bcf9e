/*
 * Runs Python scripts through an embedded IronPython engine, or hands them to the base runner when
 * in-process execution is not requested. In-process requests end in one of two paths, a string or
 * a file; readers and script nodes are first copied to a temporary file that is deleted
 * afterwards. IronPythonRunner claims the runner's status, starts a worker thread that builds a
 * fresh ScriptHost, points it at the engine's Lib folder plus any extra library paths, and waits
 * for it while an abort action is registered. ScriptHost checks those paths, routes the script's
 * stdout to the caller's writer, sets two environment variables, then compiles and runs the code
 * in its own scope.
 */
using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Scripting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

using IronPython.Hosting;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using DortaTor.Csa.Evaluation.Extensions;
using IronPython.Runtime;
using IronPython.Compiler;
using System.Linq;

namespace Support.IronPython
{
    public class IronPythonRunner : StandardScriptRunner
    {
        public override bool CanExecuteInProcess 
        {
            get; 
        } = true;

        /// <summary>
        /// Registers the language name, type id and a file filter that accepts both .py and .ipy
        /// files.
        /// </summary>
        public IronPythonRunner() : base()
        {
            ScriptLanguage = "Python";
            ScriptTypeId = "IronPython";
            FileFilter = FilterEntry.Create("IronPython", "*.py", "*.ipy");
        }

        public override object Execute(string expression, TextWriter output = null, string[] libraryPaths = null, bool inProcess = false)
        {
            if (!inProcess)
            {
                return base.Execute(expression, output, libraryPaths, inProcess: false);
            }

            AssertScriptEnginePath();

            // A false return is treated as another run already holding this runner, so a second
            // in-process call fails here instead of sharing the status.
            if (!TryUpdateStatus( ScriptRunnerStatus.Initializing))
            {
                throw new InvalidOperationException("A script is already executing!");
            }

            // Written only by the abort action and read in the finally block, so the final status
            // tells an aborted run from a finished or failed one.
            var wasAborted = false;

            try
            {
                // Captured by the worker thread and read only after Join, so the value returned is
                // whatever the engine produced, or null when the host caught an error.
                object result = null;

                var pyThread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        // Each run gets a new ScriptHost, and so a new engine and scope; variables
                        // defined by one script are not visible to the next run.
                        var ironPythonHost = new ScriptHost();
                        SetLibrarySearchPaths(ironPythonHost, libraryPaths);
                        result = ironPythonHost.Execute(expression, output);
                    }
                    catch (Exception ex)
                    {
                        // Exceptions escaping the host are swallowed on the worker thread, so the
                        // caller sees a null result and the message on the writer rather than an
                        // exception.
                        HandleScriptHostException(output, ex);
                    }
                });

                // start new thread so it can be running the execute simultaneously
                pyThread.Start();

                // Register an abort action that terminates the script thread
                UpdateAbortAction(() => 
                { 
                    pyThread.Abort();
                    wasAborted = true; 
                });

                // wait until pyThread finishes execute method execution
                pyThread.Join();

                return result;

            }
            finally
            {
                UpdateAbortAction(null);
                // Runs whether the script finished, failed or was aborted, returning the runner to
                // a state where TryUpdateStatus can succeed again.
                Status = wasAborted ? ScriptRunnerStatus.Aborted : ScriptRunnerStatus.Idle;
            }
        }

        public override object Execute(TextReader script, TextWriter output = null, string[] libraryPaths = null, bool inProcess = false)
        {
            if (!inProcess)
            {
                return base.Execute(script, output, libraryPaths, inProcess: false);
            }
            
            AssertScriptEnginePath();

            // In-process the script is copied to a temp file, which the file overload runs.
            string tempScript = CopyScriptToTemp(script);

            try
            {
                return Execute(new Uri(tempScript), output, libraryPaths, inProcess: true);
            }
            finally
            {
                // Deletion failures are logged as warnings rather than thrown, so a leftover temp
                // file never hides the script's result.
                FileSystem.DeleteFile(tempScript, ExceptionAction.LogWarning);
            }
        }

        public override object Execute(Uri filePath, TextWriter output = null, string[] libraryPaths = null, bool inProcess = false)
        {
            if (!inProcess)
            {
                return base.Execute(filePath, output, libraryPaths, inProcess: false);
            }

            AssertScriptEnginePath();

            if (!TryUpdateStatus(ScriptRunnerStatus.Initializing))
            {
                throw new InvalidOperationException("A script is already executing!");
            }

            var wasAborted = false;

            try
            {
                object result = null;

                var pyThread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        var ironPythonHost = new ScriptHost();
                        SetLibrarySearchPaths(ironPythonHost, libraryPaths);
                        result = ironPythonHost.Execute(filePath, output);
                    }
                    catch (Exception ex)
                    {
                        HandleScriptHostException(output, ex);
                    }
                });

                // start new thread so it can be running the execute simultaneously
                pyThread.Start();

                // Register an abort action that terminates the script thread
                UpdateAbortAction(() => 
                { 
                    pyThread.Abort();
                    wasAborted = true; 
                });

                // wait until pyThread finishes execute method execution
                pyThread.Join();
                return result;
            }
            finally
            {
                Status = wasAborted ? ScriptRunnerStatus.Aborted : ScriptRunnerStatus.Idle;
            }
        }

        public override object Execute(IScriptNode scriptNode, TextWriter output = null)
        {
            if (!scriptNode.InProcess)
            {
                return base.Execute(scriptNode, output);
            }

            output = output ?? scriptNode.GetLogWriter();

            AssertScriptEnginePath();

            // A node with no saved file, or with unsaved edits, must run from a temp copy so the
            // current text is executed rather than the stale file on disk.
            if(scriptNode.FilePath == null || scriptNode.IsModified)
            {
                string tempPath = Path.Combine(ApplicationDataPathSettings.TempDataFolder, Path.GetRandomFileName());

                // Gives the random file name the runner's default extension before the node's text
                // is written to it.
                tempPath = ApplyDefaultExtension(tempPath);

                using (var file = new StreamWriter(tempPath))
                {
                    scriptNode.ReadScriptTo(file);
                }

                try
                {
                    return Execute(new Uri(tempPath), output ?? scriptNode.GetLogWriter(), scriptNode.LibraryPaths, scriptNode.InProcess);
                }
                finally
                {
                    FileSystem.DeleteFile(tempPath, ExceptionAction.LogWarning);
                }
            }
            else
            {
                return this.Execute(scriptNode.FilePath, output, scriptNode.LibraryPaths, scriptNode.InProcess);
            }
        }

        private void SetLibrarySearchPaths(ScriptHost ironPythonHost, string[] libraryPaths)
        {
            if(ScriptEnginePath == null || string.IsNullOrEmpty(ScriptEnginePath.LocalPath))
            {
                throw new InvalidOperationException("ScriptEnginePath is not set, the script runner cannot be found!");
            }

            // The standard library is expected in a Lib folder beside the engine executable; for
            // an engine at X\ipy.exe this yields X\Lib.
            var pythonDirectory = Path.Combine(Path.GetDirectoryName(ScriptEnginePath.LocalPath), "Lib");

            // Lib always comes first; with extra paths {D} the host gets {X\Lib, D}, so modules in
            // Lib are found before same-named ones in user paths.
            ironPythonHost.LibraryPaths = libraryPaths == null ? new[] { pythonDirectory }
                                                               : Enumerable.Repeat(pythonDirectory, 1).Concat(libraryPaths);
        }

        private void HandleScriptHostException(TextWriter output, Exception ex)
        {
            // The full exception goes to trace output, while the writer only gets a fixed message
            // about reinstalling the IronPython component.
            System.Diagnostics.Trace.WriteLine(ex);
            if (output != null)
            {
                output.WriteLine($"The script host could not be resolved. Play external to run this script with your local Iron Python.\n\n" +
                                $"To resolve this issue, uninstall IronPython and scrub uninstall ACE. Reinstall ACE with the IronPython component checked in the PreRequisites section.");
            }
        }
    }

    public class ScriptHost
    {
        private readonly Microsoft.Scripting.Hosting.ScriptEngine engine;
        private readonly Microsoft.Scripting.Hosting.ScriptScope scope;

        public ScriptHost()
        {
            // Engine and scope live as long as this host; every Execute call, including the
            // environment snippet, runs in the same scope.
            engine = Python.CreateEngine();
            scope = engine.CreateScope();
            LibraryPaths = Enumerable.Empty<string>();
        }

        public IEnumerable<string> LibraryPaths { get; set; }

        public object Execute(string expression, TextWriter outputStream)
        {
            try
            {
                // Only the script's stdout goes to the output writer; IronPython 3 prints through
                // the byte stream, which hands the text on to the writer.
                engine.Runtime.IO.SetOutput(new WriterStream(outputStream), outputStream);

                // Every library path must exist, and across all of them at least one .py file must
                // be found; an empty LibraryPaths fails the second check.
                if(!LibraryPaths.All(p => Directory.Exists(p)))
                {
                    throw new InvalidOperationException("Please check the Python Installation path, Unable to execute");
                }
                if (!LibraryPaths.Select(lp => new DirectoryInfo(lp))
                                 .SelectMany(d => d.GetFiles("*.py")).Any())
                {
                    throw new InvalidOperationException("Please select a valid Python Library Path, unable to execute!");
                }
                // Runs before the user's code so the script can read the two variables from
                // os.environ at startup.
                AddEnvironmentVariables();

                engine.SetSearchPaths(LibraryPaths.ToList());
                // Statements kind lets the string hold several lines of Python rather than a
                // single expression; the result is whatever the engine's Execute returns.
                var source = engine.CreateScriptSourceFromString(expression, SourceCodeKind.Statements);
                var compiled = source.Compile();
                return compiled.Execute(scope);
            }
            catch (SyntaxErrorException err)
            {
                // Syntax errors are reported as severity, message and line number on separate
                // lines, and the method returns null instead of throwing.
                string ExceptionMessage = string.Format("{0}{1}{2}{3}Line Number : {4}{5}", err.Severity, Environment.NewLine, err.Message, Environment.NewLine, err.Line, Environment.NewLine);
                outputStream.Write(ExceptionMessage);
                outputStream.Flush();
                return null;
            }
            catch (Exception ex)
            {
                // Any other failure, including the path checks above, is written to the output in
                // full and turned into a null result.
                outputStream.WriteLine(ex);
                outputStream.Flush();
                return null;
            }
        }

        public object Execute(Uri scriptPath, TextWriter outputStream)
        {
            try
            {
                engine.Runtime.IO.SetOutput(new WriterStream(outputStream), outputStream);
                if (!LibraryPaths.All(p => Directory.Exists(p)))
                {
                    throw new InvalidOperationException("Please check the Python Installation path, Unable to execute");
                }
                if (!LibraryPaths.Select(lp => new DirectoryInfo(lp))
                                 .SelectMany(d => d.GetFiles("*.py")).Any())
                {
                    throw new InvalidOperationException("Please select a valid Python Library Path, unable to execute!");
                }

                engine.SetSearchPaths(LibraryPaths.ToList());
                
                // Naming the module __main__ and initializing it makes the file run as a directly
                // launched script would, so a guarded main block executes; the string overload
                // does not set these.
                PythonCompilerOptions options = (PythonCompilerOptions)engine.GetCompilerOptions(scope);
                options.ModuleName = "__main__";
                options.Module = ModuleOptions.Initialize;

                AddEnvironmentVariables();
                
                return engine.CreateScriptSourceFromFile(scriptPath.LocalPath)
                             .Compile(options)
                             .Execute(scope);
            }
            catch (SyntaxErrorException err)
            {
                string ExceptionMessage = string.Format("{0}{1}{2}{3}Line Number : {4}{5}", err.Severity, Environment.NewLine, err.Message, Environment.NewLine, err.Line, Environment.NewLine);
                outputStream.Write(ExceptionMessage);
                outputStream.Flush();
                return null;
            }
            catch (Exception ex)
            {
                outputStream.WriteLine(ex);
                outputStream.Flush();
                return null;
            }
        }

        /// <summary>
        /// The script's stdout as a byte stream: IronPython 3 writes its output to the stream, and
        /// this decodes it, in the writer's encoding, onto the writer.
        /// </summary>
        private sealed class WriterStream : Stream
        {
            private readonly TextWriter writer;
            /// <summary>
            /// A Decoder keeps state between calls, so a multi-byte character split across two
            /// Write calls is still decoded correctly.
            /// </summary>
            private readonly Decoder decoder;

            public WriterStream(TextWriter writer)
            {
                this.writer = writer;
                // Decoding uses the writer's own encoding, so bytes the engine writes become the
                // same characters the writer would produce.
                this.decoder = writer.Encoding.GetDecoder();
            }

            public override bool CanRead => false;

            public override bool CanSeek => false;

            public override bool CanWrite => true;

            public override long Length => throw new NotSupportedException();

            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override void Write(byte[] buffer, int offset, int count)
            {
                // The char count is taken first to size the buffer exactly; both calls advance the
                // decoder's state over the same bytes.
                var chars = new char[this.decoder.GetCharCount(buffer, offset, count)];
                this.decoder.GetChars(buffer, offset, count, chars, 0);
                this.writer.Write(chars);
            }

            public override void Flush() => this.writer.Flush();

            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();
        }

        private void AddEnvironmentVariables()
        {
            // Library paths are joined with semicolons, so {A, B} becomes "A;B"; with no paths the
            // variable is set to an empty string.
            var libDir = LibraryPaths.AnyOrDefault() ? string.Join(";", LibraryPaths) : string.Empty;
            // The values are spliced into Python source inside single quotes, which is why each
            // one passes through EscapePythonString first.
            var strVar = "import os \n" +
                         "os.environ['ACEEXEDIR'] = '" + EscapePythonString(Environment.ExpandEnvironmentVariables("%EXEDIR%")) + "'";
            var strVar1 = "os.environ['ACECUSTOMLIBPATHS'] = '" + EscapePythonString(libDir) + "'";

            // Executing in the shared scope also leaves the os module imported there for the
            // user's script.
            engine.CreateScriptSourceFromString(strVar + "\n" + strVar1, SourceCodeKind.Statements).Compile().Execute(scope);
        }

        private static string EscapePythonString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // Backslashes are doubled first so the escapes added afterwards are not doubled again;
            // a\b'c becomes a\\b\'c, and line breaks become \r and \n so the literal stays on one
            // line.
            return value.Replace("\\", "\\\\")
                        .Replace("'", "\\'")
                        .Replace("\r", "\\r")
                        .Replace("\n", "\\n");
        }
    }
}
