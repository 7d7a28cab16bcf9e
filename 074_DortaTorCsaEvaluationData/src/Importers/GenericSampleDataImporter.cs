/*
 * Reads delimited sample files (comma- or tab-separated, or two files merged) into per-column
 * value lists, wraps each column as real or complex sample data, and serves them to callers
 * through count and pull methods. DoLoad drives the import: it checks settings, picks one file,
 * reads the raw columns, then builds series either from an XML metadata file matched by column
 * name or order, or from settings alone. Every read and write of the shared importedData
 * dictionary in the count and pull methods happens under LockObject. Pulling removes samples from
 * the stored series, so later pulls continue where the last one stopped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;

using DortaTor.Csa;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Evaluation.Data.Exceptions;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Validation;

using Microsoft.VisualBasic.FileIO;

namespace DortaTor.Csa.Evaluation.Data.Importers
{
    public class GenericSampleDataImporter : FileImporterBase<ISampleData>
    {
        #region Public Methods

        /// <summary>
        /// Each name in FormatNames is registered for the interface and concrete types, both real
        /// and complex, with its last dash segment as the extension; for example,
        /// "generic-sampledata-csv" registers "csv".
        /// </summary>
        public GenericSampleDataImporter(SampleDataImporterSettings settings) : base(settings)
        {
            // arg check
            settings.AssertNotNull(nameof(settings));

            this.sampleImportSettings = settings;

            foreach (string name in FormatNames)
            {
                // note: need to repeat the format descriptors to accommodate the alternative file format names
                this.AddImportFormat<ISampleData>(name, name.Split('-').Last());
                this.AddImportFormat<SampleData>(name, name.Split('-').Last());
                this.AddImportFormat<IComplexSampleData>(name, name.Split('-').Last());
                this.AddImportFormat<ComplexSampleData>(name, name.Split('-').Last());
            }
        }

        #endregion Public Methods

        #region Public Properties

        public override IEnumerable<string> SourceFilters
        {
            get
            {
                // The leading empty string is the "no filter" entry, which the count and pull
                // methods treat as covering all series; the remaining entries are the series keys,
                // including drained ones whose value is null.
                return Enumerable.Repeat(string.Empty, 1).Concat(
                            importedData.AsLocked(LockObject).Select(p => p.Key)).ToList();
            }
        }

        #endregion Public Properties

        #region Public Methods

        public override long GetContinuousDataItemCount(string sourceFilter)
        {
            lock (LockObject)
            {
                if (string.IsNullOrEmpty(sourceFilter))
                {
                    // With no filter, this returns the count of the first non-null series in
                    // enumeration order rather than a sum; with series of 100 and 50 samples it
                    // returns 100 if the 100-sample series comes first.
                    return importedData.Values.FirstOrDefault(s => s != null)?.SampleCount ?? 0;
                }

                // Unknown keys and drained (null) series both report zero.
                return importedData.TryGetValue(sourceFilter, out var sampleData) ? sampleData?.SampleCount ?? 0 : 0;
            }
        }

        public override long GetTotalDataItemCount(string sourceFilter)
        {
            lock (LockObject)
            {
                if (string.IsNullOrEmpty(sourceFilter))
                {
                    // Sums every non-null series; for the same 100 and 50 samples this gives 150.
                    return importedData.Values.Where(s => s != null)
                                        .Aggregate(0L, (c, s) => s.SampleCount + c);
                }

                return importedData.TryGetValue(sourceFilter, out var samples) ? samples?.SampleCount ?? 0 : 0;
            }
        }

        #endregion Public Methods

        #region Protected Methods

        protected override ISampleData DoPullData(int count, string filter)
        {
            lock (LockObject)
            {
                ISampleData result = null;

                if (string.IsNullOrEmpty(filter))
                {
                    // note: assume the profile whith older time stamp takes precedence to fill the profile list
                    // order profiles by time stamp
                    var item = importedData
                                .OrderBy(v => v.Value?.DataHistory
                                            ?.FirstOrDefault()
                                            ?.CreationDate ?? DateTime.MaxValue)
                                        .ThenBy(v => v.Key).FirstOrDefault();

                    filter = item.Key;
                    result = item.Value;
                }
                else
                {
                    importedData.TryGetValue(filter, out result);
                }

                if (result is null)
                {
                    throw new Exception<DataSourceExceptionArgs>(new DataSourceExceptionArgs(),
                        "No data is available to pull!");
                }

                int loadedSampleCount = result.SampleCount;

                // The requested count is adjusted against the loaded sample count before it is
                // used to split the series.
                count = SampleData.GetSafeSampleCount(count, loadedSampleCount);

                // When everything is taken, the key is kept with a null value, so it still appears
                // in SourceFilters but reports zero samples.
                if (count == loadedSampleCount)
                {
                    importedData[filter] = null;
                }
                else
                {
                    // note: remove the samples we already have from the profiles list
                    importedData[filter] = result.GetRange(count, loadedSampleCount - 1);

                    // note: make a copy of the samples to avoid any referencing issues
                    result = result.GetRange(0, count - 1);
                }

                return result;
            }
        }

        /// <summary>
        /// Only empties the dictionary; DoLoad calls ClearData first, so each load starts from an
        /// empty store.
        /// </summary>
        protected override void DoClearData()
        {
            importedData.Clear();
        }

        protected override void DoLoad()
        {
            ClearData();

            // Only the multi-import mode is handled; the other mode stops the load here.
            if (!sampleImportSettings.IsMultiImport)
            {
                throw new NotImplementedException("Single File format not implemented!");
            }

            // validate selected file format
            var supportedFormat = SupportedFormats.FirstOrDefault(fmt => fmt.SupportedType == typeof(ISampleData) &&
                                                                            fmt.FormatName.EqualsOrdinal(
                                                                                ImportSettings.Format));

            string[] sources = GetFiles();

            if (sources.Length > 1)
            {
                throw new NotImplementedException("Multi File format not implemented!");
            }

            string file = sources.FirstOrDefault();

            // hasHeaders tells the metadata step whether columns can be matched to metadata by
            // name or only by position.
            StringKeyDictionary<List<double>> rawSamples = GetRawSamples(file, out bool hasHeaders);

            string[] importedFiles;
            if (sampleImportSettings.UseMetaData)
            {
                CreateSamplesFromMetaData(file, rawSamples, hasHeaders, out var metaDataFile);
                importedFiles = new string[] { file, metaDataFile };
            }
            else
            {
                CreateSamplesWithoutMetaData(rawSamples);
                importedFiles = new string[] { file };
            }

            // History is written for every stored series at once, and it lists the metadata file
            // too when one was read.
            AddToHistory(importedData.Values.ToList(), supportedFormat, importedFiles);
        }

        #endregion Protected Methods

        #region Private Methods
        /// <summary>
        /// Expands environment variables in the configured path, requires the directory to exist,
        /// and takes the first file in its top level that matches the FileName pattern.
        /// </summary>
        private string[] GetFiles()
        {
            var expandedPath = Environment.ExpandEnvironmentVariables(ImportSettings.Path);

            if (!Directory.Exists(expandedPath))
            {
                throw new InvalidOperationException($"The specified path '{expandedPath}' does not exist!");
            }

            string[] sources = Directory.EnumerateFiles(expandedPath, ImportSettings.FileName,
                                            System.IO.SearchOption.TopDirectoryOnly)
                                        .Take(1).ToArray();

            sources.ForEach(f =>
            {
                // Each file's extension must end with one of acceptedExtensions, compared with the
                // case flag set; any other extension stops the load.
                if (!acceptedExtensions.Any(e => Path.GetExtension(f).EndsWithOrdinal(e, true)))
                {
                    throw new NotImplementedException("File format support not implemented!");
                }
            });

            return sources;
        }

        /// <summary>
        /// Returns a map of metadata by sample name. A root named SampleDataItems contributes each
        /// SampleData child, and any other root is read as a single item.
        /// </summary>
        private StringKeyDictionary<ISampleData> LoadMetaData(string file, out string metaFile)
        {
            metaFile = GetMetaFile(file);
            var sampleDataCorrelation = new StringKeyDictionary<ISampleData>();

            var documentRoot = XElement.Load(metaFile);

            foreach (var sampleDataItem in documentRoot.Name.ToString().EqualsOrdinal("SampleDataItems", true)
                                ? documentRoot.Elements("SampleData")
                                : Enumerable.Repeat(documentRoot, 1))
            {
                ISampleData sampleData = DeSerializeSampleData(sampleDataItem);

                sampleDataCorrelation[sampleData.Name] = sampleData;
            }

            return sampleDataCorrelation;
        }

        private string GetMetaFile(string filepath)
        {
            // A path that already contains "_meta" is taken to be the metadata file itself.
            if (filepath.Contains("_meta", true))
            {
                return filepath;
            }

            // For "data.csv" this looks for "data_meta.acesamples" in the same directory, then
            // "data_meta.xml", and throws only when neither exists.
            string metaFile = Path.Combine(Path.GetDirectoryName(filepath),
                                            Path.GetFileNameWithoutExtension(filepath) + "_meta.acesamples");
            if (!File.Exists(metaFile))
            {
                if (!File.Exists(Path.ChangeExtension(metaFile, "xml")))
                {
                    throw new FileNotFoundException($"Could not find metadata file for {filepath}", metaFile);
                }
                else
                {
                    return Path.ChangeExtension(metaFile, "xml");
                }
            }

            return metaFile;
        }

        private ISampleData DeSerializeSampleData(XElement sampleDataItem)
        {
            // A set IsComplexOverride decides the type. Otherwise the node's IsComplex attribute
            // decides, with false as the default.
            if ((sampleImportSettings.IsComplexOverride ??
                                    sampleDataItem.AttributeValue("IsComplex", false)))
            {
                var complexSampleData = new ComplexSampleData();
                complexSampleData.DeSerializeNode(sampleDataItem);
                return complexSampleData;
            }
            else
            {
                var sampleData = new SampleData();
                sampleData.DeSerializeNode(sampleDataItem);
                return sampleData;
            }
        }

        private StringKeyDictionary<List<double>> GetRawSamples(string file, out bool hasHeaders)
        {
            // Only an override of exactly true enables the complex layouts; null or false reads a
            // plain comma-separated file.
            if (sampleImportSettings.IsComplexOverride != true)
            {
                return ReadRawSamplesFile(file, out hasHeaders);
            }

            if (sampleImportSettings.ComplexOption.EqualsOrdinal("File Separated"))
            {
                return ReadComplexSeparateFiles(file, out hasHeaders);
            }

            if (sampleImportSettings.ComplexOption.EqualsOrdinal("Tab Separated"))
            {
                return ReadComplexTabSeparatedFile(file, out hasHeaders);
            }

            // A ComplexOption that matches neither name falls back to the plain comma-separated
            // read.
            return ReadRawSamplesFile(file, out hasHeaders);
        }

        /// <summary>
        /// Builds one value list per non-blank column of the first row. Values that fail to parse
        /// are stored as NaN.
        /// </summary>
        private StringKeyDictionary<List<double>> ReadRawSamplesFile(string file, out bool hasHeaders,
                                                                     string[] delimiters = null)
        {
            var rawSamples = new Dictionary<int, List<double>>();

            hasHeaders = false;

            using (TextFieldParser csvContentParser = new TextFieldParser(file))
            {
                csvContentParser.HasFieldsEnclosedInQuotes = false;
                csvContentParser.TrimWhiteSpace = true;

                // assume delimiters to be comma separated
                if (delimiters == null)
                {
                    csvContentParser.Delimiters = new string[] { "," };
                }
                else
                {
                    // allows to override the delimiters
                    csvContentParser.Delimiters = delimiters;
                }

                // Sample index
                int i = 0;
                // Stays empty unless the first row is taken as headers; an empty array makes the
                // column indexes the keys.
                string[] headers = Array.Empty<string>();

                // Note that we only support the max file size
                while (!csvContentParser.EndOfData && SampleData.IsSupportedSize(i + 1) == ValidationResult.Success)
                {
                    string[] fields = csvContentParser.ReadFields();

                    // initialize
                    if (i == 0)
                    {
                        for (int sample = 0; sample < fields.Length; sample++)
                        {
                            if (!string.IsNullOrWhiteSpace(fields[sample]))
                            {
                                rawSamples.Add(sample, new List<double>());
                            }
                        }

                        // assume any non-double value in first row simply denotes headers
                        if (!double.TryParse(fields.FirstOrDefault(), out double result))
                        {
                            hasHeaders = true;
                            headers = fields;
                            i++;
                            continue;
                        }
                    }

                    // Values are read only for the columns registered from the first row, each by
                    // its original index.
                    rawSamples.ForEach(sample =>
                    {
                        sample.Value.Add(double.TryParse(fields[sample.Key], out double parsedValue) ? parsedValue : double.NaN);
                    });

                    i++;
                }

                // create entry for x data as well
                var samplesByColumn = new StringKeyDictionary<List<double>>();
                if (headers.Length == 0)
                {
                    // Without headers the keys are column indexes as text ("0", "1", ...). The
                    // no-headers branch of CreateSamplesFromMetaData looks series up with these
                    // keys.
                    rawSamples.ForEach(sample => { samplesByColumn.Add(sample.Key.ToString(), sample.Value); });
                    return samplesByColumn;
                }
                else
                {
                    for (int i2 = 0; i2 < headers.Length; i2++)
                    {
                        // Header positions map to the lists built for the same column index.
                        samplesByColumn.Add(headers[i2], rawSamples[i2]);
                    }

                    return samplesByColumn;
                }
            }
        }

        private StringKeyDictionary<List<double>> ReadComplexTabSeparatedFile(string file, out bool hasHeaders)
        {
            char tabDelimiter = '\t';
            // The same reader is reused with a tab delimiter, so header detection and NaN handling
            // stay the same.
            StringKeyDictionary<List<double>> temp = ReadRawSamplesFile(file, out hasHeaders, new string[] { tabDelimiter.ToString() });
            var trimmedData = new StringKeyDictionary<List<double>>();
            if (temp.Count < 2)
            {
                throw new Exception<DataSourceExceptionArgs>(new DataSourceExceptionArgs(), "Data is not tab separated");
            }

            // Only the first two columns are used and are interleaved under the first column's
            // key; x = [1, 2] and y = [3, 4] give [1, 3, 2, 4], and the shorter column sets the
            // pair count.
            var xData = temp.ElementAt(0);
            var yData = temp.ElementAt(1);
            trimmedData.Add(xData.Key, new List<double>());
            for (int i = 0; i < xData.Value.Count && i < yData.Value.Count; i++)
            {
                trimmedData[xData.Key].Add(xData.Value[i]);
                trimmedData[xData.Key].Add(yData.Value[i]);
            }
            return trimmedData;
        }

        private StringKeyDictionary<List<double>> ReadComplexSeparateFiles(string file, out bool hasHeaders)
        {
            // The first file sets hasHeaders for the caller; the second file's header flag is kept
            // only to compare the two.
            StringKeyDictionary<List<double>> firstData = this.ReadRawSamplesFile(file, out hasHeaders);

            StringKeyDictionary<List<double>> secondData = ReadRawSamplesFile(sampleImportSettings.SecondFilePath, out bool temp);

            if (firstData.Count < 1 || secondData.Count < 1)
            {
                throw new Exception<DataSourceExceptionArgs>(new DataSourceExceptionArgs(), "Invalid file uploaded");
            }

            var combinedData = new StringKeyDictionary<List<double>>();

            // The files are combined only when both have headers or both lack them; otherwise the
            // returned dictionary stays empty.
            if ((hasHeaders && temp) || (!hasHeaders && !temp))
            {
                // Keys come from the first file and are looked up by the same key in the second
                // file, whose values become the second half of each interleaved pair.
                firstData.Keys.ForEach(key => { combinedData.Add(key, new List<double>()); });

                combinedData.ForEach(sample =>
                {
                    List<double> firstSample = firstData[sample.Key];
                    List<double> secondSample = secondData[sample.Key];
                    for (int i = 0; i < firstSample.Count && i < secondSample.Count; i++)
                    {
                        sample.Value.Add(firstSample[i]);
                        sample.Value.Add(secondSample[i]);
                    }
                });
            }

            return combinedData;
        }

        private void CreateSamplesFromMetaData(string file, StringKeyDictionary<List<double>> rawSamples,
                                               bool hasHeaders, out string metaFile)
        {
            // metaFile is passed back so DoLoad can list it among the imported files.
            StringKeyDictionary<ISampleData> seriesStubs = LoadMetaData(file, out metaFile);

            if (hasHeaders)
            {
                // With headers, each column is matched to the metadata entry of the same name, and
                // columns without a match are skipped.
                rawSamples.ForEach(rawSample =>
                {
                    if (seriesStubs.TryGetValue(rawSample.Key, out ISampleData sampleData))
                    {
                        SetStubSamples(rawSample.Value, sampleData);

                        importedData[rawSample.Key] = sampleData;
                        SignalDataAvailable();
                    }
                });
            }
            else
            {
                // Without headers, column "0" goes to the stub with the highest SourceId of its
                // first history entry, column "1" to the next, and so on.
                var stubsInSourceIdOrder = seriesStubs.OrderByDescending(m => m.Value.DataHistory.First().SourceId);
                for (int index = 0; index < rawSamples.Count; index++)
                {
                    var rawSample = rawSamples[index.ToString()];

                    SetStubSamples(rawSample, stubsInSourceIdOrder.ElementAt(index).Value);

                    importedData[stubsInSourceIdOrder.ElementAt(index).Key] =
                        stubsInSourceIdOrder.ElementAt(index).Value;

                    SignalDataAvailable();
                }
            }

            // One more signal is raised after the loop, so listeners are notified even when no
            // column matched.
            SignalDataAvailable();
        }

        private void SetStubSamples(List<double> data, ISampleData stub)
        {
            // Complex data holds interleaved pairs, so the sample count is half the value count; 8
            // values give 4 complex samples.
            if (stub.IsComplex)
            {
                ((ComplexSampleData)stub).SetSamples(data, data.Count / 2);
            }
            else
            {
                ((SampleData)stub).SetSamples(data, data.Count);
            }
        }


        private void CreateSamplesWithoutMetaData(StringKeyDictionary<List<double>> rawSamples)
        {
            // Source ids are counted up from 1 in dictionary enumeration order, one per column.
            int sourceId = 0;

            rawSamples.ForEach(rawSample =>
            {
                bool isComplex = sampleImportSettings.IsComplexOverride ?? false;

                ISampleData sampleData;
                // With no frequency override, decimal.MinusOne is passed as the sample rate.
                decimal sampleRate = sampleImportSettings.SampleFrequencyOverride ?? decimal.MinusOne;
                var metaData = new DataMetaInformation()
                {
                    SourcePath = rawSample.Key,
                    SourceId = ++sourceId
                };

                if (isComplex)
                {
                    // Complex series get the whole interleaved list and half its length as the
                    // sample count, matching SetStubSamples.
                    sampleData = new ComplexSampleData(metaData, rawSample.Value, rawSample.Value.Count / 2,
                                                       sampleRate, isComplex: true);
                }
                else
                {
                    sampleData = new SampleData(metaData, rawSample.Value, rawSample.Value.Count, sampleRate);
                }

                // The column key (a header name or a column index) becomes the series key that
                // callers use as the source filter.
                importedData[rawSample.Key] = sampleData;
                SignalDataAvailable();
            });
        }

        #endregion Private Methods

        #region Fields and Constants

        /// Format for a generic string sample data
        private static readonly string[] FormatNames =
        {
            "generic-sampledata-acesamples", "generic-sampledata-csv", "generic-sampledata-bin",
            "generic-sampledata-txt"
        };

        /// <summary>
        /// File extensions that GetFiles accepts, matched against the end of each file's extension.
        /// </summary>
        private readonly List<string> acceptedExtensions = new()
        {
            "acesamples", "csv", "xml", "txt"
        };

        private readonly SampleDataImporterSettings sampleImportSettings;

        /// <summary>
        /// Series keyed by name; a null value marks a series fully drained by DoPullData.
        /// </summary>
        private StringKeyDictionary<ISampleData> importedData = new();

        #endregion Fields and Constants
    }
}
