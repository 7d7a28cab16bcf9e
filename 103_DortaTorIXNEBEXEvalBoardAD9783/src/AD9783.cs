/*
 * Exposes an evaluation-board plug-in that names the pattern generators it works with, picks a
 * matching board out of attached device strings, and builds that board's user interface. The
 * controller device given to the constructor is passed into every board reference this class
 * creates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9783
{
    public class AD9783 : IEvalBoardInterface
    {
        private IControllerDevice ixnebexDevice;
        public AD9783(IControllerDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        public string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX3", "SDPH1", "ADS7-V2" }; }
        }

        public EvalBoardRef UnconnectedEvalBoard
        {
            // The empty resource name marks a reference that is not tied to any attached device.
            get { return new EvalBoardRef(ixnebexDevice, string.Empty, "AD9783-IXNEBEX2"); }
        }

        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            List<EvalBoardRef> found_dev = new List<EvalBoardRef>();
            // Only device strings carrying this ID are checked, and the first one naming a
            // supported part ends the loop, so at most one board is returned. Strings with the ID
            // but no supported part name are skipped.
            foreach (var device in attachedDevices.Where(s => s.Contains("VID_0456&PID_7024", true)))
            {
                // The name checks run in this order, so a string naming both AD9783 and AD9780 is
                // reported as AD9783.
                if (device.Contains("AD9783", true))
                {
                    found_dev.Add(new EvalBoardRef(ixnebexDevice, device, "AD9783"));
                    break;
                }
                else if (device.Contains("AD9780", true))
                {
                    found_dev.Add(new EvalBoardRef(ixnebexDevice, device, "AD9780"));
                    break;
                }
                else if (device.Contains("AD9781", true))
                {
                    found_dev.Add(new EvalBoardRef(ixnebexDevice, device, "AD9781"));
                    break;
                }
            }
            return found_dev.ToArray();
        }

        public string FriendlyName
        {
            get { return "AD9783-IXNEBEX2-EBZ Evaluation Board Interface"; }
        }

        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, UI.IndividualUnitControl parent_control)
        {
            return new UserInterface(eval_brd.IXNEBEX, eval_brd.ResourceName, false);
        }
    }
}
