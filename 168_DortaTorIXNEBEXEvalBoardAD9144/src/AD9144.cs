/*
 * Implements the eval board interface for one controller device. It reports a fixed display name
 * and the pattern generator models it works with, and scans the device paths under this device's
 * unit root to build board references. It also builds the UI for a chosen board from a mode set
 * picked by that board's display name. Every EvalBoardRef it creates shares the device passed to
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.EvalBoard.AD9144
{
    public class AD9144 : IEvalBoardInterface
    {
        IControllerDevice device;

        /// <summary>
        ///  Constructor
        /// </summary>
        public AD9144(IControllerDevice device)
        {
            this.device = device;
        }

        public string FriendlyName
        {
            get { return "AD9144"; }
        }

        /// <summary>
        /// Returns an array of pattern generator models that are compatible with this EvalBoard.
        /// </summary>
        public string[] CompatiblePatternGenerators
        {
            get { return new string[] { "ADS7-V1", "ADS7-V2", "ADS8-V1" }; }
        }

        /// <summary>
        /// Returns an unconnected Eval Board reference for an evaluation board designated by this class
        /// </summary>
        public EvalBoardRef UnconnectedEvalBoard
        {
            // The unconnected reference has an empty device path and the display name prefixed
            // with "*", e.g. "*AD9144".
            get { return new EvalBoardRef(device, string.Empty, "*" + FriendlyName); }
        }

        /// <summary>
        /// Returns an array of EvalBoardRef objects, one for each eval board
        /// board found in the supplied device path
        /// </summary>
        public EvalBoardRef[] GetAttachedEvalBoards(string[] devicePaths)
        {
            string root_path = string.Empty;

            // The root is built from the device name, "\Unit", the index and a trailing backslash,
            // then upper-cased; e.g. name "X" and index 0 give "X\UNIT0\". Upper-casing both sides
            // makes the prefix match ignore case.
            root_path = (device.FriendlyName + @"\Unit" + device.DeviceIndex.ToString() + @"\").ToUpperInvariant();

            List<EvalBoardRef> evalBoards = new List<EvalBoardRef>();

            foreach (string deviceName in devicePaths)
            {
                if (deviceName.ToUpperInvariant().StartsWithOrdinal(root_path))
                {
                    // The child path is whatever follows the root; e.g. "X\Unit0\ad9144_a" gives
                    // "AD9144_A".
                    string child_path = deviceName.Substring(root_path.Length).ToUpperInvariant();

                    // A breakout child ends the scan at once with a one-element result and drops
                    // any AD9144 or AD9135 entries already collected.
                    if (child_path.EqualsIgnoreCase("BREAKOUT"))
                    {
                        return new EvalBoardRef[] { new EvalBoardRef(device, deviceName, "JESD204 Breakout") };
                    }
                    else
                    {
                        // The first matching name in this chain wins. AD9144 and AD9135 matches
                        // accumulate across all paths, while every other name returns a single
                        // entry immediately.
                        if (child_path.Contains("AD9144"))
                        {
                            evalBoards.Add(new EvalBoardRef(device, deviceName, "AD9144"));
                        }
                        else if (child_path.Contains("AD9134"))
                        {
                            return new EvalBoardRef[] { new EvalBoardRef(device, deviceName, "AD9134") };
                        }
                        else if (child_path.Contains("AD80314"))
                        {
                            return new EvalBoardRef[] { new EvalBoardRef(device, deviceName, "AD80314") };
                        }
                        else if (child_path.Contains("AD9136"))
                        {
                            return new EvalBoardRef[] { new EvalBoardRef(device, deviceName, "AD9136") };
                        }
                        else if (child_path.Contains("AD9135"))
                        {
                            evalBoards.Add(new EvalBoardRef(device, deviceName, "AD9135"));                            
                        }
                        else if (child_path.Contains("AD9154"))
                        {
                            return new EvalBoardRef[] { new EvalBoardRef(device, deviceName, "AD9154") };
                        }
                    }

                    // This check sits outside the else-chain, so it runs for every non-breakout
                    // child, including paths that already matched AD9144 or AD9135. A match
                    // returns only the AD9152 entry.
                    if (child_path.Contains("AD9152"))
                    {
                        return new EvalBoardRef[] { new EvalBoardRef(device, deviceName, "AD9152") };
                    }
                }
            }

            // This is reached only when no single-board name matched. Paths outside the root are
            // ignored, so the result is empty when nothing matched.
            return evalBoards.ToArray();
        }

        /// <summary>
        /// Creates the UI for this eval board
        /// </summary>
        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, UI.IndividualUnitControl parentControl)
        {
            // The mode set is chosen by the reference's DisplayName, which is the name string
            // given when the reference was created in GetAttachedEvalBoards.
            EvalBoardDeviceModes mode1 = EvalBoardDeviceModesFactory.GetInstance().
                    CreateEvalBoardDeviceModes(eval_brd.DisplayName);

            return new DortaTor.IXNEBEX.EvalBoard.AD9144.UserInterfaceDirect(parentControl, eval_brd, mode1);
        }
    }
}
