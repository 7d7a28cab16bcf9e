using System;
using System.Collections.Generic;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// This interface provides definition for any hardware piece of IXNEBEX hardware.
    /// Using the underlying implementation, this interface also defines a common
    /// control interface, whose properties and methods are available to the FPGA
    /// image that defines the IXNEBEX hardware's functionality.
    /// </summary>
    public interface IControllerDevice : IDisposable
    {
        /// <summary>
        /// A friendly name to display to the user, describing the hardware that this inteface represents.
        /// </summary>
        string FriendlyName { get; }

        /// <summary>
        /// An index into the overall IXNEBEX hardware instance.  This value is used to quickly identify a particular controller.
        /// Note: In some implementations, this index will get reassigned based on hardware reordering.
        /// </summary>
        int DeviceIndex { get; set; }

        /// <summary>
        /// Indication if an FPGA image has been loaded
        /// </summary>
        bool IsFpgaImageLoaded { get; }

        /// <summary>
        /// Hardware FW information for the IXNEBEX controller (Serial #, Version, etc.)
        /// </summary>
        IHardwareFirmware Firmware { get; }

        /// <summary>
        /// Gets the information related to a Eval board that is connected to the IXNEBEX
        /// Key is the mating connector position, i.e. SYNC_FMC is connetor marked J5 or JC5 on board
        /// </summary>
        Dictionary<string, EvalBoardInfo> EvalBoardInfos { get; }

        /// <summary>
        /// Returns whether or not the hardware is in the middle (0 to 10 seconds) of a
        /// hardware rest.  If no reset is pending, the false is returned.
        /// </summary>
        bool ResetPending { get; }

        /// <summary>
        /// The converter interface associated with this hardware
        /// </summary>
        IConverterInterface ConverterInterface { get; }


        /// <summary>
        /// Loads an FPGA image into the IXNEBEX controller
        /// </summary>
        /// <param name="fpgaImageFilePath">The fully qualified path to the Bitstream to load</param>
        /// <returns></returns>
        bool LoadFpgaImage(string fpgaImageFilePath);

        /// <summary>
        /// Reads a register value at the specific address
        /// </summary>
        /// <param name="address">Address of the register to read</param>
        /// <returns>The register value</returns>
        uint ReadRegister(uint address);

        /// <summary>
        /// Writes a value to the address specificed
        /// </summary>
        /// <param name="address">The address of the register to write</param>
        /// <param name="value">The 32bit value to write</param>
        void WriteRegister(uint address, uint value);

        /// <summary>
        /// Returns a User Control to change Device Controls
        /// </summary>
        /// <returns>UserControl for this IXNEBEX hardware device</returns>
        IndividualUnitControl UnitControl();

    }
}
