using System.Linq;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.EvalBoard.Generic
{
    /// <summary>
    /// This is the base evaluation board class for a generic IXNEBEX3.
    /// 
    /// What you will return is a single reference to the IXNEBEX3 and name what the UI will tell the user it is,
    /// and if you implement the UI, that tab will be the only one you see.
    /// </summary>
    public class GenericIXNEBEX3 : IEvalBoardInterface
    {
        IHardwareDevice ixnebex_device;
        /// The constructor is passed in the IHardwareDevice object representing the IXNEBEX3, and stores it in a class variable.
        public GenericIXNEBEX3(IHardwareDevice device)
        {
            // Kept as given; every board reference this class returns points at this device.
            this.ixnebex_device = device;
        }

        /// <summary>
        /// A human readable name for the class, which can be used anywhere you'd show a string to the user.
        /// </summary>
        public override string FriendlyName
        {
            get { return "Generic Evaluation Board Interface"; }
        }
        
        /// <summary>
        /// Returns the names of the pattern generators that this class works with.
        /// </summary>
        public override string[] CompatiblePatternGenerators
        {
            // A one-element array, so this interface is listed only for units named IXNEBEX3.
            get { return new string[] { "IXNEBEX3" }; }
        }

        /// <summary>
        /// Returns a single generic evaluation board reference for the attached IXNEBEX3.
        /// </summary>
        /// <param name="devicePaths"></param>
        public override DortaTor.IXNEBEX.Interfaces.EvalBoardRef[] GetAttachedEvalBoards(string[] devicePaths)
        {
            // Both overloads build the reference from the stored device, so the device paths
            // passed in never change the result; there is always exactly one board entry.
            return new EvalBoardRef[] { new EvalBoardRef(ixnebex_device, "", "Generic") };
        }

        /// <summary>
        /// Returns a single generic evaluation board reference for the attached IXNEBEX3.
        /// </summary>
        public override DortaTor.IXNEBEX.Interfaces.EvalBoardRef[] GetAttachedEvalBoards()
        {
            return new EvalBoardRef[] { new EvalBoardRef(ixnebex_device, "", "Generic") };
        }
        public override EvalBoardRef UnconnectedEvalBoard
        {
            // Null signals that this interface offers no unconnected board, so a caller must check
            // for null before using it.
            get { return null; }
        }


        /// <summary>
        /// Return a UI specific to this board, built from the generic user interface for the IXNEBEX3.
        /// </summary>
        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd, IXNEBEX.UI.IndividualUnitControl ParentControl)
        {
            // The panel is built from the IXNEBEX carried by the board reference passed in, not from
            // the device stored by the constructor.
            return new GenericUserInterfaceIXNEBEX3(eval_brd.IXNEBEX, ParentControl);
        }
    }


}
