using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa;
using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.AD9779A
{
    public class AD9779A : IEvalBoardInterface
    {
        IControllerDevice ixnebexDevice;

        public AD9779A(IControllerDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        /// <summary>
        /// IXNEBEX devices compatible with this evaluation board interface
        /// </summary>
        public string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX3", "SDPH1", "ADS7-V2" }; }
        }

        /// <summary>
        /// User friendly name for the interface.
        /// </summary>
        public string FriendlyName
        {
            get { return "AD9779A Evaluation Board Interface"; }
        }

        /// <summary>
        /// EvalBoardRef representing an unconnected device.
        /// </summary>
        public EvalBoardRef UnconnectedEvalBoard
        {
            // The empty resource name and the leading "*" mark this reference as not tied to any
            // attached device.
            get { return new EvalBoardRef(this.ixnebexDevice, string.Empty, "*AD9779A"); }
        }

        /// <summary>
        /// Returns the list of attached evaluation boards, given the collection of
        /// connection strings supplied by the client (which represent the list of
        /// attached USB devices)
        /// </summary>
        /// <param name="attachedDevices"></param>
        /// <returns></returns>
        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            List<EvalBoardRef> boards = new List<EvalBoardRef>();

            // Only connection strings carrying this USB vendor/product pair are considered; the
            // match ignores case, so "vid_0456&pid_7024" also qualifies.
            var device_subset = attachedDevices.Where(s => s.Contains("VID_0456&PID_7024", true));

            // The loop stops at the first string naming a supported board, so at most one board is
            // returned even when several are attached; an empty or non-matching list yields an
            // empty array.
            foreach (var device in device_subset) {
                // Board names are checked in this order, so a string containing both "AD9779A" and
                // "AD9778A" is reported as AD9779A.
                if (device.Contains("AD9779A", true))
                {
                    boards.Add(new EvalBoardRef(this.ixnebexDevice, device, "AD9779A"));
                    break;
                }
                else if (device.Contains("AD9778A", true))
                {
                    boards.Add(new EvalBoardRef(this.ixnebexDevice, device, "AD9778A"));
                    break;
                }
                else if (device.Contains("AD9776A", true))
                {
                    boards.Add(new EvalBoardRef(this.ixnebexDevice, device, "AD9776A"));
                    break;
                }
            }
            return boards.ToArray();
        }

        /// <summary>
        /// A user control that allows the user to set the state of the device.
        /// </summary>
        /// <param name="eval_brd"></param>
        /// <returns></returns>
        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            // The panel is built from the reference's own device and resource name; parent_control
            // is not used.
            return new UserInterface(eval_brd.IXNEBEX, eval_brd.ResourceName);
        }
    }
}
