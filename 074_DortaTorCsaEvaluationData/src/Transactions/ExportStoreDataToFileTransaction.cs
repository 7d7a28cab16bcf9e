using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Utilities;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation.Data.Exporters;

namespace DortaTor.Csa.Evaluation.Data.Transactions
{
    /// <summary>
    /// Export a binary or comma seperated file with associated meta information
    /// </summary>
    /// <remarks>Exports any data belonging to a <see cref="IDataStore"/>, either the active dataset or an identified one
    /// e.g. to a csv or binary file plus metadata information.</remarks>
    [Transaction(
         IsScriptable = true,
         ScriptedName = "ExportStoreDataToFile",
         UpdatesHardware = false,
         UpdatesDevice = false,
         UpdatesSoftware = true,
         HelpText = "Export a dataset to a csv or binary file with associated metadata.")]
    public class ExportStoreDataToFileTransaction : Transaction<string[]>, IContextAware
    {
        /// <summary>
        /// Supplies the formats searched when picking the exporter for FileFormat.
        /// </summary>
        private readonly FileFormatterFactory formatterFactory;

        /// <summary>
        /// Gets or sets the mode in which the export is performed.
        /// </summary>
        /// <value>The export mode.</value>
        /// <remarks>Defaults to <see cref="ExportMode.Create"/></remarks>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 4, HelpText = "The export mode, e.g. 'Overwrite', 'Create', 'Iterate'.", DefaultValue = "Create")]
        public ExportMode ExportMode { get; set; } = ExportMode.Create;

        /// <summary>Initializes a new instance of the <see cref="ExportStoreDataToFileTransaction" /> class.</summary>
        /// <param name="factory">The factory.</param>
        /// <exception cref="ArgumentNullException">factory</exception>
        public ExportStoreDataToFileTransaction(FileFormatterFactory factory)
        {
            factory.AssertNotNull(nameof(factory));
            formatterFactory = factory;
            // Empty path is replaced at invoke time by the default export folder.
            ExportPath = string.Empty;
            FileFormat = "csv";
        }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public IObjectNode Context { get; set; }

        /// <summary>
        /// Gets the path to write the data to.
        /// </summary>
        /// <value>The path to export the file. Defaults to the <see cref="ApplicationDataPathSettings.DefaultExportDataFolder"/></value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The file path to export data to, file ending is trimmed and replaced according to FileFormat.")]
        public string ExportPath { get; set; }

        /// <summary>
        /// Gets the file format to export, e.g. "csv" or "bin".
        /// </summary>
        /// <value>The format type, either 'csv' or 'bin'.</value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The file format to use, 'csv', 'bin' or 'bin.gz'")]
        public string FileFormat { get; set; }

        /// <summary>
        /// Gets or sets the name of the data set to export.
        /// </summary>
        /// <value>The name of the data set to export. Leave empty for the <see cref="IDataStore.ActiveData"/>.</value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "The name of the data set to export.")]
        public string DataSetName { get; set; }

        /// <summary>
        /// The type id of the series to export; empty or 'all' exports every series.
        /// </summary>
        /// <value>The series type identifier.</value>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 3, HelpText = "The type ID of the series, e.g. 'all', 'rawsamples', 'fft', etc.")]
        public string SeriesTypeId { get; set; }

        /// <summary>
        /// Performs the transaction
        /// </summary>
        /// <exception cref="System.InvalidOperationException">No data available to show.</exception>
        protected override string[] DoInvokeForResult()
        {
            // Context may be the store or a node holding one; the first store among sub nodes is
            // used otherwise.
            var dataStore = (Context as IDataStore) ?? Context.GetSubNodesOfType<IDataStore>().FirstOrDefault();
            dataStore.AssertNotNull("store", "The Context must be an IDataStore!");

            // allow for shorthand so you don't have to retrieve the whole path from software, e.g. AppData
            if(string.IsNullOrWhiteSpace(ExportPath))
            {
                // A blank path falls back to the default export folder, so scripts need not know
                // the full application data path.
                ExportPath = ApplicationDataPathSettings.DefaultExportDataFolder;
            }

            // if no name is passed, use active data set
            var chartSource = string.IsNullOrWhiteSpace(DataSetName) ? dataStore.ActiveData : dataStore.History.FirstOrDefault(ds => ds.Name.EqualsOrdinal(DataSetName, true));
            // Null here means either the name matched nothing or there is no active data; both
            // report the same message.
            chartSource.AssertNotNull("dataset", $"Could not find a dataset with name=\"{DataSetName}\", or no data is available.");

            var exporter = GetExporter();

            // get the data source where data is extracted from the chart
            exporter.ExportSettings.RunIfType<DataSetExporterSettings>(s =>
            {
                // Context's parent must provide component info; a parent without it throws an
                // invalid cast here.
                var ctx = (IComponentInfoProvider)Context.Parent;
                if(Directory.Exists(ExportPath))
                {
                    s.Mode = ExportMode;
                }
                s.SourceComponentId = ctx.Info.ComponentId;
                // Only a single series type can be selected; blank or "all" leaves the selection
                // empty so every series is exported.
                if(!string.IsNullOrWhiteSpace(SeriesTypeId) && !SeriesTypeId.EqualsIgnoreCase("all"))
                {
                    s.SelectedSeriesTypeIds = Enumerable.Repeat(SeriesTypeId, 1);
                }
            });

            exporter.ProcessData(chartSource);

            // Returns the files of the first history entry, which lists the metadata xml first and
            // then the series files.
            return exporter.FileHistory.First().Files.ToArray();
        }

        private IFileExporter<DataSet> GetExporter()
        {
            // Turns a plain format such as "csv" into a search pattern, e.g. "csv, *csv*", so
            // composite names like "ace-dataset-csv-xml" are found. "acesamples" is tested first
            // because it matches case-sensitively; any other text is passed through unchanged.
            string compositeFormatName = FileFormat.Contains("acesamples")
                ? $"{FileFormat}, *acesamples*"
                : FileFormat.Contains("csv", true)
                ? $"{FileFormat}, *csv*"
                : FileFormat.Contains("bin", true)
                ? $"{FileFormat}, *bin*"
                : FileFormat;
            // get the correct formatter
            var formatDescriptor = formatterFactory.SearchFormats(compositeFormatName, typeof(DataSet)).FirstOrDefault();

            // create the exporter instance and configure the export settings
            var exporter = formatterFactory.GetExporter<DataSet>(formatDescriptor.FormatName);
            // An existing folder gets the generated file name; otherwise the path is treated as
            // folder plus file name, and its extension is dropped in favour of the format's own.
            if(Directory.Exists(ExportPath))
            {
                exporter.ExportSettings.Path = ExportPath;
            }
            else
            {
                exporter.ExportSettings.Path = Path.GetDirectoryName(ExportPath);
                exporter.ExportSettings.FileNameOverride = Path.GetFileNameWithoutExtension(ExportPath);
                // An explicit file name would collide on repeat exports, so that case always
                // overwrites, ignoring ExportMode.
                exporter.ExportSettings.Mode = ExportMode.Overwrite;
            }

            // check for compression in MatlabGzipFileExporter scenario
            if(FileFormat.EndsWithOrdinal("gz", true))
            {
                // Any format ending in "gz", e.g. "bin.gz", turns on gzip compression.
                exporter.ExportSettings.Compress = CompressionMode.GZip;
            }

            return exporter;
        }
    }
}
