/*
 * Lists the boards reachable through VISA and builds a user interface for a chosen one.
 * AttachedEvalBoards searches local USB raw resources with a fixed ID pair and turns the first
 * resource whose name matches a known board string into an EvalBoardRef. Each EvalBoardRef this
 * class creates, found or placeholder, carries the device given to the constructor.
 */
using System;
using System.Collections.Generic;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using NationalInstruments.VisaNS;

namespace DortaTor.IXNEBEX.EvalBoard.AD9129
{
    public class RevA : IEvalBoardInterface
    {
        /// <summary>
        /// Shared by every EvalBoardRef built here, so all boards report the same pattern generator
        /// device.
        /// </summary>
        IHardwareDevice ixnebex_device;

        public RevA(IHardwareDevice device)
        {
            ixnebex_device = device;
        }

        public override string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX2", "IXNEBEX3", "ADS7-V2" }; }
        }

        public override string FriendlyName
        {
            get { return "AD9129 Evaluation Board Interface"; }
        }

        public override EvalBoardRef[] AttachedEvalBoards
        {
            get { 
                List<EvalBoardRef> eval_boards = new List<EvalBoardRef>();
                string[] all_ads = new string[0];
                try
                {
                    // If this search throws ArgumentException, the property returns an empty array
                    // instead of failing.
                    all_ads = ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x7024::?*::RAW");
                }
                catch (ArgumentException)
                {
                    return new EvalBoardRef[0];
                }

                // Each matching branch ends in break, so the result holds at most one board.
                // Checks run in order, so a name containing both "AD9129" and "AD9119" is labelled
                // AD9129.
                foreach (string resource in all_ads)
                {
                    if (resource.Contains("AD9129"))
                    {
                        // For example, a resource name containing "AD9129" and "2-7" gets the
                        // display name "AD9129 2.7".
                        if (resource.Contains("2-7"))
                        {
                            eval_boards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9129 2.7"));
                        }
                        else
                        eval_boards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9129"));
                        break;
                    }
                    if (resource.Contains("AD9119"))
                    {
                        eval_boards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9119"));
                        break;
                    }
                    if (resource.Contains("Platinum"))
                    {
                        eval_boards.Add(new EvalBoardRef(ixnebex_device, resource, "Platinum"));
                        break;
                    }
                    if (resource.Contains("AD9168"))
                    {
                        eval_boards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9168"));
                        break;
                    }
                }
                return eval_boards.ToArray();
            }
        }

        public override EvalBoardRef UnconnectedEvalBoard
        {
            get 
            {
                // Placeholder with an empty resource name; its display name starts with an
                // asterisk.
                return new EvalBoardRef(ixnebex_device, "", "*AD9129");
            }
        }

        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            IEvalBoardDevice eval_board_device = new GenericUserInterface(eval_brd.IXNEBEX, parent_control, eval_brd.DisplayName);
            // The interface is handed back disabled.
            eval_board_device.Enabled = false;
            return eval_board_device;
        }
    }
}
