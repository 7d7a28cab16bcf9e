/*
 * Drives the receive data path. Eight lane controllers are created once, and Configure rebuilds
 * the link controllers over them, writes the link count and parameters to hardware, and sets the
 * pop mode. PLL choice goes through the PLL subsystem and the Rx SerDes select bit, and LineRate
 * and ActivePll are derived from that bit. Link count and link enable share RX_PAGE, which
 * EnableLinks saves and restores around its CSR_4 write. Captures are set up through the WDMA
 * registers, started and polled through RX_CAPTURE, and read from whichever memory interface
 * DdrSelect chose.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public class RxSubSystemController : IRxSubSystemController, IController
    {
        public RxSubSystemController(Ads7FpgaRegIo regIo,
                                    IAds7FpgaMemIo memIoDdr1,
                                    IAds7FpgaMemIo memIoDdr2,
                                    IPllSubSystemController pllSubSystem, 
                                    RxSerDesController rxSerDesController,
                                    RxJesd204ParamsController jesd204ParamsController,
                                    IJesd204LinkValidator linkValidator,
                                    RxSignalLocationMapController signalLocationMapController,
                                    RxJesd204ModeController rxJesd204ModeController)
        {
            jesdRegIo = regIo;
            this.memIoDdr1 = memIoDdr1;
            this.memIoDdr2 = memIoDdr2;
            PllSubSystem = pllSubSystem;
            RxSerDesController = rxSerDesController;
            Jesd204ParamsController = jesd204ParamsController;
            this.linkValidator = linkValidator;
            SignalLocationMapController = signalLocationMapController;
            RxJesd204ModeController = rxJesd204ModeController;

            jesdPagedRegIo = new Ads7FpgaPagedRegIo(regIo, (uint)FPGARegisterMap.FMC_JESD204.RX_PAGE.Address);

            Links = new List<IJesd204LinkController>();
            Lanes = new List<IJesd204LaneController>();

            // The lane set is fixed at eight. Configure hands each link a slice of 8 / numLinks of
            // these same lane objects, and they persist across reconfigurations.
            for (uint i = 0; i < 8; i++)
            {
                Lanes.Add(new RxJesd204LaneController(jesdRegIo, i));
            }

            // Reset must come after the lanes exist, because it resets each lane and Configure
            // slices Lanes.
            Reset();
        }

        public void Reset()
        {
            foreach (var lane in Lanes)
            {
                lane.Reset();
            }

            // The default is one link with a default-constructed parameter set. If the validator
            // rejects that default, construction throws.
            Configure(1, new Jesd204Params());

            PllSubSystem.CPll.SetRefClk(PllController.RefClk.RefClk0);
            PllSubSystem.QPll.SetRefClk(PllController.RefClk.RefClk0);
            // AutoSelectPll uses the RefClockNum held before the line below zeroes it. At
            // construction that is already 0; on later Reset calls it is whatever ConfigureClocks
            // stored.
            AutoSelectPll(true);

            // Any nonzero value selects memIoDdr2, so after Reset captures are read from the
            // second interface.
            DdrSelect = 1;

            RefClockNum = 0;
        }

        public void Configure(int numLinks, Jesd204Params jesd204Params)
        {
            String invMsg;

            // Make sure link configuratoin is valid.
            if (!linkValidator.IsValid(numLinks, jesd204Params, out invMsg))
            {
                // Validation comes first, so an invalid request throws before Links or any
                // register is touched.
                throw new ArgumentException("Invalid numLinks/jesdParams configuration");
            }

            Links.Clear();

            // The link count goes in the high nibble of RX_PAGE: 1 link writes 0x10 and 2 links
            // write 0x20.
            ConfigureHwNumLinks(numLinks);

            // This always uses a count of 2 (page value 0x23), whatever numLinks is. Enable or
            // EnableRx must be called afterwards to set the enable bit again.
            EnableLinks(2, false);

            // The number of lanes per link.
            int numlanesPerLink = 8 / numLinks;

            // Configure the links.
            for (int i = 0; i < numLinks; i++)
            {
                RxJesd204LinkController link = new RxJesd204LinkController(jesdRegIo, i);
                Links.Add(link);
                // GetRange returns a new list, but its lane objects are the same instances held in
                // Lanes.
                link.SetActiveLanes(Lanes.GetRange(i * numlanesPerLink, numlanesPerLink));
            }

            // Configore the physical pipe
            ((Jesd204ParamsController)this.Jesd204ParamsController).SetJesd204Params(jesd204Params);

            // The pop mode follows the number of links just built.
            SetPopMode(Links.Count);
        }

        public void ConfigureClocks(int refClockNum, SerDesController.PllSelect pllType)
        {
            // The value is kept for AutoSelectPll and Reset. Only the chosen PLL's reference clock
            // changes here, and no PLL or SerDes reset is issued.
            RefClockNum = refClockNum;

            // Select the PLL
            if (pllType == SerDesController.PllSelect.CPll)
            {
                // The cast does not check range, so refClockNum must match a RefClk value.
                PllSubSystem.CPll.SetRefClk((PllController.RefClk)refClockNum);
            }
            else
            {
                PllSubSystem.QPll.SetRefClk((PllController.RefClk)refClockNum);
            }

            RxSerDesController.SetPllSelect(pllType);
        }

        public void AutoSelectPll(bool forceReset)
        {
            // Ensurre the required PLL for the refernce clock number is selected.
            PllController pll = PllSubSystem.GetRequiredPll(RefClockNum);

            // This path runs when forced, when the required PLL is not the one selected for Rx, or
            // when it is not locked. Otherwise nothing is written.
            if (forceReset || !pll.IsSelectedRx || !pll.IsLocked)
            {
                // The PLL is reset first, then the SerDes select bit is set to match it, then the
                // SerDes is reset.
                pll.Reset();

                if (pll == PllSubSystem.CPll)
                {
                    RxSerDesController.SetPllSelect(SerDesController.PllSelect.CPll);
                }
                else if (pll == PllSubSystem.QPll)
                {
                    RxSerDesController.SetPllSelect(SerDesController.PllSelect.QPll);
                }
                else
                {
                    // This is reached only if GetRequiredPll returns an object that is neither of
                    // the subsystem's two PLLs.
                    throw new ArgumentException("No PLL match.");
                }

                RxSerDesController.Reset();
            }
        }

        public List<IJesd204LinkController> Links { get; private set; }

        public List<IJesd204LaneController> Lanes { get; private set; }

        public void SetJesd204Params(Jesd204Params jesd204Params)
        {
            String invMsg;

            // Make sure link configuratoin is valid.
            if (!linkValidator.IsValid(Links.Count, jesd204Params, out invMsg))
            {
                // The parameters are checked against the current Links.Count, and the links are
                // not rebuilt. A parameter set that needs a different link count must go through
                // Configure.
                throw new ArgumentException("Invalid numlinks/jesdParams configuration");
            }

            // Configore the physical pipe
            ((Jesd204ParamsController)this.Jesd204ParamsController).SetJesd204Params(jesd204Params);
        }

        public Jesd204Params GetJesd204Params()
        {
            return ((Jesd204ParamsController)this.Jesd204ParamsController).GetJesd204Params();
        }

        public double LineRate
        {
            get 
            {
                // This is the inverse of SelectPll's division by 40: an input frequency of 250e6
                // gives a line rate of 10e9.
                return ActivePll.GetInputFreq() * 40;
            }
        }

        public int RefClockNum { get; private set; }

        public IPllSubSystemController PllSubSystem { get; private set; }

        public RxSignalLocationMapController SignalLocationMapController { get; private set; }

        public RxSerDesController RxSerDesController { get; private set; }

        public Jesd204ParamsController Jesd204ParamsController { get; private set; }

        public RxJesd204ModeController RxJesd204ModeController { get; private set; }

        public PllController ActivePll
        {
            get
            {
                // The select bit is re-read from hardware on every access, so the result follows
                // whatever last wrote CSR_3.
                if (RxSerDesController.GetPllSelect() == SerDesController.PllSelect.CPll)
                {
                    return PllSubSystem.CPll;
                }
                else
                {
                    return PllSubSystem.QPll;
                }
            }
        }

        public void Enable(bool enable)
        {
            int numLinks = Links.Count();
            // With no links, EnableLinks(0, ...) writes a page value of 0 before touching CSR_4.
            EnableLinks(numLinks, enable);
        }

        private void EnableLinks(int numLinks, bool enable)
        {
            // RX_PAGE is saved here and restored at the end, so later paged accesses see the page
            // value from before this call.
            byte page = jesdRegIo.ReadRegister((uint)FPGARegisterMap.FMC_JESD204.RX_PAGE.Address);

            // The count goes in the high nibble and a mask of numLinks low bits in the low nibble.
            // For example, 2 links give (2 << 4) | 0x03 = 0x23, and 1 link gives 0x11.
            int val = (numLinks << 4) | ((1 << numLinks) - 1 & 0x0f);
            jesdRegIo.WriteRegister((uint)FPGARegisterMap.FMC_JESD204.RX_PAGE.Address, (byte)val);
            // This is a read-modify-write, so only bit 4, the bit that
            // RxJesd204LinkController.IsEnabled tests, changes.
            byte csr = jesdRegIo.ReadRegister((uint)FPGARegisterMap.FMC_JESD204.CSR_4.Address);

            if (enable)
            {
                jesdRegIo.WriteRegister((uint)FPGARegisterMap.FMC_JESD204.CSR_4.Address, (byte)(csr | (1 << 4)));
            }
            else
            {
                jesdRegIo.WriteRegister((uint)FPGARegisterMap.FMC_JESD204.CSR_4.Address, (byte)(csr & ~(1 << 4)));
            }

            jesdRegIo.WriteRegister((uint)FPGARegisterMap.FMC_JESD204.RX_PAGE.Address, page);
        }

        private void ConfigureHwNumLinks(int numLinks)
        {
            int val = numLinks << 4;
            // The whole register is overwritten, leaving the low nibble zero.
            jesdRegIo.WriteRegister((uint)FPGARegisterMap.FMC_JESD204.RX_PAGE.Address, (byte)val);
        }

        private void SetPopMode(int numLinks)
        {
            // The low nibble is kept and the high nibble becomes 0x2 for more than one link,
            // otherwise 0x1. For example, 0x37 with 2 links becomes 0x27.
            byte val = jesdRegIo.ReadRegister((uint)FPGARegisterMap.FMC_JESD204.PAGE_OP.Address);

            if (numLinks > 1)
            {
                val = (byte)(val & 0x0f | 0x20);
            }
            else
            {
                val = (byte)(val & 0x0f | 0x10);
            }

            jesdRegIo.WriteRegister((uint)FPGARegisterMap.FMC_JESD204.PAGE_OP.Address, val);
        }

        public bool EnableRx
        {
            get
            {
                // Each link's CSR_4 is read on its own page. The result is false at the first link
                // with bit 4 clear, and true when Links is empty.
                foreach (var link in Links)
                {
                    byte csr = jesdPagedRegIo.ReadRegister((byte)link.LinkNumber, (uint)FPGARegisterMap.FMC_JESD204.CSR_4.Address);
                    bool enabled = (csr & (1 << 4)) != 0;
                    if (!enabled)
                    {
                        return false;
                    }
                }

                return true;
            }
            set
            {
                // Setting the property enables or disables all current links together.
                Enable(value);
            }
        }

        /// <summary>
        /// The first write stops any capture, so StartCapture has to follow SetupCapture.
        /// </summary>
        public void SetupCapture(uint address, uint numSamples)
        {
            // Stop capture.
            jesdRegIo.WriteRegister((uint)FPGARegisterMap.FMC_JESD204.RX_CAPTURE.Address, 0x00);

            // Set address.
            jesdRegIo.WriteRegister32((uint)FPGARegisterMap.FMC_JESD204.WDMA_ADDR3.Address, address);

            // Set byte count.
            // Number of samples (multiple N per sample) for M Channels at 2 byte per sample.
            uint byteCount = numSamples * 2 * Jesd204ParamsController.M;
            // M is read back from hardware and decoded plus one. For example, 1024 samples with M
            // = 4 gives 1024 * 2 * 4 = 8192 bytes. The uint product wraps on overflow.
            jesdRegIo.WriteRegister32((uint)FPGARegisterMap.FMC_JESD204.WDMA_BC3.Address, byteCount);
        }

        public void StartCapture(CaptureMode captureMode)
        {
            byte val;
            // Each mode sets one bit: Immediate 0x01, SOB 0x02, SOBDelayed 0x04. Any other mode
            // falls back to Immediate.
            switch (captureMode)
            {
                case CaptureMode.Immediate:
                    val = (1 << 0);
                    break;

                case CaptureMode.SOB:
                    val = (1 << 1);
                    break;

                case CaptureMode.SOBDelayed:
                    val = (1 << 2);
                    break;

                default:
                    val = (1 << 0);
                    break;
            }

            jesdRegIo.WriteRegister((uint)FPGARegisterMap.FMC_JESD204.RX_CAPTURE.Address, val);
        }

        public void StopCapture()
        {
            jesdRegIo.WriteRegister((uint)FPGARegisterMap.FMC_JESD204.RX_CAPTURE.Address, 0x00);
        }

        public CaptureState CaptureStatus
        {
            get
            {
                byte val = jesdRegIo.ReadRegister((uint)FPGARegisterMap.FMC_JESD204.RX_CAPTURE.Address);

                // The status is InProgress while any of bits 0..2 read back set, and Done only
                // when all three are clear.
                if ((val & 0x07) != 0)
                {
                    return CaptureState.InProgress;
                }
                else
                {
                    return CaptureState.Done;
                }
            }
        }

        public byte[] ReadCapture(uint address, uint numBytes)
        {
            // This reads from the interface DdrSelect chose. The address is the caller's and is
            // not tied to the one given to SetupCapture.
            return memIo.ReadMemory(address, numBytes);
        }

        public int DdrSelect
        {
            get
            {
                // The getter returns 1 whenever memIo is not memIoDdr1, while the setter maps 0 to
                // Ddr1 and anything else to Ddr2. So setting 5 reads back as 1.
                if (memIo != memIoDdr1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (value == 0)
                {
                    memIo = memIoDdr1;
                }
                else
                {
                    memIo = memIoDdr2;
                }
            }
        }

        public void WriteMemory(uint address, byte[] data)
        {
            memIo.WriteMemory(address, data);
        }

        public byte[] ReadMemory(uint address, uint numBytes)
        {
            return memIo.ReadMemory(address, numBytes);
        }

        IJesd204LinkValidator linkValidator;

        Ads7FpgaRegIo jesdRegIo;
        Ads7FpgaPagedRegIo jesdPagedRegIo;

        /// <summary>
        /// This is the currently selected interface. Reset first assigns it through DdrSelect, and
        /// ReadCapture, ReadMemory and WriteMemory all use it.
        /// </summary>
        IAds7FpgaMemIo memIo;
        IAds7FpgaMemIo memIoDdr1;
        IAds7FpgaMemIo memIoDdr2;

    }
}
