/*
 * Presents a controller device to the evaluation-board framework as a single board kind that needs
 * no detection. The unconnected reference and the attached-board list both wrap the same device,
 * with an empty resource name and the label "Generic". GenerateUI builds a UserInterface panel
 * from a reference's device and resource name.
 */
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;
using System;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces.Enumerations;

namespace DortaTor.IXNEBEX.EvalBoard.Generic
{
    public class Generic : IEvalBoardInterface
    {
        private IControllerDevice ixnebexDevice;

        public Generic(IControllerDevice ixnebexDevice)
        {
            this.ixnebexDevice = ixnebexDevice;
        }

        #region IEvalBoardInterface Members

        public string[] CompatiblePatternGenerators { get { return new string[] { "IXNEBEX3", "SDPH1" }; } }

        public string FriendlyName { get { return "Generic Evaluation Board Interface"; } }

        public EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                return new EvalBoardRef(this.ixnebexDevice, String.Empty, "Generic");

            }
        }

        /// <summary>
        /// attachedDevices is never read, so exactly one reference is returned whatever the array
        /// holds, including an empty array.
        /// </summary>
        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            return new EvalBoardRef[] { new EvalBoardRef(this.ixnebexDevice, String.Empty, "Generic") };
        }

        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            return new UserInterface(eval_brd.IXNEBEX, eval_brd.ResourceName);
        }

        #endregion


    }
}
