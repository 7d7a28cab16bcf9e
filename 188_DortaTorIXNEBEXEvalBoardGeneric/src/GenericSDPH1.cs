/*
 * Wraps one hardware device, passed in at construction, as the eval board interface for the SDPH1
 * pattern generator. Both discovery overloads report that same device as one board tagged
 * "Generic". The UI is built from the device carried by the board reference.
 */
using System;

using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.EvalBoard.Generic {
    public class GenericSDPH1 : IEvalBoardInterface
    {
		IHardwareDevice ixnebex_device;
        public GenericSDPH1(IHardwareDevice device) 
        {
			ixnebex_device = device;
		}

		public override string FriendlyName
        {
            get { return ("Generic Evaluation Board Interface"); }
        }

        public override string[] CompatiblePatternGenerators {
            get { return (new String[] { "SDPH1" }); }
        }

        public override EvalBoardRef[] GetAttachedEvalBoards(string[] devicePaths) {
			// devicePaths is never read, so this returns the same single board as the
			// parameterless overload.
			return new[] { new EvalBoardRef(ixnebex_device, "", "Generic") };
        }

        public override EvalBoardRef[] GetAttachedEvalBoards() {
			return new[] { new EvalBoardRef(ixnebex_device, "", "Generic") };
        }

        public override EvalBoardRef UnconnectedEvalBoard {
            get { return (null); }
        }

        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl ParentControl) {
            // The UI uses eval_brd.IXNEBEX rather than the stored ixnebex_device, so a board
            // reference obtained elsewhere is shown with its own device.
            return (new GenericUserInterfaceSDPH1(eval_brd.IXNEBEX, ParentControl));
        }
    }
}
