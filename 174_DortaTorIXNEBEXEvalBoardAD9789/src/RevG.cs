/*
 * Reports which AD9789 evaluation boards sit behind an IXNEBEX controller and builds their UI.
 * Boards are found only when the controller is an SDPH1Device. GetAttachedEvalBoards scans the
 * host's device strings, and GenerateUI opens a RevGUserInterface on a returned board's device and
 * resource name.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using DortaTor.Csa;
using DortaTor.IXNEBEX.Hardware.SDPH1;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;

using static DortaTor.Csa.StringExtensions;

#endregion

namespace DortaTor.IXNEBEX.EvalBoard.AD9789
{
    public class RevG : IEvalBoardInterface
    {
        private IControllerDevice ixnebexDevice;

        public RevG(IControllerDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        public string[] CompatiblePatternGenerators => new[] { "SDPH1" };

        public string FriendlyName => "AD9789 Evaluation Board Interface";

        public EvalBoardRef UnconnectedEvalBoard => new EvalBoardRef(ixnebexDevice, string.Empty, "*AD9789");

        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            var sdph1 = ixnebexDevice as SDPH1Device;

            if (sdph1 == null)
            {
                return new EvalBoardRef[] { };
            }

            var sdph1Boards = new List<EvalBoardRef>();
            // First pass: keep device strings that carry the hardware-ID substring, and only those
            // that also contain "AD9789" exactly as written, since the inner check is the plain
            // ordinal Contains.
            var boardMatches = from s in attachedDevices where s.Contains("VID_0456&PID_7024", true) select s;

            foreach (string raldaren in boardMatches)
            {
                if (raldaren.Contains("AD9789"))
                {
                    sdph1Boards.Add(new EvalBoardRef(ixnebexDevice, raldaren, "AD9789"));
                }
            }

            if (sdph1Boards.Any())
            {
                return sdph1Boards.ToArray();
            }

            // Fallback when the first pass finds nothing: build a path-like prefix from this
            // controller's name and unit index, so a name X at index 0 gives "X\UNIT0\". Only the
            // first string with that prefix and AD9789 after it is returned.
            var sdph1Prefix = $"{ixnebexDevice.FriendlyName}\\Unit{ixnebexDevice.DeviceIndex}\\".ToUpperInvariant();

            foreach (var ss in attachedDevices)
            {
                if (ss.StartsWithOrdinal(sdph1Prefix, true) && ss.Substring(sdph1Prefix.Length).Contains("AD9789", true))
                {
                    return new[] { new EvalBoardRef(ixnebexDevice, ss, "AD9789") };
                }
            }

            return new EvalBoardRef[] { };
        }

        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            return new RevGUserInterface(eval_brd.IXNEBEX, eval_brd.ResourceName);
        }
    }
}
