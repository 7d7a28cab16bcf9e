using System;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Hardware.DPGIO;
using System.Windows.Forms;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.EvalBoard.Generic
{
    /// <summary>
    /// Nonspecific interface for IXNEBEX-IO boards
    /// </summary>
    public class GenericDPGIO
    {
        /// <summary>
        /// Handle to the IXNEBEX associated to this eval board
        /// </summary>
        private IHardwareDevice ixnebex_device;

        /// <summary>
        /// Constructor for the device
        /// </summary>
        /// <param name="device">
        /// Handle for the IHardwareDevice associated to this board (if any)
        /// </param>
        public GenericDPGIO(IHardwareDevice device)
        {
            // No null check is made here, so a null device is stored as is and handed on unchanged
            // to every EvalBoardRef this object builds.
            ixnebex_device = device;
        }

        /// <summary>
        /// A "friendly name" to be displayed on the configuration application page 
        /// for boards that are not connected
        /// 
        /// Friendly name is probably a good idea
        /// </summary>
        /// <remarks>
        /// For boards that are connected, the friendlyname will be derived from
        /// the EvalBoardRef.FriendlyName property
        /// </remarks>
        public string FriendlyName
        {
            // The same fixed text is returned on every call; it does not depend on the attached
            // device.
            get { return "Generic Evaluation Board Interface"; }
        }

        /// <summary>
        /// Returns a list of device types that this script uses
        /// </summary>
        /// <remarks>
        /// This could potentially be typed as an array of strings where
        /// the string specifies the hardware API type (i.e "IXNEBEX2" or "DPGIO")
        /// </remarks>
        public Type[] CompatiblePatternGenerators
        {
            // A new array is built on each read, so a caller that changes the returned array does
            // not affect later reads.
            get { return new Type[] { typeof(DPGIODevice) }; }
        }

        /// <summary>
        /// Attempts to return a list of boards that this script can control
        /// from the _compatible_pattern_generators list
        /// </summary>
        public EvalBoardRef[] AttachedEvalBoards
        {
            // The result always holds exactly one entry, even when the stored device is null, so
            // callers never see an empty list from this class.
            get
            {
                //Despite the name of this property, we don't need to do any hardware discovery
                //for this type of board, so simply return the listed device that
                //was supplied to us when the object was instantiated
                EvalBoardRef[] list = { new EvalBoardRef(ixnebex_device, "", "Generic") };
                // The second and third constructor arguments are fixed, so every board this class
                // reports carries the same values apart from its device.
                return list;
            }
        }

        /// <summary>
        /// To support the ability to have multiple boards of a given type
        /// installed on a single IXNEBEX it might be helpful to abstract the
        /// actual boards here as well.  This is generally if you need to disambiguate
        /// between two boards of the same type that can both usefully attach to 
        /// the same IXNEBEX device because they have some physical separation.  Or
        /// (eventually) if you have a single board that has multiple addressable
        /// sections
        /// 
        /// For example, if you have two HDMI boards that are both addressable from
        /// the same IXNEBEX SDP connector, they have the jumper configuration on the
        /// base board to change their physical address.  In this case, rather than
        /// looking for all HDMI boards, looking for all HDMI boards *with a certain
        /// physical address* would allow the distinction between the two devices.
        /// 
        /// This information would also be visible from the Method code as you
        /// must instantiate the something like HDMIBoardAtAddress1 in this case
        /// 
        /// If the eval board does not specify multiple boards, it may simply create
        /// and return a single EvalBoardRef item in the EvalBoardRef list
        /// </summary>
        public EvalBoardRef UnconnectedEvalBoard
        {
            // Returning null tells callers there is nothing to list as unconnected; code reading
            // this must check for null before using the result.
            get
            {
                //There are no unconnected boards of this type
                return null;
            }
        }

        /// <summary>
        /// In order to keep the uniformity of the "Connected Products" display found on
        /// the configuration application, it is important that boards be added to 
        /// this pane in response to their connection, not in response to the application
        /// of IXNEBEX settings in the BTC.
        /// 
        /// This method will be called from the configuration application if the board
        /// is visible in the _compatible_pattern_generators list above
        /// </summary>
        /// <param name="eval_brd"></param>
        /// <param name="ParentControl"></param>
        /// <returns></returns>
        public IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl ParentControl)
        {
            // Only the IXNEBEX of the given reference is passed on, so its other fields have no effect
            // on the panel; a null eval_brd throws NullReferenceException here.
            return new GenericUserInterfaceEVALC(eval_brd.IXNEBEX, ParentControl);
        }
    }
}
