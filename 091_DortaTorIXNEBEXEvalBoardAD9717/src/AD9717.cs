/*
 * Exposes an evaluation-board module for the AD9717 DAC family to a host that works through
 * IEvalBoardInterface. It holds one controller device, given at construction, and puts it into
 * every EvalBoardRef it creates. Those references come either from UnconnectedEvalBoard or from
 * attached resource descriptions. Discovery keeps descriptions carrying a fixed USB vendor/product
 * id and takes the first that names a supported part. GenerateUI later turns such a reference into
 * a user control.
 */
using DortaTor.IXNEBEX.Interfaces;
using System.Collections.Generic;
using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.EvalBoard.AD9717
{
    public class AD9717 : IEvalBoardInterface
    {
        /// <summary>
        /// Shared by every EvalBoardRef this instance creates; assigned only in the constructor.
        /// </summary>
        private IControllerDevice ixnebexDevice;

        /// <summary>
        /// New class instance
        /// </summary>
        public AD9717(IControllerDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        /// <summary>
        /// Device name.
        /// </summary>
        public string FriendlyName { get { return "AD9717 Evaluation Board Interface"; } }

        /// <summary>
        /// List of Pattern Gen platforms that
        /// are compatible with this module.
        /// </summary>
        public string[] CompatiblePatternGenerators { get { return new string[] { "IXNEBEX3", "SDPH1", "ADS7-V2" }; } }

        /// <summary>
        /// Gets a handle for an unconnected 
        /// eval board module.  
        /// </summary>
        public EvalBoardRef UnconnectedEvalBoard { get { return new EvalBoardRef(ixnebexDevice, string.Empty, "AD9717"); } }

        /// <summary>
        /// Returns the Visa resource names
        /// for eval board modules that are
        /// compatible with this module.
        /// </summary>
        /// <param name="attachedDevices">List of VISA resource descriptions.</param>
        /// <returns></returns>
        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            List<EvalBoardRef> refList = new List<EvalBoardRef>();
            // A null attachedDevices makes Where throw ArgumentNullException, a subclass of
            // ArgumentException, so the catch below swallows it and an empty array comes back.
            try
            {
                // Part names are tested in the order written, so a description naming both AD9717
                // and AD9117 is tagged AD9717; a description naming none of them is skipped and
                // the loop moves on.
                foreach (string device in attachedDevices.Where(s => s.Contains("VID_0456&PID_7024", true)))
                    if (device.Contains("AD9717", true))
                    {
                        refList.Add(new EvalBoardRef(ixnebexDevice, device, "AD9717"));
                        // Leaving the loop on the first match means at most one board is returned,
                        // even when several matching descriptions are attached.
                        break;
                    }
                    else if (device.Contains("AD9117", true))
                    {
                        refList.Add(new EvalBoardRef(ixnebexDevice, device, "AD9117"));
                        break;
                    }
                    else if (device.Contains("AD9716", true))
                    {
                        refList.Add(new EvalBoardRef(ixnebexDevice, device, "AD9716"));
                        break;
                    }
                    else if (device.Contains("AD9116", true))
                    {
                        refList.Add(new EvalBoardRef(ixnebexDevice, device, "AD9116"));
                        break;
                    }
                    else if (device.Contains("AD9715", true))
                    {
                        refList.Add(new EvalBoardRef(ixnebexDevice, device, "AD9715"));
                        break;
                    }
                    else if (device.Contains("AD9115", true))
                    {
                        refList.Add(new EvalBoardRef(ixnebexDevice, device, "AD9115"));
                        break;
                    }
                    else if (device.Contains("AD9714", true))
                    {
                        refList.Add(new EvalBoardRef(ixnebexDevice, device, "AD9714"));
                        break;
                    }
                    else if (device.Contains("AD9114", true))
                    {
                        refList.Add(new EvalBoardRef(ixnebexDevice, device, "AD9114"));
                        break;
                    }
            }
            catch (ArgumentException) { }
            // Empty when no description carries the id together with a supported part name.
            return refList.ToArray();
        }

        /// <summary>
        /// Generate eval board device UI.
        /// </summary>
        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            // The control is built only from the reference's controller device and resource name,
            // so a reference from GetAttachedEvalBoards and one from UnconnectedEvalBoard differ
            // here just by that name.
            return new UserControl(eval_brd.IXNEBEX, eval_brd.ResourceName);
        }
    }
}
