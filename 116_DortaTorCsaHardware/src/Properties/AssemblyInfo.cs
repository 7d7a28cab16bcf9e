using System.Runtime.CompilerServices;

// The board repository (part 058) is the IControllerComponentBuilder that ControllerManager hands itself to.
[assembly: InternalsVisibleTo("DortaTor.Csa.Evaluation.Boards")]

// The evaluation UI (part 178) writes the programmer tool's image paths through IModifiableControllerInfo.
[assembly: InternalsVisibleTo("DortaTor.Csa.Evaluation.UI")]
