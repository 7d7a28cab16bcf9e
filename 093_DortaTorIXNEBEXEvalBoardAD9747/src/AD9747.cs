using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.EvalBoard.AD9747
{
    public class AD9747 : IEvalBoardInterface
    {
        private IControllerDevice ixnebex;

        #region Constructors
        public AD9747(IControllerDevice ixnebexDevice)
        {
            ixnebex = ixnebexDevice;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Returns the human-readable name for this interface
        /// </summary>
        public string FriendlyName
        {
            get { return "AD9747 Evaluation Board Interface"; }
        }

        /// <summary>
        /// Returns the patern generators that are compatible with this product
        /// </summary>
        public string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX3", "SDPH1", "ADS7-V2" }; }
        }

        /// <summary>
        /// Returns an EvalBoardRef object that defines the interface to use when no hardware 
        /// is attached (i.e. interface is being used in "spreadsheet mode")
        /// </summary>
        public EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                // Each read builds a new reference with an empty resource name, since no hardware
                // is attached.
                return new EvalBoardRef(ixnebex, string.Empty, "*AD9747 RevA");
            }
        }

        /// <summary>
        /// Returns a list of EvalBoardRef objects that correspond to hardware attached
        /// to the system.
        /// </summary>
        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            List<EvalBoardRef> retVal = new List<EvalBoardRef>();

            // Only entries carrying this USB identity are examined. The break after each match
            // means at most one board is ever returned, even when several matching devices are
            // attached; an empty list of devices gives an empty array.
            foreach (string str in attachedDevices.Where(s => s.Contains("VID_0456&PID_7024", true)))
            {
                // Models are tested in this order, so an entry naming more than one model is
                // reported as the first one listed here.
                if (str.Contains("AD9747", true))
                {
                    retVal.Add(new EvalBoardRef(ixnebex, str, "AD9747 RevB"));
                    break;
                }

                if (str.Contains("AD9746", true))
                {
                    retVal.Add(new EvalBoardRef(ixnebex, str, "AD9746 RevB"));
                    break;
                }

                if (str.Contains("AD9745", true))
                {
                    retVal.Add(new EvalBoardRef(ixnebex, str, "AD9745 RevB"));
                    break;
                }

                if (str.Contains("AD9743", true))
                {
                    retVal.Add(new EvalBoardRef(ixnebex, str, "AD9743 RevB"));
                    break;
                }

                if (str.Contains("AD9741", true))
                {
                    retVal.Add(new EvalBoardRef(ixnebex, str, "AD9741 RevB"));
                    break;
                }
            }
            // With no matching entry the result is an empty array, never null.
            return retVal.ToArray();
        }

        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            // The panel is built from the device held by the board reference, not from the device
            // passed to this interface's constructor.
            return new TwoChannelUI(eval_brd.IXNEBEX, parent_control, eval_brd.ResourceName);        
        }

        #endregion
    }
}
