/*
 * Writes an IDataMetaInformation object to an XML file. The constructor registers a single format
 * and points its delegate at the explicit ProcessData, so calls from the base class and direct
 * calls take the same path. ProcessData checks that the current settings format is registered and
 * builds a file name when no override is given. It then serializes the data, writes it through
 * OpenStream, records the file in the history and raises the change notification.
 */
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Interfaces;
using System;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Data.Exporters
{
    /// <summary>
    /// Data Target implementation to export data meta information as xml
    /// </summary>
    /// <seealso cref="FileExporterBase" />
    /// <seealso cref="IDataTarget{IDataMetaInformation}" />
    public class DataMetaInformationExporter : FileExporterBase, IFileExporter<IDataMetaInformation>
    {
        /// <summary>
        /// The extension is the last dash-separated part of this name, which is "xml".
        /// </summary>
        private static readonly string FormatName = "ace-data-meta-xml";

        /// <summary>
        /// Initializes a new instance of the <see cref="DataMetaInformationExporter" /> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public DataMetaInformationExporter(IFileExporterSettings settings) : base(settings)
        {
            AddExportMethod(new FileFormatDescriptor(
                typeof(IDataMetaInformation),
                FormatName,
                FormatName.Split('-').Last()),
                 obj => ((IDataTarget<IDataMetaInformation>)this).ProcessData((IDataMetaInformation)obj));
            // The shared settings are forced to this format so that the lookup in ProcessData
            // finds the descriptor registered just above.
            settings.Format = FormatName;
        }

        void IDataTarget<IDataMetaInformation>.ProcessData(IDataMetaInformation data)
        {
            var formatDescriptor = SupportedFormats.FirstOrDefault((fmt) => fmt.FormatName.Equals(ExportSettings.Format));
            if(formatDescriptor == null)
            {
                // This is only reached if the settings format was changed to a name this exporter
                // never registered.
                throw new NotSupportedException($"The format {ExportSettings.Format} is not supported by {GetType().StripProxyTypes()}");
            }
            var path = ExportSettings.FileNameOverride;
            if(string.IsNullOrWhiteSpace(path))
            {
                var timestamp = DateTime.Now.ToFileSafeDate();
                // The sample frequency goes into the name only when the meta information holds it
                // as a decimal.
                if(data.TryGetMetaInfo<decimal>("SampleFrequencyHz", out var fs))
                {
                    // For example, SourcePath "Dev.Adc.Ch1" gives
                    // "Ch1_<frequency>_<timestamp>_Meta", with spaces taken out of the frequency
                    // text.
                    path = $"{data.SourcePath.Split('.').Last()}_{fs.ToFrequencyString(3).Replace(" ", string.Empty)}_{timestamp}_Meta";
                }
                else
                {
                    path = $"{data.SourcePath.Split('.').Last()}_{timestamp}_Meta";
                }
            }
            var xmlDoc = data.SerializeNode();
            string formattedPath;
            // OpenStream reports the final path through formattedPath, and the history records
            // that path rather than the requested name.
            using(var s = OpenStream(path, "xml", out formattedPath))
            {
                xmlDoc.Save(s);
            }
            AddToHistory(data, formatDescriptor, formattedPath);
            OnProcessDataChanged();
        }
    }
}
