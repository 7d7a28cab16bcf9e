/*
 * Adapts the AD9788 board family to IEvalBoardInterface by listing compatible pattern generators,
 * picking an attached board from device strings and building its control. Each board reference
 * carries the constructor's controller device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.EvalBoard.AD9779A;

namespace DortaTor.IXNEBEX.EvalBoard.AD9788
{
    public class AD9788 : IEvalBoardInterface
    {
        private IControllerDevice ixnebexDevice;

        public AD9788(IControllerDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        public string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX3", "SDPH1", "ADS7-V2" }; }
        }

        public string FriendlyName
        {
            get { return "AD9788 Evaluation Board Interface"; }
        }

        public EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                // The empty resource name stands for a board with no attached device.
                return new EvalBoardRef(ixnebexDevice , string.Empty , "*AD9788");
            }
        }

        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            List<EvalBoardRef> ebrs = new List<EvalBoardRef>();

            // Model names are tested in the order AD9788, AD9787, AD9785, so a string naming
            // several gets the first. The first match ends the loop, so at most one board is
            // returned, and empty input gives an empty array.
            foreach (string s in attachedDevices.Where(s => s.Contains("VID_0456&PID_7024", true)))
            {
                if (s.Contains("AD9788", true))
                {
                    ebrs.Add(new EvalBoardRef(ixnebexDevice, s, "AD9788"));
                    break;
                }
                else if (s.Contains("AD9787", true))
                {
                    ebrs.Add(new EvalBoardRef(ixnebexDevice, s, "AD9787"));
                    break;
                }
                else if (s.Contains("AD9785", true))
                {
                    ebrs.Add(new EvalBoardRef(ixnebexDevice, s, "AD9785"));
                    break;
                }
            }
            return ebrs.ToArray();
        }

        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, UI.IndividualUnitControl parent_control)
        {
            // parent_control is unused; the control gets only the reference's device and resource
            // name.
            return new UserInterface(eval_brd.IXNEBEX , eval_brd.ResourceName);
        }
    }
}
