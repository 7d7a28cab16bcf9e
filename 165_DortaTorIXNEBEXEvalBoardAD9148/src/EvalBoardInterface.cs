/*
 * Lets the host find and drive AD9148 evaluation boards. It asks VISA for raw USB resources,
 * builds a reference for a matching board around the hardware device passed to the constructor,
 * and builds a disabled user interface for a chosen reference. The same stored device goes into
 * every reference it creates.
 */
using System;
using System.Collections.Generic;
using DortaTor.IXNEBEX.Interfaces;
using NationalInstruments.VisaNS;

namespace DortaTor.IXNEBEX.EvalBoard.AD9148
{
    public class EvalBoardInterface : DortaTor.IXNEBEX.Interfaces.IEvalBoardInterface
    {
        private IHardwareDevice ixnebex_device;

        public EvalBoardInterface(DortaTor.IXNEBEX.Interfaces.IHardwareDevice ixnebex_device)
        {
            this.ixnebex_device = ixnebex_device;
        }

        public override EvalBoardRef[] AttachedEvalBoards
        {
            get
            {
                List<EvalBoardRef> computed_list = new List<EvalBoardRef>();
                string[] res = new string[0];
                try
                {
                    // The pattern matches raw USB resources with vendor ID 0x0456, product ID
                    // 0x7024 and any serial number.
                    res = ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x7024::?*::RAW");
                }
                catch (ArgumentException)
                {
                    // error; no VISA IO libraries installed
                    return new EvalBoardRef[0];
                }

                // The break keeps only the first name containing "AD9148", so the result holds at
                // most one board; no matches give an empty array.
                foreach (string s in res)
                {
                    if (s.Contains("AD9148"))
                    {
                        computed_list.Add(new EvalBoardRef(ixnebex_device, s, "AD9148"));
                        break;
                    }
                }
                return computed_list.ToArray();
            }
        }

        public override string FriendlyName
        {
            get { return "AD9148 Evaluation Board Interface"; }
        }

        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, DortaTor.IXNEBEX.UI.IndividualUnitControl parent_control)
        {
            IEvalBoardDevice ret = new UserInterface(eval_brd.IXNEBEX, eval_brd.resourceName);
            ret.Enabled = false;
            return ret;
        }

        public override EvalBoardRef UnconnectedEvalBoard
        {
            // Carries an empty resource name, unlike the references built in AttachedEvalBoards.
            get { return new EvalBoardRef(ixnebex_device, "", "*AD9148"); }
        }

        public override string[] CompatiblePatternGenerators
        {
            get { return new string[]{
                "IXNEBEX2",
                "IXNEBEX3",
                "SDPH1"
                }; }
        }
    }
}
