using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.EvalBoard.AD9739;
using System.IO.Ports;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.EvalBoard.AD9739
{
    public class AD9739 : IEvalBoardInterface
    {
        //mark - Variables

        IControllerDevice ixnebexDevice;

        //mark - Constructors
        public AD9739(IControllerDevice device)
        {
            ixnebexDevice = device;
        }
        //mark - properties

        public string[] CompatiblePatternGenerators
        {
            get
            {
                return new string[] { "IXNEBEX3", "ADS7-V2", "SDPH1" };
            }
        }

        public string FriendlyName
        {
            get
            {
                return "AD9739 Evaluation Board Interface";
            }
        }

        public EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                // Empty device string marks this reference as not tied to an attached board.
                return new EvalBoardRef(ixnebexDevice, string.Empty, "*AD9739");
            }
        }

        //mark - methods
        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            var ret = new List<EvalBoardRef>();
            // Filters to entries carrying this USB vendor/product pair; the three-argument
            // Contains is an extension whose third argument is passed as true.
            foreach (var v in attachedDevices.Where(s => s.Contains("VID_0456&PID_7024", true)))
            {
                // The "A" variants also contain the base name, so they are excluded explicitly; an
                // entry naming AD9739A matches neither branch.
                if (v.Contains("AD9739", true) && !v.Contains("AD9739A", true))
                {
                    ret.Add(new EvalBoardRef(ixnebexDevice, v, "AD9739"));
                    // Stops at the first match, so at most one board is returned even if several
                    // are attached.
                    break;
                }
                else if (v.Contains("AD9737", true) && !v.Contains("AD9737A", true))
                {
                    ret.Add(new EvalBoardRef(ixnebexDevice, v, "AD9737"));
                    break;
                }
            }

            // Returns an empty array, not null, when nothing matches.
            return ret.ToArray();
        }

        /// <summary>
        /// Will return a user control to be placed in the unit control tabs. This user control should be created on the fly
        /// and will handle controlling the boards that it is associated with.
        /// </summary>
        /// <param name="eval_brd"></param>
        /// <param name="parent_control"></param>
        /// <returns></returns>
        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, UI.IndividualUnitControl parent_control)
        {
            // The same generic panel serves both chip variants, distinguished only by display
            // name.
            return new GenericUserInterface(eval_brd.IXNEBEX, parent_control, eval_brd.DisplayName);
        }
    }
}
