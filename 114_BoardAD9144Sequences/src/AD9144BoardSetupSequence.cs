/*
 * Configures a board's JESD-link DAC chip, and optionally a separate clock chip, from eight
 * scriptable settings by issuing fixed register-write sequences. Setting Context picks the two
 * chips from the board's children and records whether the board is an FMC variant. DoInvoke
 * derives F, S and the lane bit rate from the mode and checks the clock settings. It then pauses a
 * running polling sequence, runs setUpAd9516 when DoClockSetup is set, and then runs
 * configureAD9144. configureAD9144 covers the datapath, PHY, optional DAC PLL, link fields, lane
 * crossbar and inversion, and then one of two sync/LMFC paths chosen by a value it reads back from
 * 0x006. Active pages and polling are put back in a finally block once the writes begin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Objects;
using System.Globalization;
using DortaTor.Csa.Evaluation.Chips;
using Board.AD9154.Sequences;

namespace Board.AD9144.Sequences
{
    [ContextName("Setup")]
    public class AD9144BoardSetupSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Matched by substring against each child chip's ComponentId when Context is set; the
        /// first child other than the clock chip that contains any of these strings becomes c.
        /// </summary>
        private static readonly string[] SupportedChips = {"AD9144", "AD9154", "AD9152", "AD9135", "AD9136",
            "AD80314"};

        /// <summary>
        /// Per integer reference clock, a table of PLL settings sorted by VCO frequency;
        /// CreateLookup fills it and getPLLData searches it.
        /// </summary>
        private readonly Dictionary<int, SortedList<long, PLLValues>> refFreqList =
            new Dictionary<int, SortedList<long, PLLValues>>();

        /// <summary>
        /// Per JESD mode, five bytes that configureJESDmode reads in order as F, L, M, N and HD;
        /// configureAD9144 also reads entry 0. These differ from the F and S of getJesdParams: mode
        /// 0 has F=8 here but F=1 there. Rows 11–13 repeat rows 8–10, so those modes are told apart
        /// only by the crossbar, inversion and lane-mask code.
        /// </summary>
        private readonly Dictionary<short, byte[]> ModeDict = new Dictionary<short, byte[]>()
        {
            {0, new byte[] {8, 4, 1, 1, 32}},
            {1, new byte[] {8, 4, 2, 2, 16}},
            {2, new byte[] {4, 4, 2, 1, 16}},
            {3, new byte[] {2, 4, 4, 1, 16}},
            {4, new byte[] {4, 2, 1, 1, 32}},
            {5, new byte[] {4, 2, 2, 2, 16}},
            {6, new byte[] {2, 2, 2, 1, 16}},
            {7, new byte[] {1, 2, 4, 1, 16}},
            {8, new byte[] {4, 1, 1, 2, 32}},
            {9, new byte[] {2, 1, 1, 1, 32}},
            {10, new byte[] {1, 1, 2, 1, 16}},
            {11, new byte[] {4, 1, 1, 2, 32}},
            {12, new byte[] {2, 1, 1, 1, 32}},
            {13, new byte[] {1, 1, 2, 1, 16}},
        };

        /// <summary>
        /// Selects rows in both ModeDict and getJesdParams's FandS table, whose keys are 0–13.
        /// </summary>
        private short jesdMode;
        private double fdac;
        private double refClk;
        private double fin;
        /// <summary>
        /// Feeds FpreDAC, Pclk and the clock-chip ratios; a value of 0 makes ixnebexND infinite, so
        /// DoInvoke throws at the Fin check before any write.
        /// </summary>
        private byte interp;
        private bool dacPll;
        private bool subclass1;
        private bool dualLink;
        private bool doClockSetup;
        /// <summary>
        /// Switches FpreDAC, the doubling of the clock chip's div3, and the lane crossbar and
        /// inversion tables between two variants.
        /// </summary>
        private bool isFmcBoard;

        /// <summary>
        /// Read in DoInvoke only to find the polling sequence; the chips are resolved from it in
        /// the Context setter.
        /// </summary>
        private BoardBase board;
        /// <summary>
        /// The DAC chip that every configure step writes to; it stays null until Context is set to
        /// a board with a matching child.
        /// </summary>
        private StandardMemoryChip c;
        /// <summary>
        /// Clock chip, written only by setUpAd9516.
        /// </summary>
        private StandardMemoryChip ad9516;

        public AD9144BoardSetupSequence()
        {
        }

        public override IObjectNode Context
        {
            get { return base.Context; }
            set
            {
                // Chips are looked up once here rather than at invoke time, so a board whose
                // children change needs Context set again.
                base.Context = value;
                if (value != null)
                {
                    board = value as BoardBase;
                    isFmcBoard = board.Name.Contains("FMC");
                    // ad9516 is resolved first so the query for c can exclude it; a child matching
                    // both filters ends up only in ad9516.
                    ad9516 =
                        board.Children.OfType<StandardMemoryChip>().FirstOrDefault(
                            chip =>
                                chip.Info.ComponentId.Contains("GenericSpiChip") ||
                                 chip.Info.ComponentId.Contains("AD9516"));
                    
                    c =
                        board.Children.OfType<StandardMemoryChip>().FirstOrDefault(
                            chip =>
                                chip != ad9516 && SupportedChips.Any(id => chip.Info.ComponentId.Contains(id)));
                }
                else
                {
                    // Clearing all three keeps a detached sequence from writing to chips of the
                    // previous board.
                    board = null;
                    c = null;
                    ad9516 = null;
                }
            }
        }

        /// <summary>
        /// ScriptOrder values 0–7 fix the order of the eight scripted settings; DoClockSetup below
        /// carries no such attribute.
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 0)]
        public bool DualLink
        {
            get { return dualLink; }
            set { dualLink = value; }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 1)]
        public short JesdMode
        {
            get { return jesdMode; }
            set { jesdMode = value; }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 2)]
        public bool Subclass1
        {
            get { return subclass1; }
            set { subclass1 = value; }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 3)]
        public byte Interp
        {
            get { return interp; }
            set { interp = value; }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 4)]
        public bool DacPll
        {
            get { return dacPll; }
            set { dacPll = value; }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 5)]
        public double RefClk
        {
            get { return refClk; }
            set { refClk = value; }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 6)]
        public double Fin
        {
            get { return fin; }
            set { fin = value; }
        }

        [TransactionProperties(IsScriptable = true, ScriptOrder = 7)]
        public double Fdac
        {
            get { return fdac; }
            set { fdac = value; }
        }

        /// <summary>
        /// When false, DoInvoke skips the clock-chip setup entirely and only configures the DAC.
        /// </summary>
        public bool DoClockSetup
        {
            get { return doClockSetup; }
            set { doClockSetup = value; }
        }

        protected override void DoInvoke()
        {
            // Empty defaults mean the finally block restores nothing if an exception comes before
            // the page groups are captured.
            PageGroup[] affectedPageGroups = new PageGroup[0];
            int[] previousActivePages = new int[0];
            DeviceSequenceTransaction polling = null;
            // Records whether this call stopped polling, so the finally block restarts only
            // polling that was running on entry.
            bool wasPolling = false;

            // Runs before any hardware access, so an unknown mode throws KeyNotFoundException with
            // nothing written.
            JesdParams jesdParams = getJesdParams(jesdMode, fdac, interp);
            double fVco = 0;
            // fVco is the board input clock used below: with the DAC PLL off and Fin 0 the DAC
            // clock is fed directly, so it equals fdac; with the PLL on it is Fin.
            if (!dacPll && fin == 0)
            {
                fVco = fdac;
            }
            else if (dacPll)
            {
                fVco = fin;
            }

            double FpreDAC;
            // FpreDAC is S/F scaled by 4 on FMC boards and by 2 otherwise; mode 2 (F=2, S=1) gives
            // 2 on FMC and 1 elsewhere.
            if (isFmcBoard)
            {
                FpreDAC = 4 * Convert.ToDouble(jesdParams.S) / Convert.ToDouble(jesdParams.F);
            }
            else
            {
                FpreDAC = 2 * Convert.ToDouble(jesdParams.S) / Convert.ToDouble(jesdParams.F);
            }

            // Since fpgaClk scales with fVco / fdac, ixnebexND reduces to fdac / (FpreDAC * interp).
            // Example: non-FMC, mode 0 (F=1, S=1), interp 2, fdac 1.5 GHz: FpreDAC=2, so ixnebexND =
            // 1.5e9 / 4 = 375 MHz, and Fin must be at least that.
            double fpgaClk = fVco / fdac * (FpreDAC * interp);
            double ixnebexND = (fVco / fpgaClk);
            // Both range checks sit outside the try block, so a rejection neither stops polling
            // nor touches the page groups.
            if (ixnebexND  > fVco)
            {
                string tooLow = "The ixnebex needs a clock of at least " + Convert.ToString(ixnebexND/1000000) + "MHz.";
                string fixIt = "\n You must feed a clock of at least " + Convert.ToString(ixnebexND / 1000000) + "MHz to J1  for the board clock frequency Fin.";
                throw new ArgumentOutOfRangeException("The clock frequency provided to the board is not "
                                                      + "high enough to divide down for the FPGA clock, choose a higher Fin value. " + tooLow + fixIt);
            }
            // With the PLL on, the reference is divided down from Fin, so a refClk above Fin is
            // refused.
            if (dacPll & refClk > fVco)
            {
                throw new ArgumentOutOfRangeException("The clock frequency provided to the board is not high enough to divide down for the reference clock, choose an Fin value >= the reference clock frequency.");
            }

            try
            {
                // TryGetSequence returning false, or polling already idle, leaves wasPolling false
                // and polling untouched.
                if (
                    board.Sequences.TryGetSequence(DeviceSequenceId.Polling, out polling) &&
                    polling.IsPolling())
                {
                    wasPolling = true;
                    polling.StopPolling();
                }

                // Active pages are captured in name order, and the two arrays stay index-aligned,
                // so the finally block can put back whatever pages were active before the writes.
                affectedPageGroups =
                    c.MemoryMap.PageGroups.OrderBy(pg => pg.PageGroupName).ToArray();
                previousActivePages =
                    affectedPageGroups.Select(pg => pg.ActivePageIndex).ToArray();

                // Clock-chip setup, when enabled, runs before the DAC configuration and receives
                // fVco as its fin argument.
                if (doClockSetup)
                {
                    setUpAd9516(jesdParams.F, jesdParams.S, interp, fdac, refClk, fVco, dacPll);
                }

                // f here is the FandS value (1, 2 or 4), used only by the LMFC phase math;
                // configureJESDmode reads its own F from ModeDict.
                configureAD9144(jesdMode, fdac, refClk, interp, dacPll, subclass1, dualLink, jesdParams.F,
                    jesdParams.Bitrate);
            }
            finally
            {
                // Restores pages in capture order and runs even when a write throws.
                int index = 0;
                foreach (PageGroup pg in affectedPageGroups)
                {
                    pg.ActivePageIndex = previousActivePages[index++];
                }

                if (wasPolling)
                {
                    // Restarts polling only if this call stopped it.
                    polling.StartPolling();
                }
            }
        }

        /// <summary>
        /// Looks up F and S for the mode, then sets Pclk = FDac*F/(interp*S*4) and Bitrate =
        /// 40*Pclk. Example: mode 0 (F=1, S=1), FDac 1.5 GHz and interp 2 give Pclk 187.5 MHz and
        /// Bitrate 7.5 Gbps.
        /// </summary>
        private static JesdParams getJesdParams(short JESDMode, double FDac, byte interp)
        {
            // F here takes only the values 1, 2 and 4, and S only 1 and 2, which keeps 4/f exact
            // in lmfcOld.
            Dictionary<short, byte[]> FandS = new Dictionary<short, byte[]>();
            FandS.Add(0, new byte[] {1, 1});
            FandS.Add(1, new byte[] {2, 2});
            FandS.Add(2, new byte[] {2, 1});
            FandS.Add(3, new byte[] {4, 1});
            FandS.Add(4, new byte[] {1, 1});
            FandS.Add(5, new byte[] {2, 2});
            FandS.Add(6, new byte[] {2, 1});
            FandS.Add(7, new byte[] {4, 1});
            FandS.Add(8, new byte[] {1, 2});
            FandS.Add(9, new byte[] {1, 1});
            FandS.Add(10, new byte[] {2, 1});
            FandS.Add(11, new byte[] {1, 2});
            FandS.Add(12, new byte[] {1, 1});
            FandS.Add(13, new byte[] {2, 1});
            var res = new JesdParams();
            // A mode outside 0–13 throws KeyNotFoundException at this indexer.
            res.F = FandS[JESDMode][0];
            res.S = FandS[JESDMode][1];
            res.Pclk = FDac * res.F / (interp * res.S * 4);
            res.Bitrate = res.Pclk * 40;

            return res;
        }

        private void configureAD9144(short JESDMode, double FDac, double refClk, byte interp, bool pll,
            bool subclass1, bool dualLink, byte f, double bitrate)
        {
            //page 0
            c.WriteAddress(0x000, 0b00111100);
            // Read before any other setup; 0 selects the syncOld/lmfcOld path at the end, and any
            // other value selects the 0x301/lmfcNew path.
            ushort old_new = c.ReadAddress(0x006);
            c.WriteAddress(0x011, 0b00000000);
            // * Setup the MUX settings (datapath select)
            c.WriteAddress(0x80, 0b00000000);
            if (subclass1)
            {
                c.WriteAddress(0x81, 0b00000000);
            }
            else
            {
                c.WriteAddress(0x81, 0b00010000);
            }

            c.WriteAddress(0x12D, 0b10001011);
            //CBUS Links (page1)
            c.WriteAddress(0x146, 0b00000001);
            //JESD Transceivers (page2)
            //* Set CDR taps
            c.WriteAddress(0x2A4, 0b11111111);
            c.WriteAddress(0x232, 0b11111111);
            c.WriteAddress(0x333, 0b00000001);
            // * Set resistor trims
            c.WriteAddress(0x2AA, 0b10110111);
            c.WriteAddress(0x2AB, 0b10000111);
            c.WriteAddress(0x2B1, 0b10110111);
            c.WriteAddress(0x2B2, 0b10000111);
            // 0x2A7 and 0x2AE are written here and again after the link setup; the later 0x2AE
            // write is skipped for one chip id in SupportedChips, but this one is not.
            c.WriteAddress(0x2A7, 0b00000001);
            c.WriteAddress(0x2AE, 0b00000001);
            //*Configure CDR settings
            c.WriteAddress(0x284, 0b01100010);
            c.WriteAddress(0x285, 0b11001001);
            c.WriteAddress(0x286, 0b00001110);
            c.WriteAddress(0x287, 0b00010010);
            c.WriteAddress(0x28A, 0b01111011);
            c.WriteAddress(0x28B, 0b00000000);
            c.WriteAddress(0x290, 0b10001001);
            c.WriteAddress(0x294, 0b00100100);
            c.WriteAddress(0x296, 0b00000011);
            c.WriteAddress(0x297, 0b00001101);
            c.WriteAddress(0x299, 0b00000010);
            c.WriteAddress(0x29A, 0b10001110);
            c.WriteAddress(0x29C, 0b00101010);
            c.WriteAddress(0x29F, 0b01111000);
            c.WriteAddress(0x2A0, 0b00000110);

            //*Configure interpolation
            if (interp == 1)
            {
                // 0x112 codes: interp 1 gives 0, 2 gives 1, 4 gives 3 and 8 gives 4; any other
                // interp leaves 0x112 unwritten.
                c.WriteAddress(0x112, 0b00000000);
            }
            else if (interp == 2)
            {
                c.WriteAddress(0x112, 0b00000001);
            }
            else if (interp == 4)
            {
                c.WriteAddress(0x112, 0b00000011);
            }
            else if (interp == 8)
            {
                c.WriteAddress(0x112, 0b00000100);
            }

            //DAC PLL configure
            if (pll)
            {
                // PLL registers are set before the power-up write to 0x200 and before the link
                // fields.
                configureDACpll(refClk, FDac);
            }
            //powerup
            c.WriteAddress(0x200, 0b00000000);
            //*setup JESD
            configureJESDmode(dualLink, JESDMode, subclass1);

            //*tell PHY that expected rates is bigger than 3.0Gbps
            c.WriteAddress(0x2A7, 0b00000001);
            if (!c.Info.ComponentId.Contains("AD9152"))
            {
                c.WriteAddress(0x2AE, 0b00000001);
            }

            // placeHolder plus real_bitrate becomes the 0x230 value, and real_bitrate_config plus
            // 4 becomes the 0x289 value.
            byte placeHolder = 8;
            byte real_bitrate = 0;
            byte real_bitrate_config = 0;
            
            // Bands are tested in order, so each spans from the previous upper bound to its own:
            // above 1.42 and below 2.76 Gbps gives 0x230=10 and 0x289=6; 2.76–5.52 gives 8 and 5;
            // 5.52–12.5 gives 40 and 4. A rate at or below 1.42 or at or above 12.5 Gbps matches
            // none and writes 8 and 4. Mode 0's 7.5 Gbps falls in the third band.
            if ((1.42e9 < bitrate) & (bitrate < 2.76e9)) //JESD5 &6
            {
                real_bitrate = 2;
                real_bitrate_config = 2;
            }
            else if ((1.42e9 < bitrate) & (bitrate < 5.52e9)) //JESD1,3,2,4
            {
                real_bitrate = 0;
                real_bitrate_config = 1;
            }
            else if ((1.42e9 < bitrate) & (bitrate < 12.5e9)) //JESD0,7,8
            {
                placeHolder = (byte)(placeHolder + 32);
                real_bitrate = 0;
                real_bitrate_config = 0;
            }

            //JESD configure
            //*Set the CDR divider
            c.WriteAddress(0x230, (uint) placeHolder + real_bitrate);

            //*Apply JESD config parameters
            c.WriteAddress(0x206, 0b00000000);
            // 0x206 is cleared and then set only after configureJESDmode has written every link
            // field.
            c.WriteAddress(0x206, 0b00000001);
            c.WriteAddress(0x289, (uint) real_bitrate_config+4);
            //* Run the PHY test suite
            c.WriteAddress(0x280, 0b00000001);
            // 0x280 goes 1, 5, then 1 again, pulsing its 0x04 bit while bit 0 stays set.
            c.WriteAddress(0x280, 0b00000101);
            c.WriteAddress(0x280, 0b00000001);
            //*DAC interface speed is limited to a max of 3Gbps, enable clock divider to divide DAC interface down if PHY rate is above 3.0Gbps
            c.WriteAddress(0x314, 0b00000001);

            //Apply Lanes
            ulong laneVal;
            //* Lanes to JESD204B transmit crossbar mapping
            byte dataBits = ModeDict[JESDMode][0];
            Int16 laneDecVal = Convert.ToInt16((Math.Pow(2, dataBits) - 1));
            //single-link vs. dual-link
            if (!isFmcBoard)
            {
                // Non-FMC crossbar: modes 0, 1 and 11, and every dual-link mode, share one
                // mapping; single-link modes 12 and 13 each get their own, and the remaining
                // single-link modes share a third.
                if (dualLink || JESDMode == 0 || JESDMode == 1 || JESDMode == 11) // 0,1, dual-link modes and 4 lanes
                {
                    c.WriteAddress(0x308, 0b00001000);
                    c.WriteAddress(0x309, 0b00011010);
                    c.WriteAddress(0x30A, 0b00101100);
                    c.WriteAddress(0x30B, 0b00111110);
                }
                else if (!dualLink)
                {
                    if (JESDMode == 12) //*JESD12 - Lane 2,0,3,1
                    {
                        c.WriteAddress(0x308, 0b00101100);
                        c.WriteAddress(0x309, 0b00001000);
                        c.WriteAddress(0x30A, 0b00111110);
                        c.WriteAddress(0x30B, 0b00011010);
                    }
                    else if (JESDMode == 13) //*JESD13 2 lanes mapping to lanes 2,3
                    {
                        c.WriteAddress(0x308, 0b00110100);
                        c.WriteAddress(0x309, 0b00001000);
                        c.WriteAddress(0x30A, 0b00111101);
                        c.WriteAddress(0x30B, 0b00011010);
                    }
                    else //*JESD2-7, 9, 10 - Lane 2,3,0,1 (assumes act ch is 0)
                    {
                        c.WriteAddress(0x308, 0b00101100);
                        c.WriteAddress(0x309, 0b00111110);
                        c.WriteAddress(0x30A, 0b00001000);
                        c.WriteAddress(0x30B, 0b00011010);
                    }
                }
            }
            else if (isFmcBoard)
            {
                // On FMC boards, dual link uses the same four values as the single-link default
                // branch, and modes 0, 1 and 11 have no separate case.
                if (!dualLink)
                {
                    if (JESDMode == 12) //*JESD12 - Lane 2,0,3,1
                    {
                        c.WriteAddress(0x308, 0b00110111);
                        c.WriteAddress(0x309, 0b00000010);
                        c.WriteAddress(0x30A, 0b00100101);
                        c.WriteAddress(0x30B, 0b00011001);
                    }
                    else if (JESDMode == 13) //*JESD13 2 lanes mapping to lanes 2,3
                    {
                        c.WriteAddress(0x308, 0b00101111);
                        c.WriteAddress(0x309, 0b00000100);
                        c.WriteAddress(0x30A, 0b00100110);
                        c.WriteAddress(0x30B, 0b00011010);
                    }
                    else //*JESD2-7, 9, 10 - Lane 2,3,0,1 (assumes act ch is 0)
                    {
                        c.WriteAddress(0x308, 0b00110111);
                        c.WriteAddress(0x309, 0b00100101);
                        c.WriteAddress(0x30A, 0b00000010);
                        c.WriteAddress(0x30B, 0b00011001);
                    }
                }
                else if (dualLink) //dual-link for all modes except 11, 12, 13 for FMC board
                {
                    c.WriteAddress(0x308, 0b00110111);
                    c.WriteAddress(0x309, 0b00100101);
                    c.WriteAddress(0x30A, 0b00000010);
                    c.WriteAddress(0x30B, 0b00011001);
                }
            }


            //*Lanes invert
            if (JESDMode == 0 || JESDMode == 1 || JESDMode == 11 || ((JESDMode == 4 | JESDMode == 5 | JESDMode == 8) & dualLink)) // no inverts for 0,1,11 or dual link
            {
                // Every mode 0–13 falls into exactly one branch, so 0x201 is always written: 0, 1,
                // 11 and dual-link 4, 5, 8 get 0; 2, 12 and single-link 4, 5, 8 get 0x0F; the rest
                // get a mask that depends on the board variant.
                laneVal = 0;
                c.WriteAddress(0x201, laneVal);
            }
            else if
                (JESDMode == 2 | JESDMode == 12 | ((JESDMode == 4 | JESDMode == 5 | JESDMode == 8) & !dualLink))
            {
                laneVal = 0b00001111;
                c.WriteAddress(0x201, laneVal);
            }
            else if ((JESDMode == 6 | JESDMode == 9) & dualLink)
            {
                if (!isFmcBoard)
                {
                    laneVal = 0b11001100;
                }
                else if (isFmcBoard)
                {
                    laneVal = 0b00111010;
                }
                else
                {
                    laneVal = 0;
                }
                c.WriteAddress(0x201, laneVal);
            }
            else if (JESDMode == 3 | JESDMode == 13 |
                     ((JESDMode == 6 | JESDMode == 9 ) & !dualLink))
            {
                if (!isFmcBoard)
                {
                    laneVal = 0b11001111;
                }
                else if (isFmcBoard)
                {
                    laneVal = 0b00111111;
                }
                else
                {
                    laneVal = 0;
                }
                c.WriteAddress(0x201, laneVal);
            }
            else if ((JESDMode == 7 | JESDMode == 10) & dualLink)
            {
                if (!isFmcBoard)
                {
                    laneVal = 0b11101110;
                }
                else if (isFmcBoard)
                {
                    laneVal = 0b01111011;
                }
                else
                {
                    laneVal = 0;
                }
                c.WriteAddress(0x201, laneVal);
            }
            else if ((JESDMode == 7 | JESDMode == 10) & !dualLink)
            {
                if (!isFmcBoard)
                {
                    laneVal = 0b11101111;
                }
                else if (isFmcBoard)
                {
                    laneVal = 0b01111111;
                }
                else
                {
                    laneVal = 0;
                }
                c.WriteAddress(0x201, laneVal);
            }

            //*sync setup and LMFCRst
            if (old_new == 0)//*old sync and LMFCrst
            {
                // Old path: syncOld always runs, but LMFC alignment through lmfcOld happens only
                // for subclass 1.
                syncOld(dualLink, subclass1);
                // dividerVal is 32 for exactly the modes whose last ModeDict entry is 32 (0, 4, 8,
                // 9, 11, 12) and 16 for the rest; lmfcOld derives its step size from it.
                byte dividerVal = 16;
                if (JESDMode == 0 | JESDMode == 4 | JESDMode == 8 | JESDMode == 9 | JESDMode == 11 | JESDMode == 12)
                {
                    dividerVal = 32;
                }

                if (subclass1)
                {
                    lmfcOld(f, dividerVal, dualLink);
                }
            }
            else //*new sync and LMFCrst
            {
                // New path: 0x301 gets 1 for subclass 1 and 0 otherwise, and lmfcNew then aligns
                // the phase in both cases.
                ulong sysrefm = subclass1 ? (byte)1 : (byte)0;
                c.WriteAddress(0x301, sysrefm);
                this.lmfcNew(subclass1, dualLink, f);
            }
            // After every write, Update is called on 0x300, 0x008 and 0x0E8, and then all
            // registers are read back through the chip object.
            c.Update(0x300);
            c.Update(0x008);
            c.Update(0x0E8);
            c.ReadAllRegisters();
        }

        /// <summary>
        /// fin receives DoInvoke's fVco. Without the PLL the ratios are div4 = 32*s*interp, div3 =
        /// (2s/f)*interp and div2 = 1; with the PLL, div4 and div3 are scaled by fin/FDac and div2
        /// = fin/fref. FMC boards double div3.
        /// </summary>
        private void setUpAd9516(byte f, byte s, byte interp, double FDac, double fref, double fin, bool pll)
        {
            // Example, PLL off, s=1, f=1, interp 2: div4 = 64, div3 = 4, div2 = 1.
            byte jesdv = (byte) (32*s);
            double M2 = (2.0*s)/f;
            double div4 = 0;
            double div3 = 0;
            double div2 = 0;
            if (pll)
            {
                div4 = fin/FDac*jesdv*interp;
                div3 = fin/FDac*M2*interp;
                div2 = fin/fref;
            }
            else
            {
                div4 = jesdv*interp;
                div3 = M2*interp;
                div2 = 1;
            }

            if (isFmcBoard)
            {
                div3 = 2*div3;
            }

            ad9516.WriteAddress(0x000, 0b10111101);

            // The 100 ms pause separates the two different writes to 0x000.
            Thread.Sleep(100);
            ad9516.WriteAddress(0x000, 0b10011001);
            ad9516.WriteAddress(0x140, 0b00000010);
            ad9516.WriteAddress(0x141, 0b00000010);
            ad9516.WriteAddress(0x143, 0b00000010);
            ad9516.WriteAddress(0x0F1, 0b00001000);
            // Ratios above 32 use the cascaded form: 0x199 gets 0xFF, and 0x19B gets a nibble n
            // repeated in both halves, with n = (div4/32 - 2)/2 truncated. div4 = 64 gives n = 0;
            // div4 = 128 gives n = 1, written as 0x11.
            if (div4 > 32)
            {
                ad9516.WriteAddress(0x19C, 0b00000000);
                int LsbVal = (int) (div4/32 - 2)/2;
                int LR19B = (LsbVal << 4) + LsbVal;
                ad9516.WriteAddress(0x19B, (uint) LR19B);
                ad9516.WriteAddress(0x199, 0b11111111);
            }
            else if (div4 > 1 & div4 <= 32)
            {
                // For ratios above 1 and up to 32, the nibble (ratio - 2)/2 is truncated and
                // repeated in both halves; div3 and div2 use the same encoding. A ratio of 4 gives
                // 1, written as 0x11, and an odd ratio such as 5 truncates to that same 1.
                ad9516.WriteAddress(0x19C, 0b00100000);
                int LsbIndex = (int) (div4 - 2)/2;
                int LsbVal = (LsbIndex << 4) + LsbIndex;
                ad9516.WriteAddress(0x199, (uint) LsbVal);
            }
            else if (div4 == 1)
            {
                // A ratio of exactly 1 sets only the 0x19C value; a ratio below 1 writes nothing
                // for this output.
                ad9516.WriteAddress(0x19C, 0b00110000);
            }

            if (div3 > 32)
            {
                ad9516.WriteAddress(0x1A1, 0b00000000);
                int LsbVal = (int) (div3/32 - 2)/2;
                int LR1A0 = (LsbVal << 4) + LsbVal;
                ad9516.WriteAddress(0x1A0, (uint) LR1A0);
                ad9516.WriteAddress(0x19E, 0b11111111);
            }
            else if (div3 > 1 & div3 <= 32)
            {
                ad9516.WriteAddress(0x1A1, 0b00100000);
                int LsbIndex = (int) (div3 - 2)/2;
                int LsbVal = (LsbIndex << 4) + LsbIndex;
                ad9516.WriteAddress(0x19E, (uint) LsbVal);
            }
            else if (div3 == 1)
            {
                ad9516.WriteAddress(0x1A1, 0b00110000);
            }

            // div2 has no cascaded form: a ratio above 32 or below 1 leaves 0x190 and 0x191
            // unwritten.
            if (div2 > 1 & div2 <= 32)
            {
                ad9516.WriteAddress(0x191, 0b00000000);
                int LsbIndex = (int) (div2 - 2)/2;
                int LsbVal = (LsbIndex << 4) + LsbIndex;
                ad9516.WriteAddress(0x190, (uint) LsbVal);
            }
            else if (div2 == 1)
            {
                ad9516.WriteAddress(0x191, 0b10000000);
            }

            ad9516.WriteAddress(0x0F2, 0b00001011);
            ad9516.WriteAddress(0x0F3, 0b00001011);
            ad9516.WriteAddress(0x0F4, 0b00001011);
            ad9516.WriteAddress(0x0F5, 0b00001011);
            ad9516.WriteAddress(0x142, 0b00000001);
            ad9516.WriteAddress(0x1E1, 0b00000001);
            ad9516.WriteAddress(0x232, 0b00000001);
        }

        private void configureDACpll(double refClk, double fdac)
        {
            // Reference divider is the largest power of two not above refClk/40 MHz, following the
            // 40 MHz note below; refClk 100 MHz gives log2(2.5) floored to 1, so the divider is 2.
            byte FEED_DIVIDER_REF = Convert.ToByte(Math.Pow(2, Math.Floor(Math.Log(refClk/40000000, 2))));
            // If the multiplication fdac/(refClk/divider) would fall below 12, the divider is
            // doubled; fdac 2 GHz with refClk 100 MHz and divider 2 gives 40, so it stays 2.
            if (fdac/(refClk/FEED_DIVIDER_REF) < 12)
            {
                Console.WriteLine("True");
                FEED_DIVIDER_REF = Convert.ToByte(FEED_DIVIDER_REF*2);
            }

            // A reference below 40 MHz gives a fractional power of two that Convert.ToByte rounds
            // to 0 (0.5 rounds half to even, to 0); doubling keeps it 0, so it is forced to 1 here
            // before the log and the division use it.
            if (FEED_DIVIDER_REF == 0)
            {
                FEED_DIVIDER_REF = 1;
            }

            // 0x08C holds log2 of the divider: 1 gives 0, 2 gives 1 and 4 gives 2.
            byte subDividers = Convert.ToByte(Math.Log(FEED_DIVIDER_REF, 2));
            c.WriteAddress(0x08c, subDividers);
            int M3 = 4;
            // M3 and 0x08B follow fdac bands of 1.5–3, 0.75–1.5 and 0.375–0.75 GHz; the three
            // tests are disjoint, and outside them M3 stays 4 and 0x08B is not written.
            if ((1.5e9 <= fdac) & (fdac < 3.0e9))
            {
                M3 = 4;
                c.WriteAddress(0x08B, 1);
            }
            if ((0.75e9 <= fdac) & (fdac < 1.5e9))
            {
                M3 = 8;
                c.WriteAddress(0x08B, 2);
            }
            if ((0.375e9 <= fdac) & (fdac < 0.75e9))
            {
                M3 = 16;
                c.WriteAddress(0x08B, 3);
            }

            //* Feedback divider for clock generation (PLL100)
            int CGEN_DIV_M = (int) Math.Round(fdac/(2*refClk/FEED_DIVIDER_REF));
            // CGEN_DIV_M is fdac over twice the divided reference, rounded half to even by
            // Math.Round, then split into bits 0–7 for 0x085 and bits 8–11 for 0x086. Example:
            // fdac 2 GHz, refClk 100 MHz and divider 2 give 20, so 0x085 = 20 and 0x086 = 0.
            int L_DIV_M = CGEN_DIV_M & 255;
            int U_DIV_M = (CGEN_DIV_M & 3840) >> 8;

            c.WriteAddress(0x085, (uint) L_DIV_M);
            c.WriteAddress(0x086, (uint) U_DIV_M);
            Convert.ToInt32(refClk/FEED_DIVIDER_REF);
            //* The DAC PLL_IN must be 40MHz for proper operation*/

            //Calculate the VCO1 frequency
            double fVCO1 = fdac*M3;

            //Vaguely set things to known pll settings
            c.WriteAddress(0x087, 98); //01100010
            c.WriteAddress(0x088, 201); //11001001
            c.WriteAddress(0x089, 14); //00001110
            c.WriteAddress(0x08a, 18); //00010010
            c.WriteAddress(0x08d, 123); //01111011
          
            //* Disable the external reference input for clock generation (PLL100)
            c.WriteAddress(0x1B0, 0);
            c.WriteAddress(0x1B9, 36);
            c.WriteAddress(0x1BC, 13);
            c.WriteAddress(0x1BE, 2);
            c.WriteAddress(0x1BF, 142);
            c.WriteAddress(0x1C0, 42);
            c.WriteAddress(0x1C1, 42);
            c.WriteAddress(0x1C4, 126);

            // fVCO1 = fdac*M3 selects one of three value sets for 0x1B5, 0x1BB and 0x1C5; fdac 2
            // GHz with M3 4 gives 8 GHz, the first set.
            if (fVCO1 >= 7.25e9)
            {
                c.WriteAddress(0x1B5, 9);
                c.WriteAddress(0x1BB, 19); //00010011
                c.WriteAddress(0x1C5, 6); //00000110
            }
            else if (fVCO1 >= 6.3e9)
            {
                c.WriteAddress(0x1B5, 9); //00001001
                c.WriteAddress(0x1BB, 3); //00000011
                c.WriteAddress(0x1C5, 6); //00000110
            }
            else
            {
                c.WriteAddress(0x1B5, 8); //00001000
                c.WriteAddress(0x1BB, 3); //00000011
                c.WriteAddress(0x1C5, 7); //00000111
            }

            //* VCO bias on (PLL100)
            c.WriteAddress(0x083, 0b00010000);
            //--remove VCO calibration
            c.WriteAddress(0x083, 0b10010000);
            //--remove VCO calibration
            c.WriteAddress(0x083, 0b00010000);
        }

        private void configureJESDmode(bool dualLink, short JESDMode, bool subclass1)
        {
            // spmodeval and spvaldata are fixed at 16, so 0x457 and the low bits of 0x458 always
            // get 15.
            byte F = ModeDict[JESDMode][0];
            byte L = ModeDict[JESDMode][1];
            byte M = ModeDict[JESDMode][2];
            byte N = ModeDict[JESDMode][3];
            byte HD = ModeDict[JESDMode][4];
            byte spmodeval = 16;
            byte spvaldata = 16;
            byte spbesv = 0;

            // spbesv is 1 only when M is 1; it sets the top bit of 0x45A and adds 1 to the
            // checksum.
            if (M == 1)
            {
                spbesv = 1;
            }

            //CBUS
            int dualval = 1;
            // Dual link runs the loop twice with 0x300 = 8 and then 12; single link runs once with
            // 0x300 = 0, so the same block of writes is issued once per 0x300 value.
            if (dualLink)
            {
                dualval = 2;
            }

            for (int i = 0; i < dualval; i++)
            {
                if (dualLink)
                {
                    c.WriteAddress(0x300, (uint) (i*4 + 8));
                }
                else
                {
                    c.WriteAddress(0x300, (uint) (i*4 + 0));
                }

                // Each field is written as its value minus one, with flag bits added above it: 128
                // in 0x453, 32 in 0x459, and 32 in 0x458 for subclass 1.
                c.WriteAddress(0x452, 0);
                c.WriteAddress(0x453, (uint) (128 + F - 1));
                c.WriteAddress(0x454, (uint) (M - 1));
                c.WriteAddress(0x476, M);
                c.WriteAddress(0x455, (uint) (HD - 1));
                c.WriteAddress(0x456, (uint) (L - 1));
                c.WriteAddress(0x457, (uint) (spmodeval - 1));
                if (subclass1)
                {
                    c.WriteAddress(0x458, (uint) (32 + spvaldata - 1));
                }
                else
                {
                    c.WriteAddress(0x458, (uint) (spvaldata - 1));
                }

                c.WriteAddress(0x459, (uint) (32 + N - 1));
                c.WriteAddress(0x45A, (uint) (spbesv*128));
                // Adds the minus-one field values, two constant 1s, spbesv and one more for
                // subclass 1, then keeps the low 8 bits. Mode 0 without subclass 1 gives
                // 1+7+0+31+3+15+15+0+1+1 = 74, and 75 with it.
                int checks = 1 + F - 1 + M - 1 + HD - 1 + L - 1 + spmodeval - 1 + spvaldata - 1 + N - 1 + 1 +
                             spbesv;
                checks = subclass1 ? (checks + 1) : checks;
                c.WriteAddress(0x45D, (uint)((checks) & 255));
                c.WriteAddress(0x478, 1);
                int laneDecBin;
                // Modes 11–13 repeat the lane mask in both nibbles, so mode 13 (F=1) gives 0x11
                // and mode 11 (F=4) gives 0xFF. Other modes write 2^F-1, so mode 2 (F=4) gives
                // 0x0F and mode 0 (F=8) gives 0xFF.
                if (JESDMode == 11 || JESDMode == 12 || JESDMode == 13)
                {
                    laneDecBin = (Convert.ToInt16((Math.Pow(2, F)-1))<<4) + Convert.ToInt16((Math.Pow(2, F)-1));    
                }
                else
                {
                   laneDecBin= Convert.ToInt16((Math.Pow(2, F)-1));
                }
                c.WriteAddress(0x46C, (uint)laneDecBin);
                c.WriteAddress(0x47D, (uint)laneDecBin);
            }
        }

        private void syncNew(bool dualLink)
        {
            // 0x3A steps through 0, 0x01, 0x81 and 0xC1, adding one bit each time, before 0x300
            // selects 0x0F for dual link or 0x01 for single link.
            c.WriteAddress(0x3A, 0b00000000);
            c.WriteAddress(0x3A, 0b00000001);
            c.WriteAddress(0x3A, 0b10000001);
            c.WriteAddress(0x3A, 0b11000001);

            if (dualLink)
            {
                c.WriteAddress(0x300, 0x0F);
            }
            else
            {
                c.WriteAddress(0x300, 0x1);
            }
        }

        private void syncOld(bool dualLink, bool subclass1)
        {
            // lmfcOld also calls this with subclass1 forced true, so the 0xF7 and 0x301 writes
            // always run there.
            if (subclass1)
            {
                c.WriteAddress(0xF7, 0b00011000);
                c.WriteAddress(0x301, 1);
            }
            if (dualLink)
            {
                c.WriteAddress(0x8, 3);
            }
            else
            {
                c.WriteAddress(0x8, 1);
            }
            c.WriteAddress(0x33, 20);
            c.WriteAddress(0x34, 0);
            c.WriteAddress(0x34, 9);
            c.WriteAddress(0x34, 137);
            c.WriteAddress(0x33, 132);
            // 0x8 ends at 3 for both link types, whatever the earlier write chose.
            c.WriteAddress(0x8, 3);

            if (dualLink)
            {
                c.WriteAddress(0x300, 0x0f);
            }
            else
            {
                c.WriteAddress(0x300, 0x1);
            }
        }

        private void lmfcNew(bool subclass1, bool dualLink, byte f)
        {
            //Used for new sync style
            byte SYSREF_INVALID;
            //* Flush FIFO */
            c.WriteAddress(0x306, 10);
            c.WriteAddress(0x307, 10);
            //* Reset fifo latency counter and reset LMFC counter again */
            c.WriteAddress(0x304, 0);
            c.WriteAddress(0x305, 0);

            syncNew(dualLink);
            ushort tempAddress;
            if (dualLink)
            {
                tempAddress = c.ReadAddress(0x303);
                SYSREF_INVALID = 8;
            }
            else
            {
                tempAddress = c.ReadAddress(0x302);
                SYSREF_INVALID = 5;
            }
            byte LMFCPhase;
            if (subclass1)
            {
                // Subclass 1: (count - SYSREF_INVALID)*4/f in integer math, masked to 0–31. Count
                // 13, single link (offset 5) and f 2 give 8*4/2 = 16; a count below the offset
                // wraps through the mask, so -8 & 31 = 24.
                LMFCPhase = Convert.ToByte((((tempAddress - SYSREF_INVALID)*4)/f) & 31);
            }
            else
            {
                // Otherwise the offset count is reduced mod 8, and the +8 step keeps negative
                // values in 0–7: count 3 with offset 5 gives -2, then 6.
                LMFCPhase = (byte)((((tempAddress - SYSREF_INVALID)%8) + 8)%8);
            }
             
            c.WriteAddress(0x304, LMFCPhase);
            c.WriteAddress(0x305, LMFCPhase);
            syncNew(dualLink);

            if (dualLink)
            {
                c.WriteAddress(0x300, 0b1100);
                c.WriteAddress(0x300, 0b1111); //--core B and A go to mode 0 to release the SYNCB signals
            }
            else
            {
                c.WriteAddress(0x300, 0b0000);
                c.WriteAddress(0x300, 0b0001); //--core A goes to mode 0
            }
        }

        private void lmfcOld(byte f, byte spVc, bool dualLink)
        {
            // 4/f is exact because f is 1, 2 or 4: spVc 32 with f 1 gives a step of 8, and spVc 16
            // with f 2 also gives 8.
            int spStep = (spVc/(4/f));
            ushort tempAddressOne;
            ushort tempAddressTwo = c.ReadAddress(0x302);
            ushort spCou = c.ReadAddress(0x303);

            // When the 0x303 count is below the 0x302 count, one step is added before the two are
            // averaged.
            int tempAddressThree = spCou;
            if (spCou < tempAddressTwo)
            {
                tempAddressThree = spCou + spStep;
            }
            //--Added to account for rollover on spCou
            double cbus_delay = 3.5;
            // Midpoint of the two counts, less 3.5, taken mod spStep, rounded half to even by
            // Convert.ToInt16, then scaled by 4/f. Counts 10 and 12 with spStep 8 and f 1 give
            // 7.5, which rounds to 8, times 4 = 32.
            int SPLCPh = Convert.ToInt16(((tempAddressTwo + tempAddressThree)*0.5 - cbus_delay)%spStep)*(4/f);
            c.WriteAddress(0x304, (uint)SPLCPh);
            c.WriteAddress(0x305, (uint)SPLCPh);
            syncOld(dualLink, true);
            // The 0x303 count read after syncOld, plus one, goes to both 0x306 and 0x307.
            tempAddressOne = c.ReadAddress(0x303);

            c.WriteAddress(0x306, (uint)(tempAddressOne + 1));
            c.WriteAddress(0x307, (uint)(tempAddressOne + 1));
            // Same release sequence on 0x300 as lmfcNew.
            if (dualLink)
            {
                c.WriteAddress(0x300, 0b1100);
                c.WriteAddress(0x300, 0b1111);
            }
            else
            {
                c.WriteAddress(0x300, 0b0000);
                c.WriteAddress(0x300, 0b0001);
            }
        }

        /// <summary>
        /// Reads a tab-separated file with at least 18 columns per line, parsing numbers with the
        /// current culture. Column 1 groups rows by reference clock in refFreqList, and column 4 is
        /// the VCO key within each group. A repeated VCO key for one reference makes SortedList.Add
        /// throw ArgumentException, and a short line throws IndexOutOfRangeException.
        /// </summary>
        private void CreateLookup(string file)
        {
            using (StreamReader sr = new StreamReader(file))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    var tokens = line.Split('\t');
                    int refClk = int.Parse(tokens[1], NumberStyles.Float);
                    SortedList<long, PLLValues> refClkSpecificLookup;
                    if (!refFreqList.TryGetValue(refClk, out refClkSpecificLookup))
                    {
                        refClkSpecificLookup = new SortedList<long, PLLValues>();
                        refFreqList.Add(refClk, refClkSpecificLookup);
                    }
                    PLLValues val = new PLLValues(Convert.ToInt16(tokens[0]), int.Parse(tokens[2], NumberStyles.Float),
                        Convert.ToByte(tokens[3]),
                        int.Parse(tokens[5], NumberStyles.Float), Convert.ToByte(tokens[6]), Convert.ToByte(tokens[7]),
                        Convert.ToByte(tokens[8]), Convert.ToByte(tokens[9]), Convert.ToByte(tokens[10]),
                        Convert.ToByte(tokens[11]), Convert.ToByte(tokens[12]), Convert.ToByte(tokens[13]),
                        Convert.ToByte(tokens[14]), Convert.ToByte(tokens[15]), Convert.ToByte(tokens[16]),
                        Convert.ToByte(tokens[17]));
                    // PLLValues takes every column except 1 and 4, which serve only as the two
                    // lookup keys.
                    refClkSpecificLookup.Add(long.Parse(tokens[4], NumberStyles.Float), val);
                }
            }
        }

        private PLLValues getPLLData(int pllRef, long fVCO)
        {
            // Snaps pllRef to the nearest 20 MHz (Math.Round, halves to even), so 95 MHz becomes
            // 100 MHz; a reference with no loaded table throws KeyNotFoundException.
            int refClk = Convert.ToInt32((Math.Round(pllRef/20000000.0)*20000000));
            SortedList<long, PLLValues> refClkSpecificLookup = refFreqList[refClk];
            var keys = refClkSpecificLookup.Keys;
            // Linear scan for the key closest to fVCO; because keys ascend and the test is strict,
            // a tie keeps the lower key. An empty table makes keys[0] throw.
            var target = keys[0];
            var diff = Math.Abs(fVCO - target);
            // Inside this loop c is the index and hides the chip field of the same name.
            for (int c = 1; c < keys.Count; c++)
            {
                var next = keys[c];
                var testDiff = Math.Abs(fVCO - next);
                if (diff > testDiff)
                {
                    target = next;
                    diff = testDiff;
                }
            }

            return refClkSpecificLookup[target];
        }

        /// <summary>
        /// One lookup row; its members follow columns 0, 2, 3 and 5–17 of the file in constructor
        /// order.
        /// </summary>
        private struct PLLValues
        {
            /// <summary>
            /// Chaining to this() zero-initialises every backing field first, so the auto-property
            /// assignments below are allowed inside the struct constructor.
            /// </summary>
            internal PLLValues(short band, int loopBW, byte index, int vcoKv, byte vcoOut, byte vcoVaractor,
                byte vcoBiasRef, byte vcoBiasTcf,
                byte vcoCalOffset, byte varactorReference, byte cpCurrent, byte loopC2, byte loopC1, byte loopR1,
                byte loopC3, byte loopR3) : this()
            {
                this.band = band;
                this.loopBW = loopBW;
                this.index = index;
                this.vcoKv = vcoKv;
                this.vcoOut = vcoOut;
                this.vcoVaractor = vcoVaractor;
                this.vcoBiasRef = vcoBiasRef;
                this.vcoBiasTcf = vcoBiasTcf;
                this.vcoCalOffset = vcoCalOffset;
                this.varactorReference = varactorReference;
                this.cpCurrent = cpCurrent;
                this.loopC2 = loopC2;
                this.loopC1 = loopC1;
                this.loopR1 = loopR1;
                this.loopC3 = loopC3;
                this.loopR3 = loopR3;
            }

            public short band { get; set; }
            public int loopBW { get; set; }
            public byte index { get; set; }
            public int vcoKv { get; set; }
            public byte vcoOut { get; set; }
            public byte vcoVaractor { get; set; }
            public byte vcoBiasRef { get; set; }
            public byte vcoBiasTcf { get; set; }
            public byte vcoCalOffset { get; set; }
            public byte varactorReference { get; set; }
            public byte cpCurrent { get; set; }
            public byte loopC2 { get; set; }
            public byte loopC1 { get; set; }
            public byte loopR1 { get; set; }
            public byte loopC3 { get; set; }
            public byte loopR3 { get; set; }
        }
    }
}
