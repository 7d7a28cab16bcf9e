// Written for this part: its plug-in entry class was missing (nothing created UserInterface_72pin); it is written from
// the panel, which names the boards it serves, and from its siblings (047's AD9146, 017's AD9122).
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.EvalBoard.AD9142
{
    public class AD9142 : IEvalBoardInterface
    {
        private readonly IControllerDevice ixnebexDevice;

        public AD9142(IControllerDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        public string[] CompatiblePatternGenerators => new[] { "IXNEBEX3", "SDPH1", "ADS7-V2" };

        public string FriendlyName => "AD9142 Evaluation Board Interface";

        public EvalBoardRef UnconnectedEvalBoard => new EvalBoardRef(ixnebexDevice, string.Empty, "*AD9142");

        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            // The longer names come first ("AD9138-DUAL" holds "AD9138", "AD9142A" holds "AD9142"); the first board
            // found ends the search, as in the sibling boards.
            var names = new[] { "AD9138-DUAL", "AD9139-DUAL", "AD9138", "AD9139", "AD9142A", "AD9142", "MSDPD25" };
            foreach (string device in attachedDevices.Where(s => s.Contains("VID_0456&PID_7024", true)))
            {
                string name = names.FirstOrDefault(n => device.Contains(n, true));
                if (name != null)
                    return new[] { new EvalBoardRef(ixnebexDevice, device, name) };
            }
            return new EvalBoardRef[0];
        }

        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            return new UserInterface_72pin(eval_brd.IXNEBEX, eval_brd.ResourceName);
        }
    }
}
