/*
 * Finds AD9736, AD9735 or AD9734 evaluation boards through VISA and exposes them to an IXNEBEX
 * pattern generator. AttachedEvalBoards searches for USB raw resources with fixed vendor and
 * product ids and wraps the first one whose name carries a known chip tag in an EvalBoardRef.
 * GenerateUI then builds a disabled UserInterface from such a reference. The device given to the
 * constructor is passed into every reference this class creates.
 */
using System;
using System.Collections.Generic;

using DortaTor.IXNEBEX.Interfaces;
using NationalInstruments.VisaNS;

namespace DortaTor.IXNEBEX.EvalBoard.AD9736
{
    public class EvalBoardInterface : DortaTor.IXNEBEX.Interfaces.IEvalBoardInterface
    {
        IHardwareDevice ixnebex_device;

        public EvalBoardInterface(IHardwareDevice ixnebex_device)
        {
            this.ixnebex_device = ixnebex_device;
        }

        #region IEvalBoardInterface Members

        public override string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX2", "IXNEBEX3" }; }
        }

        public override DortaTor.IXNEBEX.Interfaces.EvalBoardRef[] AttachedEvalBoards
        {
            get
            {
                List<EvalBoardRef> l = new List<EvalBoardRef>();

                string[] r = new string[0];

                try
                {
                    // The pattern accepts any serial number, so every board with these ids
                    // matches.
                    r = ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x7024::?*::RAW");
                }
                catch (ArgumentException)
                {
                    // A search that throws ArgumentException is treated as no boards attached, so
                    // an empty array is returned instead of the error.
                    return new EvalBoardRef[0];
                }

                // Each break stops at the first name with a known tag, so at most one board is
                // returned; names without a tag are skipped.
                foreach (string s in r)
                {
                    if (s.Contains("::AD9736"))
                    {
                        l.Add(new EvalBoardRef(this.ixnebex_device, s, "AD9736"));
                        break;
                    }
                    else if (s.Contains("::AD9735"))
                    {
                        l.Add(new EvalBoardRef(this.ixnebex_device, s, "AD9735"));
                        break;
                    }
                    else if (s.Contains("::AD9734"))
                    {
                        l.Add(new EvalBoardRef(this.ixnebex_device, s, "AD9734"));
                        break;
                    }

                }
                
                return l.ToArray();
            }
        }

        public override string FriendlyName
        {
            get { return "AD9736/5/4 Evaluation Board Interface"; }
        }

        public override DortaTor.IXNEBEX.Interfaces.IEvalBoardDevice GenerateUI(DortaTor.IXNEBEX.Interfaces.EvalBoardRef eval_brd, UI.IndividualUnitControl parent_control)
        {
            // The device and resource name come from the reference, and the control starts
            // disabled, so the caller must enable it.
            IEvalBoardDevice eval_dig = new UserInterface(eval_brd.IXNEBEX, eval_brd.resourceName);
            eval_dig.Enabled = false;
            return eval_dig;
        }

        public override DortaTor.IXNEBEX.Interfaces.EvalBoardRef UnconnectedEvalBoard
        {
            // The empty resource name ties this reference to no VISA resource.
            get { return new EvalBoardRef(this.ixnebex_device, "", "*AD9736"); }
        }

        #endregion
    }
}
