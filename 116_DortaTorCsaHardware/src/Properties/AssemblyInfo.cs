using System.Runtime.CompilerServices;

// The board repository (part 058) is the IControllerComponentBuilder that ControllerManager hands itself to.
[assembly: InternalsVisibleTo("DortaTor.Csa.Evaluation.Boards")]
