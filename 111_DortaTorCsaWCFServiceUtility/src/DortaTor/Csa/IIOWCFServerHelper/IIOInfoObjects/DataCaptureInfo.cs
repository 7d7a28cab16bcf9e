/*
 * Describes one capture job that RunCaptureRequest sends to the service: which device and channel
 * to use, how many bytes to capture, how samples are read, and which controller runs the job.
 */
using System.Runtime.Serialization;

namespace DortaTor.Csa.IIOWCFServerHelper.IIOInfoObjects
{
    /// <summary>
    /// This contract namespace is shared with the other info types, and clients must use the same
    /// name and namespace for the members to bind.
    /// </summary>
    [DataContract(Name = "DataCaptureInfo", Namespace = "DortaTor.Csa.IIOWCFServerHelper")]
    public class DataCaptureInfo
    {
        [DataMember(Order = 0)]
        public string DeviceName { get; set; }

        [DataMember(Order = 1)]
        public uint CaptureSizeBytes { get; set; }

        [DataMember(Order = 2)]
        public string ChannelName { get; set; }

        [DataMember(Order = 3)]
        public bool CircularBuffer { get; set; }

        [DataMember(Order = 4)]
        public int BytesPerSample { get; set; }
        [DataMember(Order = 5)]
        public bool RawRead { get; set; }

        [DataMember(Order = 6)]
        public string ControllerIdentifier { get; set; }

        [DataMember(Order = 7)]
        public bool AllChannels { get; set; }
    }
}
