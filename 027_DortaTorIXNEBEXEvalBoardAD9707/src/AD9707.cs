using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Csa;
using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.Interfaces.Enumerations;

namespace DortaTor.IXNEBEX.EvalBoard.AD9707
{
    /// <summary>
    /// Eval board interface for the AD9707 and the AD9706, AD9705 and AD9704 boards it also
    /// detects. Each detected part gets its own EvalBoardRef name.
    /// </summary>
    public class AD9707 : IEvalBoardInterface
    {
        /// <summary>
        /// Used to create an instance of the AD9707 Eval Board Interface
        /// </summary>
        /// <param name="dpgdevice">IXNEBEX Device to communicate through</param>
        public AD9707(IControllerDevice dpgdevice)
        {
            ixnebexDevice = dpgdevice;
        }

        /// <summary>
        /// A friendly name from the eval board interface. Typically displayed as the title of the form section.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return "AD9707 Evaluation Board Interface";
            }
        }

        /// <summary>
        /// Return a list of pattern generator hardware ID's that are compatible with this eval board.
        /// Example: if the pattern generator has a Hardware ID of "EBY0" (as read from on board memory)
        /// and this eval board is compatible with it, this method should contain a string value of "EBY0".
        /// </summary>
        public string[] CompatiblePatternGenerators
        {
            get { return new string[] { "IXNEBEX3", "SDPH1", "ADS7-V2" }; }
        }

        /// <summary>
        /// Used to return a dummy EvalBoardRef object
        /// </summary>
        public EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                return new EvalBoardRef(ixnebexDevice, string.Empty, "AD9707");
            }
        }

        /// <summary>
        /// Get a list of evaluation boards connected to the pattern generator. At a minimum, when implementing
        /// this eval board interface module, the developer should add the device to a list to return. This method
        /// should look quickly and determine if its device is connected. It does not check to see if the requested
        /// device has been implemented yet.
        /// 
        /// Example:
        /// 
        /// var retVal = new List<EvalBoardRef>();
        /// 
        /// foreach(string device in attachedIDs)
        /// {
        ///     if(device == "AD9122-M5372")
        ///     {
        ///         retVal.Add(new EvalBoardRef(ixnebexDevice, "AD9122", AD9122/M5372"));
        ///     }
        /// }
        /// 
        /// return retVal.ToArray();
        /// 
        /// </summary>
        /// <param name="attachedDevices"></param>
        /// <returns></returns>
        public EvalBoardRef[] GetAttachedEvalBoards(string[] attachedDevices)
        {
            var brdList = new List<EvalBoardRef>();

            // Only IDs containing this USB vendor/product pair are candidates. The part number is
            // then looked for in the same ID string.
            var evalboardIDs = from s in attachedDevices
                               where s.Contains("VID_0456&PID_7024", true)
                               select s;

            // The break after a match means at most one board is returned, even if several are
            // attached. Checks run AD9707 first, then AD9706, AD9705 and AD9704, so an ID that
            // contains more than one part name resolves to the first one in that order.
            foreach (string id in evalboardIDs)
            {
                if (id.Contains("AD9707", true))
                {
                    brdList.Add(new EvalBoardRef(ixnebexDevice, id, "AD9707"));
                    break;
                }
                else if (id.Contains("AD9706", true))
                {
                    brdList.Add(new EvalBoardRef(ixnebexDevice, id, "AD9706"));
                    break;
                }
                else if (id.Contains("AD9705", true))
                {
                    brdList.Add(new EvalBoardRef(ixnebexDevice, id, "AD9705"));
                    break;
                }
                else if (id.Contains("AD9704", true))
                {
                    brdList.Add(new EvalBoardRef(ixnebexDevice, id, "AD9704"));
                    break;
                }
            }

            return brdList.ToArray();
        }

        /// <summary>
        /// Used to generate the custom eval board interface UI to be shown on the main IXNEBEX form.
        /// </summary>
        /// <param name="eval_brd">The eval board being steered by this interface</param>
        /// <returns>Returns an AD9707 User Interface widget</returns>
        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl parent_control)
        {
            // The resource name passed here is what the panel matches to pick the output bit width
            // for the AD9704/5/6.
            return new UserControl(eval_brd.IXNEBEX, eval_brd.ResourceName);
        }

        private IControllerDevice ixnebexDevice = null;
    }
}
