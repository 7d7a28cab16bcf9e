/*
 * Exposes the one hardware device given at construction as a single generic evaluation board. Both
 * lookup overloads report that same device, and the UI is built from the board reference the host
 * passes back.
 */
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.Hardware.DPGIO;
using DortaTor.IXNEBEX.Hardware.IXNEBEX2;

namespace DortaTor.IXNEBEX.EvalBoard.Generic
{
    public class GenericADS7 : IEvalBoardInterface
    {
        private IHardwareDevice ixnebex_device;
            
        public GenericADS7(IHardwareDevice device)
        {
            ixnebex_device = device;
        }

        public override string FriendlyName
        {
            get { return "Generic Evaluation Board Interface"; }
        }

        public override string[] CompatiblePatternGenerators
        {
            // The ADS7 units by the names they report, so the host offers this board on them.
            get { return new string[] { "ADS7-V1", "ADS7-V2" }; }
        }

        /// <summary>
        /// The paths are ignored, so the result is always one board wrapping the constructor's
        /// device.
        /// </summary>
        public override EvalBoardRef[] GetAttachedEvalBoards(string[] devicePaths)
        {
            return new EvalBoardRef[] { new EvalBoardRef(ixnebex_device, "", "Generic") };
        }

        public override EvalBoardRef[] GetAttachedEvalBoards()
        {
            return new EvalBoardRef[] { new EvalBoardRef(ixnebex_device, "", "Generic") };
        }

        /// <summary>
        /// No placeholder board is offered for the unconnected case.
        /// </summary>
        public override EvalBoardRef UnconnectedEvalBoard
        {
            get { return null; }
        }

        /// <summary>
        /// Builds the control from the reference's own device rather than the stored field.
        /// </summary>
        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl ParentControl)
        {
            return new GenericUserInterfaceADS7(eval_brd.IXNEBEX, ParentControl);
        }
    }
}
