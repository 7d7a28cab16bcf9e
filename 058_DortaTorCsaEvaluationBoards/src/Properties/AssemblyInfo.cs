using System.Runtime.CompilerServices;

// DortaTor.Csa.Hardware.VirtualSupport calls BoardBase.LoadChip.
[assembly: InternalsVisibleTo("DortaTor.Csa.Hardware.VirtualSupport")]
