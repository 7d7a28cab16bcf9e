using System.Runtime.CompilerServices;

// The chip and board hosts and the plug-in support build devices through the internal IBuildableDevice.
[assembly: InternalsVisibleTo("DortaTor.Csa.Evaluation.Chips")]
[assembly: InternalsVisibleTo("DortaTor.Csa.Evaluation.Boards")]
[assembly: InternalsVisibleTo("DortaTor.Csa.PluginSupport")]
// The waveform axis of the analysis charts converts codes with the memory map's DoubleRangeConverter.
[assembly: InternalsVisibleTo("DortaTor.Csa.Evaluation.Data.UI")]
