using System.Runtime.CompilerServices;

// The hardware transaction test copies HardwareInstaller's GetDevices registration (a WPF installer), whose name AddStandard gives.
[assembly: InternalsVisibleTo("DortaTor.Csa.Hardware.UI.Tests")]
