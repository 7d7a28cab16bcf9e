using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Data.Exporters
{
    /// <summary>
    /// Serves as a base class for creation of new <see cref="IFileExporter"/> implementations.
    /// </summary>
    public abstract class FileExporterBase : IFileExporter
    {
        private readonly IFileExporterSettings exportSettings;
        private readonly Dictionary<IFileFormatDescriptor, Action<Object>> fileExporters = new Dictionary<IFileFormatDescriptor, Action<Object>>();
        private readonly List<IFileHistoryItem> fileHistory = new List<IFileHistoryItem>();
        private FileFormatterFactory formatterFactory;
        private UniqueNamer uniqueNamer = new UniqueNamer();
        private Boolean isProcessing;

        /// <summary>
        /// Instantiates a new instance of <see cref="FileExporterBase"/>
        /// </summary>
        /// <param name="settings">The default export settings.</param>
        protected FileExporterBase(IFileExporterSettings settings)
        {
            settings.AssertNotNull(nameof(settings));
            this.exportSettings = settings;
        }

        /// <summary>
        /// Occurs when the processing state of the transmitter has changed.
        /// </summary>
        public event EventHandler<DataChangeEventArgs> DataProcessChange;

        /// <summary>
        /// Indicates whether the formatter is able to output the data.
        /// </summary>
        public Boolean IsExporter
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Indicates whether the exporter requires a stream capable of seeking.
        /// </summary>
        /// <remarks>
        /// When <c>true</c> compression is not applied to the opened stream.
        /// </remarks>
        public virtual Boolean RequiresSeek
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the supported file formats.
        /// </summary>
        public IEnumerable<IFileFormatDescriptor> SupportedFormats
        {
            get
            {
                return fileExporters.Keys;
            }
        }

        /// <summary>
        /// The backing settings fot he exporter.
        /// </summary>
        public IFileExporterSettings ExportSettings
        {
            get
            {
                return exportSettings;
            }   
        }

        /// <summary>
        /// Returns the file history for the exporter.
        /// </summary>
        public IEnumerable<IFileHistoryItem> FileHistory
        {
            get
            {
                return fileHistory.AsReadOnly();
            }
        }

        /// <summary>
        /// Provides access to the factory that created the formatter on initialization.
        /// </summary>
        protected FileFormatterFactory FormatterFactory
        {
            get
            {
                return formatterFactory;
            }
        }

        /// <summary>
        /// Outputs the supplied <paramref name="data"/> to a file.
        /// </summary>
        /// <param name="data">The data to output.</param>
        /// <remarks>
        /// The implementations behavior relies heavily upon the parameter types used by the implementation.
        /// More than likely an <see cref="IMultiDataTarget{T}"/> implementation is required.
        /// </remarks>
        public void ProcessData(Object data)
        {
            // Proxy types are stripped so that registration by the real type still matches.
            Type targetType = data.GetType().StripProxyTypes();
            var actions = fileExporters.Where(p => 
                p.Key.SupportedType.IsAssignableFrom(targetType));
            if (!actions.Any())
            {
                throw new NotSupportedException($"The type {targetType} is not supported by {GetType().StripProxyTypes()}");
            }

            // Among entries for the selected format, an exact type match wins over an assignable
            // interface. This avoids casting to an unintended registration.
            Action<Object> exportMethod = actions.Where(p => p.Key.FormatName.Equals(ExportSettings.Format))
                .OrderBy(p => p.Key.SupportedType == targetType ? 0 : 1).Select(p => p.Value).FirstOrDefault();
            if (exportMethod == null)
            {
                throw new NotSupportedException($"The format {ExportSettings.Format} is not supported by {GetType().StripProxyTypes()}");
            }

            try
            {
                // The flag suppresses the nested event from the typed handler, so exactly one
                // DataProcessChange is raised per call.
                isProcessing = true;
                exportMethod(data);
            }
            finally
            {
                isProcessing = false;
            }

            // The event is raised only after a successful export. An exception skips it.
            OnProcessDataChanged();
        }

        void IFileFormatter.Init(FileFormatterFactory formatterFactory)
        {
            formatterFactory.AssertNotNull(nameof(formatterFactory));
            // Init may run only once per instance; a second call throws.
            if (this.formatterFactory != null)
            {
                throw new InvalidOperationException("The FormatterFactory is already initialized");
            }

            this.formatterFactory = formatterFactory;
        }

        /// <summary>
        /// Opens a stream using the member <see cref="ExportSettings"/> to control path, compression, and overwrite behavior.
        /// </summary>
        /// <param name="fileName">The file name, without extension, to create.</param>
        /// <param name="extension">The extension to append to the file name.</param>
        /// <param name="actualPath">The actual path used under the effect of the export settings.</param>
        /// <returns>The newly opened <see cref="Stream"/>.</returns>
        protected Stream OpenStream(String fileName, String extension, out String actualPath)
        {
            fileName.AssertNotNullOrEmpty(nameof(fileName));
            extension.AssertNotNull(nameof(extension));
            // An empty path is replaced in the shared settings object itself, so later exports
            // reuse the default folder.
            if (String.IsNullOrWhiteSpace(ExportSettings.Path))
            {
                ExportSettings.Path = ApplicationDataPathSettings.DefaultExportDataFolder;
            }

            actualPath = Path.Combine(ExportSettings.Path, fileName);
            // Create maps to CreateNew, which throws if the file exists. Any other mode that is
            // not Append overwrites the file, and Iterate gets a fresh name first.
            FileMode mode = ExportSettings.Mode == Enumerations.ExportMode.Append ? FileMode.Append :
                ExportSettings.Mode == Enumerations.ExportMode.Create ? FileMode.CreateNew :
                FileMode.Create;
            if (ExportSettings.Compress == Enumerations.CompressionMode.GZip && !RequiresSeek)
            {
                // For example, extension "csv" becomes "csv.gz", giving "name.csv.gz". An
                // extension already ending in "gz" is left unchanged.
                extension = extension.EndsWith("gz", StringComparison.InvariantCultureIgnoreCase) ? extension : extension + ".gz";
                actualPath = Path.ChangeExtension(actualPath, extension);
                // An existing gzip file cannot just have data appended in place here. The existing
                // content is recompressed into a new stream that continues writing.
                if (File.Exists(actualPath) && mode == FileMode.Append)
                {
                    return HandleGZipAppend(actualPath);
                }

                actualPath = ExportSettings.Mode == Enumerations.ExportMode.Iterate ? CreateUniqueFileName(actualPath) : actualPath;
                if (ExportSettings.Mode != Enumerations.ExportMode.Append)
                {
                    // ReadWrite is used here because FileMode.Append accepts only Write access.
                    return new GZipStream(new FileStream(actualPath, mode, FileAccess.ReadWrite), CompressionMode.Compress);
                }

                return new GZipStream(new FileStream(actualPath, mode, FileAccess.Write), CompressionMode.Compress);
            }
            else
            {
                actualPath = Path.ChangeExtension(actualPath, extension);
                actualPath = ExportSettings.Mode == Enumerations.ExportMode.Iterate ? CreateUniqueFileName(actualPath) : actualPath;
                if (ExportSettings.Mode != Enumerations.ExportMode.Append)
                {
                    return new FileStream(actualPath, mode, FileAccess.ReadWrite);
                }

                return new FileStream(actualPath, mode, FileAccess.Write);
            }
        }

        /// <summary>
        /// Adds the method to use to process a given piece of data.
        /// </summary>
        /// <param name="format">The format to use when selecting the process method.</param>
        /// <param name="processData">The method to invoke when processing the data.</param>
        protected void AddExportMethod(IFileFormatDescriptor format, Action<Object> processData)
        {
            format.AssertNotNull(nameof(format));
            processData.AssertNotNull(nameof(processData));
            // Registering the same descriptor again replaces the earlier handler.
            fileExporters[format] = processData;
        }

        /// <summary>
        /// Adds the method to use to process a given piece of data.
        /// </summary>
        /// <typeparam name="T">The type of data to process.</typeparam>
        /// <param name="formatName">The name of the format.</param>
        /// <param name="defaultExtension">The default extension.</param>
        protected void AddExportMethod<T>(String formatName, String defaultExtension)
        {
            FileFormatDescriptor descriptor = new FileFormatDescriptor(typeof(T), formatName, defaultExtension);
            // This cast throws if the derived class does not implement IFileExporter<T> for every
            // type it registers.
            IFileExporter<T> tgt = (IFileExporter<T>)(Object)this;
            fileExporters[descriptor] = (Object obj) =>
            {
                tgt.ProcessData((T)obj);
            };
        }

        /// <summary>
        /// Adds a history item to the formatter's file history.
        /// </summary>
        /// <param name="data">The data used to create at the very least a single file.</param>
        /// <param name="format">The format to export.</param>
        /// <param name="filePaths">The file path that was created.</param>
        protected void AddToHistory(Object data, IFileFormatDescriptor format, params String[] filePaths)
        {
            // Newest entries go first, so index 0 is always the latest export.
            fileHistory.Insert(0, new FileHistoryItem(data, format, filePaths));
        }

        /// <summary>
        /// Raises the <see cref="DataProcessChange"/> event when no processing is in progress.
        /// </summary>
        protected void OnProcessDataChanged()
        {
            if (!isProcessing)
            {
                new DataChangeEventArgs().Raise(this, ref DataProcessChange);
            }
        }

        private Stream HandleGZipAppend(String actualPath)
        {
            // The existing archive is moved to a random temporary name so the original path can be
            // recreated.
            String appendPath = Path.Combine(ApplicationDataPathSettings.TempDataFolder, Path.GetRandomFileName());
            if (File.Exists(appendPath))
            {
                File.Delete(appendPath);
            }

            // Directory.Move also moves files, and it keeps the move a rename on the same volume.
            Directory.Move(actualPath, appendPath);
            GZipStream stream = new GZipStream(new FileStream(actualPath, FileMode.Create, FileAccess.Write), CompressionMode.Compress);
            try
            {
                using (GZipStream previous = new GZipStream(new FileStream(appendPath, FileMode.Open, FileAccess.Read), CompressionMode.Decompress))
                {
                    // The old content is decompressed and recompressed into the new stream before the
                    // caller writes. The result is one continuous gzip stream holding both parts.
                    previous.CopyTo(stream);
                }
            }
            catch
            {
                stream.Dispose();
                File.Delete(actualPath);
                Directory.Move(appendPath, actualPath);
                throw;
            }

            File.Delete(appendPath);
            return stream;
        }

        private String CreateUniqueFileName(String actualPath)
        {
            String extension = Path.GetExtension(actualPath);
            if (extension.Equals(".gz", StringComparison.InvariantCultureIgnoreCase))
            {
                extension = Path.GetExtension(Path.ChangeExtension(actualPath, null)) + extension;
            }

            // The loop repeats until no file exists at the candidate path.
            while (File.Exists(actualPath))
            {
                // The extension is removed before renaming so the suffix lands before it. It is
                // added back afterwards, so "data.csv" can become a renamed "data" plus ".csv".
                String sanitizedPath = actualPath.Substring(0, actualPath.Length - extension.Length);
                String uniquePath = uniqueNamer.CheckAndRename(sanitizedPath);
                actualPath = uniquePath + extension;
            }

            return actualPath;
        }
    }
}
