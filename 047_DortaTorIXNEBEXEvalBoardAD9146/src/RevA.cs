/*
 * Discovers AD9146-family evaluation boards among the local VISA USB resources and creates a
 * user-interface device for a chosen board. AttachedEvalBoards fills a fresh list through
 * FindAD9146boards on every read. UnconnectedEvalBoard gives a reference with an empty resource
 * name, and GenerateUI wraps a board reference in a 48-pin interface. Every board reference shares
 * the hardware device given to the constructor.
 */
using System;
using System.Collections.Generic;
using DortaTor.IXNEBEX.Interfaces;
using NationalInstruments.VisaNS;

namespace DortaTor.IXNEBEX.EvalBoard.AD9146
{
    public class RevA : IEvalBoardInterface
    {
        /// <summary>
        /// Reference to the Evaluation board control instance
        /// </summary>
        IHardwareDevice ixnebex_device;

        public RevA(IHardwareDevice ixnebex_device)
        {
            this.ixnebex_device = ixnebex_device;
        }

        #region IEvalBoardInterface Members

        public override string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX2", "IXNEBEX3", "SDPH1" }; }
        }

        public override string FriendlyName
        {
            get { return "AD9146 Evaluation Board Interface"; }
        }

        public override EvalBoardRef[] AttachedEvalBoards
        {
            get
            {
                // This eval board interface can attach to eval boards AD9146 and AD80225, and AD80225A
                List<EvalBoardRef> correctEvalBoards = new List<EvalBoardRef>();
                FindAD9146boards(ref correctEvalBoards);
                return correctEvalBoards.ToArray();
            }
        }

        /// <summary>
        /// Adds at most one board. It returns after the first resource whose name matches, and
        /// leaves the list empty when the VISA search throws ArgumentException or finds nothing.
        /// </summary>
        private void FindAD9146boards(ref List<EvalBoardRef> correctEvalBoards)
        {
            // get all VISA resources of interest
            string[] resources = new string[0];
            try
            {
                // The VISA pattern matches only USB RAW resources with this vendor and product ID,
                // whatever the serial part.
                resources = ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x7024::?*::RAW");
            }
            catch (ArgumentException)
            {
                // Catch an issue with the Visa library that throws an ArgumentException on machines with no eval boards connected
                return;
            }

            foreach (string resource in resources)
            {
                if (resource.Contains("::AD9146"))
                {
                    correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9146"));
                    return;
                }
                // AD80225A must be tested before AD80225, because every name containing
                // "::AD80225A" also contains "::AD80225". In the other order, an A board would be
                // labelled AD80225.
                if (resource.Contains("::AD80225A"))
                {
                    correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD80225A"));
                    return;
                }
                if (resource.Contains("::AD80225"))
                {
                    correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource, "AD80225"));
                    return;
                }
            }
        }

        public override EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                // Create an eval board with no connection...
                return new EvalBoardRef(ixnebex_device, "", "*AD9146");
            }
        }


        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, UI.IndividualUnitControl parent_control)
        {
            IEvalBoardDevice eval_brd_device;
            // parent_control is not used here. The device is built from the reference's own device
            // and resource name.
            eval_brd_device = new UserInterface_48pin(eval_brd.IXNEBEX, eval_brd.resourceName);
            // The device is returned disabled, and nothing in this method enables it.
            eval_brd_device.Enabled = false;
            return eval_brd_device;
        }
    }

    #endregion
}
