/*
 * Sets up a DAC evaluation board by programming its clock chip and then the DAC, run as one
 * sequence transaction against a board context. Assigning the context finds the clock chip
 * (component id containing "AD9528") and the first other child whose id contains a supported DAC
 * name. DoInvoke reads the DAC's setup parameters and the board's clock settings into fields, and
 * picks the clock the DAC needs. setupClocks then searches for one frequency that the DAC clock,
 * the FPGA clock (lane rate / 40) and SYSREF all divide, and writes the PLL and output dividers
 * through the ad9528 helpers in a fixed order. After a one-second pause the DAC gets fixed
 * register writes, a lane crossbar mapping and its own named setup sequence, and its page groups
 * are returned to their earlier active pages.
 */
using System;
using System.Linq;
using System.Threading;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace Board.AD9172.Sequences
{
    /// <summary>
    /// The fields below are filled by the Context setter and by DoInvoke; setupClocks reads
    /// sysrefclk, sysrefsrc, setupsubclass and setupdctestmodeen straight from these fields rather
    /// than through its parameters.
    /// </summary>
    [ContextName("AD9172-EBZSetup")]
    public class AD9172_EBZBoardSetupSequence : DeviceSequenceTransaction
    {
        public InitializationWizardController controller;
        /// <summary>
        /// Product of channel and datapath interpolation, e.g. 4 × 8 = 32, handed to setupClocks as
        /// interp.
        /// </summary>
        int totalinterp;
        bool isFmcBoard;
        BoardBase board;
        AD9172Board boardAD9172;
        StandardMemoryChip dac;
        StandardMemoryChip ad9528;
        
        int setuplinkmode;
        int setupchannelinterp;
        int setupdatapathinterp;
        int setupsubclass;
        int l_name;

        IDeviceParameter<decimal> setupdacclk;
        IDeviceParameter<decimal> setuplanerate;

        /// <summary>
        /// 0 makes the clock chip the DAC clock source; any other value leaves clkin at 0, so
        /// output 1 is never programmed.
        /// </summary>
        int setupdacclksrc;
        /// <summary>
        /// 1 selects external SYSREF: outputs 3, 4 and 12 take the external path and no internal
        /// divider is written. Any other value uses the internal generator and sends pulses; both
        /// apply to subclass 1 only.
        /// </summary>
        int sysrefsrc;
        /// <summary>
        /// Used as the SYSREF rate in setupClocks; it enters the divider search and gets a PLL2
        /// output divider only when it is at least 3.8e6.
        /// </summary>
        double sysrefclk;
        /// <summary>
        /// Enumerated board reference: 0, 1, 2 and 3 map to 368.64, 245.76, 122.88 and 61.44 MHz in
        /// setupClocks, and any other value falls back to 122.88 MHz.
        /// </summary>
        int brdrefclk;
        /// <summary>
        /// With the clock chip as source, true makes it supply setuprealrefclk to the DAC's PLL;
        /// false makes it supply the full DAC rate, capped at 1.25e9.
        /// </summary>
        bool enablePll;
        double setuprealrefclk;
        /// <summary>
        /// When true, setupClocks sets the FPGA clock rate to 0, so output 9 is left unprogrammed
        /// and the lane rate plays no part in the divider search.
        /// </summary>
        bool setupdctestmodeen;

        /// <summary>
        /// Matched as substrings of each child's component id; the first child matching any entry
        /// wins, so the order of entries doesn't matter.
        /// </summary>
        private static readonly string[] SupportedChips = { "AD9172", "AD9174", "AD9173", "AD9171" };

        public AD9172_EBZBoardSetupSequence()
        {
        }

        public override IObjectNode Context {
            get {
                return base.Context;
            }
            set {
                base.Context = value;

                // Setting the context also resolves the chips every helper uses. A value that
                // isn't a BoardBase leaves board null, and the Children lookup then throws. If no
                // child matches, dac or ad9528 stays null.
                if (value != null)
                {
                    board = value as BoardBase;
                    ad9528 = board.Children.OfType<StandardMemoryChip>().FirstOrDefault(chip => chip.Info.ComponentId.Contains("AD9528"));
                    // ad9528 must be found first, because this filter excludes it so the clock
                    // chip is never also taken as the DAC.
                    dac = board.Children.OfType<StandardMemoryChip>().FirstOrDefault(chip => chip != ad9528 && SupportedChips.Any(
                        id => chip.Info.ComponentId.Contains(id)));
                }
                else
                {
                    board = null;
                    dac = null;
                    ad9528 = null;
                }
            }
        }

        protected override void DoInvoke()
        {
            // The getter returns base.Context, so this assigns the current context back through
            // the setter and redoes the chip lookup from the board's present children before
            // anything is read.
            Context = Context ?? base.Context;
            // Must be an AD9172Board; otherwise this is null and reading its clock settings below
            // throws.
            boardAD9172 = Context as AD9172Board;

            // Start empty so the finally block restores nothing if a parameter read throws before
            // the snapshot is taken.
            var paused = new PageGroup[0];
            var activePages = new int[0];
            setupdacclk = dac.Parameters.FindParameter("SetupDACCLK") as IDeviceParameter<decimal>;
            setuplanerate = dac.Parameters.FindParameter("SetupLaneRate") as IDeviceParameter<decimal>;
            // The (int) and (bool) casts unbox, so each parameter's Data must hold exactly that
            // type or an InvalidCastException is thrown. SetupRealRefClk and setupsysrefclk go
            // through Convert and accept any convertible number.
            setupsubclass = (int)dac.Parameters.FindParameter("SetupSubclass").Data;
            setupchannelinterp = (int)dac.Parameters.FindParameter("SetupChannelInterp").Data;
            setupdatapathinterp = (int)dac.Parameters.FindParameter("SetupDatapathInterp").Data;
            enablePll = (bool)dac.Parameters.FindParameter("SetupEnablePLL").Data;
            setuprealrefclk = Convert.ToDouble(dac.Parameters.FindParameter("SetupRealRefClk").Data);
            setupdctestmodeen = (bool)dac.Parameters.FindParameter("SetupDCTestModeEn").Data;
            setuplinkmode = (int)dac.Parameters.FindParameter("SetupLinkMode").Data;
            l_name = (int)dac.Parameters.FindParameter("L_NAME").Data;
            setupdacclksrc = boardAD9172.setupdacclksrc;
            brdrefclk = boardAD9172.setupbrdrefclk;
            sysrefsrc = boardAD9172.setupsysrefsrc;
            sysrefclk = Convert.ToDouble(boardAD9172.setupsysrefclk);
            // Decimal parameters are converted to double for the clock arithmetic, which later
            // compares quotients of these rates exactly against whole numbers.
            double dacrate = (double)setupdacclk.Data;
            double laneRate = (double)setuplanerate.Data;
            totalinterp = setupchannelinterp * setupdatapathinterp;

            try
            {
                // Snapshot of each page group's active page, ordered by name. The finally block
                // writes these indices back, so whatever the setup writes do, each group ends on
                // the page it had.
                paused = dac.MemoryMap.PageGroups.OrderBy(pg => pg.PageGroupName).ToArray();
                activePages = paused.Select(pg => pg.ActivePageIndex).ToArray();

                // clkin is the frequency the clock chip must deliver to the DAC, with 0 meaning
                // none. With the PLL enabled it is the DAC PLL reference; otherwise it is the DAC
                // rate itself, e.g. 1e9 passes but 1.5e9 throws.
                var clkin = 0.0;
                if (setupdacclksrc == 0)
                {
                    if (enablePll)
                    {
                        clkin = setuprealrefclk;
                    }else
                    {
                        clkin = dacrate;
                        if (clkin > 1.25e9)
                        {
                            throw new Exception("The DAC clock source chosen is set to the AD9528 which can not pass clocks > 1.25GHz. Please either directly clock the DAC and select that source or use a DAC rate of <= 1.25GHz.");
                        }
                    }
                }
                else
                {
                    clkin = 0.0;
                }

                // The clock chip is fully programmed here, and only after it and the one-second
                // pause is any DAC register written.
                setupClocks(dacrate, laneRate, totalinterp, clkin, brdrefclk);
                Thread.Sleep(1000);
                configureAD917x();
            }
            finally
            {
                // Runs even when a step throws; activePages holds one index per paused group,
                // taken in the same order.
                int i = 0;
                foreach (var pg in paused)
                    pg.ActivePageIndex = activePages[i++];
            }
            return;
        }


        public void configureAD917x()
        {
            // Looked up by exact name on the DAC and executed only after the direct register
            // writes below.
            var ad917xseq = dac.Sequences.FirstOrDefault(seq => seq.Name == "@AD917xSetup");

            ad917x_req_writes();
            ad917x_xbar_phypd();
            TransactionManager.ExecuteTransaction(ad917xseq);
        }

        
        /// <summary>
        /// Fixed values that depend on no setup parameter, written in this order from the core
        /// reset at address 0 to the analog reset at 0x90.
        /// </summary>
        public void ad917x_req_writes()
        {
            dac.WriteAddress(0, 0x3c);    // digital core reset

            dac.WriteAddress(0x1de, 3);   // clk enable - both BGs, DACPLL
            dac.WriteAddress(0x91, 0x0);  // analog enables
            dac.WriteAddress(0x83, 0x82); // power enables
            dac.WriteAddress(0x85, 0x12); // power enables
            dac.WriteAddress(0x206, 1);    // enable main synthesizer datapath (nco, mixer) for 8 chan
            dac.WriteAddress(0x705, 1);   // chan pd recon, enable chan datapath control bits LMFC
            dac.WriteAddress(0x90, 0x0);  // reset analog registers
        }
        
        public void ad917x_xbar_phypd()
        {
            //* see also Table 24, AD917xTRM Rev 0
            int[] xbar_phypd = { 7, 6, 5, 4, 2, 0, 1, 3 };

            // Each register packs two 3-bit table entries, the first in bits 0-2 and the next
            // shifted into bits 3-5: 0x308 gets 7 + (6 << 3) = 55, 0x309 gets 5 + 32 = 37, 0x30A
            // gets 2 + 0 = 2 and 0x30B gets 1 + 24 = 25.
            dac.WriteAddress(0x308, (ushort)(xbar_phypd[0] + (xbar_phypd[1] << 3)));
            dac.WriteAddress(0x309, (ushort)(xbar_phypd[2] + (xbar_phypd[3] << 3)));
            dac.WriteAddress(0x30A, (ushort)(xbar_phypd[4] + (xbar_phypd[5] << 3)));
            dac.WriteAddress(0x30B, (ushort)(xbar_phypd[6] + (xbar_phypd[7] << 3)));
        }

        /// <summary>
        /// Writes 1 to address 15 (0x00F). The pulse, calibration and sync helpers call it after
        /// each set and clear, and setupClocks calls it once before calibration.
        /// </summary>
        public void ad9528RegUpdate()
        {
            ad9528.WriteAddress(15, 1);
        }

        public void ad9528PowerUp()
        {
            // The clock chip's reset, found by its sequence id (the chip names the sequence itself).
            ad9528.Sequences.TryGetSequence("@Reset", out var reset);
            // Runs before the writes below and so before every other clock chip write in
            // setupClocks.
            TransactionManager.ExecuteTransaction(reset);

            ad9528.WriteAddress(0, 0x99);       //put in SDO active and LSB first
            ad9528.WriteAddress(0, 0x18);               //soft reset

            //setup priority monitor
            ad9528.WriteAddress(0x500, 0x10);
            ad9528.WriteAddress(0x501, 0xE5);
            ad9528.WriteAddress(0x502, 0x2D);
            ad9528.WriteAddress(0x503, 0x1A);
            ad9528.WriteAddress(0x504, 0xC2);
        }

        /// <summary>
        /// Each 10-bit divider is split into an 8-bit low byte and a 2-bit high part (mask 0x300,
        /// shifted down 8), so 4 writes 4 and 0 while 1023 writes 0xFF and 3; bits above 9 are
        /// dropped. setupClocks passes Ra for both Ra and Rb.
        /// </summary>
        public void ad9528SetupPLL1(string refSrc = "refA", int Ra=4, int Rb=4, int N1=4)
        {
            // Reference divider
            ad9528.WriteAddress(0x100, (ushort)(0xFF & Ra));          // RA lsb
            ad9528.WriteAddress(0x101, (ushort)((0x300 & Ra) >> 8)); // RA msb

            // Feedback divider
            ad9528.WriteAddress(0x102, (ushort)(0xFF & Rb));          // RB lsb
            ad9528.WriteAddress(0x103, (ushort)((0x300 & Rb) >> 8)); // RB msb

            // N divider
            ad9528.WriteAddress(0x104, (ushort)(0xFF & N1));          // N lsb
            ad9528.WriteAddress(0x105, (ushort)((0x300 & N1) >> 8)); // N msb

            ad9528.WriteAddress(0x106, 0xA);      // PFD Polarity, Charge Pump, Polarity, VCO Divider
            ad9528.WriteAddress(0x107, 0x3);      // Auto Recovery Mode

            var effRefSrc = 0;
            var refSel = 0;
            // Only "refA" (0x68, select 2) and "refB" (0x70, select 3) are accepted. Any other
            // string throws after the divider writes and the 0x106-0x107 writes have already been
            // made.
            switch (refSrc)
            {
                case "refA":
                    effRefSrc = 0x68;
                    refSel = 2;
                    break;
                case "refB":
                    effRefSrc = 0x70;
                    refSel = 3;
                    break;
                default:
                    throw new Exception("AD9528SetupPLL1 got unexpected value.");
            }
            ad9528.WriteAddress(0x108, (ushort)effRefSrc);      
            ad9528.WriteAddress(0x109, 0);      

            ad9528.WriteAddress(0x10A, (ushort)refSel);      
        }

        public void ad9528SetupPLL2(int M1=5, int N2=6, int R1=1)
        {
            // Calculate P and A values for N Divider, N = N2 * 4/5
            var P_N = (N2 * M1) / 4;
            var A_N = (N2 * M1) % 4;

            // Title 57 PLL2_N2_A
            ad9528.WriteAddress(0x200, 0xE6);      // N2 prescaler dvalue, VCO max freq = 4.2GHz

            //Title 58 PLL2_N2_P_A
            ad9528.WriteAddress(0x201, (ushort)((A_N << 6) + P_N));      // B divider, A divider

            // Title 59  PLL2 R1 Divider
            if (R1 == 1) {
                ad9528.WriteAddress(0x202, 0x3);  // PLL2 R1_DIV_2_1
                ad9528.WriteAddress(0x203, 0x10);      // PLL2 R1_DIV_4_3  
                ad9528.WriteAddress(0x207, 0);            // Disable PLL2 Ref doubler (bit 0)
            }
            else if (R1 == 0.5) {
                ad9528.WriteAddress(0x202, 0x23);  // PLL2 R1_DIV_2_1 : No division by 2 (bit 5)
                ad9528.WriteAddress(0x203, 0x10);        // PLL2 R1_DIV_4_3
                ad9528.WriteAddress(0x207, 1);              // Enable PLL2 Ref doubler
            }
            else {
                // setupClocks passes R1 as 1, 2 or 4; values other than 1 land here, and only
                // their low 5 bits reach 0x207, so 2 and 4 are written unchanged.
                ad9528.WriteAddress(0x202, 0x3); // : Set VCO divider to 16 (00011) for VCO Range 2.8-4.2GHz per Recomendation
                ad9528.WriteAddress(0x203, 0x10);    // : Reference divide by R1=16
                ad9528.WriteAddress(0x207, (ushort)(R1 & 0b0011111));// Set PLL2 R1 divider
            }

            // Title 60 PLL2_M1_CP
            ad9528.WriteAddress(0x204, (ushort)(M1 & 0b00000111));
            // Title 61 PLL2_LOOP_FILTER        Using settings from AD9528 evaluation software
            ad9528.WriteAddress(0x205,       0x2A);     
            ad9528.WriteAddress(0x206,   0);              // ADDR 0x206 Acts as MSB for 0x205

            // Title 62 PLL2_N2 div msb
            ad9528.WriteAddress(0x208, (ushort)((N2-1) & 0b0000011111111));    // N2 divider LSB
            // 0x208 holds N2 - 1 in 8 bits, so the range 1..256 that setupClocks allows maps to
            // 0..255, e.g. 6 gives 5.
            ad9528.WriteAddress(0x209, 0);    // MSB of the N divider.
        }

        /// <summary>
        /// Output n is programmed at 0x300 + 3 × n, e.g. 1 → 0x303, 3 → 0x309, 4 → 0x30C, 9 → 0x31B
        /// and 12 → 0x324. The divider is used only for "pll2". Any source other than the four
        /// handled throws after base + 1 has been written.
        /// </summary>
        public void ad9528ConfigureOutput(int output, int divider, int digDelay, int anaDelay, string source = "None")
        {
            // OUTx backup reg starts at 0x300, 
            // register is registerEnabl[0:0], VCO_DIV_SEL[1:4], CLK_SEL[5:6]
            // Each subsequent register is offset by 3.
            // Register 0 Control ALlignment, VCO_DIV_SEL, and CLK_SEL
            // Register 1 HD Dynamic Digital Delay Coarse Step programming (ignored)
            // Register 2 Channel Divider 0 Output Driver Configuration
            var CompRegBase = 0x300 + (3 * output);     //Registers start at 0x300, each channel is separated by 3


            // Control reg is B1B0 11110000 b3-0 = 0;
            int controlRegAna;
            // A nonzero analog delay sets bit 4 and keeps only its low 4 bits, e.g. 5 → 0x15 and
            // 20 → 0x14; setupClocks always passes 0.
            if (anaDelay == 0)
            {
                controlRegAna = 0;
            }
            else
            {
                controlRegAna = 0b00010000 + (0b00001111 & anaDelay);
            }

                int controlRegDig;
            // A nonzero digital delay keeps only its low 6 bits, e.g. 70 → 6.
            if (digDelay == 0)
            {
                controlRegDig = 0;
            }
            else
            {
                controlRegDig = 0b00111111 & digDelay;
            }


            // Written first for every source; the sysBlock and extSys branches then overwrite it
            // with 0.
            ad9528.WriteAddress((ushort)(CompRegBase+1), (ushort)controlRegDig);

            if (source == "pll1")
            {
            ad9528.WriteAddress((ushort)(CompRegBase), (ushort)(0b00100000 + controlRegAna));
            }
            else if (source == "pll2")
            {
                // The control register is written before the divider is checked, so a rejected
                // divider still leaves base and base + 1 programmed. A divider d is stored as d -
                // 1, e.g. 3 → 2 and 256 → 255.
                ad9528.WriteAddress((ushort)(CompRegBase), (ushort)controlRegAna);
                if (divider == 0)
                {
                    throw new Exception("Not able to determine  a divider ratio for AD9528 dividers based on clock selection choices. Choose another clock configuration.");
                }
                else if (divider > 256 || divider < 1)
                {
                    throw new Exception("Requested divider is outside the supported range for the AD9528. Choose another clock configuration.");
                }
                ad9528.WriteAddress((ushort)(CompRegBase + 2), (ushort)((divider - 1) & 0b11111111));
            }
            else if (source == "sysBlock")
            {
                // sysBlock and extSys write identical values: bit 6 plus the analog delay at base,
                // 0 at base + 1 and 0x3F at base + 2.
                ad9528.WriteAddress((ushort)(CompRegBase), (ushort)(0b01000000 + controlRegAna));
                ad9528.WriteAddress((ushort)(CompRegBase + 1), 0);
                // Register 2 Channel Divider 0 Output Driver Configuration
                ad9528.WriteAddress((ushort)(CompRegBase+2), 0b00111111);
            }
            else if (source == "extSys")
            {
                ad9528.WriteAddress((ushort)(CompRegBase), (ushort)(0b01000000 + controlRegAna));
                ad9528.WriteAddress((ushort)(CompRegBase + 1), (0)); // Register 1, upper two bits (0-1) digital delay, bits 2-7 = 0x0
                ad9528.WriteAddress((ushort)(CompRegBase + 2), (0b00111111)); //Reg 2, lower 6 bits (0-5) control delay, bits 6-7 = 0x0
            }
            else
            {
                throw new Exception("Unexpected source");
            }

        }

        /// <summary>
        /// "ext" clears 0x403 and writes 2 to 0x404. "int" also writes the divider at 0x400-0x402
        /// and writes 4 to 0x404. Any other string writes 0x80 and 2 without a divider.
        /// </summary>
        public void ad9528SysrefSetup(string source = "int", double intSysrefFreq = 360e3)
        {
            ushort rfcnfg = 2;
            ushort controlReg = 128;
            if (source == "ext")
            {
                controlReg = 0;
            }

            // Set Divider R3
            if (source == "int")
            {
                 // Theortical Max must be 3.84MHz!!!
                if (intSysrefFreq > 3.84e6)
                {
                    throw new Exception("AD9528 Internal Sysref Frequencies > 3.84MHz not supported. Supply an external SYSREF clock to J5 SMA at the SYSREF clock frequnecy shown in the wizard.");
                }
                // The division from 122.88 MHz must be a whole power of two; otherwise it is
                // rounded up to the next one. For example, 360e3 gives 341.33, which becomes 512
                // (240 kHz), while 3.84e6 gives exactly 32.
                double prescale = 122.88e6 / intSysrefFreq;               
                bool powerOfTwo = ((((int)prescale) & (((int)prescale)-1)) == 0) & (((int)prescale)!=0);
                if (((int)prescale !=prescale) | !powerOfTwo )
                {
                    prescale = Math.Pow(2, Math.Ceiling(Math.Log(prescale, 2)));
                    intSysrefFreq = 122.88e6 / prescale;
                }
                // Half the division is written as 16 bits: 512 writes 0 to 0x400 and 1 to 0x401,
                // while 32 writes 16 and 0.
                ad9528.WriteAddress(0x400, (ushort)(0xff & ((int)(prescale/2))));      // prescale LSB
                ad9528.WriteAddress(0x401, (ushort)((0xff00 & ((int)(prescale/2))) >> 8));    // prescale MSB
                ad9528.WriteAddress(0x402, 0);    // SYSREF trigger mode, R2 and R3 divider
                rfcnfg = 4;
            }
            ad9528.WriteAddress(0x403, controlReg);    // Number of bursts, burst mode, and SSYNC enable
            ad9528.WriteAddress(0x404, rfcnfg);    // Enable, Select source, Ext input default delay
        }

        /// <summary>
        /// 8 &lt;&lt; 1 is 0x10, so 0x403 goes to 0x90 and then to 0x91, with an update after each;
        /// this replaces the 0x80 that ad9528SysrefSetup wrote. setupClocks runs ad9528Sync
        /// afterwards, as its call site requires.
        /// </summary>
        public void ad9528sendSysrefPulses() {
            // Disable trigger
            ushort sinstuff = 8;
            ad9528.WriteAddress(0x403, (ushort)(0b10000000 + (sinstuff << 1)));
            ad9528RegUpdate();
            // Set Soft TRIG bit to generate pulses
            ad9528.WriteAddress(0x403, (ushort)(0b10000001 + (sinstuff << 1)));
            ad9528RegUpdate();
        }

        /// <summary>
        /// Sets bit 0 of 0x203 for one update and then restores 0x10, the value ad9528SetupPLL2
        /// wrote there.
        /// </summary>
        public void ad9528CalVCO()
        {
            ad9528.WriteAddress(0x203, 0b00010001);    // PLL2 extended vco calibration for internal VCO calibration

            ad9528RegUpdate();
            ad9528.WriteAddress(0x203, 0b00010000);    //Removed VCO cal bit

        }

        /// <summary>
        /// Sets 0x32A to 1 and back to 0, with an update after each level, so the change is a
        /// single set-then-clear.
        /// </summary>
        public void ad9528Sync()
        {
            ad9528.WriteAddress(0x32A, 1);  // Synchronize outputs after settings change
            ad9528RegUpdate();
            ad9528.WriteAddress(0x32A, 0);
            ad9528RegUpdate();
        }

        public void setupClocks(double fdac, double bitrate, int interp, double clkin=122.88e6, int brdRefClkenum=2, bool enSYSREF = true)
        {

            // The FPGA clock is the lane rate over 40, e.g. 9.8304e9 gives 245.76e6; DC test mode
            // zeroes it, which leaves it out of the search and out of output 9.
            var fdist = bitrate / 40.0;
            var sd5VcoMin = 3.8e6;
            if (setupdctestmodeen)
            {
                fdist = 0;
            }

            double sd5VcoRef = 0.0;
            switch (brdRefClkenum)
            {
                case 0:
                    sd5VcoRef = 368.64e6;
                    break;
                case 1:
                    sd5VcoRef = 245.76e6;
                    break;
                case 2:
                    sd5VcoRef = 122.88e6;
                    break;
                case 3:
                    sd5VcoRef = 61.44e6;
                    break;
                default:
                    sd5VcoRef = 122.88e6;
                    break;
            }

            double prescale = 0.0;
            // References above 60 MHz are divided down to 30.72 MHz, so Ra is 12, 8, 4 or 2 for
            // the four enumerated rates.
            if (sd5VcoRef > 60e6)
            {
                prescale = 30.72e6;
            }
            else
            {
                prescale = sd5VcoRef;
            }

            var Ra = sd5VcoRef / prescale;
            // Ra must be a whole number no larger than 1023, the 10-bit limit that ad9528SetupPLL1
            // writes.
            if (Convert.ToInt16(Ra)!=Ra || Ra>1023 ){
                throw new Exception(String.Join("Board Reference Divider Ra value of {0} not possible", Ra));
            }

            var sysClkRate = sysrefclk;

            var fPFD1 = 0.0;
            // Tried in order; the trailing 0 is a sentinel, reached only when 5, 4 and 3 all
            // failed, and it throws.
            int[] preDivVec = new int[] { 5, 4, 3, 0 }; // Possible VCO pre-divider values
            int PreDiv = 0;
            double fVCO;
            double sd2vcoref = 122.88e6;
            double R1 = 1;
            double N2 = 1;
            // fPFD1 is 0 here, so N1 starts at 0, and the outer success test cannot pass until the
            // inner search has set R1, N1 and N2 all nonzero.
            double N1 = fPFD1 / N2 / prescale;
            int DAC_SYSREF;
            int LOGIC_FPGA_SYSREF;
            int SYSREF;
            foreach (var divi in preDivVec)
            {
                var iterstart = 0;
                fPFD1 = 0;
                PreDiv = divi;
                if (PreDiv == 0)
                {
                    throw new Exception("AD9528 can't generate requested FPGA and reference clocks, try a different value of 'Desired Ref Clock' for the DAC PLL.");
                }

                // iterstart bounds the multiplier: 256 over the ratio of the two rates that form
                // fPFD1, rounded to the nearest integer by Convert.ToInt16. Equal rates give 256,
                // and 122.88e6 against 250e6 gives 256 / 2.0345 ≈ 126. With fewer than two usable
                // rates it is 256.
                if (clkin != 0 && fdist != 0)
                {
                    if (clkin > fdist)
                    {
                        iterstart = Convert.ToInt16(256 / (clkin / fdist));
                    }
                    else
                    {
                        iterstart = Convert.ToInt16(256 / (fdist / clkin));
                    }
                }
                else if (clkin != 0 && sysClkRate >= sd5VcoMin)
                {
                    if (clkin > sysClkRate)
                    {
                        iterstart = Convert.ToInt16(256 / (clkin / sysClkRate));
                    }
                    else
                    {
                        iterstart = Convert.ToInt16(256 / (sysClkRate / clkin));
                    }
                }
                else if (fdist != 0 && sysClkRate >= sd5VcoMin)
                {
                    if (sysClkRate > fdist)
                    {
                        iterstart = Convert.ToInt16(256 / (sysClkRate / fdist));
                    }
                    else
                    {
                        iterstart = Convert.ToInt16(256 / (fdist / sysClkRate));
                    }
                }
                else
                {
                    iterstart = 256;
                }

                for (var div = 1; div <= iterstart + 1; div++)
                {
                    // fPFD1 is div times the least common multiple of the first usable pair,
                    // trying clkin with fdist, then clkin with SYSREF, then fdist with SYSREF.
                    // SYSREF counts only from 3.8e6, and with all three present it is left out and
                    // checked only by its divider later. One rate gives a plain multiple; none
                    // gives 737.28e6.
                    if (clkin != 0 && fdist != 0)
                    {
                        fPFD1 = div * clkin * fdist / gcd(clkin, fdist);
                    }
                    else if (clkin != 0 && sysClkRate >= sd5VcoMin)
                    {
                        fPFD1 = div * clkin * sysClkRate / gcd(clkin, sysClkRate);
                    }
                    else if (fdist != 0 && sysClkRate >= sd5VcoMin)
                    {
                        fPFD1 = div * sysClkRate * fdist / gcd(sysClkRate, fdist);
                    }
                    else if (clkin != 0)
                    {
                        fPFD1 = div * clkin;
                    }
                    else if (fdist != 0)
                    {
                        fPFD1 = div * fdist;
                    }
                    else if (sysClkRate >= sd5VcoMin)
                    {
                        fPFD1 = div * sysClkRate;
                    }
                    else
                    {
                        fPFD1 = 737.28e6;
                    }

                    // fVCO rises with div, so values below 3.45e9 move on to the next div, and
                    // values above 4.025e9 end the search for this pre-divider.
                    fVCO = PreDiv * fPFD1;

                    if (fVCO < 3.45e9)
                    {
                        continue;
                    }
                    else if (fVCO >= 3.45e9 && fVCO <= 4.025e9)
                    {
                        if (fPFD1 == 0 | prescale == 0)
                        {
                            throw new Exception("No fdist or fPFD1 provided to helper function");
                        }
                        var N = 0.0;
                        var N1try = 0.0;
                        var N2try = 0.0;
                        // rDiv sets the PLL2 reference to 122.88e6 / rDiv, so N equals rDiv. N2
                        // must come out whole and at most 256, and N1 whole and at most 1023. The
                        // trailing 0 resets all three before breaking, so a failed search leaves
                        // zeros and this div is rejected.
                        foreach (var rDiv in new int[] { 1, 2, 4, 0 })
                        {
                            N = 0;
                            N1try = 0;
                            N2try = 0;
                            if (rDiv == 0)
                            {
                                break;
                            }
                            sd2vcoref = 122.88e6 / rDiv;
                            N = 122.88e6 / sd2vcoref;

                            if ((Convert.ToInt16(N) == N | N == 0.5) & N <= 31)
                            {
                                N2try = fPFD1 / sd2vcoref;
                                if (Convert.ToInt16(N2try) == N2try & N2try <= 256)
                                {
                                    N1try = fPFD1 / N2try / prescale;
                                    if (Convert.ToInt16(N1try) == N1try & N1try <= 1023)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // Example with clkin = fdist = 245.76e6 and PreDiv 5: div 1 and 2 give
                        // fVCO of 1.2288e9 and 2.4576e9, and div 3 gives fPFD1 = 737.28e6 and fVCO
                        // = 3.6864e9. rDiv 1 then yields R1 = 1, N2 = 6 and N1 = 737.28e6 / 6 /
                        // 30.72e6 = 4.
                        R1 = N;
                        N1 = N1try;
                        N2 = N2try;
                        if (R1 != 0 && N1 != 0 && N2 != 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                if (R1 != 0 && N1 != 0 && N2 != 0)
                {
                    break;
                }
            }
            var R1fin = Convert.ToInt16(R1);
            var N2fin = Convert.ToInt16(N2);
            var N1fin = Convert.ToInt16(N1);
            if (fPFD1 == 0)
            {
                throw new Exception("AD9528 can't generate requested clocks, try a different value of reference clock for internal PLL.");
            }

            var outputDivider_DAC_SYSREF = 0.0;
            var outputDivider_SDOther = 1.0;
            var outputDivider_SY_FPGA = 0.0;

            // Each output divider is fPFD1 over its rate and must be whole; in the example,
            // 737.28e6 / 245.76e6 = 3 for both the DAC and FPGA outputs. An absent DAC or FPGA
            // rate leaves 0 and that output is skipped, while SYSREF below 3.8e6 leaves 1.
            if (clkin != 0)
            {
                outputDivider_DAC_SYSREF = fPFD1 / clkin;
            }
            DAC_SYSREF = Convert.ToInt16(outputDivider_DAC_SYSREF);
            if (DAC_SYSREF != outputDivider_DAC_SYSREF)
            {
                throw new Exception("AD9528 error in calculating CLKIN divider");
            }

            if (fdist != 0)
            {
                outputDivider_SY_FPGA = fPFD1 / fdist;
            }
            LOGIC_FPGA_SYSREF = Convert.ToInt16(outputDivider_SY_FPGA);
            if (LOGIC_FPGA_SYSREF != outputDivider_SY_FPGA)
            {
                throw new Exception("AD9528 error in calculating FPGA clock divider");
            }

            if (sysClkRate >= sd5VcoMin)
            {
                outputDivider_SDOther = fPFD1 / sysClkRate;
            }
            SYSREF = Convert.ToInt16(outputDivider_SDOther);
            if (SYSREF != outputDivider_SDOther)
            {
                throw new Exception("AD9528 error in calculating SYSREF divider");
            }

            // The programming order is reset, PLL1, PLL2, outputs, SYSREF, an update, VCO
            // calibration and then output sync.
            ad9528PowerUp();

            // Ra serves as both the reference and the feedback divider; in the example PLL1 gets
            // 4, 4, 4 and PLL2 gets 5, 6, 1.
            ad9528SetupPLL1("refA", (int)Ra, (int)Ra, N1fin);
            ad9528SetupPLL2(PreDiv, N2fin, R1fin);

            var controlRegAna = 0;
            var controlRegDig = 0;

            if (DAC_SYSREF!=0) {
            ad9528ConfigureOutput(1, DAC_SYSREF, controlRegDig, controlRegAna, "pll2");
            }
            if (LOGIC_FPGA_SYSREF != 0) {
            ad9528ConfigureOutput( 9, LOGIC_FPGA_SYSREF,controlRegDig, controlRegAna, "pll2");
            }
            // SYSREF outputs 3, 4 and 12 are set only for subclass 1. An internal SYSREF below
            // 3.8e6 feeds them from the SYSREF block instead of a PLL2 divider.
            if (setupsubclass == 1)
            {
                if (sysrefsrc == 1)
                {
                    ad9528ConfigureOutput( 3, 0, controlRegDig, controlRegAna,"extSys");
                    ad9528ConfigureOutput( 4, 0,controlRegDig, controlRegAna, "extSys");
                    ad9528ConfigureOutput( 12, 0,controlRegDig, controlRegAna, "extSys");
                }
                else
                {
                    var sysOutSrc = sysClkRate >= sd5VcoMin ? "pll2" : "sysBlock";
                    ad9528ConfigureOutput(3, SYSREF,controlRegDig, controlRegAna, sysOutSrc);
                    ad9528ConfigureOutput(4, SYSREF,controlRegDig, controlRegAna, sysOutSrc);
                    ad9528ConfigureOutput(12, SYSREF,controlRegDig, controlRegAna, sysOutSrc);
                }
                // With the internal source, a sysrefclk above 3.84e6 makes ad9528SysrefSetup throw
                // after these outputs have already been written.
                var sysrefsrcstr = "int";
                if (sysrefsrc==1)
                {
                    sysrefsrcstr = "ext";
                    ad9528SysrefSetup(source: sysrefsrcstr, intSysrefFreq:sysClkRate);
                }
                else
	            {
                    ad9528SysrefSetup(source: sysrefsrcstr, intSysrefFreq: sysClkRate);
                    ad9528sendSysrefPulses(); // MUST call sync after sending these.
	            }
                
            }


            ad9528RegUpdate();
            ad9528CalVCO();

            ad9528Sync();


            // Bit 0 of 0x508 is tested; when it is clear, one more read follows after 1 ms.
            var pllStatus = ad9528.ReadAddress(0x508);      // Checking PLL Lock Status
            if ((pllStatus&0b1)==0)
	        {
                Thread.Sleep(1);
                pllStatus = ad9528.ReadAddress(0x508);
            }
        }

        /// <summary>
        /// Calculate the greatest common divisor of two double floats.
        /// </summary>
        /// <param name="value1"> first double value </param>
        /// <param name="value2"> second double value</param>
        /// <returns> greatest common divisor (in double float) </returns>
        public double gcd(double value1, double value2)
        {
            // Euclid's algorithm on doubles using the remainder operator. For 245.76e6 and
            // 307.2e6, 307.2e6 % 245.76e6 = 61.44e6, then 245.76e6 % 61.44e6 = 0, so 61.44e6 is
            // returned. If either input is 0, the other is returned.
            while (value1 != 0 && value2 != 0)
            {
                if (value1 > value2)
                    value1 %= value2;
                else
                    value2 %= value1;
            }
            return Math.Max(value1, value2);
        }



    }
}
