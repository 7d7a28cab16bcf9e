/*
 * Reports which JESD204 evaluation boards sit behind one pattern-generator device, and builds the
 * user interface for a chosen board. GetAttachedEvalBoards filters device paths by a prefix built
 * from the device. It then classifies the rest of each path by the part name it contains.
 * GenerateUI turns a resulting EvalBoardRef into a control, picking the class from the display
 * name and the device's FriendlyName. The device given to the constructor is shared by every
 * EvalBoardRef created here.
 */
using DortaTor.IXNEBEX.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.IXNEBEX.EvalBoard.JESD204B1 {
    public class GenericIXNEBEX3 : IEvalBoardInterface {

        private IHardwareDevice ixnebex_device;

        public GenericIXNEBEX3( IHardwareDevice device) { 
            ixnebex_device = device;
        }

        public override string FriendlyName { get { return "AD9144"; } }
        
        public override string[] CompatiblePatternGenerators { get { return new string[] { "IXNEBEX3", "ADS7-V1", "ADS7-V2", "ADS8-V1", "KCU105/FX3" }; } }

        public override EvalBoardRef[] GetAttachedEvalBoards(string[] devicePaths) {
            string prefix = ("");
            if (ixnebex_device.FriendlyName == "IXNEBEX3") {
                // A IXNEBEX3 is matched by a fixed USB vendor and product prefix rather than by its
                // unit index.
                prefix = ("USB\\VID_0456&PID_7024\\".ToUpper());
            } else {
                // Other generators use FriendlyName\UnitN\, upper-cased. For example, ADS7-V2 with
                // index 1 gives ADS7-V2\UNIT1\, so the path ads7-v2\Unit1\AD9144 leaves the suffix
                // AD9144.
                prefix = (ixnebex_device.FriendlyName + "\\Unit" + ixnebex_device.DeviceIndex.ToString() + "\\").ToUpper();
            }

            List<EvalBoardRef> eval_brds = new List<EvalBoardRef>();
            foreach (string str in devicePaths) {
                // Both sides are upper-cased, so the match ignores case.
                if (str.ToUpper().StartsWith(prefix)) {
                    string str2 = str.Substring(prefix.Length).ToUpper();
                    // A breakout, AD9134, AD80314, AD9136, AD9154 or AD9152 path ends the scan at
                    // once and is the only board returned, dropping any AD9144 or AD9135 entries
                    // gathered so far. Only those two parts accumulate across paths.
                    if (str2.ToUpper() == "BREAKOUT") {
                        return new EvalBoardRef[] { new EvalBoardRef(ixnebex_device, str, "JESD204 Breakout") };
                    } else {
                        if (str2.Contains("AD9144") ) {
                            eval_brds.Add(new EvalBoardRef(ixnebex_device, str, "AD9144"));
                        } else if (str2.Contains("AD9134")) {
                            return new EvalBoardRef[] { new EvalBoardRef(ixnebex_device, str, "AD9134")} ;
                        } else if (str2.Contains("AD80314")) {
                            return new EvalBoardRef[] { new EvalBoardRef(ixnebex_device, str, "AD80314")} ;
                        } else if (str2.Contains("AD9136")) {
                            return new EvalBoardRef[] { new EvalBoardRef(ixnebex_device, str, "AD9136")} ;
                        } else if (str2.Contains("AD9135")) {
                            eval_brds.Add(new EvalBoardRef(ixnebex_device, str, "AD9135"));
                        } else if (str2.Contains("AD9154")) {
                            return new EvalBoardRef[] { new EvalBoardRef(ixnebex_device, str, "AD9154")} ;
                        }

                        // This check runs after the chain, so a suffix naming both AD9144 and
                        // AD9152 returns just the AD9152 entry.
                        if (str2.Contains("AD9152")) {
                            return new EvalBoardRef[] { new EvalBoardRef(ixnebex_device, str, "AD9152") } ;
                        } 
                    }
                }
            }
            // Empty when no path carries the prefix and a listed part name.
            return eval_brds.ToArray();
        }

		public override EvalBoardRef[] GetAttachedEvalBoards () {
            // The overload without paths always reports no boards.
            return new EvalBoardRef[0];
		}
        
        public override EvalBoardRef UnconnectedEvalBoard { get { return new EvalBoardRef(ixnebex_device, "", "*AD9144"); } }

        public override IEvalBoardDevice GenerateUI( EvalBoardRef eval_brd, IXNEBEX.UI.IndividualUnitControl ParentControl ) {
            // This display name skips the mode factory entirely.
            if (eval_brd.DisplayName == "QBF Tester (Native)") {
                return new GenericUserInterfaceIXNEBEX3(eval_brd.IXNEBEX, ParentControl);
            }
            EvalBoardDeviceModesFactory fac = EvalBoardDeviceModesFactory.GetInstance();
            EvalBoardDeviceModes modes = fac.CreateEvalBoardDeviceModes(eval_brd.DisplayName); 
            // The device held by the ref, not the field, decides which UI class is built.
            if (eval_brd.IXNEBEX.FriendlyName == "IXNEBEX3") {
                return new UserInterfaceDirectIXNEBEX3(ParentControl, eval_brd, modes);
            } else {
                return new UserInterfaceDirect(ParentControl, eval_brd, modes);
            }
        }
    }
}
