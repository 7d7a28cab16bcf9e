/*
 * Configures an evaluation board that holds an AD917x-family DAC and an HMC7044 clock chip. The
 * board parameter ClockOrDacConfig decides whether it programs the clock chip, the DAC, or both
 * with the clocks first. Setting Context finds both chips among the board's children. DoInvoke
 * then copies DAC and board parameters into fields, dispatches, and restores every DAC page
 * group's active page afterwards, even when programming throws. setupClocks sets a GPIO
 * clock-source select, resets the HMC7044, derives PLL and output dividers from the lane rate and
 * reference clocks using gcd and lcm, writes PLL1, PLL2 and all outputs in that order, then pulses
 * a register update.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using System.Threading;

namespace Board.AD9172.Sequences
{
    [ContextName("AD917x-FMCEBZSetup")]
    public class AD917x_FMCEBZBoardSetupSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Substrings matched against each child's ComponentId in the Context setter. The first
        /// board child other than the clock chip that contains any of them becomes dac, so child
        /// order decides the result when several match.
        /// </summary>
        private static readonly string[] SupportedChips =
        {
            "AD9172",
            "AD9174",
            "AD9173",
            "AD9171",
        };

        public InitializationWizardControllerFMC controller;
        /// <summary>
        /// Product of channel and datapath interpolation, for example 4 × 6 = 24, computed in
        /// DoInvoke and handed to setupClocks as interp.
        /// </summary>
        private int totalinterp;
        private BoardBase board;
        private AD9172Board boardAD9172;
        /// <summary>
        /// Resolved by the Context setter and null when no matching child exists. Methods here
        /// dereference them directly, so both chips must be present before DoInvoke runs.
        /// </summary>
        private StandardMemoryChip dac, hmc7044;
        /// <summary>
        /// Copies of DAC parameters taken at the start of DoInvoke; they keep the values of the
        /// last invocation until the next one.
        /// </summary>
        private int setuplinkmode, setupchannelinterp, setupdatapathinterp, setupsubclass, l_name;
        private bool subClass;
        /// <summary>
        /// Kept as parameter objects rather than values. DoInvoke converts them to double for
        /// setupClocks, and setupClocks reads setuplanerate.Data again as a decimal for the SYSREF
        /// calculation.
        /// </summary>
        private IDeviceParameter<decimal> setupdacclk, setuplanerate;
        private int sysrefsrc;
        /// <summary>
        /// sysrefclk is copied from the board in DoInvoke. brdrefclk is the HMC7044 reference in
        /// Hz, set only through HmcRefClkin; a value of 0 makes setupClocks stop right after the
        /// chip reset.
        /// </summary>
        private double sysrefclk, brdrefclk;
        private bool enablePll;
        private double setuprealrefclk;
        /// <summary>
        /// Above 0, setupClocks takes the data-path rate from the DAC reference input, or 122.88
        /// MHz when that is 0. At exactly 0 it programs the DIV40 output.
        /// </summary>
        private int dcTestModeOpt;
        private double dacRefClkin;
        private int dacClkSource;
        private int dirDacClkSource;
        /// <summary>
        /// Inclusive upper bound for R1, N1, R2 and the SYSREF divider; it fits in the 12 bits (8 +
        /// 4) that the divider register pairs receive.
        /// </summary>
        private readonly int HMC_OUT_DIVIDER_MAX = 4094;
        /// <summary>
        /// PLL2 phase-detector ceiling in Hz. setupClocks scales its PFD up to at most this value,
        /// requires the PFD to divide it, and sets R2 to this value divided by the PFD.
        /// </summary>
        private readonly double HMC_FPFD2 = 245760000.0;
        /// <summary>
        /// Static flag that stays 0 until the first setupClocks reaches its end in the process.
        /// Interlocked.Exchange sets it to 1 atomically, so concurrent instances add the listeners
        /// only once.
        /// </summary>
        private static int debugListenersAdded;

        /// <summary>
        /// Write-only inputs for setupClocks. Their backing fields default to 0 and DoInvoke passes
        /// them unchanged, so they must be assigned before the sequence is invoked.
        /// </summary>
        public double DacRefClkin
        {
            set { dacRefClkin = value; }
        }

        public double HmcRefClkin
        {
            set { brdrefclk = value; }
        }

        /// <summary>
        /// 0 makes the HMC7044 DACCLK output use the divider fvco / DacRefClkin. 1 together with
        /// DirDacClkSource 1 selects direct mode, where setupClocks replaces the reference input
        /// with the data-path rate and the DACCLK divider is 1.
        /// </summary>
        public int DacClkSource
        {
            set { dacClkSource = value; }
        }

        public int DirDacClkSource
        {
            set { dirDacClkSource = value; }
        }

        /// <summary>
        /// The setter expects a BoardBase and re-resolves both chips on every assignment. The clock
        /// chip is picked first so the DAC search can exclude it, which keeps one part from filling
        /// both roles if its ComponentId matched both.
        /// </summary>
        public override IObjectNode Context
        {
            get { return base.Context; }
            set
            {
                base.Context = value;
                if (value != null)
                {
                    // A non-null value that is not a BoardBase leaves board null, and the next
                    // line then throws NullReferenceException.
                    board = value as BoardBase;
                    hmc7044 = board.Children.OfType<StandardMemoryChip>().FirstOrDefault(chip => chip.Info.ComponentId.Contains("HMC7044"));
                    dac = board.Children.OfType<StandardMemoryChip>().FirstOrDefault(chip => chip != hmc7044 && SupportedChips.Any(id => chip.Info.ComponentId.Contains(id)));
                }
                else
                {
                    board = null;
                    dac = null;
                    hmc7044 = null;
                }
            }
        }

        protected override void DoInvoke()
        {
            // The getter returns base.Context, so this assignment feeds the current value back
            // through the setter and re-resolves dac and hmc7044 against the board's present
            // children.
            Context = Context ?? base.Context;

            // Null when the context is not an AD9172Board; the reads of setupsysrefsrc,
            // setupsysrefclk and ClockOrDacConfig below then throw.
            boardAD9172 = Context as AD9172Board;

            // Both arrays start empty so the finally block has nothing to restore if reading the
            // page groups itself fails.
            PageGroup[] pageGroups = new PageGroup[0];

            int[] activePageIndex = new int[0];

            // Parameters are found by name. The (int) and (bool) casts unbox, so each Data must
            // hold exactly that boxed type, or an InvalidCastException is thrown before any
            // register is written.
            setupdacclk = dac.Parameters.FindParameter("SetupDACCLK") as IDeviceParameter<decimal>;
            setuplanerate = dac.Parameters.FindParameter("SetupLaneRate") as IDeviceParameter<decimal>;
            setupsubclass = (int)dac.Parameters.FindParameter("SetupSubclass").Data;
            setupchannelinterp = (int)dac.Parameters.FindParameter("SetupChannelInterp").Data;
            setupdatapathinterp = (int)dac.Parameters.FindParameter("SetupDatapathInterp").Data;
            enablePll = (bool)dac.Parameters.FindParameter("SetupEnablePLL").Data;
            setuprealrefclk = Convert.ToDouble(dac.Parameters.FindParameter("SetupRealRefClk").Data);
            dcTestModeOpt = (int)dac.Parameters.FindParameter("DCTestModeOptions").Data;
            setuplinkmode = (int)dac.Parameters.FindParameter("SetupLinkMode").Data;
            l_name = (int)dac.Parameters.FindParameter("L_NAME").Data;
            // Only subclass 1 turns on SYSREF generation; setupClocks receives this as enSysref.
            subClass = (int)dac.Parameters.FindParameter("SetupSubclass").Data == 1 ? true : false;

            sysrefsrc = boardAD9172.setupsysrefsrc;
            sysrefclk = Convert.ToDouble(boardAD9172.setupsysrefclk);

            // adcQFV carries the SetupDACCLK value and bitRate the lane rate; setupClocks derives
            // the data-path rate as bitRate / 40.
            double adcQFV = (double)setupdacclk.Data;
            double bitRate = (double)setuplanerate.Data;
            // 0 programs only the DAC and 1 only the clocks. Any other value does both, clocks
            // first, with a one-second pause before the DAC is written.
            int clockOrDacConfig = (int)boardAD9172.Parameters.FindParameter("ClockOrDacConfig").Data;
            totalinterp = setupchannelinterp * setupdatapathinterp;

            try
            {
                // Records each page group's active page before register writes that may switch
                // pages; the finally block puts each one back by its position in this same array.
                pageGroups = dac.MemoryMap.PageGroups.OrderBy(pg => pg.PageGroupName).ToArray();

                activePageIndex = pageGroups.Select(pg => pg.ActivePageIndex).ToArray();

                switch (clockOrDacConfig)
                {
                    case 0:
                        configureAD917x();
                        ad917xTxEnConfig();
                        break;

                    case 1:
                        setupClocks(adcQFV, bitRate, totalinterp, dacClkSource, dacRefClkin, brdrefclk, dirDacClkSource, subClass);
                        break;

                    default:
                        setupClocks(adcQFV, bitRate, totalinterp, dacClkSource, dacRefClkin, brdrefclk, dirDacClkSource, subClass);
                        Thread.Sleep(1000);
                        configureAD917x();
                        ad917xTxEnConfig();
                        break;
                }
            }
            finally
            {
                // Runs even when programming throws, and the exception still propagates after the
                // pages are restored.
                int num = 0;
                foreach (var pgNum in pageGroups)
                {
                    pgNum.ActivePageIndex = activePageIndex[num++];
                }
            }
        }

        public void configureAD917x()
        {
            DeviceSequenceTransaction t = dac.Sequences.FirstOrDefault(seq => seq.Name == "@AD917xSetup");

            ad917x_req_writes();
            ad917x_xbar_phypd();
            TransactionManager.ExecuteTransaction(t);
        }

        /// <summary>
        /// Constant register values that depend on no parameter, written in this order before the
        /// setup sequence.
        /// </summary>
        public void ad917x_req_writes()
        {
            dac.WriteAddress(0x0000, 0x3C);
            dac.WriteAddress(0x01DE, 0x03);
            dac.WriteAddress(0x0091, 0x00);
            dac.WriteAddress(0x0206, 0x01);
            dac.WriteAddress(0x0705, 0x01);
            dac.WriteAddress(0x0090, 0x00);
        }

        public void ad917x_xbar_phypd()
        {
            // Each entry is a 3-bit index from 0 to 7, and each register takes two entries: the
            // first in bits 2:0, the second in bits 5:3. For 0x0308, 7 | (6 << 3) = 7 + 48 = 55
            // (0x37); for 0x030B, 1 | (3 << 3) = 25 (0x19). A value above 7 would spill into the
            // neighbouring field.
            int[] phyxbar = new int[8] { 7, 6, 5, 4, 2, 0, 1, 3 };

            dac.WriteAddress(0x0308, (ushort)(phyxbar[0] | (phyxbar[1] << 3)));

            dac.WriteAddress(0x0309, (ushort)(phyxbar[2] | (phyxbar[3] << 3)));

            dac.WriteAddress(0x030A, (ushort)(phyxbar[4] | (phyxbar[5] << 3)));

            dac.WriteAddress(0x030B, (ushort)(phyxbar[6] | (phyxbar[7] << 3)));
        }

        /// <summary>
        /// Called after configureAD917x in both DAC paths of DoInvoke, so these writes come after
        /// the setup sequence.
        /// </summary>
        private void ad917xTxEnConfig()
        {
            // Release AD9172 TxEn/SYNCOUTB output pins
            dac.WriteAddress(0x0008, 0xC0);

            // Enable LMFC and NCO alignment counter
            dac.WriteAddress(0x0596, 0xC);
        }

        /// <summary>
        /// Blocks for two seconds in total. Register 0x0001 gets 0x62 and then 0x60, which differ
        /// only in bit 1, so that bit is set and then cleared. setupClocks calls this last, after
        /// all PLL and output registers are written.
        /// </summary>
        public void hmc7044RegUpdate()
        {
            Thread.Sleep(1000);
            //To update the shadow register
            //Write "Soft LOAD"
            hmc7044.WriteAddress(0x0001, 0x62);

            Thread.Sleep(1000);
            hmc7044.WriteAddress(0x0001, 0x60);
        }

        /// <summary>
        /// Validates R1 and N1 first, so an out-of-range divider throws before any PLL1 register
        /// changes. Only bits 7:0 of r1 and n1 are written, and the upper-byte registers 0x0022 and
        /// 0x0027 receive 0.
        /// </summary>
        public void hmc7044SetupPLL1(int r1, int n1, double oscPre)
        {
            pll1DividersValidator(r1, n1);
            hmc7044.WriteAddress(0x000A, 0x07);//CHANNEL 00
            hmc7044.WriteAddress(0x000B, 0x07);//01
            hmc7044.WriteAddress(0x000C, 0x06);//02
            hmc7044.WriteAddress(0x000D, 0x06);//03
            hmc7044.WriteAddress(0x000E, 0x07);//04

            hmc7044.WriteAddress(0x0014, 0xE1);//PLL1
            hmc7044.WriteAddress(0x0015, 0x07);//PLL2

            hmc7044.WriteAddress(0x0016, 0x04);//PLL1

            hmc7044.WriteAddress(0x0017, 0x00);//PLL2

            hmc7044.WriteAddress(0x0018, 0x04);//PLL1

            hmc7044.WriteAddress(0x0019, 0x00);//PLL2

            hmc7044.WriteAddress(0x001A, 0x06);
            hmc7044.WriteAddress(0x001B, 0x18);

            hmc7044.WriteAddress(0x001C, 0x04);//VCO 1
            hmc7044.WriteAddress(0x001D, 0x04);//VCO 2
            hmc7044.WriteAddress(0x001E, 0x04);//VCO 3
            hmc7044.WriteAddress(0x001F, 0x04);//VCO 4

            // The cast drops any fraction. setupClocks passes 122.88 MHz / board reference × 4, so
            // a 30.72 MHz reference gives 16 and a 122.88 MHz one gives 4.
            hmc7044.WriteAddress(0x0020, (ulong)oscPre);

            //R1[7:0]
            hmc7044.WriteAddress(0x0021, 0xFFUL & (ulong)r1);


            // With the upper byte cleared, an R1 above 255 reaches the chip as its value modulo
            // 256.
            hmc7044.WriteAddress(0x0022, 0x0);

            hmc7044.WriteAddress(0x0026, 0xFFUL & (ulong)n1);//N1[7:0]

            hmc7044.WriteAddress(0x0027, 0x00);//N1[15:8]

            hmc7044.WriteAddress(0x0028, 0x0F);

            hmc7044.WriteAddress(0x0029, 0x05);

            hmc7044.WriteAddress(0x002A, 0x00);
        }

        /// <summary>
        /// Both bounds are inclusive: 0 and 4094 pass, while -1 and 4095 throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void pll1DividersValidator(int r1, int n1)
        {
            if (r1 < 0 || r1 > HMC_OUT_DIVIDER_MAX)
            {
                throw new ArgumentOutOfRangeException(string.Format("Invalid value {0} has been assigned to dividor Ra.", r1.ToString()), "R1");
            }
            if (n1 < 0 || n1 > HMC_OUT_DIVIDER_MAX)
            {
                throw new ArgumentOutOfRangeException(string.Format("Invalid value {0} has been assigned to dividor N1.", n1.ToString()), "N1");
            }
        }

        /// <summary>
        /// Validates, then writes R2 and N2 as 16-bit values split into low and high bytes: r2 =
        /// 300 gives 0x2C and 0x01, and n2 = 25 gives 25 and 0. The remaining writes are constants.
        /// Several target channel registers from 0x00C8 to 0x014A, which hmc7044ConfigOutputAll
        /// rewrites right after this in setupClocks, so the later values are the ones left in
        /// place.
        /// </summary>
        public void hmc7044SetupPLL2(int n2, int r2 = 1)
        {
            pll2DividersValidator(r2, n2);

            UInt64 r2_lsb = (UInt64)r2 & 0xFF;
            UInt64 r2_msb = ((UInt64)r2 & 0xFF00) >> 8;

            hmc7044.WriteAddress(0x0031, 0x01);

            hmc7044.WriteAddress(0x0032, 0x00);

            hmc7044.WriteAddress(0x0033, r2_lsb);

            hmc7044.WriteAddress(0x0034, r2_msb);

            hmc7044.WriteAddress(0x0035, 0xFFUL & (ulong)n2);//N2[7:0]

            hmc7044.WriteAddress(0x0036, (0xFF00UL & (ulong)n2) >> 8);//N2[15:8]

            hmc7044.WriteAddress(0x0037, 0x0F);

            hmc7044.WriteAddress(0x0038, 0x18);

            hmc7044.WriteAddress(0x0039, 0x00);

            hmc7044.WriteAddress(0x003A, 0x00);

            hmc7044.WriteAddress(0x003B, 0x00);

            hmc7044.WriteAddress(0x0046, 0x00);

            hmc7044.WriteAddress(0x0047, 0x00);

            hmc7044.WriteAddress(0x0048, 0x00);

            hmc7044.WriteAddress(0x0049, 0x00);

            hmc7044.WriteAddress(0x0050, 0x00);

            hmc7044.WriteAddress(0x0051, 0x37);

            hmc7044.WriteAddress(0x0052, 0x00);

            hmc7044.WriteAddress(0x0053, 0x00);

            hmc7044.WriteAddress(0x0054, 0x03);

            hmc7044.WriteAddress(0x005A, 0x01);

            hmc7044.WriteAddress(0x005B, 0x06);

            hmc7044.WriteAddress(0x005C, 0x00);

            hmc7044.WriteAddress(0x005D, 0x06);

            hmc7044.WriteAddress(0x0064, 0x00);

            hmc7044.WriteAddress(0x0065, 0x00);

            hmc7044.WriteAddress(0x0070, 0x00);

            hmc7044.WriteAddress(0x0071, 0x10);

            hmc7044.WriteAddress(0x0078, 0x51);

            hmc7044.WriteAddress(0x0079, 0x16);

            hmc7044.WriteAddress(0x007A, 0x30);

            hmc7044.WriteAddress(0x007B, 0x01);

            hmc7044.WriteAddress(0x007C, 0x1F);

            hmc7044.WriteAddress(0x007D, 0x13);

            hmc7044.WriteAddress(0x007E, 0x7F);

            hmc7044.WriteAddress(0x0082, 0x04);

            hmc7044.WriteAddress(0x0083, 0x4C);

            hmc7044.WriteAddress(0x0084, 0x4C);

            hmc7044.WriteAddress(0x0085, 0x0A);

            hmc7044.WriteAddress(0x0086, 0x00);

            hmc7044.WriteAddress(0x008C, 0x0E);

            hmc7044.WriteAddress(0x008D, 0x02);

            hmc7044.WriteAddress(0x008E, 0x00);

            hmc7044.WriteAddress(0x008F, 0x00);

            hmc7044.WriteAddress(0x0086, 0x00);

            hmc7044.WriteAddress(0x0091, 0x02);

            hmc7044.WriteAddress(0x0096, 0x00);

            hmc7044.WriteAddress(0x0097, 0x00);

            hmc7044.WriteAddress(0x0098, 0x00);

            hmc7044.WriteAddress(0x0099, 0x00);

            hmc7044.WriteAddress(0x009A, 0x00);

            hmc7044.WriteAddress(0x009B, 0xAA);

            hmc7044.WriteAddress(0x009C, 0xAA);

            hmc7044.WriteAddress(0x009D, 0xAA);

            hmc7044.WriteAddress(0x009E, 0xAA);

            hmc7044.WriteAddress(0x009F, 0x4D);

            hmc7044.WriteAddress(0x00A0, 0xDF);

            hmc7044.WriteAddress(0x00A1, 0x97);

            hmc7044.WriteAddress(0x00A2, 0x03);

            hmc7044.WriteAddress(0x00A3, 0x00);

            hmc7044.WriteAddress(0x00A4, 0x00);

            hmc7044.WriteAddress(0x00A5, 0x06);

            hmc7044.WriteAddress(0x00A6, 0x1C);

            hmc7044.WriteAddress(0x00A7, 0x00);

            hmc7044.WriteAddress(0x00A8, 0x06);

            hmc7044.WriteAddress(0x00A9, 0x00);

            hmc7044.WriteAddress(0x00AB, 0x00);

            hmc7044.WriteAddress(0x00AC, 0x20);

            hmc7044.WriteAddress(0x00AD, 0x00);

            hmc7044.WriteAddress(0x00AE, 0x08);

            hmc7044.WriteAddress(0x00AF, 0x50);

            hmc7044.WriteAddress(0x00B0, 0x04);

            hmc7044.WriteAddress(0x00B1, 0x0D);

            hmc7044.WriteAddress(0x00B2, 0x00);

            hmc7044.WriteAddress(0x00B3, 0x00);

            hmc7044.WriteAddress(0x00B4, 0x00);

            hmc7044.WriteAddress(0x00B5, 0x00);

            hmc7044.WriteAddress(0x00B6, 0x00);

            hmc7044.WriteAddress(0x00B7, 0x00);

            hmc7044.WriteAddress(0x00B8, 0x00);

            hmc7044.WriteAddress(0x00C8, 0x00);

            hmc7044.WriteAddress(0x00D2, 0x00);

            hmc7044.WriteAddress(0x00DC, 0x73);

            hmc7044.WriteAddress(0x00E6, 0x73);

            hmc7044.WriteAddress(0x00F0, 0x00);

            hmc7044.WriteAddress(0x00FA, 0x00);

            hmc7044.WriteAddress(0x0104, 0x00);

            hmc7044.WriteAddress(0x010E, 0x00);

            hmc7044.WriteAddress(0x0118, 0x00);

            hmc7044.WriteAddress(0x0122, 0x00);

            hmc7044.WriteAddress(0x012C, 0x00);

            hmc7044.WriteAddress(0x0136, 0x00);

            hmc7044.WriteAddress(0x0140, 0x73);

            hmc7044.WriteAddress(0x014A, 0x73);
        }

        /// <summary>
        /// R2 shares the 4094 limit with the PLL1 dividers. N2 may use its full 16 bits, 0 to
        /// 65535, matching the two bytes written.
        /// </summary>
        private void pll2DividersValidator(int r2, int n2)
        {
            if (r2 < 0 || r2 > HMC_OUT_DIVIDER_MAX)
            {
                throw new ArgumentOutOfRangeException(string.Format("Invalid value {0} has been assigned to dividor R2.", r2.ToString()), "R2");
            }
            if (n2 < 0 || n2 > 65535)
            {
                throw new ArgumentOutOfRangeException(string.Format("Invalid value {0} has been assigned to dividor N2.", n2.ToString()), "N2");
            }
        }

        /// <summary>
        /// Sets up the output channels as 14 register blocks spaced 10 apart, from 0x00C8 to
        /// 0x014A, each starting with its control register. The values are constants;
        /// hmc7044ConfigOutput and hmc7044SysrefSetup later overwrite the DACCLK, DIV40 and SYSREF
        /// blocks with computed dividers.
        /// </summary>
        public void hmc7044ConfigOutputAll()
        {
            hmc7044.WriteAddress(0x00C8, 0x70);//Channel 0

            hmc7044.WriteAddress(0x00C9, 0x03);

            hmc7044.WriteAddress(0x00CA, 0x00);

            hmc7044.WriteAddress(0x00CB, 0x00);

            hmc7044.WriteAddress(0x00CC, 0x00);

            hmc7044.WriteAddress(0x00CD, 0x00);

            hmc7044.WriteAddress(0x00CE, 0x00);

            hmc7044.WriteAddress(0x00CF, 0x00);

            hmc7044.WriteAddress(0x00D0, 0x08);

            hmc7044.WriteAddress(0x00D2, 0x70);

            hmc7044.WriteAddress(0x00D3, 0x03);

            hmc7044.WriteAddress(0x00D4, 0x00);

            hmc7044.WriteAddress(0x00D5, 0x00);

            hmc7044.WriteAddress(0x00D6, 0x00);

            hmc7044.WriteAddress(0x00D7, 0x00);

            hmc7044.WriteAddress(0x00D8, 0x00);

            hmc7044.WriteAddress(0x00D9, 0x00);

            hmc7044.WriteAddress(0x00DA, 0x01);

            hmc7044.WriteAddress(0x00DC, 0x70);

            hmc7044.WriteAddress(0x00DF, 0x00);

            hmc7044.WriteAddress(0x00E0, 0x00);

            hmc7044.WriteAddress(0x00E1, 0x00);

            hmc7044.WriteAddress(0x00E2, 0x00);

            hmc7044.WriteAddress(0x00E3, 0x00);

            hmc7044.WriteAddress(0x00E6, 0x70);

            hmc7044.WriteAddress(0x00E7, 0x03);

            hmc7044.WriteAddress(0x00E8, 0x00);

            hmc7044.WriteAddress(0x00E9, 0x00);

            hmc7044.WriteAddress(0x00EA, 0x00);

            hmc7044.WriteAddress(0x00EB, 0x00);

            hmc7044.WriteAddress(0x00EC, 0x00);

            hmc7044.WriteAddress(0x00ED, 0x00);

            hmc7044.WriteAddress(0x00EE, 0x01);

            hmc7044.WriteAddress(0x00F0, 0x70);

            hmc7044.WriteAddress(0x00F1, 0x02);

            hmc7044.WriteAddress(0x00F2, 0x00);

            hmc7044.WriteAddress(0x00F3, 0x00);

            hmc7044.WriteAddress(0x00F4, 0x00);

            hmc7044.WriteAddress(0x00F5, 0x00);

            hmc7044.WriteAddress(0x00F6, 0x00);

            hmc7044.WriteAddress(0x00F7, 0x00);

            hmc7044.WriteAddress(0x00F8, 0x08);

            hmc7044.WriteAddress(0x00FA, 0x70);

            hmc7044.WriteAddress(0x00FB, 0x00);

            hmc7044.WriteAddress(0x00FC, 0x01);

            hmc7044.WriteAddress(0x00FD, 0x00);

            hmc7044.WriteAddress(0x00FE, 0x00);

            hmc7044.WriteAddress(0x00FF, 0x00);

            hmc7044.WriteAddress(0x0100, 0x00);

            hmc7044.WriteAddress(0x0101, 0x00);

            hmc7044.WriteAddress(0x0102, 0x03);

            hmc7044.WriteAddress(0x0104, 0x73);

            hmc7044.WriteAddress(0x0105, 0x02);

            hmc7044.WriteAddress(0x0106, 0x00);

            hmc7044.WriteAddress(0x0107, 0x00);

            hmc7044.WriteAddress(0x0108, 0x00);

            hmc7044.WriteAddress(0x0109, 0x00);

            hmc7044.WriteAddress(0x010A, 0x00);

            hmc7044.WriteAddress(0x010B, 0x00);

            hmc7044.WriteAddress(0x010C, 0x08);

            hmc7044.WriteAddress(0x010E, 0x70);

            hmc7044.WriteAddress(0x010F, 0x00);

            hmc7044.WriteAddress(0x0110, 0x01);

            hmc7044.WriteAddress(0x0111, 0x00);

            hmc7044.WriteAddress(0x0112, 0x00);

            hmc7044.WriteAddress(0x0113, 0x00);

            hmc7044.WriteAddress(0x0114, 0x00);

            hmc7044.WriteAddress(0x0115, 0x00);

            hmc7044.WriteAddress(0x0116, 0x03);

            hmc7044.WriteAddress(0x0118, 0x70);

            hmc7044.WriteAddress(0x0119, 0x02);

            hmc7044.WriteAddress(0x011A, 0x00);

            hmc7044.WriteAddress(0x011B, 0x00);

            hmc7044.WriteAddress(0x011C, 0x00);

            hmc7044.WriteAddress(0x011D, 0x00);

            hmc7044.WriteAddress(0x011E, 0x00);

            hmc7044.WriteAddress(0x011F, 0x00);

            hmc7044.WriteAddress(0x0120, 0x08);

            hmc7044.WriteAddress(0x0122, 0x70);

            hmc7044.WriteAddress(0x0123, 0x00);

            hmc7044.WriteAddress(0x0124, 0x01);

            hmc7044.WriteAddress(0x0125, 0x00);

            hmc7044.WriteAddress(0x0126, 0x00);

            hmc7044.WriteAddress(0x0127, 0x00);

            hmc7044.WriteAddress(0x0128, 0x00);

            hmc7044.WriteAddress(0x0129, 0x00);

            hmc7044.WriteAddress(0x012A, 0x03);

            hmc7044.WriteAddress(0x012C, 0x70);

            hmc7044.WriteAddress(0x012D, 0x03);

            hmc7044.WriteAddress(0x012E, 0x00);

            hmc7044.WriteAddress(0x012F, 0x00);

            hmc7044.WriteAddress(0x0130, 0x00);

            hmc7044.WriteAddress(0x0131, 0x00);

            hmc7044.WriteAddress(0x0132, 0x00);

            hmc7044.WriteAddress(0x0133, 0x00);

            hmc7044.WriteAddress(0x0134, 0x08);

            hmc7044.WriteAddress(0x0136, 0x70);

            hmc7044.WriteAddress(0x0137, 0x03);

            hmc7044.WriteAddress(0x0138, 0x00);

            hmc7044.WriteAddress(0x0139, 0x00);

            hmc7044.WriteAddress(0x013A, 0x00);

            hmc7044.WriteAddress(0x013B, 0x00);

            hmc7044.WriteAddress(0x013C, 0x00);

            hmc7044.WriteAddress(0x013D, 0x00);

            hmc7044.WriteAddress(0x013E, 0x01);

            hmc7044.WriteAddress(0x0140, 0x70);

            hmc7044.WriteAddress(0x0143, 0x00);

            hmc7044.WriteAddress(0x0144, 0x00);

            hmc7044.WriteAddress(0x0145, 0x00);

            hmc7044.WriteAddress(0x0146, 0x00);

            hmc7044.WriteAddress(0x0147, 0x00);

            hmc7044.WriteAddress(0x0148, 0x08);

            hmc7044.WriteAddress(0x014A, 0x70);

            hmc7044.WriteAddress(0x014C, 0x01);

            hmc7044.WriteAddress(0x014D, 0x00);

            hmc7044.WriteAddress(0x014E, 0x00);

            hmc7044.WriteAddress(0x014F, 0x00);

            hmc7044.WriteAddress(0x0150, 0x00);

            hmc7044.WriteAddress(0x0151, 0x00);

            hmc7044.WriteAddress(0x0152, 0x03);
        }

        /// <summary>
        /// Selects a channel block by the exact source string, and an unknown string writes
        /// nothing. The divider is split into an 8-bit low register and a 4-bit high register: 3000
        /// (0xBB8) gives 0xB8 and 0x0B, and bits above 11 are discarded. SYSREF programs two
        /// blocks, 0x014A and 0x00E6, with the same divider.
        /// </summary>
        public void hmc7044ConfigOutput(string source, int divider)
        {
            if (source == "DACCLK")
            {
                hmc7044.WriteAddress(0x00DC, 0x73);
                hmc7044.WriteAddress(0x00DD, 0xFFUL & (ulong)divider);
                hmc7044.WriteAddress(0x00DE, (0xF00UL & (ulong)divider) >> 8);

                hmc7044.WriteAddress(0x00E4, 0x03);
            }
            if (source == "DIV40")
            {
                hmc7044.WriteAddress(0x0140, 0x71);

                hmc7044.WriteAddress(0x0141, 0xFFUL & (ulong)divider);//8 bits

                hmc7044.WriteAddress(0x0142, (0xF00 & (ulong)divider) >> 8);//4 bits

                hmc7044.WriteAddress(0x0148, 0x03);//bypass div2,tlog=0,ch_div set by ch divider,no sync, not mute, yes enable
            }
            if (source == "SYSREF")
            {
                hmc7044.WriteAddress(0x014A, 0x71);

                hmc7044.WriteAddress(0x00E6, 0x71);

                hmc7044.WriteAddress(0x014B, 0xFFUL & (ulong)divider);

                hmc7044.WriteAddress(0x014C, (0xF00UL & (ulong)divider) >> 8);

                hmc7044.WriteAddress(0x00E7, 0xFFUL & (ulong)divider);

                hmc7044.WriteAddress(0x00E8, (0xF00UL & (ulong)divider) >> 8);

                // 13 + 6 = 19, the same 0x13 that hmc7044SysrefSetup writes to these registers.
                hmc7044.WriteAddress(0x0152, 13 + 6);

                hmc7044.WriteAddress(0x00EE, 13 + 6);
            }
        }

        /// <summary>
        /// Derives the SYSREF divider from the lane rate and the DAC's F_NAME and K_NAME
        /// parameters, replacing the sysref value passed in, and writes the divider to both SYSREF
        /// blocks.
        /// </summary>
        public void hmc7044SysrefSetup(decimal laneRate, double sysref, double fvco)
        {
            int div = 0;
            // Computes lane rate / 10 / F / K in decimal, then converts to double. For example,
            // 12.288 GHz with F = 1 and K = 32 gives 38.4 MHz, and halving that gives a first
            // candidate of 19.2 MHz.
            double initsref = (double)(laneRate / 10 / (int)dac.Parameters.FindParameter("F_NAME").Data / (int)dac.Parameters.FindParameter("K_NAME").Data);
            sysref = initsref / 2;

            int initDiv = 3;
            // Tries exact divisions of the initial rate by 3, 4, 5 and upward until fvco is a
            // whole multiple of the candidate. initDiv has no bound, so the loop ends only when
            // such a candidate is found. With fvco = 3.072 GHz and 19.2 MHz, the loop body never
            // runs.
            while (fvco % sysref != 0)
            {
                if (initsref % initDiv == 0)
                {
                    sysref = initsref / initDiv;
                }
                initDiv++;
            }
            div = (int)(fvco / sysref);
            // Odd dividers above 6 are doubled and the rate is recomputed, so 7 becomes 14. In the
            // example, 3.072 GHz / 19.2 MHz = 160, which is even and stays.
            if (div > 6 && div % 2 != 0)
            {
                div = div * 2;
                sysref = fvco / div;
            }
            // Checked after doubling; 160 passes and is written as low byte 0xA0 and high nibble
            // 0.
            if (div > HMC_OUT_DIVIDER_MAX)
            {
                throw new ArgumentOutOfRangeException("SYSREF divider out of range!");
            }
            hmc7044.WriteAddress(0x00E6, 0x71);

            hmc7044.WriteAddress(0x00E7, 0xFFUL & (ulong)div);

            hmc7044.WriteAddress(0x00E8, 0xFUL & ((ulong)div >> 8));

            hmc7044.WriteAddress(0x00EE, 0x13);

            hmc7044.WriteAddress(0x014A, 0x71);

            hmc7044.WriteAddress(0x014B, 0xFFUL & (ulong)div);

            hmc7044.WriteAddress(0x014C, 0xFUL & ((ulong)div >> 8));

            hmc7044.WriteAddress(0x0152, 0x13);
        }

        /// <summary>
        /// Returns false with all outputs 0 when fDist or fPFD1 is 0. Otherwise R1 = reference /
        /// fPFD1 / 4, N2 = fDist / 245.76 MHz and N1 = 245.76 MHz / fPFD1 / 2, each truncated. With
        /// fDist 2.94912 GHz, fPFD1 7.68 MHz and a 122.88 MHz reference, this gives R1 = 4, N2 = 12
        /// and N1 = 16, and fPFD2 is set to 245.76 MHz.
        /// </summary>
        private bool tryToCalcPLL2With(double fDist, double fPFD1, double boardRefClk, out int R1, out int N1, out int N2, out double fPFD2)
        {
            if ((0 == fDist) || (0 == fPFD1))
            {
                R1 = 0;
                N1 = 0;
                N2 = 0;
                fPFD2 = 0;
                return false;
            }
            R1 = (int)(boardRefClk / fPFD1 / 4);
            fPFD2 = HMC_FPFD2;
            N2 = (int)(fDist / fPFD2);

            N1 = (int)(fPFD2 / fPFD1 / 2);

            return true;
        }

        /// <summary>
        /// Works like the overload above, except that N2 divides fDist by the given fPFD2; N1 still
        /// uses the 245.76 MHz constant. setupClocks calls this overload: with fvco 3.072 GHz and
        /// fPFD2 122.88 MHz it yields N2 = 25, with N1 = 16 and R1 = 4 for a 122.88 MHz reference.
        /// </summary>
        private bool tryToCalcPLL2With(double fDist, double fPFD1, double boardRefClk, out int R1, out int N1, out int N2, double fPFD2 = 245760000.0)
        {
            if ((0 == fDist) || (0 == fPFD1))
            {
                R1 = 0;
                N1 = 0;
                N2 = 0;
                return false;
            }
            R1 = (int)(boardRefClk / fPFD1 / 4);
            N2 = (int)(fDist / fPFD2);

            N1 = (int)(HMC_FPFD2 / fPFD1 / 2);

            return true;
        }

        /// <summary>
        /// Holds register 0 at 1 for 500 ms and then releases it; registers 0x0001 through 0x0009
        /// then get fixed values. setupClocks later rewrites 0x0003 to 23 or 47 depending on fvco.
        /// </summary>
        private void resetHMC7044()
        {
            //Soft Reset HMC7044
            hmc7044.WriteAddress(0, 0x01);
            Thread.Sleep(500);
            hmc7044.WriteAddress(0, 0x00);
            hmc7044.WriteAddress(0x0001, 0);
            hmc7044.WriteAddress(0x0002, 0x00);
            hmc7044.WriteAddress(0x0003, 47);
            hmc7044.WriteAddress(0x0004, 66);
            hmc7044.WriteAddress(0x0005, 79);
            hmc7044.WriteAddress(0x0006, 0x00);
            hmc7044.WriteAddress(0x0007, 0x00);
            hmc7044.WriteAddress(0x0009, 01);
            hmc7044.ReadAddress(0x007A);
        }

        /// <summary>
        /// A full run blocks for at least four and a half seconds. It returns early twice: after
        /// the reset when the board reference is 0, and after writing the DACCLK control when
        /// clkin, the data-path rate and SYSREF are all off. The divisibility and range checks
        /// throw ArgumentOutOfRangeException before any PLL register is written, but the GPIO
        /// select and reset have already happened. The traces below assume a 12.288 Gbps lane rate,
        /// a 122.88 MHz board reference, direct mode and dcTestModeOpt 0.
        /// </summary>
        public void setupClocks(double fdac, double bitrate, int interp, int dacClkSource, double clkin, double boardRefClock, int dacDirClkSource, bool enSysref = false)
        {
            selectClockSource();
            resetHMC7044();
            if (0 == boardRefClock)
            {
                return;                  // Can't do calcs for divider values if reference clock is 0!
            }

            // 12.288e9 / 40 = 307.2 MHz in the running example.
            double fdatapath = bitrate / 40;
            double fvco = 0;

            int r1chip = 1, n1 = 1, n2 = 1;

            // Direct mode: the reference input is taken to be the data-path rate, so every later
            // gcd and lcm sees a single frequency.
            if ((dacClkSource == 1) && (dacDirClkSource == 1))
            {
                clkin = fdatapath;
            }

            if (dcTestModeOpt > 0)
            {
                fdatapath = (clkin == 0) ? 122880000 : clkin;
            }

            // With nothing to generate, the DACCLK channel control gets 0x70 and no PLL is
            // programmed.
            if ((0 == clkin) && (0 == fdatapath) && (false == enSysref))
            {
                hmc7044.WriteAddress(0x00DC, 0x70);
                return;
            }

            // The reference must divide 122.88 MHz or be a whole multiple of it: 30.72 MHz and
            // 245.76 MHz pass, while 100 MHz throws.
            if (0 != (122880000 % boardRefClock) && 0 != (boardRefClock % 122880000))
            {
                throw new ArgumentOutOfRangeException(string.Format("Board Reference clock of {0} not an integer divisor of 122.88MHz VCO clock: try 122.88MHz", boardRefClock));
            }

            // The PLL1 PFD is the gcd of reference/4 and 122.88 MHz, capped at 7.68 MHz. For
            // 122.88 MHz, gcd(30.72 MHz, 122.88 MHz) = 30.72 MHz is capped to 7.68 MHz, so r1_brd
            // = 122.88 / (7.68 × 4) = 4. For 30.72 MHz the PFD is 7.68 MHz and r1_brd = 1.
            double calc1 = gcd(boardRefClock / 4, 122880000);
            double fbrd_pfd = (calc1 > 7.68E6) ? 7.68E6 : calc1;

            int r1_brd;

            if (boardRefClock % (fbrd_pfd * 4) == 0)
            {
                r1_brd = (int)(boardRefClock / (fbrd_pfd * 4));
                if (r1_brd > ((1 << 16) - 1))
                {
                    throw new ArgumentOutOfRangeException(string.Format("Board Reference Divider Ra: {0} exceed the maxium value.", r1_brd));
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException("Board Reference Divider Ra is not an integer divisor of HMC7044 reference clock.");
            }

            // gcd returns the other argument when one is 0, so clkin = 0 leaves gcd(245.76 MHz,
            // fdatapath). For 307.2 MHz this is 61.44 MHz.
            double PllTmp = gcd(gcd(245760000, fdatapath), clkin);

            if (PllTmp < 150)
            {
                throw new ArgumentOutOfRangeException(string.Format("HMC7044 second PLL PFD: {0}Hz, is less than 150Hz.", PllTmp));
            }
            double fpfd2 = PllTmp;

            double fpfd2_lcm;
            // In direct mode fpfd2 divides fdatapath, so the lcm is fdatapath itself, 307.2 MHz in
            // the example. Otherwise the lcm of data-path rate, reference input and PFD is used,
            // and lcm returns 0 when any argument is 0.
            if ((dacClkSource == 1) && (dacDirClkSource == 1))
            {
                fpfd2 = gcd(HMC_FPFD2, fdatapath);

                fpfd2_lcm = lcm(fdatapath, fpfd2);
            }
            else
            {
                fpfd2_lcm = lcm(lcm(fdatapath, clkin), fpfd2);
            }

            if (fpfd2_lcm > 3.55E9)
            {
                throw new ArgumentOutOfRangeException(string.Format("HMC7044 second PLL FVCO: {0}Hz, is larger than 3.55GHz.", fpfd2_lcm));
            }

            // Candidate VCO rates are the whole multiples of fpfd2_lcm from about 2.15 GHz up to
            // 3.55 GHz. For 307.2 MHz, lowRange = 7 (2.15 / 0.3072 = 6.998…, rounded up) and
            // highRange = 12, giving multiples 7 to 11, that is 2.1504 to 3.3792 GHz.
            int lowRange = (int)((2.15E9 % (int)fpfd2_lcm == 0.0) ? 2.15E9 / fpfd2_lcm : 2.15E9 / fpfd2_lcm + 1);
            int highRange = (int)(3.55E9 / fpfd2_lcm + 1);

            var fList = Enumerable.Range(lowRange, highRange - lowRange).Select(x => x * fpfd2_lcm);
            double[] fVco = new double[4];
            foreach (double fvco_tmp in fList)
            {
                // Skips candidates whose ratio to the reference input (when the HMC7044 drives the
                // DAC clock) or to the data-path rate is an odd number above 5. In the example, 7,
                // 9 and 11 times 307.2 MHz are skipped, leaving 2.4576 and 3.072 GHz.
                if ((dacClkSource == 0) && (fvco_tmp / clkin > 5.0) && (1.0 == (fvco_tmp / clkin) % 2.0))
                {
                    continue;
                }
                else if ((fvco_tmp / fdatapath > 5.0) && (1.0 == (fvco_tmp / fdatapath) % 2.0))
                {
                    continue;
                }

                // Sorts the remaining candidates into four bands. A later, larger candidate
                // overwrites an earlier one in the same band, so each band keeps its highest rate.
                if ((fvco_tmp >= 2.8E9) && (fvco_tmp < 3.2E9))
                {
                    fVco[0] = fvco_tmp;
                }
                else if ((fvco_tmp >= 2.4E9) && (fvco_tmp < 2.8E9))
                {
                    fVco[1] = fvco_tmp;
                }
                else if ((fvco_tmp >= 3.2E9) && (fvco_tmp < 3.55E9))
                {
                    fVco[2] = fvco_tmp;
                }
                else if ((fvco_tmp >= 2.15E9) && (fvco_tmp < 2.4E9))
                {
                    fVco[3] = fvco_tmp;
                }
            }

            // Band preference is 2.8–3.2 GHz, then 2.4–2.8, then 3.2–3.55, then 2.15–2.4; the
            // example picks 3.072 GHz over 2.4576 GHz.
            for (int i = 0; i < 4; i++)
            {
                if (fVco[i] != 0)
                {
                    fvco = fVco[i];
                    break;
                }
            }

            if (fvco == 0)
            {
                throw new ArgumentOutOfRangeException("Unable to calculate second PLL fVCO, adjust REFCLK or SERDES rate.");
            }

            // Raises the PLL2 PFD to the largest multiple of fpfd2 that is at most 245.76 MHz and
            // divides both 245.76 MHz and fvco. Starting from 61.44 MHz, times 4 (245.76 MHz)
            // fails because 3.072 GHz / 245.76 MHz = 12.5, times 3 does not divide 245.76 MHz, and
            // times 2 gives 122.88 MHz, which passes.
            for (int time = (int)(fvco / fpfd2_lcm); time >= 1; time--)
            {
                if (fpfd2 * time <= HMC_FPFD2 && (HMC_FPFD2 % (fpfd2 * time) == 0) && (fvco % (fpfd2 * time) == 0))
                {
                    fpfd2 = fpfd2 * time;
                    break;
                }
            }
            PllTmp = fpfd2;
            int r2 = 1;

            // Every band lies inside this range, so the check holds for any fvco that reaches
            // here. In the example, r2 = 245.76 MHz / 122.88 MHz = 2.
            if (fvco >= 2.15E9 && fvco <= 3.55E9)
            {
                tryToCalcPLL2With(fvco, fbrd_pfd, boardRefClock, out r1chip, out n1, out n2, PllTmp);
                r2 = (int)(HMC_FPFD2 / PllTmp);
            }

            int div;

            // Direct mode leaves the DACCLK divider at 1. Otherwise fvco must be a whole multiple
            // of the reference input, for example 3.072 GHz / 1.536 GHz = 2, and an input of 0
            // also gives 1.
            if ((dacClkSource == 1) && (dacDirClkSource == 1))
            {
                div = 1;
            }
            else
            {
                if ((0 != (fvco % clkin) && (0 != clkin)))
                {
                    throw new ArgumentOutOfRangeException("Invalid HMC7044 DAC Ref clock dividor.");
                }
                else
                {
                    div = (clkin == 0) ? 1 : (int)(fvco / clkin);
                }
            }

            // fvco must be a whole multiple of the data-path rate; in the example, div40 = 3.072
            // GHz / 307.2 MHz = 10.
            if ((0 != (fvco % fdatapath) && (0 != fdatapath)))
            {
                throw new ArgumentOutOfRangeException("Invalid HMC704 IXNEBEX clock dividor.");
            }

            int div40 = (fdatapath == 0) ? 0 : (int)(fvco / fdatapath);

            double fPFD1 = 122880000 / boardRefClock * 4;

            // PLL1 gets r1_brd from the check above, not the R1 from tryToCalcPLL2With.
            // hmc7044ConfigOutputAll runs after PLL2, so its channel values replace the ones PLL2
            // wrote.
            hmc7044SetupPLL1(r1_brd, n1, fPFD1);
            hmc7044SetupPLL2(n2, r2);

            hmc7044ConfigOutputAll();

            // The first two branches write the same registers. The third, reached in direct mode
            // and for any other source values, sets the DACCLK divider to 1 with control 0x70 and
            // writes 0xF8 instead of 0xFF to 0x0092 and 0x0093.
            if (div != 0 && dacClkSource == 0)
            {
                hmc7044ConfigOutput("DACCLK", div);

                hmc7044.WriteAddress(0x00DC, 0x73);

                hmc7044.WriteAddress(0x0092, 0xFF);

                hmc7044.WriteAddress(0x0093, 0xFF);
            }
            else if (div != 0 && dacClkSource == 1 && dacDirClkSource == 0)
            {
                hmc7044ConfigOutput("DACCLK", div);
                hmc7044.WriteAddress(0x00DC, 0x73);
                hmc7044.WriteAddress(0x0092, 0xFF);
                hmc7044.WriteAddress(0x0093, 0xFF);
            }
            else
            {
                hmc7044ConfigOutput("DACCLK", 1);

                hmc7044.WriteAddress(0x00DC, 0x70);
                hmc7044.WriteAddress(0x0092, 0xF8);
                hmc7044.WriteAddress(0x0093, 0xF8);
            }

            // The DIV40 output gets the computed divider only when the test mode is off; otherwise
            // it keeps its hmc7044ConfigOutputAll values.
            if (dcTestModeOpt == 0)
            {
                hmc7044ConfigOutput("DIV40", div40);
            }

            // SYSREF uses the lane-rate parameter read as a decimal, not the bitrate argument,
            // together with the chosen fvco; sysrefclk is passed but replaced inside.
            if (enSysref)
            {
                hmc7044SysrefSetup(setuplanerate.Data, sysrefclk, fvco);
            }
            // This is the same 2.8 GHz boundary that separates the first two VCO bands.
            if (fvco < 2.8E9)
            {
                hmc7044.WriteAddress(0x0003, 23);
            }
            else
            {
                hmc7044.WriteAddress(0x0003, 47);
            }

            // Waits two seconds before the register update, which itself blocks for two more.
            Thread.Sleep(2000);

            hmc7044RegUpdate();

            // Bit 0 of 0x007D only decides whether to wait another 500 ms; nothing is retried or
            // reported either way.
            if (((hmc7044.ReadAddress(0x007D) & 0x01) == 0))
            {
                Thread.Sleep(500);
            }

            // The pair of listeners is added only on the first call in the process, so repeated
            // setups write each debug line once.
            if (Interlocked.Exchange(ref debugListenersAdded, 1) == 0)
            {
                // Debug.Listeners is process-wide, so these listeners stay attached after this
                // sequence finishes.
                var listeners = new[] { new TextWriterTraceListener(@"C:\Temp\log.txt"), new TextWriterTraceListener(Console.Out) };
                Debug.Listeners.AddRange(listeners);
            }
        }

        /// <summary>
        /// Euclid's algorithm by repeated remainder on doubles, exact for whole-number inputs
        /// within double precision. A zero argument returns the other one, and gcd(0, 0) is 0. For
        /// gcd(245.76e6, 307.2e6): 307.2e6 % 245.76e6 = 61.44e6, then 245.76e6 % 61.44e6 = 0, so
        /// the result is 61.44e6.
        /// </summary>
        public double gcd(double value1, double value2)
        {
            while (value1 != 0 && value2 != 0)
            {
                if (value1 > value2)
                {
                    value1 %= value2;
                }
                else
                {
                    value2 %= value1;
                }
            }

            return Math.Max(value1, value2);
        }

        /// <summary>
        /// Computed as |a × b| / gcd(a, b). Returns 0 when either argument is 0: the first case
        /// through the early return, the second because the product is 0. For example, lcm(307.2e6,
        /// 61.44e6) = 307.2e6.
        /// </summary>
        public double lcm(double value1, double value2)
        {
            if ((value1 == 0) && (value1 == 0))
            {
                return 0;
            }
            else
            {
                return Math.Abs(value1 * value2) / gcd(value1, value2);
            }
        }

        /// <summary>
        /// Reads the board's FMC source parameters, not the DacClkSource and DirDacClkSource
        /// properties. The GPIO value is the direct-source setting when the source is 1 and 0
        /// otherwise; it is stored on the board and written to bit 3.
        /// </summary>
        private void selectClockSource()
        {
            var clockSource = (int)boardAD9172.Parameters.FindParameter("SetupDacClkSourceFMC").Data;
            var dirClockSource = (int)boardAD9172.Parameters.FindParameter("SetupDirClkSourceFMC").Data;
            int gpioClockSource = clockSource == 1 ? dirClockSource : 0;
            boardAD9172.clockSource = gpioClockSource;
            gpioWrite(gpioClockSource, 3);
        }

        /// <summary>
        /// Uses only bit 0 of data, shifted to offset and combined with PORT1_GPIO_ID: data 1 at
        /// offset 3 gives 8 | 17 = 25, and data 0 gives 17. The handler is locked with Lock(1000)
        /// around the transaction, and TryThrow runs after the unlock. When no handler exists, the
        /// call throws unless the board's hardware state is Unavailable, in which case nothing is
        /// written.
        /// </summary>
        private void gpioWrite(int data, int offset)
        {
            const int PORT1_GPIO_ID = 17;
            if (board != null)
            {
                const int port = 0;
                const int portmask = 3;
                int val = ((data & 0x1) << offset) | PORT1_GPIO_ID;
                if (board.TryLookupHandler(StandardHandlerId.GpioWrite, out ProtocolHandler handler))
                {
                    if (handler is IGpioWriteHandler handler2)
                    {
                        handler2.Port = port;
                        handler2.PortMask = new BigInteger(portmask);
                        handler2.Data = new BigInteger(val);
                        handler.Locker.Lock(1000);
                        TransactionManager.ExecuteTransaction(handler);
                        handler.Locker.Unlock();
                        handler.TryThrow();
                    }
                    else
                    {
                        throw new InvalidOperationException("GPIO handlers do not implement expected interfaces.");
                    }
                }
                else if (board.StateControl.CurrentState != HardwareState.Unavailable)
                {
                    throw new InvalidOperationException("Could not resolve GPIO handlers.");
                }
            }
            else
            {
                throw new InvalidOperationException("Context for AD45245 GPIO sequence is not the correct type.");
            }
        }
    }
}
