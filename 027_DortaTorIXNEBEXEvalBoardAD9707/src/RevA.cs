/*
 * Describes the AD9707-family board interface to the host: its name and the pattern generators it
 * works with, at most one attached board found among VISA USB raw resources, and an
 * IXNEBEX2UserInterface control built for a chosen board. The board model is taken from a
 * substring of the resource name, which the control's ShiftBits later reads again to pick the
 * sample bit width.
 */
using System;
using System.Collections.Generic;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.EvalBoard.AD9707
{
    public class RevA : IEvalBoardInterface
    {


        /// <summary>
        /// Passed into every EvalBoardRef this class creates, so each board control talks to the
        /// same pattern generator.
        /// </summary>
        IHardwareDevice ixnebex_device;
        public RevA(IHardwareDevice ixnebex_device)
        {
            this.ixnebex_device = ixnebex_device;
        }

        public override string FriendlyName
        {
            get { return "AD9707 Evaluation Board Interface"; }
        }

        public override string[] CompatiblePatternGenerators
        {
            get { return new string[2] { "IXNEBEX2", "IXNEBEX3"}; }
        }

        public override EvalBoardRef[] AttachedEvalBoards
        {
            get
            {
                List<DortaTor.IXNEBEX.Interfaces.EvalBoardRef> eval_brds = new List<EvalBoardRef>();

                string[] resources = new string[0];
                try
                {
                    // Searches with a fixed USB raw resource pattern; an ArgumentException from
                    // the lookup is treated as no boards attached.
                    resources = NationalInstruments.VisaNS.ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x7024::?*::RAW");
                }
                catch (ArgumentException)
                {
                    return new EvalBoardRef[0];
                }

                // At most one board is returned: the first matching resource ends the search.
                // Any other resource is skipped.
                foreach (string res in resources)
                {
                    // Model tags are tested in the order AD9707, AD9706, AD9705, AD9704, and the
                    // tag found becomes the model name of the returned reference.
                    if (res.Contains("::AD9707"))
                    {
                        eval_brds.Add(new EvalBoardRef(ixnebex_device, res, "AD9707"));
                        break;
                    }
                    else if (res.Contains("::AD9706"))
                    {
                        eval_brds.Add(new EvalBoardRef(ixnebex_device, res, "AD9706"));
                        break;
                    }
                    else if (res.Contains("::AD9705"))
                    {
                        eval_brds.Add(new EvalBoardRef(ixnebex_device, res, "AD9705"));
                        break;
                    }
                    else if (res.Contains("::AD9704"))
                    {
                        eval_brds.Add(new EvalBoardRef(ixnebex_device, res, "AD9704"));
                        break;
                    }
                    else if (res.Contains("NI-VISA"))
                        continue;
                    else
                        continue;
                }

                return eval_brds.ToArray();
            }
        }

        public override EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                // An empty resource name makes the control open no USB session and keeps ShiftBits
                // at the full 14 bits, since no model substring matches.
                return new EvalBoardRef(this.ixnebex_device, "", "AD9707");
            }
        }

        /// <summary>
        /// The control is returned disabled, so its clock polling timer reads nothing until the
        /// caller enables it.
        /// </summary>
        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            IEvalBoardDevice uic = new IXNEBEX2UserInterface(eval_brd.IXNEBEX, eval_brd.resourceName);
            uic.Enabled = false;

            return uic;
        }
    }
}
