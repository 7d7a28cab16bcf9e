/*
 * Finds the channel of the context device whose ChannelId matches, waits for and pulls that
 * channel's data for Tag, and hands it to an exporter from the formatter factory. FileFormat 0
 * selects the csv exporter, and any other value selects the bin exporter, which compresses with
 * GZip only when FileFormat is 2. The result is the first file of the exporter's last file-history
 * entry.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Capture;

/// <summary>
/// Pulls the captured data of one channel (by tag) and exports it, with its meta data, to a csv (0), bin (1)
/// or bin.gz (2) file through the sample data exporter. The result is the path of the data file.
/// </summary>
[Transaction(IsScriptable = true, ScriptedName = "PullCaptureDataToFile", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Pull the capture data of one channel and export it to a csv or binary file with associated metadata.")]
public class PullCaptureDataToFileTransaction : Transaction<string>, IContextAware
{
    private readonly FileFormatterFactory formatterFactory;

    public PullCaptureDataToFileTransaction(FileFormatterFactory factory)
    {
        factory.AssertNotNull(nameof(factory));
        formatterFactory = factory;
    }

    public IObjectNode Context { get; set; }

    [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The file path to export the data to; the file ending is replaced according to the file format.", DefaultValue = "")]
    public string ExportPath { get; set; } = string.Empty;

    [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The channel id of the data source to pull.", DefaultValue = "0")]
    public int ChannelId { get; set; }

    [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "The maximum number of samples to pull to the file.", DefaultValue = "-1")]
    public int MaxSamples { get; set; } = -1;

    [TransactionProperties(IsScriptable = true, ScriptOrder = 3, HelpText = "The file format.  0 for .csv, 1 for .bin and 2 for .bin.gz.", DefaultValue = "0")]
    public int FileFormat { get; set; }

    [TransactionProperties(IsScriptable = true, ScriptOrder = 4, HelpText = "The length of time to wait for data to become available to pull.", DefaultValue = "1000")]
    public int WaitTimeout { get; set; } = 1000;

    [TransactionProperties(IsScriptable = true, ScriptOrder = 5, HelpText = "The tag that was used to initiate the capture with.", DefaultValue = "untagged")]
    public string Tag { get; set; } = "untagged";

    [TransactionProperties(IsScriptable = true, ScriptOrder = 6, HelpText = "The export mode. Available options are: Overwrite, Create, Append and Iterate.", DefaultValue = "Create")]
    public ExportMode ExportMode { get; set; } = ExportMode.Create;

    protected override string DoInvokeForResult()
    {
        // If Context is not an IDataCaptureDevice (or is unset), the cast gives null and the
        // assertion below throws.
        var device = Context as IDataCaptureDevice;
        ExceptionHelpers.AssertParameterNotNull(device, nameof(device), "The Context must be an IDataCaptureDevice!");
        // The first channel with a matching id is used, and an unknown id fails here before any
        // data is pulled.
        var channel = device.Channels.FirstOrDefault(ch => ch.ChannelId == ChannelId)
                      ?? throw new ArgumentOutOfRangeException(nameof(ChannelId), ChannelId, "The device has no channel with this id!");

        // Tag, MaxSamples and WaitTimeout are passed on unchanged, so their defaults (untagged,
        // -1, 1000) take effect here.
        var sampleData = channel.WaitForAndPullData(Tag, MaxSamples, WaitTimeout);

        // Only 0 maps to csv: 1, 2, and even an out-of-range value such as 5 all get the bin
        // exporter.
        var exporter = formatterFactory.GetExporter<ISampleData>(FileFormat == 0 ? "ace-sampledata-csv" : "ace-sampledata-bin");
        // Relative paths resolve against the current directory, e.g. "out/run1.csv" gives the full
        // path of "out".
        exporter.ExportSettings.Path = Path.GetDirectoryName(Path.GetFullPath(ExportPath));
        // Only the last extension is removed: "run1.csv" gives "run1", but "run1.bin.gz" gives
        // "run1.bin".
        exporter.ExportSettings.FileNameOverride = Path.GetFileNameWithoutExtension(ExportPath);
        exporter.ExportSettings.Mode = ExportMode;
        exporter.ExportSettings.Compress = FileFormat == 2 ? CompressionMode.GZip : CompressionMode.None;
        exporter.ProcessData(sampleData);

        // Last and First throw if the exporter recorded no history or no files.
        return exporter.FileHistory.Last().Files.First();
    }
}
