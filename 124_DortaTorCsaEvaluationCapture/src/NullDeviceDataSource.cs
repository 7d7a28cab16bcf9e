using System;
using System.IO;
using DortaTor.Csa.Evaluation.Capture.Enumerations;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;

namespace DortaTor.Csa.Evaluation.Capture;

/// <summary>
///     A simple DeviceDataSource that doesn't do anything and returns an empty SampleData object as it's raw byte processing.
///     Intended for testing only.
/// </summary>
public class NullDeviceDataSource : DeviceDataSource
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="NullDeviceDataSource" /> class.
    /// </summary>
    /// <param name="device">The device.</param>
    /// <param name="sourceInfo">The source information.</param>
    /// <param name="channelId">The channel identifier.</param>
    /// <param name="name">The name of the channel.</param>
    public NullDeviceDataSource(IDataCaptureDevice device, DataMetaInformation sourceInfo, int channelId, string name) : base(device, sourceInfo, channelId, name)
    {
        // Refresh mode is set so this test source never accumulates data between pulls.
        CaptureSettings.UpdateMode = CaptureUpdateMode.Refresh;
    }

    /// <summary>
    ///     Does the calculate sample count.
    /// </summary>
    /// <param name="rawByteCount">The raw byte count.</param>
    /// <param name="metaInfo">The meta information.</param>
    /// <returns>System.Int32.</returns>
    protected override int DoCalculateSampleCount(int rawByteCount, IDataMetaInformation metaInfo)
    {
        // Zero samples for any byte count, matching the empty array returned from raw byte
        // processing.
        return 0;
    }

    /// <summary>
    ///     Does the process raw bytes.
    /// </summary>
    /// <param name="metaInfo">The meta information.</param>
    /// <param name="rawDataStream">The raw data stream.</param>
    /// <param name="byteCount">The byte count.</param>
    /// <returns>Tuple&lt;ISampleData, System.Boolean&gt;.</returns>
    protected override Tuple<ISampleData, bool> DoProcessRawBytes(IDataMetaInformation metaInfo, Stream rawDataStream, int byteCount)
    {
        // Requires metaInfo to hold "SampleFrequencyHz" as a boxed decimal; any other boxed type
        // makes the unboxing cast throw. The false flag reports that the bytes produced no usable
        // data.
        return new Tuple<ISampleData, bool>(new SampleData(metaInfo, new double[0], (decimal)metaInfo["SampleFrequencyHz"]), false);
    }
}
