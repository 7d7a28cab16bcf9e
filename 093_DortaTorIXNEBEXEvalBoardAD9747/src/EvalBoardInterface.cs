/*
 * Provides two ways to reach an AD9747 evaluation board. The legacy interface reports no attached
 * boards and only offers an offline placeholder. The other scans NI-VISA USB resources for boards
 * and wraps each one it finds in an EvalBoardRef that carries the stored hardware device. Each
 * GenerateUI builds a disabled user interface for the device of the reference it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.Interfaces;
using NationalInstruments.VisaNS;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.EvalBoard.AD9747 {
    public class Legacy : IEvalBoardInterface {
        /// <summary>
        /// The hardware device passed in is not kept, so references built by this class carry no
        /// device.
        /// </summary>
        public Legacy(IHardwareDevice ixnebex_device) {
        }
        public override string[] CompatiblePatternGenerators {
            get { return new string[] { "IXNEBEX2", "IXNEBEX3", "SDPH1" }; }
        }
        public override string FriendlyName {
            get { return "AD9747 Evaluation Board Interface"; }
        }
        public override EvalBoardRef[] AttachedEvalBoards {
            get {
                // Returns null rather than an empty array, so no attached boards are ever listed
                // through this class.
                return null;
            }
        }
        public override EvalBoardRef UnconnectedEvalBoard {
            get {
                // Placeholder for working without hardware: it has no device and an empty resource
                // name.
                return new EvalBoardRef(null, "", "*AD9747 (Legacy)");
            }
        }
        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control) {
            // Uses the device of the given reference, which is null for this class's own
            // placeholder; the caller must enable the returned interface.
            IEvalBoardDevice ret = new LegacyUserInterface(eval_brd.IXNEBEX);
            ret.Enabled = false;
            return ret;
        }
    }

    public class RevA : IEvalBoardInterface {
        /// <summary>
        /// Set once by the constructor and copied into every EvalBoardRef this class returns.
        /// </summary>
        public IHardwareDevice ixnebex;
        public RevA(IHardwareDevice ixnebex_device) {
            ixnebex = ixnebex_device;
        }
        public override string FriendlyName {
            get { return "AD9747 Evaluation Board Interface"; }
        }
        public override string[] CompatiblePatternGenerators {
            get { return new string[] { "IXNEBEX2", "IXNEBEX3", "SDPH1" }; }
        }
        public override EvalBoardRef[] AttachedEvalBoards {
            get {
                List<EvalBoardRef> ret = new List<EvalBoardRef>();
                string[] usbTerminals = new string[0];
                try {
                    // Only USB RAW resources with this vendor and product id pattern are listed;
                    // no match gives an empty array and an empty result.
                    usbTerminals =
                   ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x7024::?*::RAW");
                } catch (ArgumentException) {//this catches error when no NI-VISA is installed
                    return new EvalBoardRef[0];
                }
                UsbRaw pal = null;
                byte[] deviceDescriptor, ProductDescriptor;
                string statusStr;
                foreach (string s in usbTerminals) {
                    // A board recognised by its resource name ends the whole scan, so at most one
                    // board is found this way, after any found earlier by descriptor.
                    if (s.Contains("AD9747")) {
                        ret.Add(new EvalBoardRef(ixnebex, s, "AD9747 RevB"));
                        break;
                    } else if (s.Contains("AD9746")) {
                        ret.Add(new EvalBoardRef(ixnebex, s, "AD9746 RevB"));
                        break;
                    } else if (s.Contains("AD9745")) {
                        ret.Add(new EvalBoardRef(ixnebex, s, "AD9745 RevB"));
                        break;
                    } else if (s.Contains("AD9743")) {
                        ret.Add(new EvalBoardRef(ixnebex, s, "AD9743 RevB"));
                        break;
                    } else if (s.Contains("AD9741")) {
                        ret.Add(new EvalBoardRef(ixnebex, s, "AD9741 RevB"));
                        break;
                    }
                    // Any non-matching name that lacks "NI-VISA" is skipped, and the scan moves
                    // on to the next terminal.
                    if (!s.Contains("NI-VISA"))
                        continue; //cannot check the actual board unless it is NI-VISA driver
                    // Cleared each pass so that the finally block disposes only the session opened
                    // in this pass.
                    pal = null;
                    try {
                        pal = new UsbRaw(s);
                        // Device descriptor
                        deviceDescriptor = pal.ControlIn((short)128, (short)6, (short)256, (short)0, (short)18);

                        // Product string descriptor (index taken from the device descriptor)
                        ProductDescriptor = pal.ControlIn((short)128, (short)6, (short)(768 | deviceDescriptor[15]), (short)1033, (short)255);
                        // Set the first two bytes of the product descriptor to zero.
                        ProductDescriptor[0] = 0;
                        ProductDescriptor[1] = 0;
                        // The two zeroed bytes decode as one UTF-16 null character, which
                        // Substring(1) drops, leaving only the product string.
                        statusStr = Encoding.Unicode.GetString(ProductDescriptor).Substring(1);

                        // The match is exact, so any extra characters after the product name make
                        // it fail.
                        if (statusStr == "AD9747 Evaluation Board RevB") {
                            ret.Add(new EvalBoardRef(ixnebex, s, "AD9747 RevB"));
                        }
                    } catch (VisaException) { //don't add on exception
                    } catch (Exception) {
                    } finally {
                        // Any exception is swallowed, so a device that fails to answer is simply
                        // left out, and its session is still disposed.
                        if (pal != null)
                            pal.Dispose();
                    }
                }

                return ret.ToArray();
            }
        }
        public override EvalBoardRef UnconnectedEvalBoard {
            get {
                // Keeps the stored device but has an empty resource name.
                return new EvalBoardRef(ixnebex, "", "*AD9747 RevA");
            }
        }
        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control) {
            // Opens the revision B interface on the reference's resource name, which is empty for
            // the placeholder.
            IEvalBoardDevice ret = new RevBUserInterface(eval_brd.IXNEBEX, eval_brd.resourceName);
            ret.Enabled = false;
            return ret;
        }
    }

}
