/*
 * Base for file importers of T that holds the import settings, a formatter factory set once, the
 * supported formats and a newest-first file history, all guarded by the inherited LockObject.
 * Subclasses register formats through AddImportFormat and do their reading in DoLoad, which Load
 * runs under the lock. They open files with OpenStream and record results with AddToHistory. The
 * public list getters return read-only copies, so later additions never show in a result already
 * handed out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Exceptions;
using DortaTor.Csa.Evaluation.Data.Interfaces;


namespace DortaTor.Csa.Evaluation.Data.Importers
{
    public abstract class FileImporterBase<T> : DataSourceBase<T>, IFileImporter<T>
    {
        #region Constructor
        #region Ctor
        /// <summary>
        /// Creates a new <see cref="FileImporterBase{T}"/> object.
        /// </summary>
        /// <param name="settings">A settings object instance of type <see cref="IFileImporterSettings"/> containing settings that can control exporter behavior (including what Import path to use).</param>
        protected FileImporterBase(IFileImporterSettings settings)
        {
            settings.AssertNotNull(nameof(settings));
            ImportSettings = settings;
        }
        #endregion
        #endregion


        #region IFileFormatter Implementation
        public bool IsExporter => false;


        protected FileFormatterFactory FormatterFactory
        {
            get
            {
                lock (LockObject)
                {
                    return formatterFactory;
                }
            }
        }


        public virtual bool RequiresSeek => true;


        /// <exception cref="InvalidOperationException"><see cref="FormatterFactory"/> has already been assigned</exception>
        void IFileFormatter.Init(FileFormatterFactory formatterFactory)
        {
            formatterFactory.AssertNotNull(nameof(formatterFactory));


            lock (LockObject)
            {
                // A second Init throws even when given the same factory, so the factory stays
                // fixed once set.
                if (this.formatterFactory != null)
                {
                    throw new InvalidOperationException("The FormatterFactory is already initialized");
                }


                this.formatterFactory = formatterFactory;
            }
        }


        /// <summary>
        /// ToList copies the formats, and the read-only wrapper sits over that copy rather than the
        /// live list.
        /// </summary>
        public IEnumerable<IFileFormatDescriptor> SupportedFormats => fileFormats.AsLocked(LockObject).ToList().AsReadOnly();
        #endregion


        #region IFileImporter Implementation
        public IFileImporterSettings ImportSettings { get; }


        public IEnumerable<IFileHistoryItem> FileHistory => fileHistory.AsLocked(LockObject).ToList().AsReadOnly();


        public void Load()
        {
            lock (LockObject)
            {
                // C# locks are reentrant, so DoLoad may call AddImportFormat or AddToHistory on
                // the same thread without blocking; other threads wait until loading ends.
                ExceptionExtensions.ThrowOnError<ImporterExceptionArgs>(DoLoad, () => new ImporterExceptionArgs());
            }
        }


        protected abstract void DoLoad();


        protected Stream OpenStream(string fileName)
        {
            fileName.AssertNotNullOrEmpty(nameof(fileName));


            // An empty or whitespace path is replaced in the settings object itself, so the
            // default folder stays in place for later calls.
            if (string.IsNullOrWhiteSpace(ImportSettings.Path))
            {
                ImportSettings.Path = ApplicationDataPathSettings.DefaultExportDataFolder;
            }


            // If fileName is rooted, Path.Combine returns it unchanged and the settings path is
            // ignored.
            var pathName = Path.Combine(ImportSettings.Path, fileName);
            var ext = Path.GetExtension(pathName);


            // Any extension ending in "gz" (case-insensitive) is opened through a decompressing
            // stream; the file itself is opened for reading.
            if (ext.EndsWith("gz", true, CultureInfo.InvariantCulture))
            {
                // Any extension ending in gz matches, so "log.gz" and "log.tgz" both decompress; a
                // name without an extension gives an empty ext and falls through. Disposing the
                // GZipStream also closes the inner FileStream.
                return new GZipStream(new FileStream(pathName, FileMode.Open, FileAccess.Read, FileShare.Read), System.IO.Compression.CompressionMode.Decompress);
            }


            pathName = Path.ChangeExtension(pathName, ext);


            // FileMode.Open throws FileNotFoundException when the file is absent; the caller owns
            // the returned stream and must dispose it.
            return new FileStream(pathName, FileMode.Open, FileAccess.Read, FileShare.Read);
        }


        protected void AddImportFormat(IFileFormatDescriptor format)
        {
            format.AssertNotNull(nameof(format));


            lock (LockObject)
            {
                fileFormats.Add(format);
            }
        }


        protected void AddImportFormat<T2>(string formatName, string defaultExtension)
        {
            var format = new FileFormatDescriptor(typeof(T2), formatName, defaultExtension);
            AddImportFormat(format);
        }


        protected void AddToHistory(object data, IFileFormatDescriptor format, params string[] filePaths)
        {
            lock (LockObject)
            {
                // Inserting at index 0 keeps FileHistory newest first.
                fileHistory.Insert(0, new FileHistoryItem(data, format, filePaths));
            }
        }
        #endregion


        #region Fields
        private FileFormatterFactory formatterFactory;

        private readonly List<IFileFormatDescriptor> fileFormats = new List<IFileFormatDescriptor>();
        private readonly List<IFileHistoryItem> fileHistory = new List<IFileHistoryItem>();
        #endregion
    }
}
