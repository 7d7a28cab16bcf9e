using System.Runtime.CompilerServices;

// The evaluation UI reads AttachedHardwareItem.Controller (ControllerRestoreFacilitator).
[assembly: InternalsVisibleTo("DortaTor.Csa.Evaluation.UI")]
