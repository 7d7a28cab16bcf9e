/*
 * Runs scripts by launching an external script engine as a child process, one run at a time per
 * runner. Each Execute overload ends in the Uri overload. Text, readers and unsaved or edited
 * script nodes are first written to a temporary file that carries the runner's default extension,
 * and that file is deleted after the run. The Uri overload claims the Running status under a lock,
 * starts the engine with the script path and the configured arguments, sends its output and error
 * lines to the given writer, and waits for it to exit. While the process runs, a stored abort
 * action lets Abort kill it from another thread, and the final status becomes Aborted or Complete.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using DortaTor.Csa.Dialogs;

namespace DortaTor.Csa.Scripting
{
    public class StandardScriptRunner : IScriptRunner
    {
        /// <summary>
        /// Matches a leading "*.", so extensions can be given bare ("py") or as filter patterns
        /// ("*.py").
        /// </summary>
        private readonly Regex filterPrefix = new Regex(@"^\*\.");
        /// <summary>
        /// Guards only the status. abortLockObject guards abortAction, so Abort never waits on a
        /// status update.
        /// </summary>
        private readonly object statusLockObj = new object();
        private readonly object abortLockObject = new object();
        private ScriptRunnerStatus status;
        /// <summary>
        /// Holds the kill action for the running process, or null when no process is running. It is
        /// set and cleared only through UpdateAbortAction.
        /// </summary>
        private Action abortAction;

        /// <summary>
        /// Starts as FilterEntries.All, and Init replaces it when extensions are given.
        /// ApplyDefaultExtension compares it by reference against that instance.
        /// </summary>
        [XmlIgnore]
        public FilterEntry FileFilter { get; protected set; } = FilterEntries.All;

        /// <summary>
        /// Reads and writes take statusLockObj. StatusChanged is raised after the lock is released
        /// and only when the value really changes, so handlers can read Status without deadlocking.
        /// </summary>
        [XmlIgnore]
        public ScriptRunnerStatus Status
        {
            get
            {
                lock (statusLockObj)
                {
                    return status;
                }
            }

            protected set
            {
                EventArgs<ScriptRunnerStatus> statusChanged = null;
                lock (statusLockObj)
                {
                    if (status != value)
                    {
                        statusChanged = new EventArgs<ScriptRunnerStatus>(value);
                        status = value;
                    }
                }

                statusChanged?.Raise(this, ref StatusChanged);
            }
        }
        
        public event EventHandler<EventArgs<ScriptRunnerStatus>> StatusChanged;

        [XmlIgnore]
        public string ScriptTypeId { get; protected set; }

        [XmlIgnore]
        public string ScriptLanguage { get; protected set; }

        public string Arguments { get; set; }

        public virtual bool CanExecuteOutOfProcess { get; } = true;

        /// <summary>
        /// Defaults to false, and each Execute overload here rejects in-process runs.
        /// </summary>
        public virtual bool CanExecuteInProcess { get; }

        protected Uri ScriptEnginePath { get; set; }

        /// <summary>
        /// Rejects a null or empty expression, writes it to a temp file and runs that file. The
        /// temp file is deleted even if the run throws, and a failed delete is logged rather than
        /// thrown.
        /// </summary>
        public virtual object Execute(string expression, TextWriter output = null, string[] libraryPaths = null, bool inProcess = false)
        {
            expression.AssertNotNullOrEmpty(nameof(expression));
            AssertScriptEnginePath();
            if (inProcess)
            {
                throw new NotSupportedException("This IScriptRunner does not support In-Process execution!");
            }

            var tempFilePath = CopyScriptToTemp(new StringReader(expression));
            try
            {
                return Execute(new Uri(tempFilePath), output, libraryPaths);
            }
            finally
            {
                FileSystem.DeleteFile(tempFilePath, ExceptionAction.LogAndContinue);
            }
        }

        /// <summary>
        /// Works like the string overload but copies the reader's lines. The reader is read to its
        /// end and is not disposed here.
        /// </summary>
        public virtual object Execute(TextReader script, TextWriter output = null, string[] libraryPaths = null, bool inProcess = false)
        {
            AssertScriptEnginePath();
            if (inProcess)
            {
                throw new NotSupportedException("This IScriptRunner does not support In-Process execution!");
            }

            var tempFilePath = CopyScriptToTemp(script);
            try
            {
                return Execute(new Uri(tempFilePath), output, libraryPaths);
            }
            finally
            {
                FileSystem.DeleteFile(tempFilePath, ExceptionAction.LogAndContinue);
            }
        }

        public virtual object Execute(Uri filePath, TextWriter output = null, string[] libraryPaths = null, bool inProcess = false)
        {
            filePath.AssertNotNull(nameof(filePath));
            AssertScriptEnginePath();
            if (inProcess)
            {
                throw new NotSupportedException("This IScriptRunner does not support In-Process execution!");
            }

            // A second call during a run fails here, because TryUpdateStatus refuses a change from
            // one busy status to another. The throw comes before the try, so the current run's
            // final status is not overwritten.
            if (!TryUpdateStatus(ScriptRunnerStatus.Running))
            {
                throw new InvalidOperationException("A script is already executing!");
            }

            // Set by the abort action on the aborting thread and read in the outer finally to
            // choose the final status.
            var wasAborted = false;
            try
            {
                // Shell execution is turned off, which redirecting the streams requires. The
                // engine is started by its full local path, and ExpandEnvironmentVariables leaves
                // %EXEDIR% as it is if that variable is not defined.
                var startInfo = new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    FileName = Path.GetFullPath(ScriptEnginePath.LocalPath),
                    Arguments = BuildArguments(filePath, libraryPaths),
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,

                    WorkingDirectory = Environment.ExpandEnvironmentVariables("%EXEDIR%"),
                };
                
                // The child receives the expanded executable directory and the library paths
                // joined with ';', so {"C:\lib", "D:\x"} becomes "C:\lib;D:\x". With null or no
                // paths the variable is set to an empty string.
                startInfo.EnvironmentVariables["ACEEXEDIR"] = Environment.ExpandEnvironmentVariables("%EXEDIR%");
                startInfo.EnvironmentVariables["ACECUSTOMLIBPATHS"] = libraryPaths != null && libraryPaths.Length > 0
                    ? string.Join(";", libraryPaths)
                    : string.Empty;

                var process = new Process { StartInfo = startInfo };

                DataReceivedEventHandler outputDataReceived = null;

                if (output != null)
                {
                    // Error and output lines go to the same writer. A null Data marks the end of a
                    // stream and is skipped. The handler can run on threads other than the
                    // caller's.
                    outputDataReceived = (s, e) =>
                    {
                        if (e.Data != null)
                        {
                            output.WriteLine(e.Data);
                        }                        
                    };

                    process.ErrorDataReceived += outputDataReceived;
                    process.OutputDataReceived += outputDataReceived;
                }
                
                try
                {
                    process.Start();
                    // Installed only after Start succeeds, so an Abort before this point does
                    // nothing and never calls Kill on a process that has not started.
                    UpdateAbortAction(() =>
                    {
                        process.Kill();
                        wasAborted = true;
                    });

                    process.BeginErrorReadLine();
                    process.BeginOutputReadLine();

                    // The parameterless WaitForExit also waits for the asynchronous reads to
                    // finish, so every line reaches the writer before the exit code is returned as
                    // a boxed object.
                    process.WaitForExit();
                    return process.ExitCode;
                }
                finally
                {
                    // The handlers are detached and the abort action is cleared before Dispose, so
                    // an Abort that arrives later finds no action to run.
                    if (output != null)
                    {
                        process.ErrorDataReceived -= outputDataReceived;
                        process.OutputDataReceived -= outputDataReceived;
                    }

                    UpdateAbortAction(null);
                    process.Dispose();
                }
            }
            finally
            {
                // Also runs when Start or the wait throws, so the runner never stays Running. A
                // failed start is reported as Complete.
                Status = wasAborted ? ScriptRunnerStatus.Aborted : ScriptRunnerStatus.Complete;
            }
        }

        /// <summary>
        /// Uses the node's log writer when no writer is given. A node with no file, or with unsaved
        /// edits, runs from a temp copy of its current text so the engine sees the edits. Otherwise
        /// its file runs in place.
        /// </summary>
        public virtual object Execute(IScriptNode scriptNode, TextWriter output = null)
        {
            scriptNode.AssertNotNull(nameof(scriptNode));
            AssertScriptEnginePath();
            if (scriptNode.InProcess)
            {
                throw new NotSupportedException("This IScriptRunner does not support In-Process execution!");
            }

            if (output == null)
            {
                output = scriptNode.GetLogWriter();
            }

            if (scriptNode.FilePath == null || scriptNode.IsModified)
            {
                var tempFilePath = Path.Combine(ApplicationDataPathSettings.TempDataFolder, Path.GetRandomFileName());
                tempFilePath = ApplyDefaultExtension(tempFilePath);
                using (var file = new StreamWriter(tempFilePath))
                {
                    scriptNode.ReadScriptTo(file);
                }

                try
                {
                    return Execute(new Uri(tempFilePath), output, scriptNode.LibraryPaths, scriptNode.InProcess);
                }
                finally
                {
                    FileSystem.DeleteFile(tempFilePath, ExceptionAction.LogAndContinue);
                }
            }
            else
            {
                return Execute(scriptNode.FilePath, output, scriptNode.LibraryPaths, scriptNode.InProcess);
            }
        }

        /// <summary>
        /// Runs the current kill action under the lock. With no run in progress it does nothing.
        /// </summary>
        public virtual void Abort()
        {
            lock (abortLockObject)
            {
                abortAction?.Invoke();
            }
        }

        /// <summary>
        /// Checks and stores the type ID, language and engine path, then normalizes the extensions:
        /// "py" becomes "*.py" and "*.py" stays as it is. With no extensions, FileFilter keeps its
        /// previous value. The engine path is checked only when a script is executed.
        /// </summary>
        public virtual void Init(string scriptTypeId, string scriptLanguage, Uri scriptEnginePath, IEnumerable<string> extensions)
        {
            scriptTypeId.AssertNotNullOrEmpty(nameof(scriptTypeId));
            scriptLanguage.AssertNotNullOrEmpty(nameof(scriptLanguage));
            ScriptTypeId = scriptTypeId;
            ScriptLanguage = scriptLanguage;
            ScriptEnginePath = scriptEnginePath;

            var fileExtensions = extensions
                .Select(e => filterPrefix.IsMatch(e) ? e : "*." + e)
                .ToArray();

            if (fileExtensions.Any())
            {
                FileFilter = FilterEntry.Create(ScriptTypeId, fileExtensions);
            }
        }

        /// <summary>
        /// Requires an absolute file Uri. Any other Uri makes the Execute overloads fail before
        /// anything is written or started.
        /// </summary>
        protected virtual void AssertScriptEnginePath()
        {
            if (ScriptEnginePath == null || !ScriptEnginePath.IsFile || !ScriptEnginePath.IsAbsoluteUri)
            {
                throw new InvalidOperationException("The ScriptEnginePath must be a local file and the path must be absolute");
            }
        }

        /// <summary>
        /// Quotes the script path so spaces survive, then appends Arguments verbatim. The path
        /// C:\s\a b.py with Arguments "-v" gives the quoted path followed by " -v".
        /// </summary>
        protected virtual string BuildArguments(Uri filePath, string[] libraryPaths)
        {
            if (string.IsNullOrEmpty(Arguments))
            {
                return $"\"{ filePath.LocalPath }\"";
            }
            else
            {
                return $"\"{ filePath.LocalPath }\" { Arguments }";
            }
        }

        /// <summary>
        /// With the all-files filter the path is returned unchanged. Otherwise the first extension
        /// loses its "*." and replaces the path's extension, so name.tmp with filter "*.py" becomes
        /// name.py. The check is by reference, so only the FilterEntries.All instance itself counts
        /// as unfiltered.
        /// </summary>
        protected virtual string ApplyDefaultExtension(string path)
        {
            if (!ReferenceEquals(FileFilter, FilterEntries.All))
            {
                var entry = FileFilter.FileExtensions.FirstOrDefault() ?? string.Empty;
                entry = filterPrefix.Replace(entry, string.Empty);
                return Path.ChangeExtension(path, entry);
            }

            return path;
        }

        /// <summary>
        /// Returns false and changes nothing when both statuses are busy. Otherwise it sets the
        /// status, raises StatusChanged outside the lock if the status changed, and returns true.
        /// </summary>
        protected bool TryUpdateStatus(ScriptRunnerStatus updatedStatus)
        {
            EventArgs<ScriptRunnerStatus> statusChanged = null;
            lock (statusLockObj)
            {
                // Only a change from a busy status (Running, Initializing, Executing) to another
                // busy one is refused. Any other change is accepted, including no change at all.
                if (status.IsBusy() && updatedStatus.IsBusy())
                {
                    return false;
                }

                if (status != updatedStatus)
                {
                    statusChanged = new EventArgs<ScriptRunnerStatus>(updatedStatus);
                    status = updatedStatus;
                }                
            }

            statusChanged?.Raise(this, ref StatusChanged);
            return true;
        }

        /// <summary>
        /// Shares abortLockObject with Abort, so replacing the action and invoking it never
        /// overlap.
        /// </summary>
        protected void UpdateAbortAction(Action abortAction)
        {
            lock(abortLockObject)
            {
                this.abortAction = abortAction;
            }
        }

        /// <summary>
        /// Copies the reader line by line into a new, randomly named file in the application temp
        /// folder, using the default extension. Line endings become the writer's newline, and every
        /// copied line, including the last, ends with one. The caller deletes the file.
        /// </summary>
        protected string CopyScriptToTemp(TextReader script)
        {
            var tempFilePath = Path.Combine(ApplicationDataPathSettings.TempDataFolder, Path.GetRandomFileName());
            tempFilePath = ApplyDefaultExtension(tempFilePath);
            using (var file = new StreamWriter(tempFilePath))
            {
                while (true)
                {
                    var line = script.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    file.WriteLine(line);
                }
            }

            return tempFilePath;
        }
    }
}
