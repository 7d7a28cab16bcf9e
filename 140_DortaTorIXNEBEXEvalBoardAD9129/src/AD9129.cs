/*
 * Presents the AD9129 evaluation-board family to the host through the IEvalBoardInterface
 * contract. The class lists compatible pattern generators and a friendly name, builds a
 * placeholder reference for an unconnected board, picks a supported board out of the device paths,
 * and builds a generic UI for a selected board. The controller device given to the constructor is
 * the only state, and every EvalBoardRef created here carries it.
 */
using DortaTor.IXNEBEX.Interfaces;
using System.Linq;
using System.Collections.Generic;
using DortaTor.IXNEBEX.UI;
using DortaTor.Csa;
using DortaTor.IXNEBEX.EvalBoard.AD9739;

namespace DortaTor.IXNEBEX.EvalBoard.AD9129
{
    public class AD9129 : IEvalBoardInterface
    {
        private IControllerDevice ixnebexDevice;

        public AD9129(IControllerDevice device)
        {
            ixnebexDevice = device;
        }

        public string[] CompatiblePatternGenerators
        {
            get
            {
                return new string[] { "IXNEBEX3", "ADS7-V2", "SDPH1" };
            }
        }

        public string FriendlyName
        {
            get
            {
                return "AD9129 Evaluation Board Interface";
            }
        }

        public EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                // The placeholder has an empty path and the display name "*AD9129".
                return new EvalBoardRef(ixnebexDevice, string.Empty, "*AD9129");
            }
        }

        /// <summary>
        /// Get the list of attached eval boards supported by this interface.
        /// </summary>
        /// <param name="paths">full list of connected devices (all eval boards)</param>
        /// <returns>the list of attached eval boards that are supported by this interface (AD9129 interface supports 9168)</returns>
        public EvalBoardRef[] GetAttachedEvalBoards(string[] paths)
        {
            List<EvalBoardRef> toRet = new List<EvalBoardRef>();
            // Only paths containing this vendor/product ID string are examined. The ID is not
            // checked for a board name.
            foreach (var p in paths.Where(s => s.Contains(@"VID_0456&PID_7024", true)))
            {
                // Each path is checked for names in this order, so a path with several names takes
                // the first. A path that matches none is skipped and scanning continues. For
                // example, a path containing "AD9129" and "2-7" yields "AD9129 2.7".
                if (p.Contains("AD9129", true))
                {
                    if (p.Contains("2-7", true))
                    {
                        toRet.Add(new EvalBoardRef(this.ixnebexDevice, p, "AD9129 2.7"));
                        // Every match breaks out of the loop, so at most one board is returned
                        // even when several paths qualify.
                        break;
                    }
                    else
                    {
                        toRet.Add(new EvalBoardRef(this.ixnebexDevice, p, "AD9129"));
                        break;
                    }
                }
                else if (p.Contains("AD9119", true))
                {
                    toRet.Add(new EvalBoardRef(this.ixnebexDevice, p, "AD9119"));
                    break;
                }
                else if (p.Contains("Platinum", true))
                {
                    toRet.Add(new EvalBoardRef(this.ixnebexDevice, p, "Platinum"));
                    break;
                }
                else if (p.Contains("AD9168", true))
                {
                    toRet.Add(new EvalBoardRef(this.ixnebexDevice, p, "AD9168"));
                    break;
                }
            }
            // The array is empty when no path qualifies.
            return toRet.ToArray();
        }

        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            // The UI is built from the board's own controller and display name.
            return new GenericUserInterface(eval_brd.IXNEBEX, parent_control, eval_brd.DisplayName);
        }
    }
}
