/*
 * Describes an AD9993 evaluation board to the host: the pattern generators it pairs with, how its
 * entries are picked from attached device strings, and which control to build for it. Every
 * reference carries the controller device given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.EvalBoard.AD9993 {
    public class AD9993 : IEvalBoardInterface {
        private IControllerDevice ixnebexDevice;

        public AD9993(IControllerDevice ixnebexDevice) {
            this.ixnebexDevice = ixnebexDevice;
        }

        public string[] CompatiblePatternGenerators {
            get {
                return new string[] { "IXNEBEX3", "SDPH1", "ADS7-V2" };
            }
        }

        public string FriendlyName {
            get {
                return "AD9993 Evaluation Board Interface";
            }
        }

        public EvalBoardRef UnconnectedEvalBoard {
            get {
                // Has an empty resource name, unlike attached boards, which carry their full
                // device string.
                return new EvalBoardRef(this.ixnebexDevice, string.Empty, "*AD9993");
            }
        }

        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices) {
            List<EvalBoardRef> eval_bd = new List<EvalBoardRef>();

            // Grab only USB connections
            foreach (string str in attachedDevices.Where(s => s.Contains("VID_0456&PID_7024", true))) {
                // Filter only AD9993 connections
                if (str.Contains("AD9993", true)) {
                    eval_bd.Add(new EvalBoardRef(this.ixnebexDevice, str, "AD9993"));
                    // Stops at the first match, so the result holds at most one board even if
                    // several AD9993 entries are attached.
                    break;
                }
            }

            // Returns an empty array, not null, when nothing matches.
            return eval_bd.ToArray();
        }

        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control) {
            // Builds the 72-pin control from the reference's own controller and resource name.
            return new UserInterface72pin(eval_brd.IXNEBEX, eval_brd.ResourceName);
        }
    }
}
