using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Capture;

/// <summary>
///     A transaction that pulls capture data from a device and places it to a file.
/// </summary>
[Transaction(IsScriptable = true, ScriptedName = "PullAllCaptureDataToFile", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Pull capture data and export to a csv or binary file with associated metadata. Data will no longer be available in ACE after running this transaction.")]
public class PullAllCaptureDataToFileTransaction : Transaction<string[]>, IContextAware
{
    #region Properties

    /// <inheritdoc />
    public IObjectNode Context { get; set; }

    /// <summary>
    ///     Gets or sets the file path for the file to be exported to.
    /// </summary>
    /// <value>
    ///     The path to the file. If blank it exports to the same directory/ file name as the data header file. bln-xmle is always removed
    /// </value>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 0, HelpText = "The file path to export the data to. Note: directories must already exist, the file ending is trimmed, ignored and replaced with *.csv, *.bin or .bin.gz depending on file format and the device data source name is appended.", DefaultValue = "")]
    public string ExportPath { get; set; } = string.Empty;

    /// <summary>
    ///     Gets or sets the maximum number of samples to pull to the file.
    /// </summary>
    /// <value>
    ///     The maximum number of samples.
    /// </value>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "The maximum number of samples to pull to the file.", DefaultValue = "-1")]
    public int MaxSamples { get; set; } = -1;

    /// <summary>
    ///     Gets or sets the file format.
    /// </summary>
    /// <value>
    ///     The file format.
    /// </value>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 2, HelpText = "The file format to use.", DefaultValue = "0")]
    public int FileFormat { get; set; }

    /// <summary>
    ///     Gets or sets the wait timeout.
    /// </summary>
    /// <value>
    ///     The time in milliseconds to wait for the capture to be done.
    /// </value>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 3, HelpText = "The length of time to wait for data to become available to pull.", DefaultValue = "1000")]
    public int WaitTimeout { get; set; } = 1000;

    /// <summary>
    ///     Gets or sets the tag to be written into the header information.
    /// </summary>
    /// <value>
    ///     The tag.
    /// </value>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 4, HelpText = "The tag that was used to initiate the capture with.", DefaultValue = "untagged")]
    public string Tag { get; set; } = "untagged";

    /// <summary>
    ///     Gets or sets the export mode.
    /// </summary>
    /// <value>
    ///     The export mode.
    /// </value>
    [TransactionProperties(IsScriptable = true, ScriptOrder = 5, HelpText = "The export mode. Available options are: Overwrite, Create, Append and Iterate.", DefaultValue = "Create")]
    public ExportMode ExportMode { get; set; } = ExportMode.Create;

    #endregion

    #region Methods

    /// <summary>
    ///     Performs the actual data pull.
    /// </summary>
    protected override string[] DoInvokeForResult()
    {
        // A local copy, so zeroing it after the shared wait leaves the WaitTimeout property
        // unchanged for later runs.
        var waitTimeout = WaitTimeout;
        var fileNames = new List<string>();
        var fileName = string.Empty;
        var device = Context as IDataCaptureDevice;
        ExceptionHelpers.AssertParameterNotNull(device, nameof(device), "The Context must be an IDataCaptureDevice!");

        // Wait for the capture to complete
        if (device.Sequences.TryGetSequence(DeviceSequenceId.WaitOnDataCapture, out var waitTrans))
        {
            var done = false;
            waitTrans.SetScriptableProperties($"WaitTimeout={WaitTimeout}, Tag={Tag}");
            // The capture has already been awaited once, so each channel pull gets a zero timeout;
            // without the sequence, each channel waits up to the full timeout itself.
            waitTimeout = 0; // Prevents double wait
            TransactionManager.ExecuteTransaction(waitTrans);
            waitTrans.TryThrow();
            
            if (!waitTrans.TryGetResult(out done) || !done)
            {
                throw new TimeoutException("Timed out while waiting for capture to complete!");
            }
        }

        // Create the transaction instance
        var subTrans = TransactionManager.TransactionBroker.Create<PullCaptureDataToFileTransaction>();
        subTrans.FileFormat = FileFormat;
        subTrans.MaxSamples = MaxSamples;
        subTrans.Context = Context;
        subTrans.Tag = Tag;
        subTrans.ExportMode = ExportMode;

        foreach (var ch in from ch in device.Channels where ch.CaptureSettings.IsEnabled select ch)
        {
            subTrans.ChannelId = ch.ChannelId;
            // The extension is dropped and the channel name is appended with spaces turned into
            // underscores. For example, "C:\out\run.csv" with channel "Chan A" gives
            // "C:\out\runChan_A", before the sub-transaction adds its own ending.
            subTrans.ExportPath = Path.ChangeExtension(ExportPath, null) + ch.Name.Replace(' ', '_');
            subTrans.WaitTimeout = waitTimeout;

            TransactionManager.ExecuteTransaction(subTrans);
            if (subTrans.HasException)
            {
                // The first failing channel aborts the loop, so files already written for earlier
                // channels remain on disk and are not returned.
                throw subTrans.ErrorCause;
            }

            // A missing path is an error even when the export itself succeeded.
            if (!subTrans.TryGetResult(out fileName))
            {
                throw new InvalidOperationException(StringExtensions.FormatCurrent("Path is missing for export of channel {0}", ch.Name));
            }
            fileNames.Add(fileName);
        }

        return fileNames.ToArray();
    }

    #endregion
}
