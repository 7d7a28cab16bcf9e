using System.Runtime.CompilerServices;

// BoardBase (DortaTor.Csa.Evaluation.Boards) maps its GPIO ports to the chips' ports through GpioPortMapping.
[assembly: InternalsVisibleTo("DortaTor.Csa.Evaluation.Boards")]
