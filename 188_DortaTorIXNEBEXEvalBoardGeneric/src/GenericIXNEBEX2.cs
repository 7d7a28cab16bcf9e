using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Hardware.IXNEBEX2;
using System.Windows.Forms;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.EvalBoard.Generic
{
    /// <summary>
    /// Nonspecific interface for IXNEBEX2 boards
    /// </summary>
    public class GenericIXNEBEX2 : IEvalBoardInterface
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
        public GenericIXNEBEX2(IHardwareDevice device)
        {
            // The device is kept as given, with no check for null; both GetAttachedEvalBoards
            // overloads return it unchanged.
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
        public override string FriendlyName
        {
            // This name is a constant and matches the IXNEBEX-IO class word for word, so the two
            // boards cannot be told apart by this property alone.
            get { return "Generic Evaluation Board Interface"; }
        }

        /// <summary>
        /// Returns a list of device types that this script uses
        /// </summary>
        /// <remarks>
        /// The string specifies the hardware API type (i.e "IXNEBEX2" or "DPGIO")
        /// </remarks>
        public override string[] CompatiblePatternGenerators
        {
            // Unlike the IXNEBEX-IO class, compatibility is declared by API name rather than by Type,
            // so this string must match the name the host uses for IXNEBEX2 hardware.
            get { return new string[] { "IXNEBEX2" }; }
        }

        /// <summary>
        /// Attempts to return a list of boards that this script can control
        /// from the _compatible_pattern_generators list
        /// </summary>
        public override EvalBoardRef[] GetAttachedEvalBoards(string[] devicePaths)
        {
            //Despite the name of this method, we don't need to do any hardware discovery
            //for this type of board, so simply return the listed device that
            //was supplied to us when the object was instantiated
            EvalBoardRef[] list = { new EvalBoardRef(ixnebex_device, "", "Generic") };
            // devicePaths is never read: the same single board is reported whatever paths are
            // passed, including null or an empty array.
            return list;
        }

        /// <summary>
        /// Overload without device paths; returns the device that was
        /// supplied when the object was instantiated
        /// </summary>
        /// <returns></returns>
        public override EvalBoardRef[] GetAttachedEvalBoards()
        {
            // Kept identical to the overload above so that both entry points report the same
            // single board; a change to one should be made to the other.
            EvalBoardRef[] list = { new EvalBoardRef(ixnebex_device, "", "Generic") };
            // A new array and a new EvalBoardRef are made on every call, so two calls do not
            // return the same instance.
            return list;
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
        public override EvalBoardRef UnconnectedEvalBoard
        {
            // Null here means this board type never shows up as unconnected; the host must treat
            // null as "none" rather than as an error.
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
        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IndividualUnitControl ParentControl)
        {
            // The IXNEBEX2 board uses GenericUserInterface, while the IXNEBEX-IO board uses
            // GenericUserInterfaceEVALC; only the IXNEBEX of eval_brd is passed on, and a null
            // eval_brd throws NullReferenceException.
            return new GenericUserInterface(eval_brd.IXNEBEX, ParentControl);
        }
    }
}
