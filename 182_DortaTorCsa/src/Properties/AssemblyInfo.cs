using System.Runtime.CompilerServices;

// The analyzers (part 053) use the internal SignalProcessing and HistogramAnalysis.
[assembly: InternalsVisibleTo("DortaTor.Csa.Evaluation.Analyzers")]
[assembly: InternalsVisibleTo("DortaTor.Csa.Tests")]
// The evaluation core uses TransactionManager.PollingManager and RootNode; CastleSupport's AssemblyLoader
// uses NativeAssemblyLoader.
[assembly: InternalsVisibleTo("DortaTor.Csa.Evaluation")]
[assembly: InternalsVisibleTo("DortaTor.Csa.CastleSupport")]
// The hardware layer configures its protocol handlers through the internal ConfigurableExtensions.
[assembly: InternalsVisibleTo("DortaTor.Csa.Hardware")]
[assembly: InternalsVisibleTo("DortaTor.Csa.Evaluation.Chips.Data")]
// The evaluation UI runs a protocol handler transaction off the UI thread through the internal TryInvoke.
[assembly: InternalsVisibleTo("DortaTor.Csa.Evaluation.UI")]
// The package management creates plug-in proxies and loads dependencies of the plug-ins it installs.
[assembly: InternalsVisibleTo("DortaTor.Csa.PackageManagement")]
