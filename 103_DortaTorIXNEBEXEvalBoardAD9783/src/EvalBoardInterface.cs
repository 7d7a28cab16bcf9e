/*
 * Finds AD9783-family evaluation boards by asking NI-VISA for matching USB RAW resources, and
 * builds a UI object for a chosen board. Every EvalBoardRef made here is tied to the hardware
 * device given to the constructor. GenerateUI turns one of these references into a UserInterface.
 */
using System;
using System.Collections.Generic;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using NationalInstruments.VisaNS;

namespace DortaTor.IXNEBEX.EvalBoard.AD9783
{
    public class EvalBoardInterface : IEvalBoardInterface
    {
        private IHardwareDevice ixnebex_device;

        public EvalBoardInterface(IHardwareDevice ixnebex_device)
        {
            this.ixnebex_device = ixnebex_device;
        }

        public override string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX2", "IXNEBEX3" }; }
        }

        public override EvalBoardRef[] AttachedEvalBoards
        {
            get
            {
                List<EvalBoardRef> eval_boards = new List<EvalBoardRef>();

                string[] eval_boards_present = new string[0];
                // The pattern matches USB RAW resources with this fixed ID pair on any bus number
                // and serial. If the query throws, the result stays empty.
                try { eval_boards_present = ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x7024::?*::RAW"); }
                catch (ArgumentException)
                {
                    // Fixes bug where FindResources crashes if NI-VISA not installed correctly
                    return new EvalBoardRef[0];
                }

                // The model is taken from the resource string, checked in the order AD9783,
                // AD9780, AD9781. Strings that name none of these are skipped.
                foreach (String evalBrd in eval_boards_present)
                {
                    if (evalBrd.Contains("AD9783"))
                    {
                        eval_boards.Add(new EvalBoardRef(ixnebex_device, evalBrd, "AD9783"));
                        // Because the loop stops at the first match, at most one board is reported
                        // even when several are connected.
                        break;
                    }
                    else if (evalBrd.Contains("AD9780"))
                    {
                        eval_boards.Add(new EvalBoardRef(ixnebex_device, evalBrd, "AD9780"));
                        break;
                    }
                    else if (evalBrd.Contains("AD9781"))
                    {
                        eval_boards.Add(new EvalBoardRef(ixnebex_device, evalBrd, "AD9781"));
                        break;
                    }
                }

                return eval_boards.ToArray();
            }
        }

        public override string FriendlyName
        {
            get
            {
                return "AD9783-IXNEBEX2-EBZ Evaluation Board Interface";
            }
        }

        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            // This passes false as the third argument, where RevA passes true.
            IEvalBoardDevice ebd = new AD9783.UserInterface(eval_brd.IXNEBEX, eval_brd.resourceName, false);
            // The device is returned disabled, so the caller must enable it.
            ebd.Enabled = false;
            return ebd;
        }

        public override EvalBoardRef UnconnectedEvalBoard
        {
            // This reference has no VISA resource and carries the IXNEBEX2 label.
            get { return new EvalBoardRef(ixnebex_device, "", "AD9783-IXNEBEX2"); }
        }
    }
}
