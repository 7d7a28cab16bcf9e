/*
 * Writes one waveform analyzer's samples and analysis results to a CSV file. The constructor
 * registers the export format and makes it current in the shared settings. ProcessData checks that
 * format, builds a default file name from the sample frequency when no override is set, pairs a
 * sample index with each value, appends the result lines beside the rows, writes them under a
 * fixed header, and then records the export in history and raises the change notification.
 */
namespace DortaTor.Csa.Evaluation.Data.Analysis.Exporters
{
    using System;
    using System.IO;
    using System.Linq;
    using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
    using DortaTor.Csa.Evaluation.Data.Exporters;
    using DortaTor.Csa.Evaluation.Data.Interfaces;
    using DortaTor.Csa.Evaluation.Devices.Parameters;

    /// <summary>
    /// Exports waveform analysis data to CSV files.
    /// </summary>
    public class WaveformExporter : FileExporterBase, IFileExporter<IWaveformAnalyzer>
    {
        private static readonly string[] FormatNames = { 
            "ace-waveform-csv"
        };

        public WaveformExporter(IFileExporterSettings settings)
            : base(settings)
        {
            foreach (var frmtName in FormatNames)
            {
                // The extension is the last dash-separated part of the name, "csv" for
                // "ace-waveform-csv".
                this.AddExportMethod<IWaveformAnalyzer>(frmtName, frmtName.Split('-').Last());
            }

            // Overwrites the format in the shared settings so the lookup in ProcessData finds it
            // by default.
            settings.Format = FormatNames.First();
        }

        /// <summary>
        /// Processes a single event with the given data.
        /// </summary>
        /// <param name="data">The instance of the data being sent.</param>
        void IDataTarget<IWaveformAnalyzer>.ProcessData(IWaveformAnalyzer data)
        {
            var devString = "ADxxxx";
            var filepath = string.Empty;

            var formatDescriptor = this.SupportedFormats.FirstOrDefault(fmt => fmt.SupportedType == typeof(IWaveformAnalyzer) && fmt.FormatName.Equals(this.ExportSettings.Format));
            if (formatDescriptor == null)
            {
                throw new NotSupportedException("The format {0} is not supported by {1}".FormatCurrent(this.ExportSettings.Format, this.GetType().StripProxyTypes()));
            }

            var analyzerData = data.GetAnalyzedData();
            // Null when the data does not implement IComplexSampleData, even if it reports itself
            // complex.
            var analyzerComplexData = analyzerData as IComplexSampleData;
            var sampleFreq = analyzerData.SampleFrequencyHz;

            var exportFileName = this.ExportSettings.FileNameOverride;
            if (string.IsNullOrWhiteSpace(exportFileName))
            {
                var fileDateTime = DateTime.Now.ToFileSafeDate();

                // Spaces are removed from the frequency text, so a string such as "1 MHz" would
                // become "1MHz" in the name.
                exportFileName = $"WF_{sampleFreq.ToFrequencyString(3).Replace(" ", string.Empty)}_{fileDateTime}";
            }

            var analyzerResults = data.GetAnalysisResults().Select(r => "{0}, {1}, {2}".FormatInvariant(r.Name.Replace(',', '_'), r.Data, r.GetUnitsAsString<double>()));

            var sampleNumbers = Enumerable.Empty<int>();

            // Complex data gets twice as many indexes, so a SampleCount of 4 gives indexes 0 to 7.
            if (analyzerData.IsComplex)
            {
                sampleNumbers = Enumerable.Range(0, analyzerData.SampleCount * 2);
            }
            else
            {
                sampleNumbers = Enumerable.Range(0, analyzerData.SampleCount);
            }

            var dataRows = Enumerable.Empty<string>();

            // Both conditions are needed; complex data without the complex interface falls back to
            // YData, and Zip then stops at the shorter of the doubled index range and YData.
            if (analyzerData.IsComplex && analyzerComplexData != null)
            {
                // Each row is "index, value, " and the result text is appended after it.
                dataRows = sampleNumbers
                    .Zip(analyzerComplexData.ComplexSamples, (x, y) => "{0}, {1}, ".FormatInvariant(x, y))
                    .JaggedZip(analyzerResults, (s, e) => $"{s}, {e}");
            }
            else
            {
                dataRows = sampleNumbers
                    .Zip(analyzerData.YData, (x, y) => "{0}, {1}, ".FormatInvariant(x, y))
                    .JaggedZip(analyzerResults, (s, e) => $"{s}, {e}");
            }

            using (var csvWriter = new StreamWriter(this.OpenStream(exportFileName, "csv", out filepath)))
            {
                csvWriter.WriteLine("Samples, Magnitude, , Device, " + devString);
                foreach (var row in dataRows)
                {
                    csvWriter.WriteLine(row);
                }
            }

            this.AddToHistory(data, formatDescriptor, filepath);

            this.OnProcessDataChanged();
        }

        private bool CheckFmt(IFileFormatDescriptor fmt)
        {
            return fmt.SupportedType == typeof(IWaveformAnalyzer) && fmt.FormatName.Equals(this.ExportSettings.Format);
        }
    }
}
