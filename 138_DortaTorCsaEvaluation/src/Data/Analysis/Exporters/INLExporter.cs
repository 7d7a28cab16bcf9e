/*
 * Writes analyzer results to a CSV file for analyzers that accumulate captures. The constructor
 * registers the export format and makes it the current one in the shared settings. The single-item
 * and untyped entry points both forward to the typed ProcessMultiple, which checks the format,
 * reads the first analyzer's per-channel XY data and named results, writes one CSV, records the
 * export in history and raises the change notification.
 */
namespace DortaTor.Csa.Evaluation.Data.Analysis.Exporters
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
    using DortaTor.Csa.Evaluation.Data.Exporters;
    using DortaTor.Csa.Evaluation.Data.Interfaces;
    using DortaTor.Csa.Evaluation.Devices.Parameters;
    using DortaTor.Csa.Validation;

    public class INLExporter : FileExporterBase, IAggregateFileExporter<ILinearAccumulatingAnalyzer>
    {
        private static readonly string[] FormatNames = { 
            "ace-inl-averaging-csv"
        };

        private readonly ValidationMessageProvider validationService;

        public INLExporter(IFileExporterSettings settings)
            : base(settings)
        {
            // The validation provider is keyed by this type's name and is used later to report too
            // few captures instead of throwing.
            this.validationService = ValidationMessageService.OpenProvider(this.GetType().Name);

            foreach (var frmtName in FormatNames)
            {
                // The extension is the last dash-separated part of the format name, so
                // "ace-inl-averaging-csv" registers with extension "csv".
                this.AddExportMethod<ILinearAccumulatingAnalyzer>(frmtName, frmtName.Split('-').Last());
            }

            // Overwrites any format already in the shared settings, so the format check in
            // ProcessMultiple passes by default.
            settings.Format = FormatNames.First();
        }

        /// <summary>
        /// Wraps the single analyzer in a one-element sequence so all exports share one path.
        /// </summary>
        void IDataTarget<ILinearAccumulatingAnalyzer>.ProcessData(ILinearAccumulatingAnalyzer data)
        {
            ((IMultiDataTarget<ILinearAccumulatingAnalyzer>)this).ProcessMultiple(Enumerable.Repeat(data, 1));
        }

        /// <summary>
        /// Cast is lazy, so an element that is not an ILinearAccumulatingAnalyzer only throws when
        /// the typed overload enumerates it.
        /// </summary>
        void IMultiDataTarget.ProcessMultiple(IEnumerable<object> data)
        {
            ((IMultiDataTarget<ILinearAccumulatingAnalyzer>)this).ProcessMultiple(data.Cast<ILinearAccumulatingAnalyzer>());
        }

        /// <summary>
        /// Only the first analyzer in the sequence is read; an empty sequence makes First throw.
        /// </summary>
        void IMultiDataTarget<ILinearAccumulatingAnalyzer>.ProcessMultiple(IEnumerable<ILinearAccumulatingAnalyzer> data)
        {
            var fileName = string.Empty;

            var formatDescriptor = this.SupportedFormats.FirstOrDefault(fmt => fmt.SupportedType == typeof(ILinearAccumulatingAnalyzer) && fmt.FormatName.Equals(this.ExportSettings.Format));
            if (formatDescriptor == null)
            {
                throw new NotSupportedException("The format {0} is not supported by {1}".FormatCurrent(this.ExportSettings.Format, this.GetType().StripProxyTypes()));
            }

            var exportFileName = this.ExportSettings.FileNameOverride;
            if (string.IsNullOrWhiteSpace(exportFileName))
            {
                var fileDateTime = DateTime.Now.ToFileSafeDate();

                exportFileName = $"INLAveraging_{fileDateTime}";
            }

            // The `as` cast yields null if the data is not an IEnumerable of XyAnalysisData, which
            // the assertion then rejects.
            var analyzerData = data.First().GetMultiAnalyzedData() as IEnumerable<XyAnalysisData>;
            analyzerData.AssertNotNull(nameof(analyzerData), "Could not read data from INL/DNL Averaging Analyzer");

            // With no data yet, only a validation error is added and no file is opened, but
            // history and the change notification below still run with an empty file name.
            if (!analyzerData.Any())
            {
                this.validationService.AddError(
                            this,
                            "Capture Data",
                            ValidationMessageCode.ValueInvalid,
                            string.Concat("Not enough continuous captures for INL/DNL Averaging Analyzer. ", $"Need {data.First().RemainingAccumulatedCaptures} more captures before exporting"));
            }
            else
            {
                // One "Code,LSB" pair per channel, so two channels give "Code,LSB,Code,LSB".
                var channelNameRow = string.Join(",", Enumerable.Repeat("Code,LSB", analyzerData.Count()));
                // Joining names with ",," puts each channel name above its Code column and leaves
                // the LSB cell empty, so channels "A" and "B" give "A,,B".
                var headerRow = string.Join(",,", analyzerData.Select(d => d.Name));

                // Zip pairs X with Y and stops at the shorter of the two.
                var channelResultsColumns = analyzerData.Select(ch => ch.XData.Zip(ch.YData, (x, y) => "{0}, {1}".FormatInvariant(x, y)));

                // Commas in result names become underscores so each name stays in a single CSV
                // cell.
                var analyzerResults = data.First().ResultsDictionary.SelectMany(r => r.Value.Select(res => "{0}, {1}, {2}".FormatInvariant(res.Name.Replace(',', '_'), res.Data, res.GetUnitsAsString<double>())));

                // The rows start as the first channel's pairs, and each later channel is appended
                // to the right, followed by the results.
                var dataRows = channelResultsColumns.First();
                foreach (var colData in channelResultsColumns.Skip(1))
                {
                    dataRows = dataRows.JaggedZip(colData, (a, b) => "{0}, {1}".FormatInvariant(a, b));
                }

                dataRows = dataRows.JaggedZip(analyzerResults, (a, b) => "{0}, {1}".FormatInvariant(a, b));

                using (var csvWriter = new StreamWriter(this.OpenStream(exportFileName, "csv", out fileName)))
                {
                    csvWriter.WriteLine(channelNameRow);
                    csvWriter.WriteLine(headerRow);

                    foreach (var row in dataRows)
                    {
                        csvWriter.WriteLine(row);
                    }
                }
            }

            this.AddToHistory(data, formatDescriptor, fileName);

            this.OnProcessDataChanged();
        }

        private bool CheckFmt(IFileFormatDescriptor fmt)
        {
            return fmt.SupportedType == typeof(ILinearAccumulatingAnalyzer) && fmt.FormatName.Equals(this.ExportSettings.Format);
        }
    }
}
