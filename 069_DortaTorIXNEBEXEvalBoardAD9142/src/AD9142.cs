using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.EvalBoard.AD9142
{
    public class AD9142 : IEvalBoardInterface
    {
        private IControllerDevice ixnebexDevice;

        public AD9142(IControllerDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        #region IEvalBoards Members

        // Define the pattern generators this eval board is compatible with
        public string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX3", "SDPH1", "ADS7-V2" }; }
        }

        // Provide unconnected object in case a dynamic evaluation object cannot be found
        public EvalBoardRef UnconnectedEvalBoard
        {
            get { return new EvalBoardRef(ixnebexDevice, string.Empty, "*AD9142"); }
        }

        public string FriendlyName
        {
            get { return "AD9142 Evaluation Board Interface"; }
        }

        // Find eval boards attached to the IXNEBEX. Return found EvalBoardRef objects.
        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            List<EvalBoardRef> foundEvals = new List<EvalBoardRef>();

            // The longer names come first ("AD9138-DUAL" holds "AD9138", "AD9142A" holds "AD9142"); the first board
            // found ends the search.
            string[] names = { "AD9138-DUAL", "AD9139-DUAL", "AD9138", "AD9139", "AD9142A", "AD9142", "MSDPD25" };
            foreach (string device in attachedDevices.Where(s => s.Contains("VID_0456&PID_7024", true)))
            {
                string name = names.FirstOrDefault(n => device.Contains(n, true));
                if (name != null)
                {
                    foundEvals.Add(new EvalBoardRef(ixnebexDevice, device, name));
                    break;
                }
            }
            return foundEvals.ToArray();
        }

        // The same 72-pin interface is built for every matched board name.
        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            return new UserInterface_72pin(eval_brd.IXNEBEX, eval_brd.ResourceName);
        }
        #endregion
    }
}
