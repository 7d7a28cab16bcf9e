/*
 * Wraps FPGA register access for the JESD204 side of an FMC card and builds the controller objects
 * that drive it. Ads7FpgaPagedRegIo reaches paged registers: it saves the page-select register,
 * switches it to the wanted page, does one access, then writes the saved page back, all while
 * holding a lock. Ads7SeriesJesd204Fmc takes the register and memory accessors from an
 * Ads7SeriesJesd204Io and hands them to PLL, SerDes, parameter, mode and signal-location
 * controllers, then applies FMC-specific defaults. The PLL, lane, link and mode base classes map
 * bits of single byte registers to properties through read-modify-write.
 */
namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    using System;

    /// <summary>
    /// Each call runs the same sequence on the shared Ads7FpgaRegIo: take both locks, read the
    /// page-select register, write a page number, access the target register, then write the saved
    /// upper nibble back.
    /// </summary>
    public class Ads7FpgaPagedRegIo
    {
        // Members
        private Ads7FpgaRegIo jesdRegIo;
        /// <summary>
        /// Address of the page-select register. Only its upper four bits are kept across a call;
        /// the low bits choose the page.
        /// </summary>
        private uint pageSelectReg;
        /// <summary>
        /// Serializes callers that share this instance, so one call's page switch and restore are
        /// not interleaved with another's.
        /// </summary>
        private object lockObj = new object();

        // Constructors
        public Ads7FpgaPagedRegIo(Ads7FpgaRegIo jesdRegIo, uint pageSelectReg)
        {
            this.jesdRegIo = jesdRegIo;
            this.pageSelectReg = pageSelectReg;
        }
        /// <summary>
        /// Uses the JESD204 TX_PAGE register as the page selector when no address is given.
        /// </summary>
        public Ads7FpgaPagedRegIo(Ads7FpgaRegIo jesdRegIo)
        {
            this.jesdRegIo = jesdRegIo;
            this.pageSelectReg = FPGARegisterMap.FMC_JESD204.TX_PAGE.Address;
        }
        public uint PageSelectReg
        {
            get
            {
                return pageSelectReg;
            }
        }
        //Methods

        public byte ReadRegister(uint reg)
        {
            byte result;
            try
            {
                lock (lockObj)
                {
                    jesdRegIo.Lock();
                    // Masking with 0xF0 keeps the upper nibble and clears the page bits. The
                    // restore step writes this masked value, so the low four bits are left at zero
                    // after every call.
                    byte pageReg = (byte)(jesdRegIo.ReadRegister(pageSelectReg) & 0xF0);
                    ValidatePageRequest(pageReg);

                    // Example: if the page register reads 0x25, pageReg is 0x20 and pageAddr is
                    // 0x21, so the access goes to page bit 0, the same page framer 0 uses in the
                    // framer overloads.
                    byte pageAddr = (byte)(pageReg & 0xF0 | 0x01); // choose first page for indirect read
                    jesdRegIo.WriteRegister(pageSelectReg, pageAddr);
                    byte val = jesdRegIo.ReadRegister(reg);
                    // Writes the page register back before the lock is released, so the next plain
                    // access starts from the saved upper nibble and not from the page chosen here.
                    jesdRegIo.WriteRegister(pageSelectReg, pageReg);
                    result = val;
                }
            }
            finally
            {
                jesdRegIo.UnLock();
            }
            return result;
        }
        public void WriteRegister(uint reg, byte value)
        {
            try
            {
                lock(lockObj)
                {
                    jesdRegIo.Lock();
                    byte pageReg = (byte)(jesdRegIo.ReadRegister(pageSelectReg) & 0xF0);
                    ValidatePageRequest(pageReg);
                    // Same page switch as the read: keep the upper nibble, set bit 0, write the
                    // value, then restore the upper nibble.
                    byte pageAddr = (byte)(pageReg & 0xF0 | 0x01); // choose first page for indirect write
                    jesdRegIo.WriteRegister(pageSelectReg, pageAddr);
                    jesdRegIo.WriteRegister(reg, value);
                    jesdRegIo.WriteRegister(pageSelectReg, pageReg);
                }
            }
            finally
            {
                jesdRegIo.UnLock();
            }
        }
        /// <summary>
        /// access to non common / shadow regs. framerNum=0|1
        /// </summary>
        /// <param name="framerNum"></param>
        /// <param name="reg"></param>
        /// <returns></returns>
        public byte ReadRegister(int framerNum, uint reg)
        {
            byte result;
            try
            {
                lock (lockObj)
                {
                    jesdRegIo.Lock();
                    byte pageReg = (byte)(jesdRegIo.ReadRegister(pageSelectReg) & 0xF0);
                    ValidatePageRequest(pageReg);

                    // framerNum -1 sets bits 0 and 1 to address both framers at once; 0 sets bit 0
                    // and 1 sets bit 1. Example: pageReg 0x20 with framerNum 1 gives 0x22. No
                    // other value is range-checked; the shifted bit is ORed in as is.
                    var framerReg = (framerNum == -1) ? (byte)(pageReg | 3) : (byte)(pageReg | (1 << framerNum));
                    jesdRegIo.WriteRegister(pageSelectReg, framerReg);
                    byte val = jesdRegIo.ReadRegister(reg);
                    jesdRegIo.WriteRegister(pageSelectReg, pageReg);

                    result = val;
                }
            }
            finally
            {
                jesdRegIo.UnLock();
            }
            return result;
        }
        public void WriteRegister(int framerNum, uint reg, byte value)
        {
            try
            {
                lock(lockObj)
                {
                    jesdRegIo.Lock();
                    byte pageReg = (byte)(jesdRegIo.ReadRegister(pageSelectReg) & 0xF0);
                    ValidatePageRequest(pageReg);

                    // Page selection follows the same rule as the framer read: -1 sets both low
                    // bits, any other number sets bit framerNum.
                    var framerReg = (framerNum == -1) ? (byte)(pageReg | 3) : (byte)(pageReg | (1 << framerNum));
                    jesdRegIo.WriteRegister(pageSelectReg, framerReg);
                    jesdRegIo.WriteRegister(reg, value);
                    jesdRegIo.WriteRegister(pageSelectReg, pageReg);
                }
            }
            finally
            {
                jesdRegIo.UnLock();
            }
        }
        private bool ValidatePageRequest(byte txPageReg)
        {
            if ((txPageReg & 0xF0) == 0 || (txPageReg & 0xC0) != 0) 
                return false;
            return true;
           
        }
    }

    /// <summary>
    /// Holds the controllers for one FMC slot. FmcNum decides which JESD204 register set is used
    /// and how the two DDR memories are split between the TX and RX paths.
    /// </summary>
    public class Ads7SeriesJesd204Fmc
    {
        // Members
        private Ads7SeriesJesd204Io ads7SeriesIo;

        private Ads7FpgaRegIo jesd204Regs;
        private Ads7FpgaPagedRegIo jesd204PagedRegs;

        private IAds7FpgaMemIo memIoDdr1;
        private IAds7FpgaMemIo memIoDdr2;

        private TxSignalLocationMapController txSignalLocationMapController;
        private RxSignalLocationMapController rxSignalLocationMapController;
        private QPllController qpll;
        private CPllController cpll;

        private TxSerDesController txSerDes;
        private RxSerDesController rxSerDes;

        private TxJesd204ParamsController txJesd204ParamsController;
        private RxJesd204ParamsController rxJesd204ParamsController;
        private IJesd204LinkValidator linkValidator;

        private TxJesd204ModeController txJesd204ModeController;
        private RxJesd204ModeController rxJesd204ModeController;

        // Constructor
        public Ads7SeriesJesd204Fmc(int fmcNum, Ads7SeriesJesd204Io ads7SeriesIo)
        {
            FmcNum = fmcNum;
            this.ads7SeriesIo = ads7SeriesIo;
            CreatedEntities();
        }
        /// <summary>
        /// Order matters here: the PLL controllers and PllSubSystemController must exist before the
        /// TX and RX subsystem controllers that receive them, and Reset runs last because it writes
        /// through those subsystem controllers.
        /// </summary>
        private void CreatedEntities()
        {
            // FmcNum 0 selects the first JESD204 register set. Every other value selects the
            // second, so any nonzero number acts as the second FMC.
            jesd204Regs = (FmcNum == 0) ? ads7SeriesIo.Jesd2041Regs : ads7SeriesIo.Jesd2042Regs;
            jesd204PagedRegs = (FmcNum == 0) ? ads7SeriesIo.Jesd2041PagedRegs : ads7SeriesIo.Jesd2042PagedRegs;
            // Both memory accessors go to both subsystems on either FMC. DdrSelect in Reset picks
            // which one each direction uses.
            memIoDdr1 = ads7SeriesIo.Memory1Io;
            memIoDdr2 = ads7SeriesIo.Memory2Io;

            // locations
            txSignalLocationMapController = new TxSignalLocationMapController(jesd204Regs);
            rxSignalLocationMapController = new RxSignalLocationMapController(jesd204Regs);

            // sub systems
            qpll = PllControllerFactory.CreateQpllController(ads7SeriesIo.BaseRegs, jesd204Regs);
            cpll = PllControllerFactory.CreateCpllController(ads7SeriesIo.BaseRegs, jesd204Regs);

            PllSubSystemController = new PllSubSystemController(jesd204Regs, qpll, cpll);

            txSerDes = new TxSerDesController(jesd204Regs);
            rxSerDes = new RxSerDesController(jesd204Regs);

            txJesd204ParamsController = new TxJesd204ParamsController(jesd204Regs);
            rxJesd204ParamsController = new RxJesd204ParamsController(jesd204Regs);

            linkValidator = new Jesd204LinkValidator();

            txJesd204ModeController = new TxJesd204ModeController(jesd204Regs);
            rxJesd204ModeController = new RxJesd204ModeController(jesd204Regs);

            TxSubSystemController = new TxSubSystemController(
                jesd204Regs,
                memIoDdr1,
                memIoDdr2,
                PllSubSystemController,
                txSerDes,
                txJesd204ParamsController,
                linkValidator,
                txSignalLocationMapController,
                txJesd204ModeController
            );

            RxSubSystemController = new RxSubSystemController(
                jesd204Regs,
                memIoDdr1,
                memIoDdr2,
                PllSubSystemController,
                rxSerDes,
                rxJesd204ParamsController,
                linkValidator,
                rxSignalLocationMapController,
                rxJesd204ModeController
            );

            // Applies the defaults at once, so a new instance starts at subclass 1 with SYSREF
            // sourcing enabled and its DDR split set.
            Reset();
        }
        // fmc level methods
        public void Reset()
        {
            // Signal-location maps return to their defaults before the mode and DDR settings below
            // are applied.
            txSignalLocationMapController.Reset();
            rxSignalLocationMapController.Reset();

            // Only the TX mode controller gets these defaults. The RX mode controller is not
            // touched here.
            txJesd204ModeController.Subclass = eSubclass.Subclass1;
            txJesd204ModeController.EnableSysRefSourcing = true;

            // The DDR split is crossed between the FMCs: FMC 0 sends TX to 0 and RX to 1; the
            // other FMC sends TX to 1 and RX to 0.
            TxSubSystemController.DdrSelect = (FmcNum == 0) ? 0 : 1;
            RxSubSystemController.DdrSelect = (FmcNum == 0) ? 1 : 0;
        }
        // Properties

        // sub controllers
        public IPllSubSystemController PllSubSystemController { get; private set; }
        public ITxSubSystemController TxSubSystemController { get; private set; }
        public IRxSubSystemController RxSubSystemController { get; private set; }

        /// <summary>
        /// Forwards to the TX mode controller, so this value reflects the TX-side register only.
        /// </summary>
        public bool EnableSysRefSourcing
        {
            get
            {
                return txJesd204ModeController.EnableSysRefSourcing;
            }
            set
            {
                txJesd204ModeController.EnableSysRefSourcing = value;
            }
        }
        public bool EnableSyncSourcing
        {
            get
            {
                return txJesd204ModeController.EnableSyncSourcing;
            }
            set
            {
                txJesd204ModeController.EnableSyncSourcing = value;
            }
        }
        /// <summary>
        /// Forwards straight to the TX subsystem. There is no RX counterpart on this class.
        /// </summary>
        public PRBSMode PRBSMode
        {
            get
            {
                return TxSubSystemController.PRBSMode;
            }
            set
            {
                TxSubSystemController.PRBSMode = value;
            }
        }
        /// <summary>
        /// 0=FMC1, 1=FMC2
        /// </summary>
        public int FmcNum
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Bag of accessors filled in by the caller. Ads7SeriesJesd204Fmc copies the references during
    /// construction, so values set afterward do not reach an existing Fmc.
    /// </summary>
    public class Ads7SeriesJesd204Io
    {
        // Constructors
        public Ads7SeriesJesd204Io()
        {
        }

        // Properties
        public Ads7FpgaRegIo BaseRegs
        {
            get;
            set;
        }
        public Ads7FpgaRegIo Ddr1Regs
        {
            get;
            set;
        }
        public Ads7FpgaRegIo Ddr2Regs
        {
            get;
            set;
        }
        public Ads7FpgaRegIo Jesd2041Regs
        {
            get;
            set;
        }
        public Ads7FpgaRegIo Jesd2042Regs
        {
            get;
            set;
        }

        public Ads7FpgaPagedRegIo Jesd2041PagedRegs
        {
            get;
            set;
        }
        public Ads7FpgaPagedRegIo Jesd2042PagedRegs
        {
            get;
            set;
        }
        public IAds7FpgaMemIo Memory1Io
        {
            get;
            set;
        }
        public IAds7FpgaMemIo Memory2Io
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Base for PLL control-status access. Subclasses assign regIo, the register addresses and
    /// every bit mask; the base constructor sets none of them, so each property works only after
    /// the subclass constructor has run.
    /// </summary>
    public abstract class PllController
    {
        public enum RefClk
        {
            RefClk0 = 0,
            RefClk1 = 1
        }
        
        // Members
        protected Ads7FpgaRegIo regIo;
        /// <summary>
        /// CsrAddress holds one byte whose bits are selected by the masks below. CntrAddress is
        /// read as 32 bits by GetInputFreq.
        /// </summary>
        protected UInt32 CsrAddress;
        protected int RESET;
        protected int LOCK_HI_STKY;
        protected int LOCK_LO_STKY;
        protected int LOCK;
        protected int REFLOST_HI_STKY;
        protected int REFLOST_LO_STKY;
        protected int REFLOST;
        protected int REF1;

        protected UInt32 CntrAddress;

        // Constructor
        protected PllController() 
        { 
        }

        public abstract bool IsSelectedTx
        {
            get;
        }
        public abstract bool IsSelectedRx
        {
            get;
        }

        // Methods
        public void Reset()
        {
            // Read-modify-write that sets only the RESET bit and keeps the other bits. Example
            // with CPLL masks: CSR 0x11 becomes 0x91. The bit is not cleared again here.
            int reg = regIo.ReadRegister(CsrAddress);
            reg |= RESET;
            regIo.WriteRegister(CsrAddress, (byte)reg);
        }
        public void SetRefClk(RefClk refClk)
        {
            int reg = regIo.ReadRegister(CsrAddress);
            // RefClk0 clears the REF1 bit and RefClk1 sets it. GetRefClk reads the same bit back.
            reg = (refClk == RefClk.RefClk0) ? reg & ~REF1 : reg | REF1;
            regIo.WriteRegister(CsrAddress, (byte)reg);
         }
        public RefClk GetRefClk()
        {
            int reg = regIo.ReadRegister(CsrAddress);
            return ((reg & REF1) == 0) ? RefClk.RefClk0 : RefClk.RefClk1;
        }

        public double GetInputFreq()
        {
            double inputFreq;

            // An all-ones counter reading yields 0. Any other value is multiplied by 10; for
            // example a count of 12,500,000 gives 125,000,000.
            UInt32 fCntr = regIo.ReadRegister32(CntrAddress);
            if (fCntr != UInt32.MaxValue)
                inputFreq = (double)fCntr * 10;
            else
                inputFreq = 0;

            return inputFreq;
        }
        // Properties
        public double MaxInputFreq
        {
            get;
            protected set;
        }
        public bool SuppportsDrpRegsiters
        {
            get;
            protected set;
        }

        public bool IsLocked
        {
            get
            {
                return ((regIo.ReadRegister(CsrAddress) & LOCK) != 0);
            }
        }
        public bool IsLockedHiSticky
        {
            get
            {
                return ((regIo.ReadRegister(CsrAddress) & LOCK_HI_STKY) != 0);
            }
        }
        public bool IsLockedLoSticky
        {
            get
            {
                return ((regIo.ReadRegister(CsrAddress) & LOCK_LO_STKY) != 0);
            }
        }
        public bool IsRefLost
        {
            get
            {
                return ((regIo.ReadRegister(CsrAddress) & REFLOST) != 0);
            }
        }
        public bool IsRefLostHiSticky
        {
            get
            {
                return ((regIo.ReadRegister(CsrAddress) & REFLOST_HI_STKY) != 0);
            }
        }
        public bool IsRefLostLoSticky
        {
            get
            {
                return ((regIo.ReadRegister(CsrAddress) & REFLOST_LO_STKY) != 0);
            }
        }

        public PllControlStatusSnapshot GetStatusSnapshot()
        {
            PllControlStatusSnapshot snap = new PllControlStatusSnapshot();

            // One register read feeds every field, so the flags in the snapshot come from the same
            // moment, unlike the separate properties that each read again.
            byte val = regIo.ReadRegister(CsrAddress);

            snap.IsLock = ((val & LOCK) != 0);
            snap.IsLockHiStky = ((val & LOCK_HI_STKY) != 0);
            snap.IsLockLoStky = ((val & LOCK_LO_STKY) != 0);
            snap.IsRefLostHiStky = ((val & REFLOST_HI_STKY) != 0);
            snap.IsRefLostLoStky = ((val & REFLOST_LO_STKY) != 0);
            // RefSource holds the masked bit value, not a 0/1 flag: it is 0 or the REF1 mask,
            // which is 1 for the CPLL.
            snap.RefSource = (byte)(val & REF1);

            return snap;
        }

        public string Name { get; protected set; }
    }

    /// <summary>
    /// CPLL variant: CSR_2 holds the control/status bits, from RESET at 0x80 down to REF1 at 0x01,
    /// and CPLL_CNTR3 holds the frequency counter.
    /// </summary>
    public class CPllController : PllController
    {
        // Constructors
        public CPllController(Ads7FpgaRegIo regIo, double maxInputFreq, bool supportsDrpRegisters)
        {
            this.regIo = regIo;

            Name = "CPllController";
            MaxInputFreq = maxInputFreq;
            SuppportsDrpRegsiters = supportsDrpRegisters;

            CsrAddress = FPGARegisterMap.FMC_JESD204.CSR_2.Address;

            RESET = 0x80;
            LOCK_HI_STKY = 0x40;
            LOCK_LO_STKY = 0x20;
            LOCK = 0x10;
            REFLOST_HI_STKY = 0x8;
            REFLOST_LO_STKY = 0x4;
            REFLOST = 0x2;
            REF1 = 0x1;

            CntrAddress = FPGARegisterMap.FMC_JESD204.CPLL_CNTR3.Address;
        }
        
        // Methods
        public void DRPConfig(double refClkFreq)
        {
            // Does nothing when the instance was built without DRP support.
            if (!SuppportsDrpRegsiters)
                return;
            
            DRPRegisterIo drp = new DRPRegisterIo(regIo);

            // Writes one of two fixed value sets to the same eight DRP registers on every
            // transceiver. A frequency equal to MaxInputFreq takes the second set.
            if (refClkFreq > MaxInputFreq)
            {
                drp.SetAllTransceiversDRPregister(17, 27440);
                drp.SetAllTransceiversDRPregister(93, 31744);
                drp.SetAllTransceiversDRPregister(97, 8);
                drp.SetAllTransceiversDRPregister(101, 4);
                drp.SetAllTransceiversDRPregister(106, 12);
                drp.SetAllTransceiversDRPregister(153, 28800);
                drp.SetAllTransceiversDRPregister(154, 30);
                drp.SetAllTransceiversDRPregister(168, 26);
            }
            else
            {
                drp.SetAllTransceiversDRPregister(17, 26928);
                drp.SetAllTransceiversDRPregister(93, 1024);
                drp.SetAllTransceiversDRPregister(97, 49160);
                drp.SetAllTransceiversDRPregister(101, 1);
                drp.SetAllTransceiversDRPregister(106, 4);
                drp.SetAllTransceiversDRPregister(153, 33920);
                drp.SetAllTransceiversDRPregister(154, 1);
                drp.SetAllTransceiversDRPregister(168, 24);
            }

        }
        public override bool IsSelectedTx
        {
            get
            {
                // Bit 0x10 of CSR_3 clear means this PLL is selected for TX. The RX check uses bit
                // 0x01 of the same register.
                byte reg = regIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_3.Address);
                return ((reg & 0x10) == 0);
            }
        }
        public override bool IsSelectedRx
        {
            get
            {
                byte reg = regIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_3.Address);
                return ((reg & 0x01) == 0);
            }
        }
    }

    /// <summary>
    /// Maps a logical lane to a physical lane through a mux register and keeps per-lane polarity in
    /// a shared bit register. Subclasses assign muxRegister, polarityRegister and direction.
    /// </summary>
    public abstract class Jesd204LaneController : IJesd204LaneController
    {
        // Members
        protected Ads7FpgaRegIo jesdRegIo;
        protected uint muxRegister;
        protected uint polarityRegister;
        protected string direction;

        // Constructors
        protected Jesd204LaneController(Ads7FpgaRegIo regIo, uint logicalLaneNum)
        {
            this.jesdRegIo = regIo;
            this.LogicalLaneNum = logicalLaneNum;
        }

        // Methods
        public void Reset()
        {
            // Restores the identity mapping and normal polarity. That is two register writes, the
            // second a read-modify-write of the shared polarity register.
            this.PhysicalLaneNum = this.LogicalLaneNum;
            this.IsInverted = false;
        }

        // Properties
        public uint LogicalLaneNum
        {
            get;
            private set;
        }
        public uint PhysicalLaneNum
        {
            get
            {
                // The mux register holds the physical lane number directly. The setter truncates
                // the value to a byte.
                return jesdRegIo.ReadRegister(muxRegister);
            }
            set
            {
                jesdRegIo.WriteRegister(muxRegister, (byte)value);
            }
        }
        public bool IsInverted
        {
            get
            {
                byte reg = jesdRegIo.ReadRegister(polarityRegister);
                // Each logical lane owns bit LogicalLaneNum of the polarity register. Only lanes 0
                // to 7 have a bit inside the byte.
                return ((reg & (0x01 << (byte)LogicalLaneNum)) != 0);
            }
            set
            {
                // Read-modify-write changes only this lane's bit. Example: lane 2 with the
                // register at 0x01, inverting writes 0x05.
                byte reg = jesdRegIo.ReadRegister(polarityRegister);
                if (value)
                    reg |= (byte)(0x01 << (byte)LogicalLaneNum);
                else
                    reg &= (byte)~(0x01 << (byte)LogicalLaneNum);
                jesdRegIo.WriteRegister(polarityRegister, reg);
            }
        }
        public string Direction
        {
            get
            {
                return direction;
            }
        }
    }

    public abstract class Jesd204LinkContoller : IJesd204LinkController
    {
        // Members
        protected Ads7FpgaRegIo regIo;
        protected Ads7FpgaPagedRegIo pagedRegIo;
        /// <summary>
        /// Starts as an empty list, so GetActiveLanes never returns null until SetActiveLanes is
        /// given null.
        /// </summary>
        private System.Collections.Generic.List<IJesd204LaneController> lanes;

        // Constructors
        protected Jesd204LinkContoller(Ads7FpgaRegIo regIo, Ads7FpgaPagedRegIo pagedRegIo, int linkNumber)
        {
            this.regIo = regIo;
            this.pagedRegIo = pagedRegIo;
            this.LinkNumber = linkNumber;
            lanes = new System.Collections.Generic.List<IJesd204LaneController>();
        }

        // Methods
        public void Reset()
        {
        }
        public void SetActiveLanes(System.Collections.Generic.List<IJesd204LaneController> lanes)
        {
            // Stores the caller's list reference. Later changes to that list by the caller show
            // through GetActiveLanes.
            this.lanes = lanes;
            return;
        }
        public System.Collections.Generic.List<IJesd204LaneController> GetActiveLanes()
        {
            return lanes;
        }

        // Properties
        public int LinkNumber
        {
            get;
            private set;
        }

        // Properties
        public abstract SyncState SyncState
        {
            get;
        }
        public abstract bool IsEnabled
        {
            get;
        }
    }

    /// <summary>
    /// Checks the link count and lane count together. msg stays empty when the check passes.
    /// </summary>
    public class Jesd204LinkValidator : IJesd204LinkValidator
    {
        public bool IsValid(int numLinks, IJesd204Params jesd204Params, out string msg)
        {
            msg = "";

            // Only 1 or 2 links pass. Zero, negative values and values above 2 fail before L is
            // examined.
            if (numLinks <= 0 || numLinks > 2)
            {
                msg = "Number of links can only be 1 or 2.";
                return false;
            }
            // Uses integer division: one link allows L from 1 to 8, two links allow L from 1 to 4.
            // L is a byte, so the lower check only rejects 0.
            if ( jesd204Params.L <= 0 || jesd204Params.L > (8 / numLinks))
            {
                msg = "Invalid jesd204 param 'L' for. (L cannot be greater than 8/numLinks)";
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Exposes JESD204 mode bits through the paged accessor, so every read and write goes to page
    /// bit 0 and the page register is restored afterward. REG_MODE holds the subclass and the flag
    /// bits; CSR_6 holds the sourcing enables.
    /// </summary>
    public abstract class Jesd204ModeController : IJesd204ModeController
    {
        // Members
        protected string direction;
        private Ads7FpgaRegIo jesdRegIo;

        public Jesd204ModeController(Ads7FpgaRegIo jesdRegIo, Ads7FpgaPagedRegIo jesdPagedRegIo)
        {
            this.jesdRegIo = jesdRegIo;
            this.jesdPagedRegIo = jesdPagedRegIo;
        }
        public eSubclass Subclass
        {
            get
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                // Subclass lives in bits 4 and 5 of REG_MODE. Example: 0x1C gives (0x10 >> 4) = 1,
                // Subclass1.
                var val = (byte)((reg & 0x30) >> 4);
                switch (val)
                {
                    case 0: return eSubclass.Subclass0;
                    case 1: return eSubclass.Subclass1;
                    case 2: return eSubclass.Subclass2;
                    // The field value 3 has no subclass and throws.
                    default: throw new System.ArgumentOutOfRangeException("Unknown subclass: " + val.ToString());
                }
            }
            set
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                // Clearing both subclass bits first lets each case set just its own bit. Example:
                // 0x3C with Subclass1 becomes 0x0C, then 0x1C.
                reg &= unchecked((byte)(~0x30));
                switch (value)
                {
                    case eSubclass.Subclass0: reg &= unchecked((byte)~0x30); break;
                    case eSubclass.Subclass1: reg |= (byte)0x10; break;
                    case eSubclass.Subclass2: reg |= (byte)0x20; break;
                    default: throw new System.ArgumentException("Invalid Subclass");
                }
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, reg);
            }
        }
        public bool EnableSysRefSourcing
        {
            get
            {
                // Bit 0 of CSR_6 is SYSREF sourcing; EnableSyncSourcing below uses bit 4 of the
                // same register.
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_6.Address);
                return ((reg & 0x00000001) != 0);
            }
            set
            {
                // Read-modify-write keeps the sync-sourcing bit and the other bits of CSR_6.
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_6.Address);
                if (value)
                    reg |= (byte)0x01;
                else
                    reg &= unchecked((byte)(~0x01));
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.CSR_6.Address, reg);
            }
        }
        public bool EnableSyncSourcing
        {
            get
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_6.Address);
                return ((reg & 0x00000010) != 0);
            }
            set
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_6.Address);
                if (value)
                    reg |= (byte)0x10;
                else
                    reg &= unchecked((byte)(~0x10));
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.CSR_6.Address, reg);
            }
        }
        public bool RequireSysrefToGainSync
        {
            get
            {
                // REG_MODE flag layout used by the properties that follow: bit 6 here, then bits
                // 3, 2, 1 and 0, each changed by read-modify-write that leaves the subclass bits
                // in place.
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                return ((reg & (1 << 6)) != 0);
            }
            set
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                if (value)
                    reg |= 1 << 6;
                else
                    reg &= unchecked((byte)(~(1 << 6)));
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, reg);
            }
        }
        public bool ConfigChecksumSelection
        {
            get
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                return ((reg & (1 << 3)) != 0);
            }
            set
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                if (value)
                    reg |= 1 << 3;
                else
                    reg &= unchecked((byte)(~(1 << 3)));
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, reg);
            }
        }
        public bool SysrefAlways
        {
            get
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                return ((reg & (1 << 2)) != 0);
            }
            set
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                if (value)
                    reg |= 1 << 2;
                else
                    reg &= unchecked((byte)(~(1 << 2)));
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, reg);
            }
        }
        public bool SupportLaneSync
        {
            get
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                return ((reg & (1 << 1)) != 0);
            }
            set
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                if (value)
                    reg |= 1 << 1;
                else
                    reg &= unchecked((byte)(~(1 << 1)));
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, reg);
            }
        }
        public bool DisableErrorReporting
        {
            get
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                return ((reg & (1 << 0)) != 0);
            }
            set
            {
                byte reg = jesdPagedRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address);
                if (value)
                    reg |= 1 << 0;
                else
                    reg &= unchecked((byte)(~(1 << 0)));
                jesdPagedRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_MODE.Address, reg);
            }
        }
        /// <summary>
        /// Set only by the constructor. Every register access in this class goes through it.
        /// </summary>
        private Ads7FpgaPagedRegIo jesdPagedRegIo { get; set; }

        public void Reset()
        {
        }
        public string Direction
        {
            get
            {
                return direction;
            }
        }
    }

    /// <summary>
    /// Plain holder of JESD204 link parameters. Nothing here checks ranges; Jesd204LinkValidator
    /// checks only L.
    /// </summary>
    public class Jesd204Params : IJesd204Params
    {
        public Jesd204Params()
        {
            SetDefaults();
        }
        /// <summary>
        /// Overwrites every property, so it can be called again to discard earlier settings. The
        /// constructor calls it, so a new instance never has zeros where a default is set.
        /// </summary>
        public void SetDefaults()
        {
            // defaults,
            SubClass = 1;    // Multiframe  one, dual, quad
            MFrames = 4;    // (K 1 8 32) Other (1 through 32)
                            // One lane
            L = 1;      // 1,2,4,8        // links
            F = 4;     // 4,8(and F%4==0) //
            K = 8;      // 1..32
            // 16-bit resolution
            Scrambling = true; // (0,1)
            N = 16; // 12 or 16... others see standard   // sample resolution
            Np = 16;    // 12 or 16      // carriers
                        // 1 converters
            DId = 0;    // 0..255
            BId = 0;    // 0..31
            M = 1;    // 1..256
            CS = 0;     // control bits per conversions sample (other bits saved for XTAL) //
            S = 1;     // samples per converter frame 1..32
            HD = false;  // 0/1 high density
            CF = 0;     // control words per frame per link 0..32

        }
        public byte SubClass
        {
            get;
            set;
        }
        public byte MFrames
        {
            get;
            set;
        }
        public byte L
        {
            get;
            set;
        }
        public byte F
        {
            get;
            set;
        }
        public byte K
        {
            get;
            set;
        }
        public bool Scrambling
        {
            get;
            set;
        }
        public byte N
        {
            get;
            set;
        }
        public byte Np
        {
            get;
            set;
        }
        public byte DId
        {
            get;
            set;
        }
        public byte BId
        {
            get;
            set;
        }
        public byte M
        {
            get;
            set;
        }
        public byte CS
        {
            get;
            set;
        }
        public byte S
        {
            get;
            set;
        }
        public bool HD
        {
            get;
            set;
        }
        public byte CF
        {
            get;
            set;
        }
    }
}
