/*
 * Writes FFT analyzer results, from plain or averaging analyzers, to one CSV file, with each
 * spectrum as a pair of frequency and amplitude columns side by side and the analyzers' result
 * parameters appended as extra columns. Every `ProcessData` and `ProcessMultiple` entry point
 * wraps or casts its input and ends in `DoProcessMultiple`. That method checks the selected
 * format, builds a file name, formats the data and writes it, then records the export in history.
 * `FormatCsvData` resets the shared instance fields, and `ExtractIFFtAnalyzerData` appends one
 * spectrum to those fields on each call. The header rows are built last, once every series is
 * known.
 */
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Exporters;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Data.Analysis.Exporters
{
    /// <summary>
    /// Provides CSV export capabilities for FFT analysis results.
    /// </summary>
    public class FFTExporter : FileExporterBase, IAggregateFileExporter<IFFTAnalyzer>, IAggregateFileExporter<IAveragingFFTAnalyzer>
    {

        /// <summary>
        /// Registered in the constructor for both analyzer interfaces; the file extension is the
        /// text after the last '-', so "va-fft-csv" gives "csv".
        /// </summary>
        private static readonly string[] FormatNames = new[] { "va-fft-csv" };
        
        /// <summary>
        /// Data rows built so far; each extracted spectrum adds two columns to every row through
        /// `JaggedZip`.
        /// </summary>
        private IEnumerable<string> csvData;

        /// <summary>
        /// These lists and `itemsCount` are per-export state: `FormatCsvData` clears them, and each
        /// `ExtractIFFtAnalyzerData` call appends to them.
        /// </summary>
        private List<string> resultsData;
        private List<string> resultsHeader1;
        private List<string> resultsHeader2;
        private List<string> resultsHeader3;
        private List<string> dataUnitHeaders;
        /// <summary>
        /// Number of spectra appended so far; it also numbers the columns in the second header row.
        /// </summary>
        private int itemsCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="FFTExporter"/> class.
        /// </summary>
        /// <param name="settings">The export settings.</param>
        public FFTExporter(IFileExporterSettings settings) : base(settings)
        {
            // add all file formats that this exporter supports
            foreach (var format in FormatNames)
            {
                AddExportMethod<IFFTAnalyzer>(format, format.Split('-').Last());
                AddExportMethod<IAveragingFFTAnalyzer>(format, format.Split('-').Last());
            }

            // Replaces whatever format the settings held with the first supported name.
            settings.Format = FormatNames.First();
        }

        /// <summary>
        /// A single item is wrapped in a one-element sequence so that single and multiple exports
        /// share one path.
        /// </summary>
        void IDataTarget<IAveragingFFTAnalyzer>.ProcessData(IAveragingFFTAnalyzer data)
        {
            ((IMultiDataTarget<IAveragingFFTAnalyzer>)this).ProcessMultiple(Enumerable.Repeat(data, 1));
        }


        void IMultiDataTarget<IAveragingFFTAnalyzer>.ProcessMultiple(IEnumerable<IAveragingFFTAnalyzer> data)
        {
            ((IMultiDataTarget<IFFTAnalyzer>)this).ProcessMultiple(data.Cast<IFFTAnalyzer>());
        }

        void IDataTarget<IFFTAnalyzer>.ProcessData(IFFTAnalyzer data)
        {
            ((IMultiDataTarget<IFFTAnalyzer>)this).ProcessMultiple(Enumerable.Repeat(data, 1));
        }

        /// <summary>
        /// `Cast` throws `InvalidCastException` during enumeration if any element is not an
        /// `IFFTAnalyzer`.
        /// </summary>
        void IMultiDataTarget.ProcessMultiple(IEnumerable<object> data)
        {
            ((IMultiDataTarget<IFFTAnalyzer>)this).ProcessMultiple(data.Cast<IFFTAnalyzer>());
        }

        void IMultiDataTarget<IFFTAnalyzer>.ProcessMultiple(IEnumerable<IFFTAnalyzer> data)
        {
            DoProcessMultiple(data);
        }

        internal IEnumerable<string> FormatCsvData(IEnumerable<object> data)
        {
            // Clearing here lets one exporter instance run export after export without carrying
            // columns over from an earlier file.
            csvData = Enumerable.Empty<string>();

            resultsData = new List<string>();
            resultsHeader1 = new List<string>();
            resultsHeader2 = new List<string>();
            resultsHeader3 = new List<string>();
            dataUnitHeaders = new List<string>();
            itemsCount = 0;


            //Process Avg Data First to get properties and data
            foreach (IAveragingFFTAnalyzer averagingFFTAnalyzer in data.OfType<IAveragingFFTAnalyzer>())
            {
                // An averaging analyzer adds one spectrum per analyzed data set, and each of these
                // repeats the same result parameters in the result columns.
                IEnumerable<IXyAnalysisData> averagingData = averagingFFTAnalyzer.GetMultiAnalyzedData();
                IDeviceParameterCollection averagingDataResults = averagingFFTAnalyzer.GetAnalysisResults();

                // Evaluates to false when the averaging analyzer is not also an `IFFTAnalyzer`.
                bool isComplex = (averagingFFTAnalyzer as IFFTAnalyzer)?.IsComplex ?? false;
                foreach (IXyAnalysisData avgData in averagingData)
                {
                    double [] avgFFTData = avgData.YData as double[];
                    // For complex data the row count grows by half the array length; see the
                    // frequency trace in `ExtractIFFtAnalyzerData`.
                    int complexLength = isComplex ? (avgFFTData.Length / 2) : 0;
                    ExtractIFFtAnalyzerData(avgFFTData, averagingDataResults, complexLength);
                }
            }

            // Averaging analyzers also match `OfType<IFFTAnalyzer>` here, so the check below keeps
            // them from being written twice.
            foreach (IFFTAnalyzer fftData in data.OfType<IFFTAnalyzer>())
            {
                // This excludes the averaging analyzers that were already handled above.
                if(!(fftData is IAveragingFFTAnalyzer)) //Avg related sections already processed
                {
                    double[] fftAnalyzer = fftData.GetAnalyzedData();
                    IDeviceParameterCollection fftAnalyzerResults = fftData.GetAnalysisResults();
                    int complexLength = (fftData.IsComplex) ? (fftAnalyzer.Length / 2) : 0;
                    ExtractIFFtAnalyzerData(fftAnalyzer, fftAnalyzerResults, complexLength);
                }
            }

            //build header
            var firstColumnHeader = Join(Enumerable.Repeat($"Frequency,Amplitude", itemsCount)) + "," + Join(resultsHeader1);
            // For two spectra the row begins "0,0,1,1", and each result column then carries the
            // index of the spectrum it came from.
            var secondColumnHeader = Join(Enumerable.Range(0, itemsCount).Select(i => $"{i},{i}")) + "," + Join(resultsHeader2);
            // Holds the unit pairs, such as the sample-rate unit with "dBFS", followed by the unit
            // of each result.
            var thirdColumnHeader = Join(dataUnitHeaders) + "," + Join(resultsHeader3);
            // Result values are appended to the first data row only. With no spectra at all,
            // `ElementAt(0)` throws.
            var firstDataRow = csvData.ElementAt(0) + "," + Join(resultsData);

            // The rows after the first come from the lazy `csvData` sequence, so they are computed
            // while the file is written.
            return new[] { firstColumnHeader, secondColumnHeader, thirdColumnHeader, firstDataRow }.Concat(csvData.Skip(1));
        }

        private static string Join(IEnumerable<string> strings)
        {
            return string.Join(",", strings);
        }

        private static string CsvInvariant(object a, object b)
        {
            return "{0},{1}".FormatInvariant(a, b);
        }

        private void DoProcessMultiple(IEnumerable<object> data)
        {
            string resultFileName = string.Empty;
            // Only descriptors registered for `IFFTAnalyzer` are searched, so the format
            // registered for `IAveragingFFTAnalyzer` is never the one matched here.
            IFileFormatDescriptor format = base.SupportedFormats.FirstOrDefault(
                fmt => fmt.SupportedType == typeof(IFFTAnalyzer) && fmt.FormatName.Equals(ExportSettings.Format, StringComparison.Ordinal));

            if (format == null)
            {
                throw new NotSupportedException(
                    "The format {0} is not supported by {1}".FormatCurrent(
                        ExportSettings.Format,
                        GetType().StripProxyTypes()));
            }

            // The input is enumerated several times below, by the file name, the formatting,
            // `Count` and `First`.
            string fileName = GenerateFileName(data);
            IEnumerable<string> outputData = FormatCsvData(data);
            int dataCount = data.Count();

            using (StreamWriter sw = new StreamWriter(OpenStream(fileName, "csv", out resultFileName)))
            {
                foreach (string line in outputData)
                {
                    sw.WriteLine(line);
                }
            }

            // A multi-item export is recorded as one history entry holding the whole sequence; a
            // single item is recorded by itself.
            if (dataCount > 1)
            {
                base.AddToHistory(data, format, resultFileName);
            }
            else
            {
                base.AddToHistory(data.First(), format, resultFileName);
            }

            base.OnProcessDataChanged();
        }

        private void ExtractIFFtAnalyzerData(double[] fftData, IDeviceParameterCollection fftResults, int complexLength)
        {
            // The sample-rate parameter is found by matching the end of its `UniqueId` against the
            // standard sample-frequency id.
            IDeviceParameter<double> sampleRate =
                fftResults.OfType<IDeviceParameter<double>>()
                .FirstOrDefault(r => r.UniqueId.EndsWith(StandardResults.SampleFreq.UniqueId, StringComparison.Ordinal));
            double sampleRateMhz = sampleRate.Data;
            string sampleRateUnit = sampleRate.GetUnitsAsString<double>();

            // Integer halving of the length: a sample rate of 1000 with 8 values gives 500 / 4 =
            // 125 per bin.
            double hertzPerBin = sampleRateMhz / 2.0 / (fftData.Length / 2);

            // In the real case with 8 values, i runs 0..3 and gives 0, 125, 250, 375. In the
            // complex case the offset is 4, i runs 0..7 and gives -500 through 375.
            var result = Enumerable.Range(0, fftData.Length / 2 + complexLength)
                                        .Select(i => CsvInvariant(((i-complexLength) * hertzPerBin), MathFunctions.DBSq(fftData[i])));
            resultsData.AddRange(fftResults.Select(r => "{0}".FormatInvariant(r.Data)));
            resultsHeader1.AddRange(fftResults.Select(r => r.Name.Replace(',', '_')));
            // Tags each result with this spectrum's index, which becomes the second header row.
            resultsHeader2.AddRange(Enumerable.Repeat(itemsCount.ToString(), fftResults.Count()));
            resultsHeader3.AddRange(fftResults.Select(r => r.GetUnitsAsString<double>() ?? ""));
            dataUnitHeaders.Add(sampleRate.GetUnitsAsString<double>() + ",dBFS");

            // The first spectrum starts the rows; later spectra are zipped onto the existing ones.
            if (itemsCount == 0)
            {
                csvData = result;
            }
            else
            {
                csvData = csvData.JaggedZip(result, CsvInvariant);
            }

            itemsCount++;
        }

        private string GenerateFileName(IEnumerable<object> data)
        {
            string timestamp = DateTime.Now.ToFileSafeDate();
            string resultFileName = ExportSettings.FileNameOverride;
            if (string.IsNullOrWhiteSpace(resultFileName))
            {
                if (data.Count() == 1)
                {
                    // A single item's name includes its sample frequency divided by 1e6, with
                    // spaces removed from the formatted text. `First` requires that item to be an
                    // `ISampleAnalyzer`.
                    double sampleFrequencyMhz = (double)data.OfType<ISampleAnalyzer>().First().GetAnalysisResults()
                        .FirstOrDefault(r => r.UniqueId.EndsWith(StandardResults.SampleFreq.UniqueId, StringComparison.Ordinal))
                        .Data / 1e6;
                    resultFileName = $"FFT_{((decimal)sampleFrequencyMhz).ToFrequencyString(3).Replace(" ", string.Empty)}_{timestamp}";
                }
                else
                {
                    // Several items get only the prefix and the timestamp. A non-blank
                    // `FileNameOverride` is used in every case.
                    resultFileName = $"FFT_{timestamp}";
                }
            }

            return resultFileName;
        }
    }
}
