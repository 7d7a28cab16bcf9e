/*
 * Sets up this board variant for its FPGA image. ConfigureForImage accepts only image types whose
 * name contains "jesd204", ignoring case. It builds the register and memory windows, then the
 * JESD204 FMC and its clock, transmit, receive and core objects. It then publishes the paged
 * register and memory interfaces, the fan controller and the combined JESD204 object through
 * members inherited from Ads7SeriesDevice. Construction order matters: each object takes the ones
 * built before it.
 */
using System;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers;
using DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Jesd204;
using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Devices.Device_KCU105
{
    public class Ads7SeriesDeviceKcu105 : Ads7SeriesDevice
    {
        // ------------------------------------------------------------------
        // Construction and Initialization
        // ------------------------------------------------------------------
        #region Construction and Initialization

        public Ads7SeriesDeviceKcu105(string friendlyName, Ads7SeriesDriver ads7SeriesDriver, IAds7SeriesIoFactory ads7SeriesIoFactory, HardwareFirmware firmware)
            : base(friendlyName, ads7SeriesDriver, ads7SeriesIoFactory, firmware)
        {
        }

        public Ads7SeriesDeviceKcu105(string friendlyName, Ads7SeriesDriver ads7SeriesDriver, IAds7SeriesIoFactory ads7SeriesIoFactory, HardwareFirmware firmware, Ads7SeriesIndividualUnitControlFactory individualUnitControlFactory)
            : base(friendlyName, ads7SeriesDriver, ads7SeriesIoFactory, firmware, individualUnitControlFactory)
        {
        }

        #endregion



        // ------------------------------------------------------------------
        // Firmware Update
        // ------------------------------------------------------------------
        #region Firmware Update

        public override DateTime MinFirmwareDate
        {
            get { return Convert.ToDateTime("1/1/2001"); }
        }

        public override string FirmwareFileName
        {
            get { return "put-file-name-here"; }
        }

        #endregion



        // ------------------------------------------------------------------
        // Firmware Configuration
        // ------------------------------------------------------------------
        #region Firmware Configuration

        /// <summary>
        ///     Configure the Ads7SeriesDeviceKcu105 for the corresponding
        ///     image type.
        /// </summary>
        /// <param name="deviceType">
        ///     Identifier for what type of device this is.
        /// </param>
        /// <param name="imageType">
        ///     Identifier for what image resides in the FPGA on the device.
        /// </param>
        /// <seealso cref="Ads7SeriesDevice.ConfigureForImage(string, string)"/>
        public override void ConfigureForImage(string deviceType, string imageType)
        {
            // The test is a case-insensitive substring match, so any image name that contains
            // "jesd204" anywhere takes this branch.
            if (imageType.ToLowerInvariant().Contains("jesd204"))
            {
                Ads7SeriesJesd204Io jesd204Io;
                jesd204Io = new Ads7SeriesJesd204Io();
                // Each window is created by the I/O factory at its own base offset. All later
                // objects reach the hardware only through these windows.
                jesd204Io.BaseRegs = Ads7SeriesIoFactory.CreateRegIo(0x0000);
                jesd204Io.Ddr1Regs = Ads7SeriesIoFactory.CreateRegIo(0x0100);
                jesd204Io.Jesd2041Regs = Ads7SeriesIoFactory.CreateRegIo(0x0300);
                Ads7FpgaRegIo memReg = Ads7SeriesIoFactory.CreateRegIo(0x0400);
                // The memory interface is layered on the register window at 0x0400.
                jesd204Io.Memory1Io = Ads7SeriesIoFactory.CreateMemIo(memReg, 0);
                // Only one memory interface exists, so Memory2Io is the same object as Memory1Io,
                // and access through either one reaches the same memory.
                jesd204Io.Memory2Io = jesd204Io.Memory1Io;
                // The paged interface wraps the window at 0x0300. It is later published as
                // PagedRegIo1.
                jesd204Io.Jesd2041PagedRegs = new Ads7FpgaPagedRegIo(jesd204Io.Jesd2041Regs);

                // Two register writes, each followed by a read of the same register whose value is
                // discarded. Both happen before the FMC object is created.
                WriteRegister(0x3BC, 0x0010);
                ReadRegister(0x3BC);
                WriteRegister(0x3BD, 0x0010);
                ReadRegister(0x3BD);

                // The FMC has to exist first, because the clock, Tx and Rx objects below are built
                // from its Tx and Rx subsystem controllers.
                Ads7SeriesJesd204Fmc = new Ads7SeriesJesd204Fmc(0, jesd204Io);
                jesd204Clocks = new Ads7SeriesJesd204Clocks(Ads7SeriesJesd204Fmc.TxSubSystemController, Ads7SeriesJesd204Fmc.RxSubSystemController);
                jesd204Tx = new Ads7SeriesJesd204Tx(Ads7SeriesJesd204Fmc.TxSubSystemController);
                jesd204Rx = new Ads7SeriesJesd204Rx(Ads7SeriesJesd204Fmc.RxSubSystemController);
                // The core needs the device itself plus the Tx, Rx and clock objects, so it is
                // created after all of them.
                jesd204Core = new Ads7SeriesJesd204Core(this, jesd204Tx, jesd204Rx, jesd204Clocks);

                PagedRegIo1 = jesd204Io.Jesd2041PagedRegs;
                // There is no second paged interface, so any caller of PagedRegIo2 gets null for
                // this image.
                PagedRegIo2 = null;
                MemIo1 = MemIo2 = jesd204Io.Memory1Io;

                // The fan controller shares the base register window at offset 0x0000.
                fanController = new FanController(jesd204Io.BaseRegs);

                JESD204 = new Ads7SeriesJesd204(Ads7SeriesJesd204Fmc, jesd204Core);
            }
            else
            {
                // Any other image type leaves the JESD204 members unassigned and raises a plain
                // Exception that names the rejected type.
                throw new Exception("Unknown image type: " + imageType);
            }
        }
        #endregion
    }
}
