using System.Runtime.CompilerServices;

// HsdacBlackfinFpgaMemoryIo in the SDP support plug-in addresses the BRAM through HsdacFpgaRegisterMap.
[assembly: InternalsVisibleTo("DortaTor.Csa.Hardware.SdpSupport")]
[assembly: InternalsVisibleTo("DortaTor.Csa.Hardware.UnifiedSpiMaster.Tests")]
