/*
 * Describes the AD9739A evaluation board to the host: its compatible pattern generators, how to
 * find attached boards among device paths, and which UI to build for a found board.
 * GetAttachedEvalBoards first decides whether a required adapter is present, then scans the same
 * paths for boards. GenerateUI wraps a found board in the generic interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.EvalBoard.AD9739A
{
    public class AD9739A : IEvalBoardInterface
    {
        IControllerDevice ixnebexDevice;

        public AD9739A(IControllerDevice device) { ixnebexDevice = device; }

        #region IEvalBoardInterface Members

        public string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX3", "ADS7-V2", "SDPH1" }; }
        }

        public string FriendlyName
        {
            get { return "AD9739A Evaluation Board Interface"; }
        }

        public EvalBoardRef UnconnectedEvalBoard
        {
            // Placeholder reference with an empty device path and a name prefixed with "*".
            get { return new EvalBoardRef(ixnebexDevice, string.Empty, "*AD9739A"); }
        }

        public EvalBoardRef[] GetAttachedEvalBoards(string[] devicePaths)
        {
            bool evalBoardAdsInterfacePresent = false;

            List<EvalBoardRef> evalBoardsFound = new List<EvalBoardRef>();

            // Only ADS7-named controllers need an AD-DAC-FMC-ADP path under their own unit; other
            // controllers skip the check and count as having the adapter.
            if (ixnebexDevice.FriendlyName.Contains("ADS7", true))
            {
                // For FriendlyName "ADS7-V2" and DeviceIndex 0, the prefix is "ADS7-V2\Unit0\".
                string workString = $"{ixnebexDevice.FriendlyName}\\Unit{ixnebexDevice.DeviceIndex}\\";
                foreach (String value in devicePaths)
                {
                    if (value.ToUpperInvariant().StartsWithOrdinal(workString, true) && value.Substring(workString.Length).Contains("AD-DAC-FMC-ADP", true))
                    {
                        evalBoardAdsInterfacePresent = true;
                    }
                }
            }
            else
                evalBoardAdsInterfacePresent = true;

            foreach (String value in devicePaths)
            {
                if (value.Contains("VID_0456&PID_7024", true))
                {
                    // The AD9739A test runs first, so a path naming both parts is labelled
                    // AD9739A.
                    if (value.Contains("AD9739A", true) && evalBoardAdsInterfacePresent != false)
                        evalBoardsFound.Add(new EvalBoardRef(ixnebexDevice, value, "AD9739A"));
                    else if (value.Contains("AD9737A", true))
                    {
                        if (evalBoardAdsInterfacePresent)
                            evalBoardsFound.Add(new EvalBoardRef(ixnebexDevice, value, "AD9737A"));
                    }
                }
            }
            // Returns an empty array when no path matches.
            return evalBoardsFound.ToArray();
        }

        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            return new GenericUserInterface(eval_brd.IXNEBEX, parent_control, eval_brd.DisplayName);
        }

        #endregion
    }
}
