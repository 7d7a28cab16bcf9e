using System.Runtime.CompilerServices;

// The views, view models and recorder of the device-API support build on their own (147), since 178 uses this half.
[assembly: InternalsVisibleTo("DortaTor.Csa.DeviceApiSupport.UI")]
