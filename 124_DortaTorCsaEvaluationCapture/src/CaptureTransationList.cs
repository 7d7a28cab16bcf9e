namespace DortaTor.Csa.Evaluation.Capture
{
    using System;
    using System.IO;
    using System.Linq;

    using DortaTor.Csa.Evaluation.Data;
    using DortaTor.Csa.Evaluation.Data.Enumerations;
    using DortaTor.Csa.Evaluation.Data.Exporters;
    using DortaTor.Csa.Evaluation.Data.Interfaces;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// A transaction that exports specific or active data to the target path
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "ExportStoreDataToFileTransaction", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Export a dataset to a csv or binary file with associated metadata.")]
    public class ExportStoreDataToFileTransaction : Transaction<string[]>, IContextAware
    {
        private readonly FileFormatterFactory formatterFactory;
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportStoreDataToFileTransaction"/> class. 
        /// </summary>
        public ExportStoreDataToFileTransaction(FileFormatterFactory factory)
        {
            factory.AssertNotNull("factory");
            this.formatterFactory = factory;

            this.ExportPath = string.Empty;
            this.FileFormat = "csv";
        }

        /// <inheritdoc/>
        public IObjectNode Context { get; set; }

        /// <summary>
        /// Gets or sets the directory or file path to export to. If it is not an existing directory, its directory and
        /// file name without extension are used.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The file path to export data to, file ending is trimmed and replaced according to FileFormat.")]
        public string ExportPath { get; set; }

        /// <summary>
        /// Gets or sets the file format to use. See <see cref="FileFormatterFactory"/> prepopulated list of valid options, at the
        /// time of this writing they are: "CSV", "BIN", and "BIN.GZ". If a cooresponding file exporter cannot be found
        /// using this string an exception will be raised.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The file format to use, 'csv', 'bin' or 'bin.gz'")]
        public string FileFormat { get; set; }

        /// <summary>
        /// Gets or sets the name of the DataSet to export, only used if there is history. If no history this will be ignored
        /// and the active data set used instead.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "The name of the data set to export.")]
        public string DataSetName { get; set; }

        /// <summary>
        /// Gets or sets the type ID of the series to export.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, HelpText = "The type ID of the series, e.g. 'all', 'rawsamples', 'fft', etc.")]
        public string SeriesTypeId { get; set; }

        /// <inheritdoc/>
        protected override string[] DoInvokeForResult()
        {
            var store = this.Context as IDataStore;
            ExceptionHelpers.AssertParameterNotNull(store, "store", "The Context must be an IDataStore!");
            
            if (string.IsNullOrWhiteSpace(this.ExportPath))
            {
                this.ExportPath = ApplicationDataPathSettings.DefaultExportDataFolder;
            }

            // Only an empty series type or "RawSamples" (ordinal, case-insensitive) gets past this
            // check; any other value, including "all", throws before a dataset is looked up.
            if (!string.IsNullOrWhiteSpace(this.SeriesTypeId) && !this.SeriesTypeId.EqualsOrdinal("RawSamples", true))
            {
                throw new NotImplementedException("Export of RawSamples is the only method supported!");
            }

            // With a name given, the first history entry matching case-insensitively wins, so
            // duplicate names resolve to the earliest one; an unmatched name yields null, caught
            // by the assert below.
            var dataset = string.IsNullOrWhiteSpace(this.DataSetName)
                ? store.ActiveData
                : store.History.FirstOrDefault(ds => ds.Name.EqualsOrdinal(this.DataSetName, true));

            dataset.AssertNotNull("dataset", "Could not find a dataset with name=\"{0}\", or no data is available.".FormatCurrent(this.DataSetName));

            var exporter = this.GetExporter();
            exporter.ExportSettings.RunIfType<DataSetExporterSettings>(s =>
                {
                    // The cast throws if the context's parent is not an IComponentInfoProvider; it
                    // runs only when the exporter settings are DataSetExporterSettings.
                    var owner = (IComponentInfoProvider)Context.Parent;
                    s.SourceComponentId = owner.Info.ComponentId;
                    // An empty or "all" series type leaves SelectedSeriesTypeIds as the exporter
                    // set it.
                    if (!string.IsNullOrWhiteSpace(SeriesTypeId) && !this.SeriesTypeId.EqualsIgnoreCase("all"))
                    {
                        s.SelectedSeriesTypeIds = new[] { SeriesTypeId };
                    }
                });

            exporter.ProcessData(dataset);

            // The first history entry's files are returned; an exporter that recorded no history
            // makes First throw.
            return exporter.FileHistory.First().Files.ToArray();
        }

        private IFileExporter<DataSet> GetExporter()
        {
            IFileExporter<DataSet> exporter;
            // An exact, case-insensitive format name is tried first; the substring fallbacks below
            // apply only when no name matches exactly.
            var formatDesc = this.formatterFactory.FileFormats.FirstOrDefault(f => f.FormatName.EqualsIgnoreCase(this.FileFormat) && f.SupportedType.IsAssignableFrom(typeof(DataSet)));
            if (formatDesc != null)
            {
                exporter = this.formatterFactory.GetExporter<DataSet>(formatDesc.FormatName);
            }
            else if (this.FileFormat.Contains("csv", true))
            {
                formatDesc = this.formatterFactory.FileFormats.FirstOrDefault(f => f.FormatName.Contains("csv", true) && f.SupportedType.IsAssignableFrom(typeof(DataSet)));
                exporter = this.formatterFactory.GetExporter<DataSet>(formatDesc.FormatName);
            }
            else if (this.FileFormat.Contains("bin", true))
            {
                formatDesc = this.formatterFactory.FileFormats.FirstOrDefault(f => f.FormatName.Contains("bin", true) && f.SupportedType.IsAssignableFrom(typeof(DataSet)));
                exporter = this.formatterFactory.GetExporter<DataSet>(formatDesc.FormatName);
            }
            else
            {
                throw new NotSupportedException("Unsupported File Format {0}".FormatCurrent(this.FileFormat));
            }

            // An existing directory is used as is; any other path is split into folder and file
            // name, so "out/run1.bin" gives folder "out" and name "run1", and the exporter applies
            // its own extension.
            if (Directory.Exists(this.ExportPath) == true)
            {
                exporter.ExportSettings.Path = this.ExportPath;
            }
            else
            {
                // A bare file name gives an empty directory name here.
                exporter.ExportSettings.Path = Path.GetDirectoryName(this.ExportPath);
                exporter.ExportSettings.FileNameOverride = Path.GetFileNameWithoutExtension(this.ExportPath);
                // Mode is set to New only when a file name is overridden; a plain directory keeps
                // the exporter's current mode.
                exporter.ExportSettings.Mode = ExportMode.New;
            }

            // Compression is keyed on the format string's ending, not on the matched format, so
            // "bin.gz" and "csv.gz" both compress.
            if (this.FileFormat.EndsWithOrdinal("gz", true))
            {
                exporter.ExportSettings.Compress = CompressionMode.Gzip;
            }

            return exporter;
        }
    }

    /// <summary>
    /// A transaction that clears all data in the DataStore.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "ClearStore", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Clear all data in the DataStore.")]
    public class ClearStoreTransaction : Transaction, IContextAware
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClearStoreTransaction"/> class. 
        /// </summary>
        public ClearStoreTransaction()
        {
        }

        /// <inheritdoc/>
        public IObjectNode Context { get; set; }

        /// <inheritdoc/>
        protected override void DoInvoke()
        {
            var store = this.Context as IDataStore;
            ExceptionHelpers.AssertParameterNotNull(store, "store", "The Store is not set or cannot be found!");
            store.ClearHistory();

            // A collection runs right after clearing so that memory held by the cleared history is
            // reclaimed now; GetTotalMemory(true) then waits for collection and finalization to
            // settle before returning.
            GC.Collect();
            GC.GetTotalMemory(true);

            return;
        }
    }
}
