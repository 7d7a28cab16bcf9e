/*
 * Exposes evaluation boards of the AD9779A family to the host program. It lists attached boards by
 * asking the local VISA resource manager for raw USB resources, builds a user interface for a
 * chosen board, and supplies a board reference for when nothing is connected. Every board
 * reference carries the hardware device given to the constructor, so the interface built in
 * GenerateUI works through that same device.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

using NationalInstruments;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;
using NationalInstruments.VisaNS;

using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Hardware;
using DortaTor.IXNEBEX.UI;


#endregion


namespace DortaTor.IXNEBEX.EvalBoard.AD9779A
{
    public class EvalBoardInterface : IEvalBoardInterface
    {
        /// <summary>
        /// Passed into every EvalBoardRef this class creates, including the unconnected one.
        /// </summary>
        IHardwareDevice ixnebex_device;

        public EvalBoardInterface(IHardwareDevice ixnebex_device)
        {
            this.ixnebex_device = ixnebex_device;
        }

        public override string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX2", "IXNEBEX3" }; }
        }

        public override DortaTor.IXNEBEX.Interfaces.EvalBoardRef[] AttachedEvalBoards
        {
            get { 
                List<EvalBoardRef> brd_list = new List<EvalBoardRef>();
                String[] rsrcNames = new String[0];

                // An ArgumentException from the resource search returns an empty array instead of
                // propagating.
                try
                {
                    rsrcNames = ResourceManager.GetLocalManager().FindResources(@"USB?*::0x0456::0x7024::?*::RAW");
                }
                catch(ArgumentException)
                {
                    return new EvalBoardRef[0];
                }
                

                // Each match ends in a break, so at most one board is listed. It is the first
                // resource whose name contains one of the three model tags, checked per name in
                // the order AD9779A, AD9778A, AD9776A.
                foreach (string name in rsrcNames)
                {
                    if (name.Contains(@"::AD9779A"))
                    {
                        brd_list.Add(new EvalBoardRef(ixnebex_device, name, "AD9779A"));
                        break;
                    }
                    if (name.Contains(@"::AD9778A"))
                    {
                        brd_list.Add(new EvalBoardRef(ixnebex_device, name, "AD9778A"));
                        break;
                    }
                    if (name.Contains(@"::AD9776A"))
                    {
                        brd_list.Add(new EvalBoardRef(ixnebex_device, name, "AD9776A"));
                        break;
                    }
                }

                return brd_list.ToArray(); 
            }
        }

        public override string FriendlyName
        {
            get { return "AD9779A Evaluation Board Interface"; }
        }

        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            IEvalBoardDevice userInterface = new DortaTor.IXNEBEX.EvalBoard.AD9779A.UserInterface(eval_brd.IXNEBEX, eval_brd.resourceName);
            // The interface is returned disabled, so enabling it is left to the caller.
            userInterface.Enabled = false;
            return userInterface;
        }

        public override EvalBoardRef UnconnectedEvalBoard
        {
            // Uses an empty resource name, unlike attached boards, which carry the VISA resource
            // string found by the search.
            get { return new EvalBoardRef(ixnebex_device, "", "*AD9779A"); }
        }
    }

}
