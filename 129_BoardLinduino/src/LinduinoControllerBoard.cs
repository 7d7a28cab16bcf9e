/*
 * Defines a controller board that adds one internal boolean parameter, named "Is Linduino" with
 * key "is-linduino", whose value says whether the board's component id ends with "LinduinoBoard".
 */
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.LinduinoSupport;
using DortaTor.Csa.Hardware.LinduinoSupport.Protocol;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Views;

namespace Board.Linduino
{
    public class LinduinoControllerBoard : ControllerBoardBase
    {
        public LinduinoControllerBoard (IChipFactory chipFactory)
            : base(chipFactory)
        {
        }

        protected override void ApplyChipOverrides ()
        {
            bool isThisLinduinoBoard = Info.ComponentId.EndsWithOrdinal("LinduinoBoard", true);
            // The flag is worked out here, while chip overrides are applied, and stored in the
            // parameter as a plain value.
            InternalParameters.Add(new VirtualParameter<bool>("Is Linduino", "is-linduino", isThisLinduinoBoard));
        }
    }
}
