/*
 * Loads sample series from one comma-separated file, optionally matched with XML metadata files,
 * and hands them out in chunks. DoLoad finds the matching files and, when metadata is enabled,
 * reads it into stub series. LoadMultiSampleData parses the CSV columns into raw value lists, and
 * DoLoad then fills each stub, or a new series, and stores it in importedData. DoPullData and the
 * count methods then work on importedData under LockObject, and each pull cuts samples off the
 * front of one series until that series becomes null. Only multi-import mode is implemented; the
 * other mode throws partway through DoLoad.
 */
using DortaTor.Csa.Evaluation.Data.Exceptions;
using DortaTor.Csa.Evaluation.Data.Extensions;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Validation;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.Data.Importers
{
    public class SampleDataImporter : FileImporterBase<ISampleData>
    {
        /// <summary>
        /// The constructor registers each name with the text after its last hyphen, so
        /// "ace-sampledata-csv" gives "csv".
        /// </summary>
        private static readonly string[] FormatNames =
        {
            "ace-sampledata-acesamples",
            "ace-sampledata-csv",
            "ace-sampledata-bin",
            "ace-sampledata-txt"
        };

        private SampleDataImporterSettings sampleImportSettings;

        /// <summary>
        /// Maps a series name to the samples not yet pulled; after a series is fully pulled its key
        /// stays with a null value, which the count methods count as zero.
        /// </summary>
        private StringKeyDictionary<ISampleData> importedData = new StringKeyDictionary<ISampleData>();

        /// <summary>
        /// The base constructor receives settings before the null check runs. Each format name is
        /// registered four times, for the interface and the concrete type of both real and complex
        /// sample data.
        /// </summary>
        public SampleDataImporter(SampleDataImporterSettings settings)
            : base(settings)
        {
            settings.AssertNotNull(nameof(settings));

            sampleImportSettings = settings;

            foreach (var format in FormatNames)
            {
                this.AddImportFormat<ISampleData>(format, format.Split('-').Last());
                this.AddImportFormat<SampleData>(format, format.Split('-').Last());

                this.AddImportFormat<IComplexSampleData>(format, format.Split('-').Last());
                this.AddImportFormat<ComplexSampleData>(format, format.Split('-').Last());
            }
        }

        public override IEnumerable<string> SourceFilters
        {
            get
            {
                // The leading empty string is the filter that the count methods and DoPullData
                // treat as meaning all series; keys of fully pulled series are still listed.
                return Enumerable.Repeat(string.Empty, 1).Concat(importedData.AsLocked(LockObject).Select(p => p.Key)).ToList();
            }
        }

        public override long GetTotalDataItemCount(string sourceFilter)
        {
            lock (LockObject)
            {
                if (string.IsNullOrEmpty(sourceFilter))
                {
                    // Sums over every non-null series, so series of 100 and 250 samples give 350.
                    return importedData.Values
                        .Where(s => s != null)
                        .Aggregate(0L, (c, s) => s.SampleCount + c);
                }

                ISampleData item;
                if (importedData.TryGetValue(sourceFilter, out item))
                {
                    return item?.SampleCount ?? 0;
                }

                return 0;
            }
        }

        public override long GetContinuousDataItemCount(string sourceFilter)
        {
            lock (LockObject)
            {
                if (string.IsNullOrEmpty(sourceFilter))
                {
                    // Unlike the total, this returns the count of the first non-null series in
                    // enumeration order, not a sum.
                    return importedData.Values
                        .Where(s => s != null)
                        .FirstOrDefault()
                        ?.SampleCount ?? 0;
                }

                ISampleData item;
                if (importedData.TryGetValue(sourceFilter, out item))
                {
                    return item?.SampleCount ?? 0;
                }

                return 0;
            }
        }

        protected override void DoClearData()
        {
            importedData.Clear();
        }

        protected override ISampleData DoPullData(int count, string filter)
        {
            lock (LockObject)
            {
                ISampleData s = null;
                int totalSamples;

                if (string.IsNullOrEmpty(filter))
                {
                    // Takes the series whose first history entry is oldest and breaks ties by key;
                    // series with no value or no history sort last through DateTime.MaxValue. On
                    // an empty dictionary the default pair has a null value, which the check below
                    // turns into an exception.
                    var sample = importedData
                    .OrderBy(v => v.Value?.DataHistory?.FirstOrDefault()?.CreationDate ?? DateTime.MaxValue)
                    .ThenBy(v => v.Key)
                    .FirstOrDefault();

                    filter = sample.Key;
                    s = sample.Value;
                }
                else
                {
                    importedData.TryGetValue(filter, out s);
                }

                if (s == null)
                {
                    throw new Exception<DataSourceExceptionArgs>(new DataSourceExceptionArgs(), "No data is available to pull!");
                }

                totalSamples = s.SampleCount;

                count = SampleData.GetSafeSampleCount(count, totalSamples);
                // Pulling everything leaves a null entry. Otherwise the head is returned and the
                // rest stays stored, using inclusive bounds: a total of 1000 and a count of 300
                // return indices 0 to 299 and keep 300 to 999.
                if (count == totalSamples)
                {
                    importedData[filter] = null;
                }
                else
                {
                    importedData[filter] = s.GetRange(count, totalSamples - 1);
                    s = s.GetRange(0, count - 1);
                }

                return s;
            }
        }

        protected override void DoLoad()
        {
            ClearData();

            // May be null when no ISampleData format matches the configured name; it is only
            // passed on to AddToHistory.
            var format = SupportedFormats.FirstOrDefault(fmt => fmt.SupportedType == typeof(ISampleData) && fmt.FormatName.EqualsOrdinal(ImportSettings.Format));
            var inPath = Environment.ExpandEnvironmentVariables(ImportSettings.Path);

            if (!Directory.Exists(inPath))
            {
                throw new InvalidOperationException($"The specified path '{inPath}' does not exist!");
            }

            // Multi-import keeps only the first matching file, because LoadMultiSampleData reads a
            // single CSV that holds every column.
            string[] files = sampleImportSettings.IsMultiImport
                ? Directory.EnumerateFiles(inPath, ImportSettings.FileName, System.IO.SearchOption.TopDirectoryOnly).Take(1).ToArray()
                : Directory.GetFiles(inPath, ImportSettings.FileName, System.IO.SearchOption.TopDirectoryOnly);

            // The nesting throws only when the files do not all share one of the four extensions,
            // so one csv file with one xml file fails. An empty list passes, because All holds
            // when there are no elements.
            if (!files.All(f => Path.GetExtension(f).EndsWithOrdinal("acesamples", true)))
            {
                if (!files.All(f => Path.GetExtension(f).EndsWithOrdinal("csv", true)))
                {
                    if (!files.All(f => Path.GetExtension(f).EndsWithOrdinal("xml", true)))
                    {
                        if (!files.All(f => Path.GetExtension(f).EndsWithOrdinal("txt", true)))
                        {
                            throw new NotImplementedException("File format support not implemented!");
                        }
                    }
                }
            }

            var expectedSampleCount = -1;
            var seriesStubs = new StringKeyDictionary<ISampleData>();
            var rawSeriesData = new StringKeyDictionary<List<double>>();
            var metaFiles = Enumerable.Empty<string>();

            if (sampleImportSettings.UseMetaData)
            {
                // LoadMetaData returns the largest raw value count over all stubs, and that count
                // sets the initial capacity of the value lists.
                expectedSampleCount = LoadMetaData(files, seriesStubs, out metaFiles);
                expectedSampleCount = SampleData.GetSafeSampleCount(-1, expectedSampleCount);
                // The null entries are added in descending SourceId order. Their keys become the
                // column names that LoadMultiSampleData uses when the CSV has no header row.
                seriesStubs
                    .OrderByDescending(m => m.Value.DataHistory.First().SourceId)
                    .Select(m => m.Key)
                    .ForEach(s => rawSeriesData[s] = null);
            }

            // ReSharper disable once RedundantAssignment
            expectedSampleCount = expectedSampleCount < 0 ? 0x200000 : expectedSampleCount;

            if (sampleImportSettings.IsMultiImport)
            {
                LoadMultiSampleData(CleanPaths(files), expectedSampleCount, rawSeriesData);
            }
            else
            {
                throw new NotImplementedException("Single File format not implemented!");
            }

            // Numbers series from 1 in enumeration order, but only series built without metadata
            // get these numbers.
            var sid = 0;
            // Now we have the data, populate the data series for each data item
            foreach (var series in rawSeriesData)
            {
                ISampleData sampleData;
                var isComplex = false;
                var sampleFrequency = sampleImportSettings.SampleFrequencyOverride ?? -1M;

                // Without metadata each column becomes a new series named by its key. Complex
                // series pair values, so 1000 values give 500 samples, and an odd 1001 also gives
                // 500.
                if (!sampleImportSettings.UseMetaData)
                {
                    isComplex = sampleImportSettings.IsComplexOverride ?? isComplex;
                    sampleFrequency = sampleImportSettings.SampleFrequencyOverride ?? sampleFrequency;

                    var meta = new DataMetaInformation() { SourcePath = series.Key, SourceId = ++sid };
                    if (isComplex)
                    {
                        sampleData = new ComplexSampleData(meta, series.Value, series.Value.Count / 2, sampleFrequency, true);
                    }
                    else
                    {
                        sampleData = new SampleData(meta, series.Value, series.Value.Count, sampleFrequency);
                    }

                    importedData[series.Key] = sampleData;
                    this.SignalDataAvailable();

                    continue;
                }

                // With metadata, a column that has no stub of the same name is dropped.
                if (!seriesStubs.TryGetValue(series.Key, out sampleData))
                {
                    continue;
                }

                // LoadMetaData chose each stub's type using this same IsComplexOverride, so the
                // casts below match the instance created there; a frequency override wins over the
                // metadata value.
                isComplex = sampleImportSettings.IsComplexOverride ?? sampleData.IsComplex;
                sampleFrequency = sampleImportSettings.SampleFrequencyOverride ?? sampleData.SampleFrequencyHz;

                if (isComplex)
                {
                    var complexData = (ComplexSampleData)sampleData;
                    complexData.SetSamples(series.Value, series.Value.Count / 2);
                }
                else
                {
                    var realData = (SampleData)sampleData;
                    realData.SetSamples(series.Value, series.Value.Count);
                }

                ((SampleData)sampleData).SetSampleFrequency(sampleFrequency);
                importedData[series.Key] = sampleData;
                this.SignalDataAvailable();
            }

            if (sampleImportSettings.IsMultiImport)
            {
                // Append the File History
                AddToHistory(importedData.Values.ToList(), format, files.Concat(metaFiles).ToArray());
            }
            else
            {
                throw new NotImplementedException("Single File format not implemented!");
            }
        }

        /// <summary>
        /// Returns only the metadata suffix, such as "_meta.xml". For trace.csv it looks in the
        /// folder for trace_meta.acesamples and falls back to .xml; xml names give .xml and any
        /// other name gives .acesamples.
        /// </summary>
        private string CsvOrMeta(string sourceString, string removeFromPath, string path)
        {
            if (sourceString.EndsWithOrdinal("csv", true))
            {
                string finalString = Path.GetFileNameWithoutExtension(sourceString) + removeFromPath + Path.GetExtension(sourceString);

                string fileName = Path.ChangeExtension(finalString, "acesamples");

                if (File.Exists(Path.Combine(path, fileName)))
                {
                    return removeFromPath + ".acesamples";
                }
                else
                {
                    return removeFromPath + ".xml";
                }
            }

            if (sourceString.EndsWithOrdinal("xml", true))
            {
                return removeFromPath + ".xml";
            }

            return removeFromPath + ".acesamples";
        }

        private void LoadMultiSampleData(IEnumerable<string> files, int expectedSampleCount, StringKeyDictionary<List<double>> rawSeriesData)
        {
            // Only the first file is parsed. Quotes are not recognised, so a quoted field that
            // contains a comma splits in two.
            using (var fs = new TextFieldParser(files.First()))
            {
                fs.HasFieldsEnclosedInQuotes = false;
                fs.TrimWhiteSpace = true;
                fs.Delimiters = new[] { ",", };

                List<string> columnNames = null;
                long row = 0;

                // Reading stops once IsSupportedSize rejects row + 1, and any further rows are
                // left unread; the header row does not count toward row.
                while (!fs.EndOfData && SampleData.IsSupportedSize(row + 1) == ValidationResult.Success)
                {
                    var fields = fs.ReadFields();
                    if (columnNames == null)
                    {
                        // MULTI-COLUMN TRACE (CSV)
                        // Column names should be first row - not all are series names, only populated ones
                        // are... annoying, but no deeper than this
                        columnNames = fields.TakeWhile(h => !string.IsNullOrWhiteSpace(h)).ToList();

                        // Names stop at the first blank header cell, so "A,B,,C" gives A and B and
                        // later columns are never read. If the first cell is blank, the method
                        // returns and rawSeriesData keeps only what was seeded.
                        if (!columnNames.Any())
                        {
                            // If we can't read the data, no point continuing... 
                            return;
                        }

                        double firstDouble;
                        // A numeric first cell means there is no header. Names then come from the
                        // metadata keys if there are any, else "0", "1" and so on, and this row
                        // falls through to be stored as data.
                        if (double.TryParse(columnNames.First(), out firstDouble))
                        {
                            // Header Row is not defined, so we can't pull out the series names, and we are already
                            // on the first row of the data set.. but where are actual series names? Best to guess...
                            // Assume that the series name is the column number (0)
                            columnNames = rawSeriesData.Keys.Any() ? rawSeriesData.Keys.ToList() : Enumerable.Range(0, columnNames.Count).Select(i => i.ToString()).ToList();
                            columnNames.ForEach(s => rawSeriesData[s] = new List<double>(expectedSampleCount));
                        }
                        else
                        {
                            // Header Row is defined, so using the column names from the header row, allocate list storage for reconstructing
                            // the series
                            columnNames.ForEach(s => rawSeriesData[s] = new List<double>(expectedSampleCount));
                            // A header row holds no data, so the loop moves to the next row
                            // without counting this one.
                            continue;
                        }
                    }

                    // Populate each given series with the values defined in the row
                    for (var col = 0; col < columnNames.Count; col++)
                    {
                        // If the value is non numeric add NaN, as complex data ignores NaN when constructing sample pairs
                        double test;
                        // Fields missing from a short row also become NaN, so every column list
                        // gains exactly one value per row.
                        if (col < fields.Length && double.TryParse(fields[col], out test))
                        {
                            rawSeriesData[columnNames[col]].Add(test);
                        }
                        else
                        {
                            rawSeriesData[columnNames[col]].Add(Double.NaN);
                        }
                    }

                    row++;
                }
            }
        }

        private int LoadMetaData(IEnumerable<string> files, StringKeyDictionary<ISampleData> seriesStubs, out IEnumerable<string> metaFiles)
        {
            // ToList runs every path check at once, so a single missing metadata file throws
            // FileNotFoundException before any XML is read.
            metaFiles = files.Select(f =>
            {
                var fileName = Path.GetFileName(f);
                var pathExt = CsvOrMeta(fileName, "_meta", Environment.ExpandEnvironmentVariables(ImportSettings.Path));
                var cleanedPath = CleanPath(fileName, "_meta");
                // For trace_meta.xml the suffix is _meta.xml and CleanPath gives trace.csv, so the
                // result is trace_meta.xml again. For trace.csv the result is
                // trace_meta.acesamples or trace_meta.xml.
                var metaPath = Path.Combine(Environment.ExpandEnvironmentVariables(ImportSettings.Path), Path.GetFileNameWithoutExtension(cleanedPath) + pathExt);
                if (!File.Exists(metaPath))
                {
                    throw new FileNotFoundException("Could not find metadata file for {0}".FormatInvariant(f), metaPath);
                }

                return metaPath;
            }).ToList();

            foreach (var file in metaFiles)
            {
                var xmlRoot = XElement.Load(file);
                // A root named SampleDataItems, in any case, holds several SampleData elements;
                // any other root counts as one item. Stubs are keyed by Name, so when a name
                // repeats the last one stays.
                foreach (var xmlSampleData in xmlRoot.Name.ToString().EqualsOrdinal("SampleDataItems", true)
                    ? xmlRoot.Elements("SampleData")
                    : Enumerable.Repeat(xmlRoot, 1))
                {
                    if (sampleImportSettings.IsComplexOverride ?? xmlSampleData.AttributeValue("IsComplex", false))
                    {
                        var cSD = new ComplexSampleData();
                        cSD.DeSerializeNode(xmlSampleData);

                        seriesStubs[cSD.Name] = cSD;
                    }
                    else
                    {
                        var sD = new SampleData();
                        sD.DeSerializeNode(xmlSampleData);

                        seriesStubs[sD.Name] = sD;
                    }
                }
            }

            // Complex counts are doubled because their raw lists hold two values per sample, so
            // 500 complex samples need 1000 values. With no stubs, Max throws
            // InvalidOperationException.
            return seriesStubs.Values.Max(s => s.IsComplex ? s.SampleCount * 2 : s.SampleCount);
        }

        private IEnumerable<string> CleanPaths(string[] files)
        {
            // Maps each matched file to its data file, so trace_meta.xml becomes trace.csv and the
            // CSV is read even when the pattern matched a metadata file.
            return files.Select(f => CleanPath(f, "_meta")).ToList();
        }

        /// <summary>
        /// Text files pass through unchanged. Any other name gets a csv extension and loses the
        /// first occurrence of removeFromPath, so report_meta.acesamples becomes report.csv.
        /// </summary>
        private string CleanPath(string sourceString, string removeFromPath)
        {
            if (Path.GetExtension(sourceString).EqualsOrdinal(".txt", true))
            {
                return sourceString;
            }

            sourceString = Path.ChangeExtension(sourceString, "csv");
            var at = sourceString.IndexOf(removeFromPath);
            if (at < 0)
            {
                return sourceString;
            }

            return sourceString.Remove(at, removeFromPath.Length);
        }
    }
}
