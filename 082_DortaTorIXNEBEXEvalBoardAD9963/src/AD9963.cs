/*
 * Discovers and describes one family of evaluation boards on a controller device. Discovery
 * filters attached device strings by a USB vendor/product ID and picks a variant name from markers
 * in the matching string. The stored device goes into every board reference this class builds.
 */
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using System;
using System.Linq;

namespace DortaTor.IXNEBEX.EvalBoard.AD9963
{
    public class AD9963 : IEvalBoardInterface
    {
        #region Properties for loading the HAL
        private IControllerDevice ixnebexDevice;
        public AD9963(IControllerDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }
        public string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX3", "SDPH1" }; }
        }

        public string FriendlyName
        {
            get { return "AD9963 Evaluation Board Interface"; }
        }

        public EvalBoardRef UnconnectedEvalBoard
        {
            // Uses an empty resource name and a name starting with "*".
            get { return new EvalBoardRef(ixnebexDevice, string.Empty, "*AD9963"); }
        }

        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            System.Collections.Generic.List<EvalBoardRef> list = new System.Collections.Generic.List<EvalBoardRef>();
            // Within a matching string, the first marker checked wins, so one holding both "AD9963
            // RevB" and "HSC09007" becomes "AD9963 R1".
            foreach (string s in attachedDevices.Where(s => s.Contains("VID_0456&PID_7024", true)))
            {
                if (s.Contains("AD9963 RevB", true))
                {
                    list.Add(new EvalBoardRef(ixnebexDevice, s, "AD9963 R1"));
                    // The break stops at the first recognised board, so the array holds at most
                    // one entry. A matching string with no marker is skipped, and empty input
                    // gives an empty array.
                    break;
                }
                else if (s.Contains("HSC09007", true) || s.Contains("HSC09010", true))
                {
                    list.Add(new EvalBoardRef(ixnebexDevice, s, "AD9963"));
                    break;
                }
                else if (s.Contains("AD9961", true))
                {
                    list.Add(new EvalBoardRef(ixnebexDevice, s, "AD9961"));
                    break;
                }
            }
            return list.ToArray();
        }

        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            return new UserInterface(eval_brd.IXNEBEX, eval_brd.ResourceName);
        }
        #endregion
    }
}
