/*
 * Exports a data set as an XML description plus one or more files per series type, written by
 * other exporters taken from FormatterFactory. The constructor registers three formats for both
 * DataSet and IDataSet, and the DataSet entry point forwards to the IDataSet one. The middle part
 * of the chosen format name decides which kind of file each series is written to. ProcessData
 * loops over the series type ids, picks a child exporter for each, and records on the data set
 * where each series went. It then writes the data set XML and lists it first in the history, ahead
 * of every series file.
 */
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.Data.Exporters
{
    /// <summary>
    /// Uses the targets to export <see cref="DataSet"/>s with multiple chart series
    /// </summary>
    /// <seealso cref="FileExporterBase" />
    /// <seealso cref="IDataTarget{DataSet}" />
    /// <seealso cref="IMultiDataTarget{DataSet}"/>
    public class DataSetExporter : FileExporterBase, IFileExporter<DataSet>, IFileExporter<IDataSet>
    {
        private static readonly string[] FormatNames = new[]
        {
            "ace-dataset-acesamples-xml",
            "ace-dataset-csv-xml",
            "ace-dataset-bin-xml"
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSetExporter" /> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public DataSetExporter(DataSetExporterSettings settings) : base(settings)
        {
            foreach(var fmtName in FormatNames)
            {
                // Every name here ends in "-xml", so all three register the extension "xml". The
                // part that sets the series file kind is read later in ProcessData.
                AddExportMethod<DataSet>(fmtName, fmtName.Split('-').Last());
                AddExportMethod<IDataSet>(fmtName, fmtName.Split('-').Last());
            }
            // A format already chosen in the shared settings is kept; otherwise the samples
            // format becomes the default.
            if(!FormatNames.Contains(settings.Format))
            {
                settings.Format = FormatNames.First();
            }
        }

        /// <summary>
        /// Gets a value indicating whether any ongoing operation required a seekable stream.
        /// </summary>
        /// <value><c>true</c> if the ongoing operation requires a seekable stream; otherwise, <c>false</c>.</value>
        /// <remarks>This <see cref="IFileExporter"/> doesn't use the stream directly</remarks>
        public override bool RequiresSeek => false;

        /// <summary>
        /// A DataSet is handled by the IDataSet implementation, so both registered types share one
        /// export routine.
        /// </summary>
        void IDataTarget<DataSet>.ProcessData(DataSet data) => ((IDataTarget<IDataSet>)this).ProcessData(data);

        void IDataTarget<IDataSet>.ProcessData(IDataSet data)
        {
            var exported = new List<string>();
            // Only IDataSet descriptors are searched. The constructor sets Format to one of the
            // three registered names if it is not already one of them.
            var formatDescription = SupportedFormats.FirstOrDefault((fmt) => fmt.SupportedType == typeof(IDataSet) && fmt.FormatName.Equals(ExportSettings.Format));
            var pth = ExportSettings.FileNameOverride;
            var timestamp = DateTime.Now.ToFileSafeDate();
            var typeIds = data.SeriesTypeIds;
            // The format name is mapped to a series kind, for example "ace-dataset-bin-xml" gives
            // "bin".
            var series = formatDescription.FormatName.Contains("acesamples", true)
                ? "acesamples"
                : formatDescription.FormatName.Contains("csv", true)
                ? "csv"
                : "bin";
            var dataSetSettings = (DataSetExporterSettings)ExportSettings;
            // A non-empty selection in the settings replaces the full list of type ids from the
            // data set.
            if(dataSetSettings.SelectedSeriesTypeIds.Any())
            {
                typeIds = dataSetSettings.SelectedSeriesTypeIds;
            }
            if(string.IsNullOrWhiteSpace(pth))
            {
                // The default name, such as "Run1_<timestamp>.xml", also serves as the base for
                // the aggregated series names below.
                pth = $"{data.Name}_{timestamp}.xml";
            }
            foreach(var typeId in typeIds)
            {
                var sourceSeries = data.SeriesSources.Where((ss) => !data.IsFiltered(ss, typeId)).ToArray();
                // Picks the type of the first non-null series; if every source is filtered or
                // empty, the type is skipped with a log entry.
                var firstSeries = sourceSeries.Select((s) => data.GetSeries<object>(s, typeId))
                                              .Where((d) => d != null)
                                              .FirstOrDefault();
                if(firstSeries == null)
                {
                    TraceLogger.WriteLine("No series found with type ID: {0} in DataSet={1}", typeId, data.Name);
                    continue;
                }
                var dataTypeToExport = firstSeries.GetType().StripProxyTypes();
                var preferredExt = series;
                // The acesamples kind is used only for "RawSamples"; any other type, such as
                // "FFT", falls back to csv.
                if(series == "acesamples" && typeId != "RawSamples")
                {
                    preferredExt = "csv";
                }
                // The first factory format wins if its type accepts this series type and its
                // default extension matches the preferred one.
                var itemFreg = FormatterFactory.FileFormats
                                               .FirstOrDefault((fmt) => fmt.SupportedType.IsAssignableFrom(dataTypeToExport)
                                                                   && fmt.DefaultExtension.EqualsIgnoreCase(preferredExt));
                if(itemFreg == null)
                {
                    TraceLogger.WriteLine("Could not export Type={0} in DataSet={1}, no file exporter available!", dataTypeToExport, data.Name);
                    continue;
                }

                var fileExporter = FormatterFactory.GetExporter(itemFreg.SupportedType, itemFreg.FormatName);
                // The child exporter takes over this exporter's folder and mode, together with the
                // matched format.
                fileExporter.ExportSettings.Format = itemFreg.FormatName;
                fileExporter.ExportSettings.Path = ExportSettings.Path;
                fileExporter.ExportSettings.Mode = ExportSettings.Mode;

                // Aggregation needs both a child that accepts many items and the setting, which
                // DataSetExporterSettings creates as true when it is missing.
                if(fileExporter is IMultiDataTarget multi && dataSetSettings.PreferAggregatedFormat)
                {
                    // The extension is dropped before the type id is added, so "Run1_ts.xml" with
                    // type "FFT" becomes "Run1_ts_FFT".
                    fileExporter.ExportSettings.FileNameOverride = $"{Path.ChangeExtension(pth, null)}_{typeId}";
                    IEnumerable<object> items = sourceSeries.Select((s) => data.GetSeries<object>(s, typeId)).Where((d) => d != null).ToArray();
                    multi.ProcessMultiple(items);
                    foreach(var srcId in sourceSeries)
                    {
                        if(data.GetSeries<object>(srcId, typeId) != null)
                        {
                            // After an aggregated export, every source that has a series gets the
                            // same root file.
                            data.SetExportPath(srcId, typeId, fileExporter.FileHistory.First().RootFile);
                        }
                    }
                }
                else
                {
                    foreach(var srcId in sourceSeries)
                    {
                        var chart = data.GetSeries<object>(srcId, typeId);
                        if(chart == null)
                        {
                            TraceLogger.WriteLine("No series found with type ID: {0}, for the source: {1}", typeId, srcId);
                            continue;
                        }
                        // Each source gets its own name, for example "Run1_FFT_Ch2_<timestamp>"
                        // for source "Dev.Ch2".
                        fileExporter.ExportSettings.FileNameOverride = string.Join("_", data.Name, typeId, srcId.Split('.').Last(), timestamp);
                        fileExporter.ProcessData(chart);
                        data.SetExportPath(srcId, typeId, fileExporter.FileHistory.First().RootFile);
                    }
                }
                // All files in the child's history are collected, so the final history also lists
                // every series file.
                exported.AddRange(fileExporter.FileHistory.SelectMany((item) => item.Files));
            }

            // pth is replaced by the path that OpenStream actually used.
            using(var stream = OpenStream(pth, "xml", out pth))
            {
                XElement xmlDataSet = ((IXElementSerializable)data).SerializeNode();
                // The TargetComponent attribute is added only when the settings are
                // DataSetExporterSettings.
                ExportSettings.RunIfType<DataSetExporterSettings>(s => xmlDataSet.SetAttributeValue("TargetComponent", s.SourceComponentId));
                xmlDataSet.Save(stream);
            }
            // The data set XML is placed at index 0, ahead of the series files.
            exported.Insert(0, pth);
            AddToHistory(data, formatDescription, exported.ToArray());
            OnProcessDataChanged();
        }
    }
}
