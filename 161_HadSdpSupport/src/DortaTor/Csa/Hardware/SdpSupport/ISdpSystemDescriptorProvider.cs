using sdpApi1.Descriptor;

namespace DortaTor.Csa.Hardware.SdpSupport
{
    /// <summary>
    /// An SDP controller's system description: its daughter boards and their EEPROMs.
    /// </summary>
    public interface ISdpSystemDescriptorProvider
    {
        SystemDesc Descriptor { get; }
    }
}
