/*
 * Finds AD9739 and AD9737 evaluation boards among local VISA USB resources and wraps each in a
 * reference tied to the device given to the constructor. A resource is matched by its name first;
 * if that fails, a string is read from the USB device itself over raw control transfers. The same
 * device is shared by every reference returned, including the placeholder for an unconnected
 * board, and generated interfaces start disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;

using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Hardware.IXNEBEX2;
using DortaTor.IXNEBEX.UI;
using NationalInstruments.VisaNS;

namespace DortaTor.IXNEBEX.EvalBoard.AD9739
{
    public class RevE : IEvalBoardInterface
    {
        /// <summary>
        /// Set once by the constructor and passed into every EvalBoardRef this class creates.
        /// </summary>
        IHardwareDevice ixnebex_device;
        public RevE(IHardwareDevice device)
        {
            ixnebex_device = device;
        }
        public override string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX2", "IXNEBEX3", "ADS7-V2" }; }
        }
        public override string FriendlyName
        {
            get { return "AD9739 Evaluation Board Interface"; }
        }
        public override EvalBoardRef[] GetAttachedEvalBoards(string[] devicePaths)
        {
            // The given paths are ignored, and the search always goes through the local VISA
            // resource manager.
            return GetAttachedEvalBoards(); // pass the buck
        }
        public override EvalBoardRef[] GetAttachedEvalBoards()
        {
            List<EvalBoardRef> eval_list = new List<EvalBoardRef>();
            string[] resources = new string[0];
            // If the resource search throws ArgumentException, an empty array is returned.
            try { resources = ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x7024::?*::RAW"); }
            catch (ArgumentException) { return new EvalBoardRef[0]; }
            foreach (string s in resources)
            {
                // The "A" check rejects names of the A variant. The first name match ends the
                // loop, so later resources are not examined.
                if (s.Contains("AD9739") && !s.Contains("AD9739A"))
                {
                    eval_list.Add(new EvalBoardRef(ixnebex_device, s, "AD9739"));
                    break;
                }
                if (s.Contains("AD9737") && !s.Contains("AD9737A"))
                {
                    eval_list.Add(new EvalBoardRef(ixnebex_device, s, "AD9737"));
                    break;
                }
                // A resource whose name lacks "NI-VISA" and has no model match is skipped.
                if (!s.Contains("NI-VISA"))
                {
                    continue;
                }
                // This try was added to work around BUGZILLA 3538.  The description of the bug was vague, but it was possible to cause a
                // VisaIOException "The current Visa operation was aborted by the user."  This try should handle this (but will cost some code speed).
                try {
                    // Any exception while probing is caught, so that resource is skipped. The
                    // using block closes the session on both success and failure.
                    using (UsbRaw twister = new UsbRaw(s, AccessModes.NoLock, 500, true)) {
                        byte[] string_index = twister.ControlIn(128, 6, 0x100, 0, 18);
                        // The high byte 3 is combined with byte 15 of the first reply, so a byte
                        // value of 2 gives 0x302.
                        byte[] bytes = twister.ControlIn(128, 6, (short)((3 << 8) + string_index[15]), 0x409, 255);
                        // Zeroing the first two bytes makes the first UTF-16 character a null,
                        // which Substring(1) then drops before the prefix check.
                        bytes[0] = 0;
                        bytes[1] = 0;
                        string response = Encoding.Unicode.GetString(bytes).Substring(1);
                        // Only the AD9739 is matched here, so a probed AD9737 is not added.
                        if (response.StartsWith("AD9739") && !response.StartsWith("AD9739A"))
                        {
                            eval_list.Add(new EvalBoardRef(ixnebex_device, s, "AD9739"));
                        }
                    }
                }
                catch (VisaException) { }
                catch (Exception) { }
            }
            // The result may be empty. Unlike name matches, several probed boards can be added.
            return eval_list.ToArray();
        }
        public override EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                // An empty resource path gives a reference with no hardware resource behind it.
                return new EvalBoardRef(ixnebex_device, "", "*AD9739");
            }
        }
        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            IEvalBoardDevice aduc842u_device = new GenericUserInterface(eval_brd.IXNEBEX, parent_control, eval_brd.DisplayName);
            // The returned interface starts disabled.
            aduc842u_device.Enabled = false;
            return aduc842u_device;
        }
    }

}
