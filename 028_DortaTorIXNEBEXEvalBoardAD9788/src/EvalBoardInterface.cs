/*
 * Finds attached boards of the AD9788 family through a VISA USB resource search and wraps each
 * match in an EvalBoardRef that carries the stored hardware device. GenerateUI turns such a
 * reference into a user interface, and UnconnectedEvalBoard supplies a reference with no resource
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using NationalInstruments.VisaNS;

namespace DortaTor.IXNEBEX.EvalBoard.AD9788
{
    public class EvalBoardInterface : IEvalBoardInterface
    {
        #region Private Variables
        /// <summary>
        /// Hardware device placed in every EvalBoardRef this class creates, whether found or
        /// unconnected.
        /// </summary>
        IHardwareDevice ixnebex_device;
        #endregion

        #region Initialization
        public EvalBoardInterface(IHardwareDevice ixnebex_device)
        {
            this.ixnebex_device = ixnebex_device;
        }
        #endregion

        #region IEvalBoardInterface Members

        public override string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX2", "IXNEBEX3" }; }
        }

        public override EvalBoardRef[] AttachedEvalBoards
        {
            get
            {
                List<EvalBoardRef> evalboards = new List<EvalBoardRef>();
                
                string[] resources = new string[0];
                try
                {
                    // Matches raw USB VISA resources with vendor ID 0x0456, model code 0x7024 and
                    // any serial. If the search throws ArgumentException, the property returns an
                    // empty array.
                    resources = ResourceManager.GetLocalManager().FindResources("USB?*::0x0456::0x7024::?*::RAW");
                }
                catch (ArgumentException) { return new EvalBoardRef[0]; }
                foreach (string resource in resources)
                {
                    // Each resource is checked for AD9788, then AD9787, then AD9785. The first
                    // match ends the loop, so at most one board is returned.
                    if (resource.Contains("::AD9788")) { evalboards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9788")); break; }
                    if (resource.Contains("::AD9787")) { evalboards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9787")); break; }
                    if (resource.Contains("::AD9785")) { evalboards.Add(new EvalBoardRef(ixnebex_device, resource, "AD9785")); break; }
                }
                return evalboards.ToArray();
            }
        }

        public override string FriendlyName
        {
            get { return "AD9788 Evaluation Board Interface"; }
        }

        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            IEvalBoardDevice evalboard = new UserInterface(eval_brd.IXNEBEX, eval_brd.resourceName);
            // The new interface is returned disabled.
            evalboard.Enabled = false;
            return evalboard;
        }

        public override EvalBoardRef UnconnectedEvalBoard
        {
            get { return new EvalBoardRef(ixnebex_device, "", "*AD9788"); }
        }

        #endregion
    }
}
