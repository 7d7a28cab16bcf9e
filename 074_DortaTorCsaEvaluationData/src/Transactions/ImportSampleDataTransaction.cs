/*
 * Scriptable transaction that imports raw sample data files into a data store and returns the
 * imported file names. Scripts set the path, format, data set name, file filter and merge mode.
 * DataStore or Context supplies the target store. DoInvokeForResult picks an importer for the
 * format, loads it, and gathers each source filter's data into one new data set under the type id
 * "RawSamples". It names the set from the property, the data's tag, or the file name, in that
 * order, then adds it or merges it into a same-named set. GetRawSamplesImporter passes only the
 * path and file filter to the importer settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Importers;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Data.Transactions
{
    [Transaction(
        IsScriptable = true,
        ScriptedName = "ImportSampleData",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "Import a raw sample data from a csv or binary file using associated metadata.")]
    public class ImportSampleDataTransaction : Transaction<string[]>, IContextAware
    {
        private FileFormatterFactory formatterFactory;

        /// <summary>
        /// Sets the defaults the attributes advertise: empty filter and path, "csv" format.
        /// DataSetName stays null until set.
        /// </summary>
        public ImportSampleDataTransaction(FileFormatterFactory factory)
        {
            factory.AssertNotNull("factory");

            formatterFactory = factory;
            FileFilter = string.Empty;
            ImportPath = string.Empty;
            FileFormat = "csv";
        }

        /// <summary>
        /// Used only when DataStore is null, to find the target store.
        /// </summary>
        public IObjectNode Context { get; set; }

        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 0,
            HelpText = "The directory path to import data from.",
            DefaultValue = "")]
        public string ImportPath { get; set; }

        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 1,
            HelpText = "The file format to use, 'csv', 'bin' or 'bin.gz'",
            DefaultValue = "csv")]
        public string FileFormat { get; set; }

        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 2,
            HelpText = "The name of the data set to import.",
            DefaultValue = "DataSet")]
        public string DataSetName { get; set; }

        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 3,
            HelpText = "The exact file name or wildcard filter such as *.csv",
            DefaultValue = "")]
        public string FileFilter { get; set; }

        [TransactionProperties(
            IsScriptable = true,
            ScriptOrder = 4,
            HelpText = "Merge option if a data set with the same name already exists",
            DefaultValue = "None")]
        public MergeOption MergeMode { get; set; }

        /// <summary>
        /// Not scriptable: lets code supply the store directly and bypass the Context lookup.
        /// </summary>
        [TransactionProperties(IsScriptable = false)]
        public IDataStore DataStore { get; set; }

        protected override string[] DoInvokeForResult()
        {
            IDataStore store;
            if (DataStore == null)
            {
                store = Context as IDataStore ??
                    Context.GetSubNodesOfType<IDataStore>().FirstOrDefault();

                // Fails with the given message when neither Context nor its sub-nodes provide a
                // store.
                store.AssertNotNull("store", "The Context must be an IDataStore!");
            }
            else
            {
                store = DataStore;
            }

            if (string.IsNullOrWhiteSpace(ImportPath))
            {
                // An empty path falls back to the default export folder and is stored back into
                // ImportPath.
                ImportPath = ApplicationDataPathSettings.DefaultExportDataFolder;
            }

            var fileImporter = GetRawSamplesImporter();
            // The importer must also be an IMultiDataSource, otherwise the cast throws.
            var importer = (IMultiDataSource<ISampleData>)fileImporter;

            // Loading first fills SourceFilters and FileHistory, which the steps below read.
            fileImporter.Load();

            var dataset = new DataSet();
            dataset.Name = DataSetName;

            // Empty filters are skipped. Each remaining filter becomes one series keyed by the
            // source path of its first history entry.
            foreach (string filter in importer.SourceFilters.Where(f => !string.IsNullOrEmpty(f)))
            {
                ISampleData data = importer.PullData(filter);
                // Once a tag sets the name, later data no longer changes it.
                if (string.IsNullOrWhiteSpace(dataset.Name))
                {
                    dataset.Name = data.DataHistory.First().Tag;
                }
                dataset.StoreSeries(data.DataHistory.First().SourcePath, "RawSamples", data);
            }

            // A blank name or "untagged" (any case) is replaced: "x/dataset_7.bin" yields
            // "dataset_7", and no match yields "DataSet_0".
            if (string.IsNullOrWhiteSpace(dataset.Name) ||
                "untagged".EqualsIgnoreCase(dataset.Name))
            {
                var match = Regex.Match(fileImporter.FileHistory.FirstOrDefault()?.Files?.FirstOrDefault() ?? string.Empty, "[dD]ata[sS]et_\\d+");

                dataset.Name = match.Success ? match.Groups[0].Value : "DataSet_0";
            }

            var dataSetInStore = store.History
               .FirstOrDefault(ds => ds.Name.EqualsOrdinal(dataset.Name, true));

            // MergeMode None always adds a new set, even when the name already exists.
            if (dataSetInStore == null || MergeMode == MergeOption.None)
            {
                store.Add(dataset);
            }
            else
            {
                dataSetInStore.Merge(dataset, MergeMode);
            }

            // Flattens the files of every history entry into the result.
            return fileImporter.FileHistory.SelectMany(h => h.Files).ToArray();
        }

        private IFileImporter<ISampleData> GetRawSamplesImporter()
        {
            // "csv" gives "csv, *csv" and "bin.gz" gives "bin.gz, *bin". Anything else is searched
            // as is.
            string format = (FileFormat.Contains("csv"))
                ? FileFormat + ", *csv"
                : (FileFormat.Contains("bin"))
                    ? FileFormat + ", *bin"
                    : FileFormat;
            // If no format matches, format2Use is null and the next line throws.
            var format2Use = formatterFactory.SearchFormats(format, typeof(ISampleData)).FirstOrDefault();
            var fileImporter = formatterFactory.GetImporter<ISampleData>(format2Use.FormatName);
            // Settings are applied only when the importer uses SampleDataImporterSettings.
            fileImporter.ImportSettings.RunIfType<SampleDataImporterSettings>(s =>
            {
                s.Path = ImportPath;
                s.FileName = FileFilter;
            });
            return fileImporter;
        }
    }
}
