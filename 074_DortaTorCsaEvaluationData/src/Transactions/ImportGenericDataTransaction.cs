/*
 * A non-scriptable variant of the sample import that prefers a "generic" formatter and passes
 * complex-data, second-file and sample-frequency overrides to the importer. DoInvokeForResult
 * resolves a data store, defaults the import path, and loads the files. It then pulls each
 * non-empty source filter's data into a new data set under the type id "RawSamples" and names the
 * set. Finally it adds the set to the store or merges it into a same-named one, and returns every
 * imported file name. The base flow is replaced, not called.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Importers;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Data.Transactions
{
    [Transaction(
        IsScriptable = false,
        ScriptedName = "ImportGenericData",
        UpdatesHardware = false,
        UpdatesDevice = false,
        UpdatesSoftware = true,
        HelpText = "Import a generic sample data from a csv or txt file. Multiple columns are parsed as separate channels. If column headers exist they will be used as the channel name.")]
    public class ImportGenericDataTransaction : ImportSampleDataTransaction
    {
        /// <summary>
        /// Kept here because the base class's factory field is private.
        /// </summary>
        private readonly FileFormatterFactory formatterFactory;

        public ImportGenericDataTransaction(FileFormatterFactory factory)
            : base(factory)
        {
            factory.AssertNotNull("factory");
            formatterFactory = factory;
        }

        /// <summary>
        /// Like ComplexOption, SecondFilePath and SampleFrequency, this takes effect only when the
        /// importer's settings are SampleDataImporterSettings.
        /// </summary>
        public bool IsComplex { get; set; }

        public string ComplexOption { get; set; }

        public string SecondFilePath { get; set; }

        public decimal? SampleFrequency { get; set; }

        protected override string[] DoInvokeForResult()
        {
            IDataStore store;
            // An explicitly set DataStore wins. Otherwise the Context itself, or its first
            // IDataStore sub-node, is used, and the assertion fails when neither exists.
            if (DataStore == null)
            {
                store = Context as IDataStore ??
                    Context.GetSubNodesOfType<IDataStore>().FirstOrDefault();

                store.AssertNotNull("store", "The Context must be an IDataStore!");
            }
            else
            {
                store = DataStore;
            }

            if (string.IsNullOrWhiteSpace(ImportPath))
            {
                // Writes back to the property, so the default folder persists on this instance.
                ImportPath = ApplicationDataPathSettings.DefaultExportDataFolder;
            }

            var fileImporter = GetRawSamplesImporter();
            // Assumes the importer also implements IMultiDataSource. If it does not, the cast
            // throws InvalidCastException.
            var importer = (IMultiDataSource<ISampleData>)fileImporter;

            // Load must run before SourceFilters and PullData are read.
            fileImporter.Load();

            var dataSet = new DataSet
            {
                Name = DataSetName
            };

            foreach (string filter in importer.SourceFilters.Where(f => !string.IsNullOrEmpty(f)))
            {
                ISampleData data = importer.PullData(filter);
                // With no DataSetName, the tag of the first pulled data's first history entry
                // names the set.
                if (string.IsNullOrWhiteSpace(dataSet.Name))
                {
                    dataSet.Name = data.DataHistory.First().Tag;
                }
                dataSet.StoreSeries(data.DataHistory.First().SourcePath, "RawSamples", data);
            }

            if (string.IsNullOrWhiteSpace(dataSet.Name) ||
                "untagged".EqualsIgnoreCase(dataSet.Name))
            {
                // Fallback name from the first imported file: "run/DataSet_12.csv" yields
                // "DataSet_12", and no match yields "DataSet_0".
                var match = Regex.Match(fileImporter.FileHistory.FirstOrDefault()?.Files?.FirstOrDefault() ?? string.Empty, "[dD]ata[sS]et_\\d+");

                dataSet.Name = match.Success ? match.Groups[0].Value : "DataSet_0";
            }

            var dataSetInStore = store.History
               .FirstOrDefault(ds => ds.Name.EqualsOrdinal(dataSet.Name, true));

            // With MergeOption.None, the set is added even when a same-named set already exists.
            if (dataSetInStore == null || MergeMode == MergeOption.None)
            {
                store.Add(dataSet);  
            }
            else
            {
                dataSetInStore.Merge(dataSet, MergeMode);
            }

            return fileImporter.FileHistory.SelectMany(h => h.Files).ToArray();
        }

        private IFileImporter<ISampleData> GetRawSamplesImporter()
        {
            // "csv" becomes "csv, *csv" and "txt" becomes "txt, *txt". Other formats pass
            // unchanged.
            string format = (FileFormat.Contains("csv"))
                ? FileFormat + ", *csv"
                : (FileFormat.Contains("txt"))
                    ? FileFormat + ", *txt"
                    : FileFormat;
            var sampleFormats = formatterFactory.SearchFormats(format, typeof(ISampleData));
            // Takes the first format whose name contains "generic" (case-sensitive), otherwise the
            // first found. An empty search leaves format2Use null, and the next line throws.
            var format2Use = sampleFormats.FirstOrDefault(f => f.FormatName.Contains("generic")) ??
                                sampleFormats.FirstOrDefault();
            var fileImporter = formatterFactory.GetImporter<ISampleData>(format2Use.FormatName);
            fileImporter.ImportSettings.RunIfType<SampleDataImporterSettings>(s =>
            {
                s.Path = ImportPath;
                s.FileName = FileFilter;
                // Metadata is ignored, so only the overrides below describe the data.
                s.UseMetaData = false;
                s.IsComplexOverride = IsComplex;
                s.ComplexOption = ComplexOption;
                s.SecondFilePath = SecondFilePath;
                s.SampleFrequencyOverride = SampleFrequency;
            });
            return fileImporter;
        }
    }
}
