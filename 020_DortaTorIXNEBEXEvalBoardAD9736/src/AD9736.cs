/*
 * Exposes one family of evaluation boards to the controller framework. Attached-device strings are
 * filtered by USB vendor/product and then by part number, and each hit is wrapped with the
 * constructor's controller device in an EvalBoardRef. Such a reference is later passed back to
 * build the board's user interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.IXNEBEX;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Csa;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.EvalBoard.AD9736
{
    public class AD9736 : IEvalBoardInterface
    {
        IControllerDevice ixnebexDevice;

        public AD9736(IControllerDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        public string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX3", "SDPH1","ADS7-V2" }; }
        }

        public string FriendlyName
        {
            get { return "AD9736/5/4 Evaluation Board Interface"; }
        }

        public EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                // Reference with an empty resource name, so it points at no attached device.
                return new EvalBoardRef(this.ixnebexDevice, string.Empty, "*AD9736");
            }
        }

        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            List<EvalBoardRef> results = new List<EvalBoardRef>();

            // Part numbers are tested in order, AD9736 first; the break stops at the first hit, so
            // at most one board is returned even if several match, and entries with no part number
            // are skipped.
            foreach (var d in attachedDevices.Where(p => p.Contains("VID_0456&PID_7024", true)))
            {
                if (d.Contains("AD9736",true))
                {
                    results.Add(new EvalBoardRef(this.ixnebexDevice, d,"AD9736"));
                    break;
                }
                else if(d.Contains("AD9735", true))
                {
                    results.Add(new EvalBoardRef(this.ixnebexDevice, d, "AD9735"));
                    break;
                }
                else if (d.Contains("AD9734", true))
                {
                    results.Add(new EvalBoardRef(this.ixnebexDevice, d, "AD9734"));
                    break;
                }
            }



            // Empty when nothing matches, including when the input is empty.
            return results.ToArray();
        }


        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            return new UserInterface(eval_brd.IXNEBEX, eval_brd.ResourceName);
        }
    }
}
