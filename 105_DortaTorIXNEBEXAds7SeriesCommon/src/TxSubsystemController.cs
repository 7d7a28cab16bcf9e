using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    /// <summary>
    /// Drives the transmit side: eight lanes split evenly across one or more links, the reference
    /// clock and PLL that feed the SerDes, and the memory region that plays out.
    /// </summary>
    public class TxSubSystemController : ITxSubSystemController
    {
        Ads7FpgaRegIo jesdRegIo;
        Ads7FpgaPagedRegIo jesdPagedRegIo;
        IAds7FpgaMemIo memIo;
        IAds7FpgaMemIo memIoDdr1;
        IAds7FpgaMemIo memIoDdr2;
        IJesd204LinkValidator linkValidator;
        object lockObject = new object();

        /// <summary>
        /// Lanes are created once here and only regrouped later; links are rebuilt on every
        /// Configure call.
        /// </summary>
        public TxSubSystemController(Ads7FpgaRegIo regIo, IAds7FpgaMemIo memIoDdr1, IAds7FpgaMemIo memIoDdr2,  
            IPllSubSystemController pllSubSystem,
            TxSerDesController txSerDesController,
            TxJesd204ParamsController jesd204ParamsController,
            IJesd204LinkValidator linkValidator,
            TxSignalLocationMapController signalLocationMapController,
            TxJesd204ModeController txJesd204ModeController)
        {
            jesdRegIo = regIo;
            this.memIoDdr1 = memIoDdr1;
            this.memIoDdr2 = memIoDdr2;
            this.PllSubSystem = pllSubSystem;
            this.TxSerDesController = txSerDesController;
            this.Jesd204ParamsController = jesd204ParamsController;
            this.linkValidator = linkValidator;
            this.SignalLocationMapController = signalLocationMapController;
            this.TxJesd204ModeController = txJesd204ModeController;
            // Paged access reaches per-link registers by writing the link number into the TX_PAGE
            // register first.
            jesdPagedRegIo = new Ads7FpgaPagedRegIo(regIo, FPGARegisterMap.FMC_JESD204.TX_PAGE.Address);
            Links = new List<IJesd204LinkController>();            
            Lanes = new List<IJesd204LaneController>();
            // Eight lanes are fixed here, so any link count passed to Configure must divide 8 for
            // the lane ranges to line up.
            for (uint laneNum = 0; laneNum < 8; laneNum++)
            {
                Lanes.Add(new TxJesd204LaneController(jesdRegIo, laneNum));
            }
            // Reset dereferences memIo, which is only set through DdrSelect inside Reset itself,
            // so it must not be called before the constructor's assignments above.
            Reset();
        }

        public void Reset()
        {
            foreach(IJesd204LaneController lane in Lanes)
            {
                lane.Reset();
            }

            //put default configuration to meet all requirements.
            Configure(1, new Jesd204Params());
            PllSubSystem.CPll.SetRefClk(PllController.RefClk.RefClk0);
            PllSubSystem.QPll.SetRefClk(PllController.RefClk.RefClk0);
            // Forcing the reset makes the PLL and SerDes restart even if they already look locked.
            this.RefClockNum = 0;
            AutoSelectPll(true);
                        
            // DdrSelect has to be set before the next line, because memIo is still null until it
            // is.
            DdrSelect = 0;
            this.RefClockNum = 0;
            memIo.MemoryPriority = MemoryPriority.HOST;
        }

        /// <summary>
        /// Validation runs first, so an invalid request throws before Links is cleared and the
        /// previous setup is left untouched.
        /// </summary>
        public void Configure(int numLinks, Jesd204Params jesd204Params)
        {
            string errMsg;
            if (!this.linkValidator.IsValid(numLinks, jesd204Params, out errMsg))
            {
                throw new ArgumentException("Invalid numLinks/jesdParams configuration");
            }
            Links.Clear();
            ConfigureHwNumLinks(numLinks);
            // At least 2 links are paged (0x23 for 2 links, 0x4F for 4); bit 0 of CSR_4 is then
            // cleared there, so those links stop before they are rebuilt.
            EnableLinks(Math.Max(numLinks, 2), false);
            // Integer division: with 2 links, link 0 gets lanes 0..3 and link 1 gets lanes 4..7.
            int numLanesPerLink = 8 / numLinks;
            for (int linkNum = 0; linkNum < numLinks; linkNum++)
            {
                var link = new TxJesd204LinkController(jesdRegIo, linkNum);
                Links.Add(link);                
                link.SetActiveLanes(this.Lanes.GetRange(linkNum * numLanesPerLink, numLanesPerLink));
            }
            this.Jesd204ParamsController.SetJesd204Params(jesd204Params);            
            SetPopMode(Links.Count);
        }


        /// <summary>
        /// Configures the PLL clock number and the PLL type.
        /// </summary>
        /// <param name="refClockNum">refclock 0..3</param>
        /// <param name="pllType">type of PLL to use.</param>
        public void ConfigureClocks(int refClockNum, SerDesController.PllSelect pllType)
        {
            // The cast takes refClockNum straight as a RefClk value, so it should stay within the
            // documented 0..3.
            this.RefClockNum = refClockNum;
            if (pllType == SerDesController.PllSelect.CPll)
            {
                this.PllSubSystem.CPll.SetRefClk((PllController.RefClk)refClockNum);
            }
            else
            {
                this.PllSubSystem.QPll.SetRefClk((PllController.RefClk)refClockNum);
            }
            // Only the PLL chosen here gets the new reference clock; the other keeps its old one.
            this.TxSerDesController.SetPllSelect(pllType);
        }

        /// <summary>
        /// Auto selects the appropriate PLL for the bit and reference clocks, reset the PLL, 
        /// and reset the SerDes. If the required PLL is already selected, selected for tx, 
        /// already locked and forceReset is false, then do not reset the PLL or SerDes.
        /// </summary>
        /// <param name="forceReset">reset the pll and serdes anyway.</param>
        public void AutoSelectPll(bool forceReset)
        {
            // GetRequiredPll also sees RefClockNum, so ConfigureClocks or Reset must have set it
            // first.
            var requiredPll = this.PllSubSystem.GetRequiredPll(RefClockNum);
            if (forceReset || !requiredPll.IsSelectedTx || !requiredPll.IsLocked)
            {
                // The PLL is reset before the SerDes is pointed at it, and the SerDes reset comes
                // last so it locks onto the new clock.
                requiredPll.Reset();
                if (requiredPll == this.PllSubSystem.CPll)
                {
                    this.TxSerDesController.SetPllSelect(SerDesController.PllSelect.CPll);
                }
                else if (requiredPll == this.PllSubSystem.QPll)
                {
                    this.TxSerDesController.SetPllSelect(SerDesController.PllSelect.QPll);
                }
                else
                {
                    throw new ArgumentException("No PLL match.");
                }
                this.TxSerDesController.Reset();
            }
        }

        public List<IJesd204LinkController> Links { get; private set; }
        public List<IJesd204LaneController> Lanes { get; private set; }

        public void SetJesd204Params(Jesd204Params jesd204Params)
        {
            string errMsg;
            // Checks new parameters against the current link count; the lane layout does not
            // change.
            if (!this.linkValidator.IsValid(this.Links.Count, jesd204Params, out errMsg))
            {
                throw new ArgumentException("Invalid numlinks/jesdParams configuration");
            }
            this.Jesd204ParamsController.SetJesd204Params(jesd204Params); 
        }

        public Jesd204Params GetJesd204Params()
        {
            return this.Jesd204ParamsController.GetJesd204Params(); 
        }

        /// <summary>
        /// Returns the selected serial line rate in MHz.
        /// </summary>
        public double LineRate
        {
            get
            {
                // Example: a 250 MHz PLL input gives 10000 as the line rate.
                return this.ActivePll.GetInputFreq() * 40;
            }
        }

        public int RefClockNum { get; private set; }
        public IPllSubSystemController PllSubSystem { get; private set; }
        public TxSignalLocationMapController SignalLocationMapController { get; private set; }
        public TxSerDesController TxSerDesController { get; private set; }
        public Jesd204ParamsController Jesd204ParamsController { get; private set; }
        public TxJesd204ModeController TxJesd204ModeController { get; private set; }

        /// <summary>
        /// return the PLL selected by SerDes.
        /// </summary>
        public PllController ActivePll
        {
            get
            {                
                if(this.TxSerDesController.GetPllSelect() == SerDesController.PllSelect.CPll)
                {
                    return this.PllSubSystem.CPll;
                }
                else
                {
                    return this.PllSubSystem.QPll;
                }
            }
        }

        /// <summary>
        /// Enables/disables all the links.
        /// </summary>
        /// <param name="enable"></param>
        public void Enable(bool enable)
        {
            // With no links the page value is 0 and no link's CSR_4 bit is written.
            int numLinks = this.Links.Count();            
            EnableLinks(numLinks, enable);
        }

        /// <summary>
        /// Download data to DDR memory. Do not return until done.
        /// </summary>
        /// <param name="address">address to start writing</param>
        /// <param name="data">data</param>
        public void DownloadData(uint address, byte[] data)
        {
            this.memIo.WriteMemory(address, data);
        }

        /// <summary>
        /// Download data to DDR memory. Do not return until done.
        /// </summary>
        /// <param name="address">address to start writing</param>
        /// <param name="data">data</param>
        public void WriteMemory(uint address, byte[] data)
        {
            this.memIo.WriteMemory(address, data);
        }
       

        /// <summary>
        /// Download data to DDR memory with BackgroundWorker interface.
        /// </summary>
        /// <param name="address">address to start writing</param>
        /// <param name="data">data</param>
        public void WriteMemory(uint address, byte[] data, BackgroundWorker bgWorker, int startPct, double overallProcessPct)
        {
            this.memIo.WriteMemory(address, data, bgWorker, startPct, overallProcessPct);
        }

        /// <summary>
        /// Read data from DDR memory. Do not return until done.
        /// </summary>
        /// <param name="address">address to start reading</param>
        /// <param name="numBytes">number of bytes to read</param>
        /// <returns>data</returns>
        public byte[] ReadMemory(uint address, uint numBytes)
        {
            return this.memIo.ReadMemory(address, numBytes);
        }

        /// <summary>
        /// Get or Set the memory priority which either host or playback has the prority to access DDR memory.
        /// </summary>
        public MemoryPriority MemoryPriority
        {
            get { return this.memIo.MemoryPriority; }
            set { this.memIo.MemoryPriority = value; }
        }

        /// <summary>
        /// Configure which memory address to start playing and memory actual length..
        /// </summary>
        /// <param name="address">memory address to start playing.</param>
        /// <param name="numBytes">memory length to play in bytes.</param>
        public void SetupVectorToPlay(uint address, uint numBytes)
        {
            this.PlayStartAddress = address;
            this.PlayLength = numBytes;
        }
        
        /// <summary>
        /// Enables or disables tx links.
        /// </summary>
        /// <param name="numLinks"></param>
        /// <param name="enable"></param>
        void EnableLinks(int numLinks, bool enable)
        {
            // TX_PAGE is saved and restored so callers that depend on the current page are not
            // disturbed.
            byte bkTxPage = this.jesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.TX_PAGE.Address);
            // The upper nibble holds the link count and the lower nibble a bit per link; 1 link
            // gives 0x11, 2 give 0x23, 4 give 0x4F.
            int numActiveLinks = (numLinks << 4) | (((1 << numLinks) - 1) & 0xF);
            this.jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.TX_PAGE.Address, (byte)numActiveLinks);
            byte csr4 = this.jesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.CSR_4.Address);
            if (enable)
            {
                // Bit 0 of CSR_4 is the transmit enable; the other bits are kept as read.
                this.jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.CSR_4.Address, (byte)(csr4 | 0x1));
            }
            else
            {
                this.jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.CSR_4.Address, (byte)(csr4 & ~(0x1)));
            }
            this.jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.TX_PAGE.Address, bkTxPage);
        }

        void ConfigureHwNumLinks(int numLinks)
        {            
            // Unlike EnableLinks, this writes no page mask bits (2 links give 0x20), and TX_PAGE
            // is left with this value.
            int numActiveLinks = (numLinks << 4);
            this.jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.TX_PAGE.Address, (byte)numActiveLinks);
        }

        void SetPopMode(int numLinks)
        {
            byte bkReg = this.jesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.PAGE_OP.Address);
            // The upper nibble is kept and the lower nibble is forced to 1 whatever numLinks is.
            bkReg = (byte)((bkReg & 0xF0) | 0x1);
            this.jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.PAGE_OP.Address, bkReg);
        }
         
        public ulong PlayStartAddress
        {
            get
            {
                return this.jesdRegIo.ReadRegister32(FPGARegisterMap.FMC_JESD204.RDMA_ADDR3.Address);
            }
            set
            {
                // Only the low 32 bits are written; any higher bits of the ulong are dropped.
                this.jesdRegIo.WriteRegister32(FPGARegisterMap.FMC_JESD204.RDMA_ADDR3.Address, (uint)value);
            }
        }

        public ulong PlayLength
        {
            get
            {
                return this.jesdRegIo.ReadRegister32(FPGARegisterMap.FMC_JESD204.RDMA_BC3.Address);
            }
            set
            {
                this.jesdRegIo.WriteRegister32(FPGARegisterMap.FMC_JESD204.RDMA_BC3.Address, (uint)value);
            }
        }

        public bool EnableTx
        {
            get
            {                
                // With no links this returns true.
                foreach (IJesd204LinkController link in Links)
                {
                    // Each link's CSR_4 is read through its own page, which rewrites TX_PAGE on
                    // every read.
                    byte txCsr4Val = this.jesdPagedRegIo.ReadRegister(link.LinkNumber, FPGARegisterMap.FMC_JESD204.CSR_4.Address);
                    bool txEnabled = !((txCsr4Val & 0x1) == 0);                    
                    if (!txEnabled)
                    {
                        return false;
                    }
                }
                return true;
            }
            set
            {
                Enable(value);
            }
        }

        public PRBSMode PRBSMode
        {
            get
            {
                // The raw register byte is cast as it is, so a value outside 0..4 gives an unnamed
                // PRBSMode.
                return (PRBSMode)this.jesdRegIo.ReadRegister(FPGARegisterMap.FMC_JESD204.REG_PRBS.Address);
            }
            set
            {
                this.jesdRegIo.WriteRegister(FPGARegisterMap.FMC_JESD204.REG_PRBS.Address, (byte)value);
            }
        }

        public int DdrSelect
        {
            get
            {
                // Anything that is not DDR1 reads back as 1, including null before the first set.
                return (this.memIo == memIoDdr1) ? 0 : 1;
            }
            set
            {
                // Any value other than 0, including negatives, selects DDR2; the current memIo
                // only changes once this is set.
                this.memIo = (value == 0) ? memIoDdr1 : memIoDdr2;
            }
        }
    }
    
}
