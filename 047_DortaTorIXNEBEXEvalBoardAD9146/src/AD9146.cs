using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using DortaTor.Csa;
using DortaTor.IXNEBEX.EvalBoard.AD9146;

namespace DortaTor.IXNEBEX.EvalBoard.AD9146
{
    public class AD9146 : IEvalBoardInterface
    {
        private IControllerDevice ixnebexDevice;

        public AD9146(IControllerDevice ixnebexDevice)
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
            // The leading "*" in the name marks this reference as unconnected; it has no resource
            // name.
            get { return new EvalBoardRef(ixnebexDevice, string.Empty, "*AD9146"); }
        }

        /// <summary>
        /// This method is to provide a "Friendly Name" the application can display
        /// to the user instead of the generic name</summary>
        public string FriendlyName
        {
            get { return "AD9146 Evaluation Board Interface"; }
        }

        // Find eval boards attached to the IXNEBEX. Return found EvalBoardRef objects.
        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            List<EvalBoardRef> foundEvals = new List<EvalBoardRef>();

            // Search for a product with a VID/PID given
            foreach (string device in attachedDevices.Where(s => s.Contains("VID_0456&PID_7024", true)))
            {
                if (device.Contains("AD9146", true))
                {
                    foundEvals.Add(new EvalBoardRef(ixnebexDevice, device, "AD9146"));
                    // Stops at the first matching device, so at most one board is ever returned
                    // even when several matching devices are attached.
                    break;
                }

                // The "AD80225A" check must stay before "AD80225", since every name containing
                // "AD80225A" also contains "AD80225" and would otherwise be reported as the plain
                // part.
                if (device.Contains("AD80225A", true))
                {
                    foundEvals.Add(new EvalBoardRef(ixnebexDevice, device, "AD80225A"));
                    break;
                }
                if (device.Contains("AD80225", true))
                {
                    foundEvals.Add(new EvalBoardRef(ixnebexDevice, device, "AD80225"));
                    break;
                }
            }
            return foundEvals.ToArray();
        }


        /// <summary>
        /// Each evaluation board should implement this function. Basically to
        /// generate the user interface that will control this specific evaluation
        /// board.</summary>
        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd,
            IndividualUnitControl parent_control)
        {
            // The same 48-pin interface is built for every matched board name.
            return new UserInterface48pin(eval_brd.IXNEBEX, eval_brd.ResourceName);
        }
        #endregion
     
    }
}
