/*
 * Provides the plug-in that lets the host use this family of DAC evaluation boards with an
 * SDPH1Device controller. GetAttachedEvalBoards detects a board by matching the host's device
 * paths against the keys of the chip table. GenerateUI later reads the bit resolution from the
 * same table and passes it to the playback panel. UnconnectedEvalBoard gives a board reference
 * with no device path, keyed "*AD9744", for use when no board is detected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.EvalBoard.AD9744
{
    public class AD9744 : IEvalBoardInterface
    {
        IControllerDevice ixnebexDevice;

        /// <summary>
        /// Maps each chip key to its DAC bit resolution. Detection uses these keys as substrings,
        /// and GenerateUI uses them as lookup keys, so adding a chip here enables both.
        /// </summary>
        Dictionary<string, int> chipResolutions = new Dictionary<string, int>
        {
            { "*AD9744", 14 },
            { "AD9744", 14 },
            { "AD9742", 12 },
            { "AD9740", 10 },
            { "AD9748", 8 },
        };

        public AD9744(IControllerDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        public string[] CompatiblePatternGenerators
        {
            get { return new[] { "SDPH1" }; }
        }

        public string FriendlyName
        {
            get { return "AD9744 Evaluation Board Interface"; }
        }

        public EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                return new EvalBoardRef(ixnebexDevice, String.Empty, "*AD9744");
            }
        }

        /// <summary>
        /// Reports at most one board, because it returns on the first path and key that match.
        /// </summary>
        public EvalBoardRef[] GetAttachedEvalBoards(string[] devicePaths)
        {
            // Can only auto-detect the eval board for the SDP-H1
            if (!(ixnebexDevice is DortaTor.IXNEBEX.Hardware.SDPH1.SDPH1Device))
            {
                // Only an SDPH1Device controller can be probed, so any other controller gets an
                // empty result.
                return new EvalBoardRef[] { };
            }

            // For example, a FriendlyName of "SDPH1" with DeviceIndex 0 gives "SDPH1\UNIT0\".
            string devicePathPrefix = (ixnebexDevice.FriendlyName + @"\Unit" + ixnebexDevice.DeviceIndex + @"\").ToUpperInvariant();

            // The eval board drivers only load when the eval boards are connected, so we can autodetect by the presence of specific drivers for these boards
            foreach (string devicePath in devicePaths)
            {
                if (devicePath.StartsWithOrdinal(devicePathPrefix, true))
                {
                    // The text after the unit prefix is searched for a chip key. For example,
                    // "...\Unit0\AD9742" matches only the AD9742 key, which later gives a 12-bit
                    // resolution.
                    string chipString = devicePath.Substring(devicePathPrefix.Length);
                    foreach (string id in chipResolutions.Keys)
                    {
                        if (chipString.Contains(id, true))
                        {
                            return new[] { new EvalBoardRef(ixnebexDevice, devicePath, id) };
                        }
                    }
                }
            }

            // Didn't find a matching device
            return new EvalBoardRef[] { };
        }

        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            // The indexer throws KeyNotFoundException if DisplayName is not one of the chip
            // table's keys.
            return new UserInterface(eval_brd.IXNEBEX, chipResolutions[eval_brd.DisplayName]);
        }
    }
}
