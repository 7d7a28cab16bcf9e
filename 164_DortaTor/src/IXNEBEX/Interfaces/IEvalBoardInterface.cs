using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// This interface provides functionality for EvalBoard Eval software products
    /// 
    /// An EvalBoardInterface represents mother board (attached at ZCU102 FMC) that is passed along to
    /// the specific evaluation board that attaches at that connector
    /// </summary>
    public interface IEvalBoardInterface
    {
        /// <summary>
        /// A friendly name to display to the user, the name of the EvalBoard
        /// </summary>
        string FriendlyName { get; }

        /// <summary>
        /// Names of the pattern generators this evaluation board can be used with.
        /// </summary>
        string[] CompatiblePatternGenerators { get; }
        
        /// <summary>
        /// Returns the Eval board with 0 or null for product and with an empty guid
        /// </summary>
        EvalBoardRef UnconnectedEvalBoard { get; }

        /// <summary>
        /// Returns a list of Eval boards connected to the IXNEBEX
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        EvalBoardRef[] GetAttachedEvalBoards(string[] paths);

        /// <summary>
        /// Returns a Eval board Specific User control for the Individual board
        /// </summary>
        /// <param name="evalBoard">EvalBoardRef of the board</param>
        /// <param name="parentControl">The User Interface that is hosting this user control</param>
        /// <returns>EvalBoardDeviceControl validly formed</returns>
        EvalBoardDeviceUserControl GenerateUI(EvalBoardRef evalBoard, IndividualUnitControl parentControl);
    }
}
