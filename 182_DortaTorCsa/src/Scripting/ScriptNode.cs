using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Scripting
{
    /// <inheritdoc cref="ObjectNode{TParent, TStatus}" />
    /// <summary>
    /// Class provides an <see cref="T:DortaTor.Csa.Objects.ObjectNode`2" /> to represent a script.
    /// </summary>
    public partial class ScriptNode : ObjectNode<IScriptManager, IObjectNode>, IScriptNode
    {
        /// <summary>
        /// Log observer simple line by line.
        /// </summary>
        private class SimpleLineLog : ILogObserver
        {
            /// <summary>
            /// The writer.
            /// </summary>
            private SafeNotifyingTextWriter writer;

            /// <summary>
            /// The log is kept only in memory; LogPath is always empty.
            /// </summary>
            private MemoryStream logStream = new MemoryStream();

            /// <summary>
            /// Event of log entries added.
            /// </summary>
            public event EventHandler<EventArgs<string>> LogEntryAdded;

            /// <summary>
            ///     Gets the log path.
            /// </summary>
            public string LogPath => string.Empty;

            /// <summary>
            ///     Clear the log.
            /// </summary>
            public void Clear()
            {
                // Clear empties the stream in place, so the current writer keeps writing into it
                // and keeps raising LogEntryAdded.
                lock (this.logStream)
                {
                    this.logStream.SetLength(0);
                }
            }

            /// <summary>
            ///     Get a list of log lines from buffer.
            /// </summary>
            /// <param name="lines">Number of lines.</param>
            /// <returns>List of log entry lines.</returns>
            public IEnumerable<string> GetLines(int lines)
            {
                // get last number of lines and the seek back in the stream
                MemoryStream activeStream = this.logStream;
                // The current stream is locked so that a Clear or GetWriter during enumeration
                // waits for the reading to finish before emptying the stream being read.
                lock (activeStream)
                {
                    // The writer appends at the current position, so it is restored after reading
                    // the tail.
                    long savedPosition = activeStream.Position;
                    try
                    {
                        // Go to the start of the stream
                        activeStream.Seek(0, SeekOrigin.Begin);
                        // Encoding.Default must match the encoding the writer uses, or the lines
                        // will decode wrongly.
                        foreach (var line in activeStream.Tail(lines, Environment.NewLine, Encoding.Default))
                        {
                            yield return line;
                        }
                    }
                    finally
                    {
                        // Revert the position of the stream back to where it was
                        activeStream.Seek(savedPosition, SeekOrigin.Begin);
                    }
                }
            }

            /// <summary>
            /// Get a writer to write log data. Will create a new log instance so previous streams will be replaced.
            /// </summary>
            /// <returns>Text writer to write log data.</returns>
            public TextWriter GetWriter()
            {
                // If there is an existing writer, make sure we can add new lines
                if (this.writer != null)
                {
                    // Unsubscribing first keeps the old writer from raising LogEntryAdded after it
                    // has been replaced.
                    this.writer.LineAdded -= this.WriterOnLineAdded;
                }

                // reset the log
                this.Clear();
                // Each call starts a new empty log; earlier writers no longer raise LogEntryAdded.
                this.writer = new SafeNotifyingTextWriter(this.logStream, Encoding.Default);
                this.writer.LineAdded += this.WriterOnLineAdded;
                return this.writer;
            }

            /// <summary>
            ///     Raise the log entry added event.
            /// </summary>
            /// <param name="sender">The writer.</param>
            /// <param name="e">The new entry.</param>
            private void WriterOnLineAdded(object sender, EventArgs<string> e)
            {
                // raise event for changes
                new EventArgs<string>(e.Data).Raise(this, ref this.LogEntryAdded);
            }
        }

        private  readonly IFileStreamProvider fileStreamProvider;

        /// <summary>
        /// The lines of the loaded script.
        /// </summary>
        private IEnumerable<string> scriptLines;

        /// <summary>
        /// The script runner.
        /// </summary>
        private IScriptRunner scriptRunner;

        /// <summary>
        /// Manages unique name sets.
        /// </summary>
        private readonly UniqueNamer uniqueNamer = new UniqueNamer();

        /// <summary>
        /// Gets the log.
        /// </summary>
        public ILogObserver LogObserver { get; } = new SimpleLineLog();

        /// <summary>
        /// Gets the encoding to read/write the file
        /// </summary>
        public Encoding TextEncoding { get; internal set; } = Encoding.Default;

        /// <summary>
        /// The newlines helper
        /// </summary>
        private static readonly string[] NewLines = { "\r\n", "\r", "\n" };

        /// <inheritdoc cref="ObjectNode{TParent, TStatus}" />
        /// <summary>
        ///     Initializes a new instance of the <see cref="T:DortaTor.Csa.Scripting.ScriptNode" /> class.
        /// </summary>
        /// <param name="scriptRunner">The runner to execute the script.</param>
        /// <param name="filePath">The file path. Makes the node a file based script node.</param>
        /// <param name="encoding">The encoding format for the text file.</param>
        /// <param name="libraryPaths">Array of script library paths</param>
        /// <param name="fileStreamProvider">Provider of <see cref="FileSystemStream"/>s.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public ScriptNode(IScriptRunner scriptRunner, Uri filePath, Encoding encoding, string[] libraryPaths, IFileStreamProvider fileStreamProvider)
        {
            // Both constructors validate all arguments before any state is set.
            scriptRunner.AssertNotNull(nameof(scriptRunner));
            filePath.AssertNotNull(nameof(filePath));
            encoding.AssertNotNull(nameof(encoding));
            libraryPaths.AssertNotNull(nameof(libraryPaths));
            fileStreamProvider.AssertNotNull(nameof(fileStreamProvider));

            // Only local file URIs are accepted, because the path is read and written through
            // LocalPath.
            if (!filePath.IsFile)
            {
                throw new ArgumentException("The specifies path must be a local file path.", nameof(filePath));
            }

            this.ScriptRunner = scriptRunner;

            this.ScriptLanguage = this.ScriptRunner.ScriptLanguage;

            this.AllowsRename = true;

            // make the path relative and set the name
            this.FilePath = new Uri(Path.GetFullPath(filePath.LocalPath), UriKind.Absolute);
            // The name comes from the file name, made unique among sibling scripts, e.g. "a.py"
            // may become a renamed variant if another script already has that name.
            this.SetUniqueName();
            this.LibraryPaths = libraryPaths;
            this.fileStreamProvider = fileStreamProvider;
            // scriptLines stays null, so file-based nodes read the file lazily on first access.
            this.TextEncoding = encoding;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptNode"/> class.
        /// </summary>
        /// <param name="scriptRunner">The runner to execute the script.</param>
        /// <param name="name">The name of the script.</param>
        /// <param name="script">The script.</param>
        /// <param name="libraryPaths">Array of script library paths</param>
        /// <param name="fileStreamProvider">Provider of <see cref="FileSystemStream"/>s.</param>
        public ScriptNode(IScriptRunner scriptRunner, string name, string script, string[] libraryPaths, IFileStreamProvider fileStreamProvider)
        {
            scriptRunner.AssertNotNull(nameof(scriptRunner));
            name.AssertNotNullOrEmpty(nameof(name));
            script.AssertNotNull(nameof(script));
            libraryPaths.AssertNotNull(nameof(libraryPaths));
            fileStreamProvider.AssertNotNull(nameof(fileStreamProvider));

            this.ScriptRunner = scriptRunner;

            this.ScriptLanguage = this.ScriptRunner.ScriptLanguage;

            this.AllowsRename = true;

            // make the path relative and set the name
            this.SetName(name);
            // Splitting on "\r\n" before "\r" and "\n" keeps mixed line endings from creating
            // extra empty lines.
            this.scriptLines = new List<string>(script.Split(NewLines, StringSplitOptions.None));
            this.FilePath = null;
            this.LibraryPaths = libraryPaths;
            this.fileStreamProvider = fileStreamProvider;
            // A script created in memory has no file and therefore starts as modified.
            this.IsModified = true;
        }

        /// <summary>
        /// Event for script changes.
        /// </summary>
        public event EventHandler ScriptChanged;

        /// <summary>
        /// Event for script runner changes.
        /// </summary>
        public event EventHandler ScriptRunnerChanged;

        /// <summary>
        ///     Gets a value indicating whether is modified.
        /// </summary>
        public bool IsModified { get; private set; }

        /// <summary>
        /// Gets or sets the script runner.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">The Script Runner should not be updated while execution is in progress!</exception>
        public IScriptRunner ScriptRunner
        {
            get
            {
                return this.scriptRunner;
            }
            set
            {
                if (this.scriptRunner != value)
                {
                    // Swapping the runner while it runs is refused; assigning the same runner
                    // again is a no-op.
                    if (this.scriptRunner != null && this.scriptRunner.Status.IsBusy())
                    {
                        throw new InvalidOperationException("The Script Runner should not be updated while execution is in progress!");
                    }

                    this.scriptRunner = value;
                    EventArgs.Empty.Raise(this, ref this.ScriptRunnerChanged);
                }
            }
        }

        /// <summary>
        ///     Gets the script file path.
        /// </summary>
        public Uri FilePath { get; private set; }

        /// <summary>
        /// Gets or sets the script library paths
        /// </summary>
        public string[] LibraryPaths { get; set; }

        /// <summary>
        /// Gets the ID of the <see cref="IScriptRunner"/> type.
        /// </summary>
        /// <seealso cref="IScriptRunner"/>
        public string ScriptTypeId => this.ScriptRunner?.ScriptTypeId ?? string.Empty;

        /// <summary>
        /// Gets the language of the script.
        /// </summary>
        public string ScriptLanguage { get; protected set; }

        /// <summary>
        /// Gets or sets so script can run in-proc.
        /// </summary>
        public bool InProcess { get; set; }

        /// <inheritdoc cref="IScriptNode"/>
        public string ReadScript()
        {
            if (this.scriptLines != null)
            {
                // Lines are joined with the platform newline, not the original line endings.
                return string.Join(Environment.NewLine, this.scriptLines);
            }

            var tempLines = new List<string>();
            // Reading happens only when scriptLines is null, i.e. on first access or after Reload;
            // FilePath must then be set.
            using (var sr = new StreamReader(this.fileStreamProvider.CreateStream(this.FilePath.LocalPath, FileStreamParameters.DefaultRead), this.TextEncoding))
            {
                while (!sr.EndOfStream)
                {
                    tempLines.Add(sr.ReadLine());
                }

                // Only set it now in case there was an exception, we want to make sure we have all the lines or none
                this.scriptLines = tempLines;

                return string.Join(Environment.NewLine, this.scriptLines);
            }
        }

        /// <inheritdoc cref="IScriptNode"/>
        public IEnumerable<string> ReadScriptLines()
        {
            if (this.scriptLines != null)
            {
                return this.scriptLines;
            }

            var tempLines = new List<string>();
            using (var sr = new StreamReader(this.fileStreamProvider.CreateStream(this.FilePath.LocalPath, FileStreamParameters.DefaultRead), this.TextEncoding))
            {
                while (!sr.EndOfStream)
                {
                    tempLines.Add(sr.ReadLine());
                }

                // Only set it now in case there was an exception, we want to make sure we have all the lines or none
                this.scriptLines = tempLines;

                return this.scriptLines;
            }
        }

        /// <inheritdoc cref="IScriptNode"/>
        public void ReadScriptTo(TextWriter writer)
        {
            writer.AssertNotNull(nameof(writer));

            if (this.scriptLines != null)
            {
                // The cached lines are enumerated again; for text set through UpdateScript this
                // re-reads the lazy sequence.
                this.scriptLines.ForEach(writer.WriteLine);
                return;
            }

            using (var fsr = new StreamReader(this.fileStreamProvider.CreateStream(this.FilePath.LocalPath, FileStreamParameters.DefaultRead), this.TextEncoding))
            {
                int numRead = 0;
                // Large file contents are copied in 64K-character blocks without being kept in
                // memory.
                var buf = new char[65536];
                while ((numRead = fsr.Read(buf, 0, buf.Length)) > 0)
                {
                    writer.Write(buf, 0, numRead);
                }
            }
        }

        /// <inheritdoc cref="IScriptNode"/>
        public void UpdateScript(string script)
        {
            script.AssertNotNull(nameof(script));
            // The lazy sequence is stored instead of a list, so the text is split again on each
            // enumeration.
            this.scriptLines = this.LazyLineReader(script);
            this.IsModified = true;
            EventArgs.Empty.Raise(this, ref this.ScriptChanged);
        }

        /// <inheritdoc cref="IScriptNode"/>
        public void UpdateScriptLines(IEnumerable<string> lines)
        {
            // The sequence is stored by reference and not copied; later changes by the caller show
            // through.
            this.scriptLines = lines;
            this.IsModified = true;
            EventArgs.Empty.Raise(this, ref this.ScriptChanged);
        }

        /// <inheritdoc cref="IScriptNode"/>
        public void WriteScript(Uri filePath)
        {
            if (!filePath.IsFile)
            {
                throw new ArgumentException("The specifies path must be a local file path.", nameof(filePath));
            }

            // make the path absolute
            filePath = new Uri(Path.GetFullPath(filePath.LocalPath), UriKind.Absolute);

            // The content is written before FilePath changes, so an unsaved file-based script is
            // copied from its old file to the new path.
            if (this.scriptLines == null && filePath == this.FilePath)
            {
                this.ReadScriptLines();
            }

            using (var sw = new StreamWriter(this.fileStreamProvider.CreateStream(filePath.LocalPath, FileStreamParameters.DefaultWrite), this.TextEncoding))
            {
                this.ReadScriptTo(sw);
            }

            this.FilePath = filePath;
            // Saving renames the node after the new file name.
            this.SetUniqueName();

            // consider this node unmodified
            this.IsModified = false;

            EventArgs.Empty.Raise(this, ref this.ScriptChanged);
        }

        /// <inheritdoc cref="IScriptNode"/>
        /// <exception cref="T:System.InvalidOperationException">File Path must be set in order to reload from file!</exception>
        /// <exception cref="T:System.IO.FileNotFoundException">Script file not found.</exception>
        public void Reload()
        {
            if (this.FilePath == null)
            {
                throw new InvalidOperationException("File Path must be set in order to reload from file!");
            }

            // Clearing the cache makes the next read come from disk, dropping unsaved edits.
            this.scriptLines = null;

            this.IsModified = false;
        }

        /// <inheritdoc/>
        public TextReader GetReadStream()
        {
            // If everything has been read read from memory, or file system?
            if (this.scriptLines != null)
            {
                return new StringReader(this.ReadScript());
            }

            // The caller owns the returned reader and must dispose it to release the file stream.
            return new StreamReader(this.fileStreamProvider.CreateStream(this.FilePath.LocalPath, FileStreamParameters.DefaultRead), this.TextEncoding);
        }

        /// <inheritdoc/>
        public TextWriter GetLogWriter()
        {
            ILogObserver logObserver = this.LogObserver;
            // This cast holds because LogObserver is always initialized to a SimpleLineLog and has
            // no setter.
            SimpleLineLog simpleLineLog = (SimpleLineLog)logObserver;
            return simpleLineLog.GetWriter();
        }

        /// <summary>
        ///     The serializer
        /// </summary>
        /// <returns>The xml element.</returns>
        public XElement SerializeNode()
        {
            return this.DoSerializeNode();
        }

        /// <summary>
        /// The de-serialize.
        /// </summary>
        /// <param name="element">The element.</param>
        public void DeSerializeNode(XElement element)
        {
            this.DoDeSerializeNode(element);
        }

        /// <summary>
        /// Writes the script as a session writes it: its file, text, runner and language.
        /// </summary>
        private XElement DoSerializeNode()
        {
            return new Sessions.ScriptElement
            {
                FilePath = this.FilePath?.ToString() ?? string.Empty,
                Lines = this.ReadScript(),
                Name = this.Name,
                ScriptTypeId = this.ScriptTypeId,
                ScriptLanguage = this.ScriptLanguage,
            }.SerializeToXElement();
        }

        /// <summary>
        /// Reads back the text and language written by <see cref="DoSerializeNode"/>.
        /// </summary>
        private void DoDeSerializeNode(XElement element)
        {
            var script = element.DeserializeFromXElement<Sessions.ScriptElement>();
            this.ScriptLanguage = script.ScriptLanguage;
            this.UpdateScript(script.Lines ?? string.Empty);
        }

        /// <summary>
        /// Reads the lines of the provided script text one at a time.
        /// </summary>
        /// <param name="script">The script text to be read from.</param>
        /// <returns>The script lines.</returns>
        private IEnumerable<string> LazyLineReader(string script)
        {
            using (var reader = new StringReader(script))
            {
                while (true)
                {
                    var line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    yield return line;
                }
            }
        }

        /// <summary>
        /// Sets a unique name for FilePath Managed Scripts
        /// </summary>
        private void SetUniqueName()
        {
            // reset the list of used names for the parent
            this.uniqueNamer.Clear();
            // The scripts of the parent node are counted as used names; with no parent, every name
            // is free.
            var matchingScripts = this.Parent?.Scripts;
            matchingScripts?.ForEach(s => this.uniqueNamer.AddUsedName(s.Name));

            // remove our existing name from matching scripts (if it exists). We are fine to keep it since new name must match file name
            if (!string.IsNullOrEmpty(this.Name))
            {
                // Removing the node's own name keeps it from conflicting with itself when it is
                // renamed after the same file.
                this.uniqueNamer.RemoveName(this.Name);
            }

            var previousName = this.uniqueNamer.CheckAndRename(Path.GetFileName(this.FilePath.LocalPath));
            this.SetName(previousName);
        }
    }
}
