namespace DortaTor.Csa.Evaluation.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using DortaTor.Csa.Evaluation.Data.Interfaces;

    /// <summary>
    /// A history item that represents a full path 
    /// </summary>
    internal class FileHistoryItem : IFileHistoryItem
    {
        /// <summary>
        /// The weakly held instance of the instance.
        /// </summary>
        private readonly WeakReference weakData = new WeakReference(null);

        /// <summary>
        /// Initializes a new instance of the <see cref="FileHistoryItem" /> class.
        /// </summary>
        /// <param name="data">The data that was imported/instancted from the file history.</param>
        /// <param name="format">The file format descriptor.</param>
        /// <param name="filePaths">The file path history.</param>
        public FileHistoryItem(object data, IFileFormatDescriptor format, params string[] filePaths)
        {
            data.AssertNotNull("data");
            format.AssertNotNull("format");
            filePaths.AssertNotNull("filePaths");
            // At least one path is required because the first one becomes RootFile.
            filePaths.Length.AssertGreaterThan(0, "filePaths.Length");

            // Held weakly so the history entry does not keep an imported data set alive; Data
            // returns null once it has been collected.
            this.weakData.Target = data;
            this.Format = format;
            // Wraps the caller's array without copying it, so later changes to that array show
            // through Files.
            this.Files = new ReadOnlyCollection<string>(filePaths);
            this.RootFile = filePaths.First();
        }

        /// <summary>
        /// Gets the file format descriptor.
        /// </summary>
        /// <value>
        /// The format.
        /// </value>
        public IFileFormatDescriptor Format { get; private set; }

        /// <summary>
        /// Gets the file path history that leads to the instance.
        /// </summary>
        /// <value>
        /// The files.
        /// </value>
        public IEnumerable<string> Files { get; private set; }

        /// <summary>
        /// Gets the root file from the history.
        /// </summary>
        /// <value>
        ///     The root file.
        /// </value>
        public string RootFile { get; private set; }

        /// <summary>
        /// Gets the data returned by the import operation.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public object Data
        {
            // May be null after garbage collection even though the constructor required non-null
            // data.
            get { return this.weakData.Target; }
        }
    }
}
