/*
 * Implements the evaluation-board interface for AD9993 boards used with IXNEBEX2 or IXNEBEX3
 * pattern generators. Discovery asks the local VISA resource manager for USB RAW resources
 * matching a fixed pattern. It wraps the first one whose name contains "::AD9993" in an
 * EvalBoardRef bound to the stored hardware device. GenerateUI then builds a 72-pin user interface
 * from such a reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.IXNEBEX.Interfaces;
using NationalInstruments.VisaNS;

namespace DortaTor.IXNEBEX.EvalBoard.AD9993
{
    public class RevA : DortaTor.IXNEBEX.Interfaces.IEvalBoardInterface
    {
        private IHardwareDevice ixnebex_device;
        public RevA(IHardwareDevice ixnebex_device)
        {
            this.ixnebex_device = ixnebex_device;
        }

        public override string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX2", "IXNEBEX3" }; }
        }

        public override string FriendlyName
        {
            get { return "AD9993 Evaluation Board Interface"; }
        }

        public override EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            // The supplied device list is ignored, and discovery always queries VISA directly.
            return GetAttachedEvalBoards();
        }

        public override EvalBoardRef[] GetAttachedEvalBoards()
        {
            List<EvalBoardRef> correctEvalBoards = new List<EvalBoardRef>();

            FindAD9152boards(ref correctEvalBoards);

            return correctEvalBoards.ToArray();
        }

        private void FindAD9152boards(ref List<EvalBoardRef> correctEvalBoards)
        {
            string[] local_resources = new string[0];
            try
            {
                // If this query throws ArgumentException, the method returns with the list
                // unchanged, so no board is reported.
                local_resources = ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x7024::?*::RAW");
            }
            catch (ArgumentException)
            {
                return;
            }
            foreach (string resource in local_resources)
            {
                if (resource.Contains("::AD9993"))
                {
                    correctEvalBoards.Add(new EvalBoardRef(ixnebex_device, resource,"AD9993"));
                    // Returning after the first match means at most one board is added per call.
                    return;
                }
            }
        }

        public override EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                // An empty resource name gives a placeholder reference for a board that is not
                // connected.
                return new EvalBoardRef(ixnebex_device, "", "*AD9993");
            }
        }

        public override DortaTor.IXNEBEX.Interfaces.IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, DortaTor.IXNEBEX.UI.IndividualUnitControl parent_control)
        {
            DortaTor.IXNEBEX.Interfaces.IEvalBoardDevice brd = new UserInterface_72pin(eval_brd.IXNEBEX, eval_brd.resourceName);
            // The interface is returned disabled, and parent_control is not used.
            brd.Enabled = false;
            return brd;
        }

    }
}
