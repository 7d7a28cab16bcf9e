using System.Runtime.CompilerServices;

// DortaTor.Csa.Hardware.VirtualSupport and DortaTor.Csa.Hardware.SdpSupport call BoardBase.LoadChip.
[assembly: InternalsVisibleTo("DortaTor.Csa.Hardware.VirtualSupport")]
[assembly: InternalsVisibleTo("DortaTor.Csa.Hardware.SdpSupport")]
