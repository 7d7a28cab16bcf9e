/*
 * Tells the controller software which AD9162-family evaluation boards are attached and builds a
 * user interface for one of them. GetAttachedEvalBoards keeps only the device paths that begin
 * with this controller's own prefix, then picks a resource name from the rest of the path.
 * GenerateUI takes one of those references, creates a board device through a factory and wraps it
 * in a UserInterface.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;


namespace DortaTor.IXNEBEX.EvalBoard.AD9162
{
    public class EvalBoardInterface : IEvalBoardInterface
    {
        /// <summary>
        /// Shared by every EvalBoardRef this class creates and used to build the path prefix.
        /// </summary>
        IControllerDevice ixnebexDevice;
            
        public EvalBoardInterface(IControllerDevice device)
        {
            ixnebexDevice = device;
        }
        public string FriendlyName
        {
            get { return "AD9162"; }
        }

        public string[] CompatiblePatternGenerators
        {
            get { return new string[] { "ADS7-V1", "ADS7-V2", "ADS8-V1" }; }
        }

        public DortaTor.IXNEBEX.Interfaces.EvalBoardRef UnconnectedEvalBoard
        {
            get
            {
                // A new reference is built on each read, with an empty device path, so it points
                // to no attached board.
                return new DortaTor.IXNEBEX.Interfaces.EvalBoardRef(ixnebexDevice, string.Empty, "*AD9162");
            }
        }

        public EvalBoardRef[] GetAttachedEvalBoards(string[] devicePaths)
        {
            // For example, a friendly name of "ADS7-V2" and index 0 give "ADS7-V2\Unit0\", which
            // the next line turns to upper case.
            string pgPath = ixnebexDevice.FriendlyName + "\\" + "Unit" + ixnebexDevice.DeviceIndex.ToString() + "\\";
            pgPath = pgPath.ToUpperInvariant();

            foreach (string devicePath in devicePaths)
            {
                if (devicePath.StartsWithOrdinal(pgPath, true))
                {   // Yes, this part of the device path belongs to me.
                                        
                    // Strip off the PG part of the device path, leaving the eval board part.
                    string evalBoardPath = devicePath.Substring(pgPath.Length);

                    // Eval board paths are where the specific devices hide. From here, we check against all the known identifiers
                    // for AD9162
                    if (evalBoardPath.Contains("BARIUM", true) || evalBoardPath.Contains("AD9162", true))
                        return new EvalBoardRef[] { new EvalBoardRef(ixnebexDevice, devicePath, "AD9162") };
                    // Order matters: the first identifier found wins, and the method returns at
                    // once with one board. A path that has the prefix but none of these
                    // identifiers falls through to the next path.
                    if (evalBoardPath.Contains("AD9161", true))
                        return new EvalBoardRef[] { new EvalBoardRef(ixnebexDevice, devicePath, "AD9161") };
                    if (evalBoardPath.Contains("AD9163", true))
                        return new EvalBoardRef[] { new EvalBoardRef(ixnebexDevice, devicePath, "AD9163") };
                    if (evalBoardPath.Contains("AD9164", true))
                        return new EvalBoardRef[] { new EvalBoardRef(ixnebexDevice, devicePath, "AD9164") };
                    if (evalBoardPath.Contains("AD9166", true))
                        return new EvalBoardRef[] { new EvalBoardRef(ixnebexDevice, devicePath, "AD9166") };
                    if (evalBoardPath.Contains("DRFV1", true))
                        return new EvalBoardRef[] { new EvalBoardRef(ixnebexDevice, devicePath, "DRFv1") };
                    if (evalBoardPath.Contains("DRFV3", true) || evalBoardPath.Contains("DRF3", true))
                        return new EvalBoardRef[] { new EvalBoardRef(ixnebexDevice, devicePath, "DRFv3") };
                    if (evalBoardPath.Contains("ADEXR", true))
                        return new EvalBoardRef[] { new EvalBoardRef(ixnebexDevice, devicePath, "ADEXR") };
                }
            }

            // Empty when no path matches, and also when devicePaths is empty.
            return new EvalBoardRef[] { }; 
        }

        public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef evalBoard, IndividualUnitControl parentControl)
        {
            // Each call asks the factory for a new device.
            EvalBoardDevice ebDevice = EvalBoardDeviceFactory.GetInstance().CreateEvalBoardDevice(evalBoard);

            // The controller comes from the reference, not from the field.
            return new UserInterface(evalBoard.IXNEBEX, parentControl, evalBoard.ResourceName, ebDevice);
        }


    }
}
