/*
 * Lets an IXNEBEX3 controller find attached AD9144-family evaluation boards and build their user
 * interface. GetAttachedEvalBoards matches device path strings against a vendor/product ID and
 * part-name substrings, and wraps each match in an EvalBoardRef. The display name picked there
 * later chooses the device modes that GenerateUI passes to the user control. All members share the
 * controller given to the constructor.
 */
using DortaTor.Csa;
using DortaTor.IXNEBEX.EvalBoard.AD9144;
using DortaTor.IXNEBEX.Hardware.IXNEBEX3;
using DortaTor.IXNEBEX.Interfaces;
using System.Collections.Generic;

namespace DortaTor.IXNEBEX.EvalBoard.AD9144wIXNEBEX3
{
    public class AD9144wIXNEBEX3 : IEvalBoardInterface
    {
        /// <summary>
        /// UnconnectedEvalBoard wraps this controller directly, while GetAttachedEvalBoards uses it
        /// only to test its type and pass the typed instance on.
        /// </summary>
        private IControllerDevice device;

        public AD9144wIXNEBEX3(IControllerDevice device)
        {
            this.device = device;
        }

        public string FriendlyName
        {
            get { return "AD9144"; }
        }

        public string[] CompatiblePatternGenerators
        {
            // Only the IXNEBEX3 pattern generator is listed as able to drive these boards.
            get { return new string[] { "IXNEBEX3" }; }
        }

        public EvalBoardRef UnconnectedEvalBoard
        {
            // Carries an empty device path, so it is not tied to any entry returned by
            // GetAttachedEvalBoards.
            get { return new EvalBoardRef(device, string.Empty, "*AD9144"); }
        }

        /// <summary>
        /// Returns matching paths in the same order as devicePaths; an empty input gives an empty
        /// array.
        /// </summary>
        public EvalBoardRef[] GetAttachedEvalBoards(string[] devicePaths)
        {
            var evalBoadsRefs = new List<EvalBoardRef>();
            // The body runs only when the controller is a IXNEBEX3Device; for any other controller the
            // result is an empty array.
            device.RunIfType<IXNEBEX3Device>(d =>
            {
                foreach (var vendorDeviceIdPair in devicePaths)
                {
                    // Paths without this vendor/product ID pair are skipped whatever part name
                    // they contain.
                    if (vendorDeviceIdPair.Contains("VID_0456&PID_7024", true))
                    {
                        // BREAKOUT is tested before any part name, so a path naming both is listed
                        // as the breakout board; a path with the ID but no known name adds
                        // nothing.
                        if (vendorDeviceIdPair.Contains("BREAKOUT", true))
                        {
                            evalBoadsRefs.Add(new EvalBoardRef(d, vendorDeviceIdPair, "JESD204 Breakout"));
                        }
                        else if (vendorDeviceIdPair.Contains("AD9144", true))
                        {
                            evalBoadsRefs.Add(new EvalBoardRef(d, vendorDeviceIdPair, "AD9144"));
                        }
                        else if (vendorDeviceIdPair.Contains("AD9134", true))
                        {
                            evalBoadsRefs.Add(new EvalBoardRef(d, vendorDeviceIdPair, "AD9134"));
                        }
                        else if (vendorDeviceIdPair.Contains("AD80314", true))
                        {
							evalBoadsRefs.Add(new EvalBoardRef(d, vendorDeviceIdPair, "AD80314"));
                        }
                        else if (vendorDeviceIdPair.Contains("AD9136", true))
                        {
                            evalBoadsRefs.Add(new EvalBoardRef(d, vendorDeviceIdPair, "AD9136"));
                        }
                        else if (vendorDeviceIdPair.Contains("AD9135", true))
                        {
                            evalBoadsRefs.Add(new EvalBoardRef(d, vendorDeviceIdPair, "AD9135"));
                        }
						else if (vendorDeviceIdPair.Contains("AD9154", true))
                        {
                            evalBoadsRefs.Add(new EvalBoardRef(d, vendorDeviceIdPair, "AD9154"));
                        }						
						if (vendorDeviceIdPair.Contains("AD9152", true))
                        {
                            evalBoadsRefs.Add(new EvalBoardRef(d, vendorDeviceIdPair, "AD9152"));
                        }	
                    }
                }
            });
            return evalBoadsRefs.ToArray();
        }

        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, DortaTor.IXNEBEX.UI.IndividualUnitControl parentControl)
        {
            // The display name set in GetAttachedEvalBoards, such as "AD9136", is the key the
            // factory uses to build the device modes.
            var m = EvalBoardDeviceModesFactory.GetInstance().CreateEvalBoardDeviceModes(eval_brd.DisplayName);
            return (EvalBoardDeviceUserControl)new UserInterfaceDirectIXNEBEX3(parentControl, eval_brd, m);
        }
    }
}
