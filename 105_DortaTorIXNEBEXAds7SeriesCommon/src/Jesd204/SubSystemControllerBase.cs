/*
 * Shared logic for the Tx and Rx JESD204 subsystems. It holds the PLL, SerDes, parameter, signal
 * map, mode and trigger controllers, builds eight lane controllers and groups them into links.
 * Construction ends in Reset, which resets the lanes, configures one link with default parameters,
 * routes both PLLs to RefClk0, forces a PLL reselect and picks a DDR memory. Configure and
 * EnableLinks write the page register for the direction, and the Links list is rebuilt on every
 * Configure. Memory reads and writes go to whichever DDR that DdrSelect last chose.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa;
using DortaTor.IXNEBEX.Interfaces;
using System.Linq;

// ReSharper disable once CheckNamespace

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    public abstract class SubSystemControllerBase : ISubSystemController, IController
    {
        private ControllerDirection direction;
        /// <summary>
        /// Paged access used by Enable to read each link's CSR_4 at that link's framer index.
        /// </summary>
        private Ads7FpgaPagedRegIo jesdPagedRegIo;

        private IAds7FpgaMemIo memIoDdr1;
        private IAds7FpgaMemIo memIoDdr2;
        private IJesd204LinkValidator linkValidator;

        public SubSystemControllerBase(ControllerDirection direction, IAds7FpgaRegIo regIo, IAds7FpgaMemIo memIoDdr1, IAds7FpgaMemIo memIoDdr2, IPllSubSystemController pllSubSystem, SerDesController serdesController, IJesd204Params jesd204ParamsController, IJesd204LinkValidator linkValidator, ISignalLocationMapController signalLocationMapController, IJesd204ModeController jesd204ModeController, IJesd204TriggerController jesd204TriggerController = null)
        {
            this.direction = direction;
            this.JesdRegIo = regIo;

            switch (this.direction)
            {
                case ControllerDirection.Tx:
                    jesdPagedRegIo = new Ads7FpgaPagedRegIo(regIo, FPGARegisterMap.FMC_JESD204.TX_PAGE.Address);
                    break;
                case ControllerDirection.Rx:
                    jesdPagedRegIo = new Ads7FpgaPagedRegIo(regIo, FPGARegisterMap.FMC_JESD204.RX_PAGE.Address);
                    break;
            }

            this.memIoDdr1 = memIoDdr1;
            this.memIoDdr2 = memIoDdr2;
            this.linkValidator = linkValidator;

            this.PllSubSystem = pllSubSystem;
            this.SerDesController = serdesController;
            this.Jesd204ParamsController = jesd204ParamsController;
            this.SignalLocationMapController = signalLocationMapController;
            this.Jesd204ModeController = jesd204ModeController;
            this.Jesd204TriggerController = jesd204TriggerController;

            this.Links = new List<IJESD204CoreFramer>();
            this.Lanes = new List<IJESD204CoreLane>();
            // The eight lane controllers are created once and reused; Configure only regroups them
            // into links.
            for (uint i = 0; i < 8; ++i)
            {
                Lanes.Add(new Jesd204LaneController(this.direction, JesdRegIo, i));
            }

            // Reset runs inside the constructor, so every injected controller except the optional
            // trigger one must already be usable. The validator must also accept one link with
            // default parameters, or construction throws.
            Reset();
        }

        #region ISubSystemController Members
        public List<IJESD204CoreFramer> Links { get; private set; }

        public List<IJESD204CoreLane> Lanes { get; private set; }

        /// <summary>
        /// The line rate is the active PLL's input frequency times 40. For example, 122.88 gives
        /// 4915.2, in the same units as the input frequency.
        /// </summary>
        public double LineRate { get { return ActivePll.GetInputFreq() * 40; } }

        public int RefClockNum { get; private set; }

        public IPllSubSystemController PllSubSystem { get; private set; }

        public ISignalLocationMapController SignalLocationMapController { get; private set; }

        public SerDesController SerDesController { get; private set; }

        public IJesd204Params Jesd204ParamsController { get; private set; }

        public IJesd204ModeController Jesd204ModeController { get; private set; }

        public IJesd204TriggerController Jesd204TriggerController { get; private set; }

        public PllController ActivePll
        {
            get
            {
                // The PLL follows the SerDes select bit in CSR_3, so it reflects the last
                // SetPllSelect call.
                return (SerDesController.GetPllSelect() ==
                        PllSelect.CPll ? PllSubSystem.CPll : PllSubSystem.QPll);
            }
        }

        /// <summary>
        /// Returns true only when every link has its enable bit set, bit 0 of CSR_4 for Tx or bit 4
        /// for Rx, read on that link's page. With no links it returns true. Setting the property
        /// enables or disables all current links.
        /// </summary>
        public bool Enable
        {
            get
            {
                foreach (var link in Links)
                {
                    var reg = jesdPagedRegIo.ReadRegister(link.FramerIndex, FPGARegisterMap.FMC_JESD204.CSR_4.Address);

                    var linkEnabled = false;
                    switch (direction)
                    {
                        case ControllerDirection.Tx:
                            linkEnabled = (reg & 0x01) != 0;
                            break;
                        case ControllerDirection.Rx:
                            linkEnabled = (reg & 0x10) != 0;
                            break;
                    }

                    if (!linkEnabled) return false;
                }

                return true;
            }
            set
            {
                EnableAllLinks(value);
            }
        }

        protected IAds7FpgaRegIo JesdRegIo { get; }

        protected IAds7FpgaMemIo MemIo { get; private set; }

        public int DdrSelect
        {
            get
            {
                return MemIo != memIoDdr1 ? 1 : 0;
            }
            set
            {
                // Any value other than 0 selects the second DDR.
                MemIo = value == 0 ? memIoDdr1 : memIoDdr2;
            }
        }

        public void Reset()
        {
            Lanes.ForEach((l) =>
            {
                l.RunIfType<IController>((c) =>
                {
                    c.Reset();
                });
            });
            // The lanes are reset first, and Configure then regroups them into a single link that
            // spans all eight.
            Configure(1, new Jesd204Params());

            PllSubSystem.CPll.SetRefClk(RefClk.RefClk0);
            PllSubSystem.QPll.SetRefClk(RefClk.RefClk0);
            AutoSelectPll(true);

            Jesd204TriggerController?.Reset();

            // Tx defaults to DDR index 0 with high memory priority, and Rx defaults to index 1.
            DdrSelect = direction == ControllerDirection.Tx ? 0 : 1;
            RefClockNum = 0;

            if (direction == ControllerDirection.Tx)
            {
                MemIo.MemoryPriority = MemoryPriority.High;
            }
        }

        public void Configure(int numLinks, IJesd204Params jesd204Params)
        {
            string errMsg;
            // Validation happens before any change, so a rejected configuration leaves Links and
            // the hardware registers as they were.
            if (!linkValidator.IsValid(numLinks, jesd204Params, out errMsg)) throw new ArgumentException("Invalid numLinks/jesdParams configuration");

            Links.Clear();

            ConfigureHwNumLinks(numLinks);
            // EnableLinks saves and later restores the page value that ConfigureHwNumLinks has
            // just written. It clears the enable bit using a fixed count of 2.
            EnableLinks(2, false);

            // The lanes are split into equal consecutive groups by integer division. For example,
            // 2 links take lanes 0 to 3 and 4 to 7, while 3 links take two lanes each and leave
            // lanes 6 and 7 unassigned.
            var laneGroupLength = 8 / numLinks;
            for (var i = 0; i < numLinks; ++i)
            {
                var linkController = new Jesd204LinkController(this.direction, JesdRegIo, i, Lanes.GetRange(i * laneGroupLength, laneGroupLength));
                Links.Add(linkController);
            }

            Jesd204ParamsController.SetJesd204Params(jesd204Params);
            SetPopMode(Links.Count);
        }

        public void ConfigureClocks(int refClockNum, PllSelect pllType)
        {
            // The reference clock is stored for later AutoSelectPll calls and is applied only to
            // the chosen PLL. The SerDes is then pointed at that PLL without a reset of either.
            RefClockNum = refClockNum;

            if (pllType == PllSelect.CPll)
            {
                PllSubSystem.CPll.SetRefClk((RefClk)refClockNum);
            }
            else
            {
                PllSubSystem.QPll.SetRefClk((RefClk)refClockNum);
            }

            SerDesController.SetPllSelect(pllType);
        }

        public void AutoSelectPll(bool forceReset)
        {
            var pll = PllSubSystem.GetRequiredPll(this.RefClockNum);
            // A reset happens when it is forced, when IsSelectedTx of the required PLL is false,
            // or when that PLL is not locked. Otherwise the current selection is left alone.
            if (forceReset || !pll.IsSelectedTx || !pll.IsLocked)
            {
                pll.Reset();
                // The required PLL is matched by reference against the subsystem's CPll and QPll.
                // Any other object throws, after the PLL reset has already run.
                if (pll == PllSubSystem.CPll)
                {
                    SerDesController.SetPllSelect(PllSelect.CPll);
                }
                else if (pll == PllSubSystem.QPll)
                {
                    SerDesController.SetPllSelect(PllSelect.QPll);
                }
                else throw new ArgumentException("No PLL match.");

                SerDesController.Reset();
            }
        }

        public void SetJesd204Params(IJesd204Params jesd204Params)
        {
            string errMsg;
            if (!linkValidator.IsValid(Links.Count, jesd204Params, out errMsg)) throw new ArgumentException("Invalid numlinks/jesdParams configuration");

            Jesd204ParamsController.SetJesd204Params(jesd204Params);
        }

        public IJesd204Params GetJesd204Params()
        {
            return Jesd204ParamsController.GetJesd204Params();
        }

        public void EnableAllLinks(bool enable)
        {
            var numLinks = Links.Count();
            EnableLinks(numLinks, enable);
        }

        public void WriteMemory(uint address, Byte[] data)
        {
            MemIo.WriteMemory(address, data);
        }

        public Byte[] ReadMemory(uint address, uint numBytes)
        {
            return MemIo.ReadMemory(address, numBytes);
        }
        #endregion

        private void EnableLinks(int numLinks, bool enable)
        {
            var jtxPageAddress = FPGARegisterMap.FMC_JESD204.TX_PAGE.Address;
            var jtxEnableBitMask = 1 << 0;

            switch (direction)
            {
                case ControllerDirection.Tx:
                    // do nothing
                    break;
                case ControllerDirection.Rx:
                    jtxPageAddress = FPGARegisterMap.FMC_JESD204.RX_PAGE.Address;
                    jtxEnableBitMask = 1 << 4;
                    break;
            }

            var savedTxPage = JesdRegIo.ReadRegister(jtxPageAddress);
            // The page value holds the link count in the high nibble and a mask of the low
            // numLinks bits in the low nibble. For example, 2 links give 0x23 and 1 link gives
            // 0x11.
            var pageVal = (numLinks << 4) | (byte)(((1 << numLinks) - 1) & 0x0F);
            JesdRegIo.WriteRegister(jtxPageAddress, (byte)pageVal);

            // CSR_4 is read and written while that page is selected, and only the direction's
            // enable bit changes: bit 0 for Tx or bit 4 for Rx.
            var jtxLinkState = JesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_4.Address);
            if (enable)
            {
                JesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.CSR_4.Address, (byte)(jtxLinkState | jtxEnableBitMask));
            }
            else
            {
                JesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.CSR_4.Address, (byte)(jtxLinkState & ~jtxEnableBitMask));
            }
            // Restoring the saved page value keeps later page-dependent register accesses pointed
            // where they were before.
            JesdRegIo.WriteRegister(jtxPageAddress, savedTxPage);
        }

        private void ConfigureHwNumLinks(int numLinks)
        {
            var pageAddress = FPGARegisterMap.FMC_JESD204.TX_PAGE.Address;

            switch (direction)
            {
                case ControllerDirection.Tx:
                    // do nothing
                    break;
                case ControllerDirection.Rx:
                    pageAddress = FPGARegisterMap.FMC_JESD204.RX_PAGE.Address;
                    break;
            }

            // Only the high nibble carries the count and the low nibble is written as zero, so 2
            // links write 0x20.
            var value = (numLinks << 4);
            JesdRegIo.WriteRegister(pageAddress, (byte)value);
        }

        private void SetPopMode(int numLinks)
        {
            var reg = JesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.PAGE_OP.Address);

            switch (direction)
            {
                case ControllerDirection.Tx:
                    // Tx sets the low nibble of PAGE_OP to 1 and keeps the high nibble; Rx sets
                    // the high nibble and keeps the low one, so both directions share the
                    // register.
                    reg = (byte)((reg & 0xF0) | 0x01);
                    break;
                case ControllerDirection.Rx:
                    reg = (byte)((reg & 0x0F) | 0x10);
                    break;
            }

            JesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.PAGE_OP.Address, reg);
        }
    }
}
