/*
 * Writes one or more sample-data items to a data file, either comma-separated text or raw doubles,
 * and then to a companion XML metadata file, using the base class's OpenStream, history and change
 * event. Every typed single-item and multi-item entry point funnels into the ISampleData version
 * of ProcessMultiple. That method picks the descriptor for ExportSettings.Format, builds a file
 * name, writes the data and then the metadata, records both paths in history and raises the change
 * event. The constructor may overwrite the shared settings' Format.
 */
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.Data.Exporters
{
    /// <summary>
    /// Represents an exporter of <see cref="SampleData"/> and <see cref="IComplexSampleData"/> objects.
    /// </summary>
    public class SampleDataExporter : FileExporterBase,
        IAggregateFileExporter<ISampleData>,
        IAggregateFileExporter<SampleData>,
        IAggregateFileExporter<IComplexSampleData>,
        IAggregateFileExporter<ComplexSampleData>
    {
        /// <summary>
        /// The last hyphen-separated segment of each name becomes its default extension, so
        /// "ace-sampledata-csv" yields "csv"; ProcessMultiple later branches on that extension.
        /// </summary>
        private static readonly String[] FormatNames = new[]{ "ace-sampledata-acesamples", "ace-sampledata-csv", "ace-sampledata-bin" };
        /// <summary>
        /// Instantiates a new instance of <see cref="SampleDataExporter"/>.
        /// </summary>
        /// <param name="settings">The settings to use when exporting.</param>
        public SampleDataExporter(IFileExporterSettings settings)
            : base(settings)
        {
            // Three formats times four data types registers twelve descriptors; base ProcessData
            // picks among those sharing a format name, preferring an exact type match.
            foreach (String formatName in FormatNames)
            {
                AddExportMethod<ISampleData>(formatName, formatName.Split('-').Last());
                AddExportMethod<SampleData>(formatName, formatName.Split('-').Last());
                AddExportMethod<IComplexSampleData>(formatName, formatName.Split('-').Last());
                AddExportMethod<ComplexSampleData>(formatName, formatName.Split('-').Last());
            }

            // A format already chosen in the shared settings is kept; otherwise the first
            // format becomes the default.
            if (!FormatNames.Contains(settings.Format))
            {
                // The settings object itself is modified, so anyone holding it sees Format become
                // "ace-sampledata-acesamples".
                settings.Format = FormatNames.First();
            }
        }

        /// <summary>
        /// Indicates whether the exporter requires a stream capable of seeking.
        /// </summary>
        /// <remarks>
        /// When <c>true</c> compression is not applied to the opened stream.
        /// </remarks>
        public override Boolean RequiresSeek
        {
            get
            {
                // Returning false lets OpenStream wrap the file in a GZipStream and add ".gz" when
                // the settings request GZip.
                return false;
            }
        }

        void IMultiDataTarget<ISampleData>.ProcessMultiple(IEnumerable<ISampleData> multiData)
        {
            multiData.AssertNotNull(nameof(multiData));
            String actualPath;
            // Only ISampleData descriptors are searched because all other entry points forward
            // here, and each format name is registered for that type too.
            IFileFormatDescriptor formatDescriptor = SupportedFormats.FirstOrDefault(fmt =>
                fmt.SupportedType == typeof(ISampleData) && fmt.FormatName.Equals(ExportSettings.Format));
            Boolean isMultiExport = false;
            if (formatDescriptor == null)
            {
                throw new NotSupportedException($"The format {ExportSettings.Format} is not supported by {GetType().StripProxyTypes()}");
            }

            // Exactly one item counts as a single export; an empty sequence also counts as single,
            // and First() in GenerateFileName or DoExportCsv then throws
            // InvalidOperationException.
            isMultiExport = multiData.Count() > 1;
            String fileName = GenerateFileName(multiData, isMultiExport);
            // The "acesamples" format is written as the same comma-separated text as "csv"; only
            // "bin" takes the binary path.
            if (formatDescriptor.DefaultExtension.Equals("csv") || formatDescriptor.DefaultExtension.Equals("acesamples"))
            {
                actualPath = DoExportCsv(multiData, isMultiExport, fileName);
            }
            else
            {
                actualPath = DoExportBin(multiData, fileName);
            }

            // Metadata is written after the data because its name is derived from actualPath,
            // which Iterate mode or the ".gz" suffix may have changed.
            String actualMetaPath = DoExportMetaData(multiData, actualPath, formatDescriptor, isMultiExport);
            if (isMultiExport)
            {
                // A multi export is recorded against the whole sequence, a single export against
                // its one item.
                AddToHistory(multiData, formatDescriptor, actualPath, actualMetaPath);
            }
            else
            {
                ISampleData item = multiData.FirstOrDefault();
                if (item != null)
                {
                    AddToHistory(item, formatDescriptor, actualPath, actualMetaPath);
                }
            }

            // When reached through base ProcessData, isProcessing is still true here, so the event
            // is suppressed and raised once by ProcessData afterwards; direct callers get it
            // raised here.
            OnProcessDataChanged();
        }

        /// <summary>
        /// IEnumerable&lt;T&gt; covariance lets the typed sequence be passed on as
        /// IEnumerable&lt;ISampleData&gt; without copying.
        /// </summary>
        void IMultiDataTarget<SampleData>.ProcessMultiple(IEnumerable<SampleData> multiData)
        {
            multiData.AssertNotNull(nameof(multiData));
            ((IMultiDataTarget<ISampleData>)this).ProcessMultiple(multiData);
        }

        void IMultiDataTarget<IComplexSampleData>.ProcessMultiple(IEnumerable<IComplexSampleData> multiData)
        {
            multiData.AssertNotNull(nameof(multiData));
            ((IMultiDataTarget<ISampleData>)this).ProcessMultiple(multiData);
        }

        void IMultiDataTarget<ComplexSampleData>.ProcessMultiple(IEnumerable<ComplexSampleData> multiData)
        {
            multiData.AssertNotNull(nameof(multiData));
            ((IMultiDataTarget<ISampleData>)this).ProcessMultiple(multiData);
        }

        /// <summary>
        /// Cast is lazy, so an element that is not ISampleData throws InvalidCastException only
        /// once the sequence is enumerated during export.
        /// </summary>
        void IMultiDataTarget.ProcessMultiple(IEnumerable<Object> multiData)
        {
            multiData.AssertNotNull(nameof(multiData));
            ((IMultiDataTarget<ISampleData>)this).ProcessMultiple(multiData.Cast<ISampleData>());
        }

        /// <summary>
        /// Wrapping the item in a one-element sequence sends it through ProcessMultiple as a single
        /// export.
        /// </summary>
        void IDataTarget<ISampleData>.ProcessData(ISampleData data)
        {
            data.AssertNotNull(nameof(data));
            ((IMultiDataTarget<ISampleData>)this).ProcessMultiple(Enumerable.Repeat(data, 1));
        }

        void IDataTarget<SampleData>.ProcessData(SampleData data)
        {
            data.AssertNotNull(nameof(data));
            ((IDataTarget<ISampleData>)this).ProcessData(data);
        }

        void IDataTarget<IComplexSampleData>.ProcessData(IComplexSampleData data)
        {
            data.AssertNotNull(nameof(data));
            ((IMultiDataTarget<ISampleData>)this).ProcessMultiple(Enumerable.Repeat(data, 1));
        }

        void IDataTarget<ComplexSampleData>.ProcessData(ComplexSampleData data)
        {
            data.AssertNotNull(nameof(data));
            ((IDataTarget<ISampleData>)this).ProcessData(data);
        }

        /// <summary>
        /// Complex items contribute their ComplexSamples, other items their YData; each enumerator
        /// is created only when the caller enumerates the result.
        /// </summary>
        private static IEnumerable<IEnumerator<Double>> SelectEnumerators(IEnumerable<ISampleData> multiData)
        {
            return multiData.Select<ISampleData, IEnumerator<Double>>(data =>
                data.IsComplex ? ((IComplexSampleData)data).ComplexSamples.GetEnumerator() : data.YData.GetEnumerator());
        } 

        private String GenerateFileName(IEnumerable<ISampleData> multiData, Boolean isMultiExport)
        {
            String fileName = ExportSettings.FileNameOverride;
            if (String.IsNullOrWhiteSpace(fileName))
            {
                // Without an override, only single exports get a generated name; multi exports are
                // rejected here before any file is opened.
                if (isMultiExport)
                {
                    throw new ArgumentException("A file path override must be supplied when exporting multiple SampleData items.");
                }

                ISampleData firstItem = multiData.First();
                String dateName = DateTime.Now.ToFileSafeDate();
                IDataMetaInformation meta = firstItem.DataHistory.First();
                // With a first source path of "a.b.ch1", the name is "Samples_ch1_" plus the
                // frequency text with spaces removed, an underscore and the file-safe current
                // date.
                fileName = $"Samples_{meta.SourcePath.Split('.').Last()}_{firstItem.SampleFrequencyHz.ToFrequencyString(3).Replace(" ", String.Empty)}_{dateName}";
            }

            return fileName;
        }

        private String DoExportCsv(IEnumerable<ISampleData> multiData, Boolean isMultiExport, String fileName)
        {
            String actualPath;
            using (Stream stream = OpenStream(fileName, "csv", out actualPath))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                if (isMultiExport)
                {
                    // Only multi exports get a header row, naming each column by the last
                    // dot-separated segment of its item's source path.
                    writer.WriteLine(String.Join(", ",
                        multiData.Select(data => data.DataHistory.First().SourcePath.Split('.').Last())));

                }

                ISampleData item = multiData.First();
                // Rows are built lazily: the first item forms the first column and each later item
                // is joined on as a further column.
                IEnumerable<String> rows = item.IsComplex
                    ? ((IComplexSampleData)item).ComplexSamples.Select(sample => "{0}".FormatInvariant(sample))
                    : item.YData.Select(sample => "{0}".FormatInvariant(sample));

                foreach (ISampleData data in multiData.Skip(1))
                {
                    // For items [1, 2] and [3, 4], the rows become "1, 3" and "2, 4".
                    rows = data.IsComplex
                        ? rows.JaggedZip(((IComplexSampleData)data).ComplexSamples, (line, sample) => "{0}, {1}".FormatInvariant(line, sample))
                        : rows.JaggedZip(data.YData, (line, sample) => "{0}, {1}".FormatInvariant(line, sample));
                }

                foreach (String row in rows)
                {
                    writer.WriteLine(row);
                }
            }

            return actualPath;
        }

        private String DoExportBin(IEnumerable<ISampleData> multiData, String fileName)
        {
            String actualPath;
            using (Stream stream = OpenStream(fileName, "bin", out actualPath))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                var enumerators = SelectEnumerators(multiData);
                foreach (IEnumerator<Double> enumerator in enumerators)
                {
                    // Each value is written as an 8-byte double, item after item, with no count or
                    // separator, so the data file alone does not mark where one item ends.
                    while (enumerator.MoveNext())
                    {
                        writer.Write(enumerator.Current);
                    }

                    enumerator.Dispose();
                }
            }

            return actualPath;
        }

        private String DoExportMetaData(IEnumerable<ISampleData> multiData, String actualPath, IFileFormatDescriptor format, Boolean isMultiExport)
        {
            // For a data path ending "run.csv.gz", this gives "run.csv_meta.xml"; OpenStream then
            // swaps ".xml" for metaFormat and applies the same path, mode and compression rules.
            String metaPath = Path.GetFileNameWithoutExtension(actualPath) + "_meta.xml";
            String metaFormat = "xml";
            if (format.DefaultExtension.Equals("acesamples"))
            {
                metaFormat = "acesamples";
            }

            // The out argument overwrites metaPath with the full path OpenStream actually opened,
            // which is what gets returned.
            using (Stream metaStream = OpenStream(metaPath, metaFormat, out metaPath))
            {
                // A single export saves its item's node directly as the root element; multi
                // exports collect the nodes under one SampleDataItems root.
                if (!isMultiExport)
                {
                    foreach (ISampleData sData in multiData)
                    {
                        XElement node = sData.SerializeNode();
                        // Each saved node carries the full format name, not just the extension, in
                        // its Format attribute.
                        node.SetAttributeValue("Format", format.FormatName);
                        node.Save(metaStream);
                    }
                }
                else
                {
                    XElement rootNode = new XElement("SampleDataItems");
                    foreach (ISampleData sData in multiData)
                    {
                        XElement node = sData.SerializeNode();
                        node.SetAttributeValue("Format", format.FormatName);
                        rootNode.Add(node);
                    }

                    rootNode.Save(metaStream);
                }
            }

            return metaPath;
        }
    }
}
