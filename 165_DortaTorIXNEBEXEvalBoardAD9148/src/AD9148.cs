/*
 * Describes one evaluation board type to the host: a fixed display name, the compatible pattern
 * generators, discovery of an attached board among device strings, and creation of its control
 * panel. Every board reference it builds carries the controller device given to the constructor.
 */
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using System.Collections.Generic;
using System.Linq;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.EvalBoard.AD9148
{
    public class AD9148 : IEvalBoardInterface
    {
        IControllerDevice ixnebexDevice;
        public AD9148(IControllerDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }
        public string FriendlyName
        {
            get
            {
                return "AD9148 Evaluation Board Interface";
            }
        }
        public EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                // This placeholder reference has an empty resource string and an asterisk-prefixed
                // name, unlike the references built in GetAttachedEvalBoards.
                return new EvalBoardRef(ixnebexDevice, string.Empty, "*AD9148");
            }
        }
        public string[] CompatiblePatternGenerators
        {
            get
            {
                return new string[]
                {
                    "IXNEBEX3", "SDPH1", "ADS7-V2"
                };
            }
        }
        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            List<EvalBoardRef> list = new List<EvalBoardRef>();
            // Only strings containing this identifier pattern are checked. The loop stops at the
            // first one that also contains AD9148, so at most one reference is returned, and no
            // match gives an empty array.
            foreach (string text in attachedDevices.Where((string s) => s.Contains("VID_0456&PID_7024", true)))
            {
                if (text.Contains("AD9148"))
                {
                    list.Add(new EvalBoardRef(this.ixnebexDevice, text, "AD9148"));
                    break;
                }
            }
            return list.ToArray();
        }
        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            // The panel is built from the reference's IXNEBEX and ResourceName alone; parent_control
            // is not used.
            return new UserInterface(eval_brd.IXNEBEX, eval_brd.ResourceName);
        }
    }
}
