using System.Runtime.CompilerServices;

// The capture chips (034) stop every capture through the internal DataCaptureControllerBase.StopAll.
[assembly: InternalsVisibleTo("DortaTor.Csa.Evaluation.Chips.Data")]
