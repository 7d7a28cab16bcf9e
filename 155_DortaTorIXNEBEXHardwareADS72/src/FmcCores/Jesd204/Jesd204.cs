using DortaTor.Csa;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using DortaTor.IXNEBEX.Interfaces;



namespace DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Jesd204
{
    /// <summary>
    /// Exposes the common interfaces between all ADS72 Jesd204 cores.
    /// </summary>
    public abstract class Jesd204CoreBase : IJESD204Core
    {
        /// <summary>
        /// Set only by the base constructor; the derived constructors read it to create register
        /// and memory I/O.
        /// </summary>
        protected Ads7SeriesDevice Controller { get; set; }

        /// <summary>
        /// Stays null until a derived constructor assigns it, so every member below that uses it
        /// fails if called before construction finishes.
        /// </summary>
        protected Ads7SeriesJesd204Fmc Ads7SeriesJesd204Fmc { get; set; }

        public Jesd204CoreBase(Ads7SeriesDevice controller)
        {
            Controller = controller;
        }

        /// <summary>
        /// Returns an initialized IJESD204CoreInterfaceTx object that allows the user to configure the core's transmit functionality.
        /// </summary>
        public IJESD204CoreInterfaceTx Tx { get; protected set; }

        /// <summary>
        /// Returns an initialized IJESD204CoreInterfaceRx object that allows the user to configure the core's receive functionality.
        /// </summary>
        public IJESD204CoreInterfaceRx Rx { get; protected set; }

        /// <summary>
        /// Returns an initialized IJESD204CoreInterfaceClocks object that allows the user to configure the core's reference clocks.
        /// </summary>
        public IJESD204CoreInterfaceClocks Clocks { get; protected set; }

        /// <summary>
        /// Detects if the core is receiving a clock.
        /// </summary>
        public bool DataClockDetected => Ads7SeriesJesd204Fmc.TxSubSystemController.LineRate > 0;

        /// <summary>
        /// Returns the received clock rate of the TX core.
        /// </summary>
        public double DataClockFrequency => Ads7SeriesJesd204Fmc.TxSubSystemController.LineRate;

        /// <summary>
        /// Sets or gets the start address in the underlying memory from which the vector plays.
        /// </summary>
        public ulong PlayStartAddress
        {
            get
            {
                // Returns 0 when the transmit subsystem is not an IDownloadController, instead of
                // throwing.
                return (Ads7SeriesJesd204Fmc.TxSubSystemController as IDownloadController)?.PlayStartAddress ?? 0uL;
            }
            set
            {
                // Silently ignored when the transmit subsystem is not an IDownloadController. The
                // cast keeps only the low 32 bits of the address.
                Ads7SeriesJesd204Fmc.TxSubSystemController.RunIfType((IDownloadController dc) => { dc.PlayStartAddress = (uint)value; });
            }
        }

        /// <summary>
        /// Sets the length of data to transfer to the DAC.
        /// </summary>
        public void SetPlayLength(ulong length)
        {
            // Silently ignored when the transmit subsystem is not an IDownloadController.
            Ads7SeriesJesd204Fmc.TxSubSystemController.RunIfType((IDownloadController dc) => dc.PlayLength = length);
        }

        /// <summary>
        /// Starts playing back from the loaded data vector.
        /// </summary>
        public void StartPlayback()
        {
            Ads7SeriesJesd204Fmc.TxSubSystemController.Enable = true;
        }

        /// <summary>
        /// Stops playing back data from the loaded data vector.
        /// </summary>
        public void StopPlayback()
        {
            Ads7SeriesJesd204Fmc.TxSubSystemController.Enable = false;
        }
    }

    /// <summary>
    /// Variant with a single DDR window and one JESD204 link; both memory channels are paged
    /// through the 0x400 register window rather than separate DDR windows.
    /// </summary>
    public class Ads8SeriesJesd204Core : Jesd204CoreBase
    {
        public Ads8SeriesJesd204Core(Ads7SeriesDevice controller) : base(controller)
        {
            var ioInterface = new Ads7SeriesJesd204Io
            {
                BaseRegs = Controller.Ads7SeriesIoFactory.CreateRegIo(0x000),
                Ddr1Regs = Controller.Ads7SeriesIoFactory.CreateRegIo(0x100),
                Jesd2041Regs = Controller.Ads7SeriesIoFactory.CreateRegIo(0x300)
            };
            var jesdPagedRegs = Controller.Ads7SeriesIoFactory.CreateRegIo(0x400);
            ioInterface.Memory1Io = Controller.Ads7SeriesIoFactory.CreateMemIo(jesdPagedRegs, 0);
            ioInterface.Memory2Io = Controller.Ads7SeriesIoFactory.CreateMemIo(jesdPagedRegs, 1);

            ioInterface.Jesd2041PagedRegs = new Ads7FpgaPagedRegIo(ioInterface.Jesd2041Regs);

            // These register writes run before the FMC object is built, so they take effect before
            // any subsystem controller touches the hardware. Each of the first two writes is
            // followed by a read whose result is discarded.
            Controller.WriteRegister(0x3BC, 0x010);
            Controller.ReadRegister(0x3BC);
            Controller.WriteRegister(0x3BD, 0x010);
            Controller.ReadRegister(0x3BD);
            Controller.WriteRegister(0x398, 0x001);

            // Tx, Rx and Clocks all wrap subsystem controllers from this object, so it has to
            // exist before they are created.
            Ads7SeriesJesd204Fmc = new Ads7SeriesJesd204Fmc(0, ioInterface);

            Clocks = new Ads7SeriesJesd204Clocks(Ads7SeriesJesd204Fmc.TxSubSystemController,
                Ads7SeriesJesd204Fmc.RxSubSystemController);
            Tx = new Ads7SeriesJesd204Tx(Ads7SeriesJesd204Fmc.TxSubSystemController);
            Rx = new Ads7SeriesJesd204Rx(Ads7SeriesJesd204Fmc.RxSubSystemController);
        }
    }

    /// <summary>
    /// Variant with two DDR memories and two JESD204 links, each memory channel on its own DDR
    /// register window.
    /// </summary>
    public class Ads7SeriesJesd204Core : Jesd204CoreBase
    {
        public Ads7SeriesJesd204Core(Ads7SeriesDevice controller) : base(controller)
        {
            var ioInterface = new Ads7SeriesJesd204Io
            {
                BaseRegs = Controller.Ads7SeriesIoFactory.CreateRegIo(0x000),
                Ddr1Regs = Controller.Ads7SeriesIoFactory.CreateRegIo(0x100),
                Ddr2Regs = Controller.Ads7SeriesIoFactory.CreateRegIo(0x200),
                Jesd2041Regs = Controller.Ads7SeriesIoFactory.CreateRegIo(0x300),
                Jesd2042Regs = Controller.Ads7SeriesIoFactory.CreateRegIo(0x400)
            };
            ioInterface.Memory1Io = Controller.Ads7SeriesIoFactory.CreateMemIo(ioInterface.Ddr1Regs, 0);
            ioInterface.Memory2Io = Controller.Ads7SeriesIoFactory.CreateMemIo(ioInterface.Ddr2Regs, 1);

            ioInterface.Jesd2041PagedRegs = new Ads7FpgaPagedRegIo(ioInterface.Jesd2041Regs);
            ioInterface.Jesd2042PagedRegs = new Ads7FpgaPagedRegIo(ioInterface.Jesd2042Regs);

            Ads7SeriesJesd204Fmc = new Ads7SeriesJesd204Fmc(0, ioInterface);

            Clocks = new Ads7SeriesJesd204Clocks(Ads7SeriesJesd204Fmc.TxSubSystemController,
                Ads7SeriesJesd204Fmc.RxSubSystemController);
            Tx = new Ads7SeriesJesd204Tx(Ads7SeriesJesd204Fmc.TxSubSystemController);
            Rx = new Ads7SeriesJesd204Rx(Ads7SeriesJesd204Fmc.RxSubSystemController);
        }
    }
}
