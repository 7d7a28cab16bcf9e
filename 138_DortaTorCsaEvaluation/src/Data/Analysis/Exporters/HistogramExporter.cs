/*
 * Writes one histogram analyzer's code counts and its result parameters to a CSV file. The process
 * checks the selected format, reads the analyzed data and results, names the file from the
 * override or from the sample rate and the current time, writes a header line and the combined
 * rows, then records the export in history and raises the change notification.
 */
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Exporters;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Validation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Data.Analysis.Exporters
{
    /// <summary>
    /// Provides CSV export capabilities for histogram analysis results.
    /// </summary>
    public class HistogramExporter :
        FileExporterBase,
        IFileExporter<IHistogramAnalyzer>
    {
        /// <summary>
        /// Registered with the extension "csv", taken from the text after the last '-'.
        /// </summary>
        private static readonly string[] FormatNames = new[] { "ace-hist-csv" };

        /// <summary>
        /// Initializes a new instance of the <see cref="HistogramExporter"/> class.
        /// </summary>
        /// <param name="settings">The export settings.</param>
        public HistogramExporter(IFileExporterSettings settings)
            : base(settings)
        {
            // add all file formats that this exporter supports
            foreach (string format in FormatNames)
            {
                AddExportMethod<IHistogramAnalyzer>(format, format.Split('-').Last());
            }

            settings.Format = FormatNames.First();
        }

        void IDataTarget<IHistogramAnalyzer>.ProcessData(IHistogramAnalyzer data)
        {
            // Fixed label used as the last header column.
            string firstColumHeader = "ADxxxx";
            string resultFileName = string.Empty;

            // `string.Equals` with no comparison argument compares ordinally, the same as the FFT
            // exporter's explicit comparison.
            IFileFormatDescriptor format = base.SupportedFormats.FirstOrDefault(
                fmt => fmt.SupportedType == typeof(IHistogramAnalyzer)
                && fmt.FormatName.Equals(ExportSettings.Format));

            if (format == null)
            {
                throw new NotSupportedException(
                    "The format {0} is not supported by {1}".FormatCurrent(
                        ExportSettings.Format,
                        GetType().StripProxyTypes()));
            }


            double[] export = data.GetAnalyzedData();
            IDeviceParameterCollection analysisResults = data.GetAnalysisResults();
            // The sample rate is used only to build the default file name. It is passed to
            // `ToFrequencyString` without the 1e6 division that the FFT exporter applies.
            double sampleRate = (double)analysisResults.FirstOrDefault(r => r.UniqueId.EndsWith(StandardResults.SampleFreq.UniqueId)).Data;
            // The x values are just bin indices, so 4 counts give the rows 0..3.
            int[] xData = new int[export.Length];
            for (int i = 0; i < xData.Length; i++)
            {
                xData[i] = i;
            }


            string fileName = ExportSettings.FileNameOverride;
            if (string.IsNullOrWhiteSpace(fileName))
            {
                string timestamp = DateTime.Now.ToFileSafeDate();
                fileName = $"HST_{((decimal)sampleRate).ToFrequencyString(3).Replace(" ", string.Empty)}_{timestamp}";
            }


            // Commas in result names become '_' so that each result stays within its three
            // columns: name, value and unit.
            IEnumerable<string> resultData = analysisResults.Select(r => "{0}, {1}, {2}".FormatInvariant(r.Name.Replace(',', '_'), r.Data, r.GetUnitsAsString<double>()));
            // Each row is "index, count", then an empty pair from the empty sequence, then one
            // "name, value, unit" result, matching the six header columns.
            IEnumerable<string> data1 = xData.Zip(export, (h, v) => "{0}, {1}".FormatInvariant(h, v))
                .JaggedZip(Enumerable.Empty<string>(), (h, v) => "{0}, {1}".FormatInvariant(h, v))
                .JaggedZip(resultData, (n, v) => "{0}, {1}".FormatInvariant(n, v));


            using (StreamWriter sw = new StreamWriter(OpenStream(fileName, "csv", out resultFileName)))
            {
                sw.WriteLine($"Index, Code Count, , Result, Device, {firstColumHeader}");

                foreach (string line in data1)
                {
                    sw.WriteLine(line);
                }
            }


            // History takes the single analyzer; this exporter has no multi-item path.
            base.AddToHistory(data, format, resultFileName);
            base.OnProcessDataChanged();
        }
    }
}
