/*
 * Configures a board's converter chip and, optionally, its clock chip from a set of scriptable
 * settings: the JESD mode, link count, subclass, interpolation, whether the on-chip PLL is used,
 * and the reference, input and DAC clock rates. Setting Context finds the board and the two chips
 * on it. DoInvoke checks that the clock inputs can reach the needed rates, pauses the board's JESD
 * status polling and saves each page group's active page. It then runs setUpAd9516 (only when
 * DoClockSetup is set) and configureAD9154, and in a finally block restores the pages and restarts
 * polling. configureAD9154 calls the PLL, JESD-mode, sync and LMFC helpers in a fixed order of
 * register writes.
 */
using System;
using DortaTor.Csa.Transactions;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Numerics;
using System.Data;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Objects;

namespace Board.AD9154.Sequences
{
    /// <summary>
    /// Exposed under the context name "Setup". It needs Context set to a board before DoInvoke
    /// runs, because every register write goes through the c and ad9516 chips found there.
    /// </summary>
    [ContextName("Setup")]
    public class AD9154BoardSetupSequence : DeviceSequenceTransaction
    {
        public InitializationWizardController controller;

        /// <summary>
        /// Lookup of PLL loop and VCO settings, filled only by CreateLookup. The key is a reference
        /// frequency in Hz, and the value is a list of settings sorted by VCO frequency; getPLLData
        /// reads it.
        /// </summary>
        private readonly Dictionary<int, SortedList<long, PLLValues>> refFreqList =
             new Dictionary<int, SortedList<long, PLLValues>>();

        /// <summary>
        /// Per JESD mode (0–10), five bytes read by configureJESDmode in this order: index, ka, f,
        /// hd, n. configureAD9154 also uses the first byte to build a lane mask, and the fifth byte
        /// is 32 exactly for modes 0, 4, 8 and 9, the same modes that get 32 octets in the old-sync
        /// path.
        /// </summary>
        private readonly Dictionary<short, byte[]> ModeDict =
            new Dictionary<short, byte[]>
            {
                {0, new byte[] {8,4,1,1,32}},
                {1, new byte[] {8,4,2,2,16}},
                {2, new byte[] {4,4,2,1,16}},
                {3, new byte[] {2,4,4,1,16}},
                {4, new byte[] {4,2,1,1,32}},
                {5, new byte[] {4,2,2,2,16}},
                {6, new byte[] {2,2,2,1,16}},
                {7, new byte[] {1,2,4,1,16}},
                {8, new byte[] {4,1,1,2,32}},
                {9, new byte[] {2,1,1,1,32}},
                {10, new byte[] {1,1,2,1,16}}
            };


        /// <summary>
        /// ScriptOrder fixes the order in which these scriptable settings are listed; each one is
        /// only stored in its backing field until DoInvoke reads it.
        /// </summary>
        [TransactionPropertiesAttribute(IsScriptable = true, ScriptOrder = 0)]
        public bool DualLink { get { return this.dualLink; } set { this.dualLink = value; } }
        [TransactionPropertiesAttribute(IsScriptable = true, ScriptOrder = 1)]
        public short JesdMode { get { return this.jesdMode; } set { this.jesdMode = value; } }
        [TransactionPropertiesAttribute(IsScriptable = true, ScriptOrder = 2)]
        public bool Subclass1 { get { return this.subclass1; } set { this.subclass1 = value; } }
        [TransactionPropertiesAttribute(IsScriptable = true, ScriptOrder = 3)]
        public byte Interp { get { return this.interp; } set { this.interp = value; } }
        [TransactionPropertiesAttribute(IsScriptable = true, ScriptOrder = 4)]
        public bool DacPll { get { return this.dacPll; } set { this.dacPll = value; } }
        [TransactionPropertiesAttribute(IsScriptable = true, ScriptOrder = 5)]
        public double RefClk { get { return this.refClk; } set { this.refClk = value; } }
        [TransactionPropertiesAttribute(IsScriptable = true, ScriptOrder = 6)]
        public double Fin { get { return this.fin; } set { this.fin = value; } }
        [TransactionPropertiesAttribute(IsScriptable = true, ScriptOrder = 7)]
        public double Fdac { get { return this.fdac; } set { this.fdac = value; } }
        /// <summary>
        /// Not scriptable. When true, DoInvoke programs the ad9516 clock chip before the converter
        /// chip; when false, that chip is left untouched.
        /// </summary>
        public bool DoClockSetup { get { return this.doClockSetup; } set { this.doClockSetup = value; } }

        private short jesdMode;
        private double fdac;
        private double refClk;
        private double fin;
        private byte interp;
        private bool dacPll;
        private bool subclass1;
        private bool dualLink;

        private bool doClockSetup;
        /// <summary>
        /// Set from the board name; it doubles the board clock scale, doubles the ad9516 FPGA
        /// divider and chooses the 0x308–0x30B and 0x201 lane settings.
        /// </summary>
        private bool isFmcBoard;

        private BoardBase board;
        /// <summary>
        /// The converter chip that configureAD9154 and its helpers write to, chosen in the Context
        /// setter.
        /// </summary>
        private StandardMemoryChip c;
        private StandardMemoryChip ad9516;
        /// <summary>
        /// Matched as substrings of a chip's ComponentId, so an ID that merely contains one of
        /// these strings also counts.
        /// </summary>
        private static readonly string[] SupportedChips = new[] {"AD9144", "AD9154", "AD9152", "AD9135", "AD9136", "AD80314"};

        /// <summary>
        /// Setting a board locates the two chips once, so DoInvoke does no searching; setting null
        /// clears all three references.
        /// </summary>
        public override IObjectNode Context
        {
            get { return base.Context; }
            set
            {
                base.Context = value;

                if (value != null)
                {
                    board = value as BoardBase;
                    // A substring test, so any board whose name contains "FMC" is treated as such.
                    isFmcBoard = board.Name.Contains("FMC");
                    //Find the AD9516 chip if it exists
                    ad9516 =
                    board.Children.OfType<StandardMemoryChip>().FirstOrDefault(chip => ((chip.Info.ComponentId).Contains("GenericSpiChip") || ((chip.Info.ComponentId).Contains("AD9516"))));
                    //Find the AD9154 or AD9152 (we know it's one or the other because of the ConfiguredIf that requires the selected chip to be the correct board's chip
                    //We exclude the ad9516 incase the generic spi chip happens to be named one of the AD9154/AD9152 supported chips
                    c = board.Children.OfType<StandardMemoryChip>().FirstOrDefault(
                        chip => chip != ad9516 && SupportedChips.Any(id => chip.Info.ComponentId.Contains(id)));
                }
                else
                {
                    board = null;
                    c = null;
                    ad9516 = null;
                }
            }
        }

        /// <summary>
        /// The order is checks first, then pause polling, snapshot pages, write registers, and
        /// restore. A range check failing throws before any hardware access. Any exception during
        /// the writes still restores the pages and polling through the finally block.
        /// </summary>
        protected override void DoInvoke()
        {
            // Save off paging results
            PageGroup[] pageGroups = new PageGroup[0];
            int[] activePageIndexes = new int[0];

            DeviceSequenceTransaction seq = null;
            var isPolling = false;

            short JESDMode = jesdMode;
            double FDac = fdac;

            // Only F, S and Bitrate are used from here. A JESD mode outside 0–10 makes the lookup
            // in getJesdParams throw before any check or register write.
            JesdParams jesdModeVal = getJesdParams(this.jesdMode, this.fdac, this.interp);
            double pllTest = 0;
            // pllTest is the clock the board is fed with: Fdac when the DAC PLL is off and Fin is
            // 0, or Fin when the PLL is on. When the PLL is off and Fin is non-zero, pllTest stays
            // 0, fpga_div becomes 0, lowest becomes NaN, and the comparison below is false, so
            // neither range check throws.
            if (!this.dacPll & fin == 0)
            {
                pllTest = this.fdac;
            }
            else if (this.dacPll == true)
            {
                pllTest = this.fin;
            }
            double BOARD_CLOCK_SCALE;
            // Example: F=2 and S=1 give a scale of 1 on a non-FMC board and 2 on an FMC board; F=4
            // and S=1 give 0.5 and 1.
            if (isFmcBoard)
            {
               BOARD_CLOCK_SCALE = (4 * Convert.ToDouble(jesdModeVal.S)) / Convert.ToDouble(jesdModeVal.F);
            }
            else
            {
               BOARD_CLOCK_SCALE = (2 * Convert.ToDouble(jesdModeVal.S)) / Convert.ToDouble(jesdModeVal.F);
            }
            
            // lowest simplifies to fdac / (scale × interp), so the check fails whenever scale ×
            // interp < 1. Example: non-FMC, F=4, S=1, interp 1 gives scale 0.5, so lowest =
            // 2·Fdac, which exceeds pllTest = Fdac, and the method throws.
            double fpga_div = pllTest / this.fdac * (BOARD_CLOCK_SCALE * this.interp);
            double lowest = pllTest / fpga_div;
            if (lowest > pllTest)
            {
                string reasonstring = "The ixnebex needs a clock of at least " + Convert.ToString(lowest / 1e6) + "MHz.";
                string solutionstring = "\n You must feed a clock of at least " + Convert.ToString(lowest / 1e6) + "MHz to J1" 
                + "  for the board clock frequency Fin.";
                throw new ArgumentOutOfRangeException("The clock frequency provided to the board is not high enough to" 
                + " divide down for the FPGA clock, choose a higher Fin value. "
                + reasonstring + solutionstring);
            }
            else
            {
                // With the DAC PLL on, the input clock Fin (pllTest) must be at least the
                // reference clock.
                if (this.dacPll & this.refClk > pllTest)
                {
                    throw new ArgumentOutOfRangeException("The clock frequency provided to the board is" 
                    + " not high enough to divide down for the reference clock, choose an Fin value >= the reference clock frequency.");
                }
                else
                {
                    try
                    {
                        // Status polling is stopped only if it was running, and isPolling
                        // remembers that, so the finally block restarts it only in that case.
                        if (board.Sequences.TryGetSequence(DeviceSequenceId.PollJesdStat, out seq))
                        {
                            if (seq.IsPolling())
                            {
                                isPolling = true;
                                seq.StopPolling();
                            }
                        }
                        //Sort the PageGroups by Name, so we always turn off master first
                        pageGroups = this.c.MemoryMap.PageGroups.OrderBy(pg => pg.PageGroupName).ToArray();
                        // Taken before any write because configureAD9154 changes paging registers.
                        // If an exception occurs before this line, both arrays are still empty and
                        // the restore loop does nothing.
                        activePageIndexes = pageGroups.Select(pg => pg.ActivePageIndex).ToArray();
                        // The clock chip is set up before the converter chip, so the converter
                        // chip's configuration runs after the clock chip has been reprogrammed.
                        if (doClockSetup == true)
                        {
                            setUpAd9516(jesdModeVal.F, jesdModeVal.S, interp, FDac, refClk, pllTest, dacPll);
                        }
                        configureAD9154(JESDMode, FDac, refClk, interp, dacPll, subclass1, dualLink, jesdModeVal.F, jesdModeVal.Bitrate);
                    }
                    finally
                    {
                        // Restores each page group's saved index in the same name-sorted order
                        // used for the snapshot, pairing index i with pageGroups[i].
                        var i = 0;
                        foreach (var pg in pageGroups)
                        {
                            pg.ActivePageIndex = activePageIndexes[i++];
                        }

                        if (isPolling)
                        {
                            seq.StartPolling();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One row of the PLL lookup file, built by CreateLookup. configureDACpll packs some of
        /// these fields into register bytes.
        /// </summary>
        private struct PLLValues
        {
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

            internal PLLValues(short band, int loopBW, byte index, int vcoKv, byte vcoOut, byte vcoVaractor, byte vcoBiasRef,
                byte vcoBiasTcf,
                byte vcoCalOffset, byte varactorReference, byte cpCurrent, byte loopC2, byte loopC1, byte loopR1, byte loopC3, byte loopR3)
                : this()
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
        }

        /// <summary>
        /// Uses its own table, which shadows the ModeDict field and maps each mode 0–10 to {F, S};
        /// any other mode throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        private static JesdParams getJesdParams(short JESDMode, double FDac, byte interp)
        {
           var ModeDict = new Dictionary<short, byte[]>
            {
                {0, new byte[] {1,1}},
                {1, new byte[] {2,2}},
                {2, new byte[] {2,1}},
                {3, new byte[] {4,1}},
                {4, new byte[] {1,1}},
                {5, new byte[] {2,2}},
                {6, new byte[] {2,1}},
                {7, new byte[] {4,1}},
                {8, new byte[] {1,2}},
                {9, new byte[] {1,1}},
                {10, new byte[] {2,1}},
            };
            
            var jeds_mode = new JesdParams();
            jeds_mode.F = ModeDict[JESDMode][0];
            jeds_mode.S = ModeDict[JESDMode][1];
            // Example: mode 0 (F=1, S=1), FDac 1e9 and interp 2 give Pclk = 1e9·1/(2·1·4) = 125e6,
            // so Bitrate = 5e9.
            jeds_mode.Pclk = FDac * jeds_mode.F / (interp * jeds_mode.S * 4);
            jeds_mode.Bitrate = jeds_mode.Pclk * 40;
            return jeds_mode;
        }

        /// <summary>
        /// Writes the full converter setup in order: unpaged access, version read, soft reset,
        /// chip-specific tuning, interpolation, optional DAC PLL, JESD link parameters, lane speed,
        /// lane mapping, then old or new sync depending on chip version, and finally page updates.
        /// Later steps rely on paging being disabled by the first write.
        /// </summary>
        private void configureAD9154(short JESDMode, double FDac, double refClk, byte interp, bool pll, bool subclass1, bool dualLink, byte f,
            double bitrate)
        {
            //Disable the page group to allow access to entire memory map.
            c.WriteAddress(0x0, 0x3C);
            //Save off Chip Version
            var chip_version = c.ReadAddress(0x6);
            //Soft Reset
            c.WriteAddress(0x0011, 0x00); //Reset register (self-clearing)

            //Interpolation filter up to ~18Ghz
            if (c.Info.ComponentId.Contains("AD9154"))
            {
                c.WriteAddress(0x80, 0b0000100);
            } else {
                c.WriteAddress(0x80, 0b0000000);
            }
    
            //JESD204B/C Selection
            if (subclass1) //subclass1 View            
            {
                c.WriteAddress(0x81, 0b00000000);
            }
            else
            {
                c.WriteAddress(0x81, 0b0010000);
            }

			// The first two branches are chosen by ComponentId substrings. Only a chip matching
			// neither reaches the chip_version test, which uses the value read from 0x6 before the
			// soft reset.
			if (c.Info.ComponentId.Contains("AD9152")) {
				// AD9152
				c.WriteAddress(0x1A0,  0x0001);
				c.WriteAddress(0x1DB,  0x000F);
				c.WriteAddress(0x1DC,  0x0010);
				c.WriteAddress(0x1D3,    0x06);//PLL Tracking enable
				c.WriteAddress(0x1D4,    0x0D);//PLL Tracking enable
				c.WriteAddress(0x1D8,   0x00B0);//rev.B1
				c.WriteAddress(0x1DA,   0x0040);//rev.B1
				//________________________
				c.WriteAddress(0x2A6,    0x08);
				c.WriteAddress(0x248,    0xAA);
				c.WriteAddress(0x291,    0x49);
				c.WriteAddress(0x232,    0x0F);
				c.WriteAddress(0x2AA,    0xB7);
				c.WriteAddress(0x2AB,    0x87);
			} else if (c.Info.ComponentId.Contains("AD9154")) {
				// AD9154
				// Clock Chip Settings
				c.WriteAddress(0x4f,     0);//f_mcs_sw LVPECL
				c.WriteAddress(0x1c1,     0x24);
				//_______________
				c.WriteAddress(0x1c3,     0x1f);
				c.WriteAddress(0x1c4,    0x73);
				//_______________
				c.WriteAddress(0x1cd,     0x08);
				//_______________
				c.WriteAddress(0x1d1,     0x01);
				c.WriteAddress(0x1e1,     0x01);
				c.WriteAddress(0x294,    160);
				c.WriteAddress(0x29c,    0x24);
				c.WriteAddress(0x29f,    0x73);
				//CLK Settings
				c.WriteAddress(0x12d,    139);
				//_______________
				c.WriteAddress(0x146,    1);
				c.WriteAddress(0x333,    1);
				//_______________
				c.WriteAddress(0x284,    98); //For 64X <Mode16,0>=0
				c.WriteAddress(0x285,    201); //For 64X <Mode16,0>=1
				c.WriteAddress(0x286,    14);
				c.WriteAddress(0x287,    18);
				c.WriteAddress(0x28a,    123);
				c.WriteAddress(0x28b,    0);
				c.WriteAddress(0x290,    137);
				c.WriteAddress(0x291,    76);
				//_______________
				c.WriteAddress(0x294,    0x24);
				//_______________
				c.WriteAddress(0x296,    27);
				c.WriteAddress(0x297,    13);
				c.WriteAddress(0x299,    2);
				c.WriteAddress(0x29a,    142);
				//_______________
				c.WriteAddress(0x29c,    42);
				//_______________
				c.WriteAddress(0x29f,    126);
				c.WriteAddress(0x2A0,    6);
			} else if (chip_version == 0) {
                // AD9144
                c.WriteAddress(0x1C6, 0x02);
                c.WriteAddress(0x1DD, 0xDA);
                c.WriteAddress(0x1D9, 0x1B);
                c.WriteAddress(0x1DA, 0x1B);
                c.WriteAddress(0x1DB, 0x1B);
                c.WriteAddress(0x1DC, 0x1B);
                //Clock Config
                c.WriteAddress(0x268, 0x62);
                c.WriteAddress(0x218, 0x01);
                //CLK_SW Selection
                c.WriteAddress(0x28F, 0x3C);
                c.WriteAddress(0x290, 0x83);
                c.WriteAddress(0x291, 0x46);
                c.WriteAddress(0x29A, 0xFE);
                c.WriteAddress(0x29B, 0x0E);
                c.WriteAddress(0x20B, 0x1C);
                c.WriteAddress(0x2A4, 0x4B);
                c.WriteAddress(0x23A, 0x01);
                c.WriteAddress(0x23C, 0x09);
                c.WriteAddress(0x111, 0x20); //f_mcs_sw = DCLK/4
            } else {
                c.WriteAddress(0x12d, 0x8B);
                c.WriteAddress(0x146, 0x01);
                c.WriteAddress(0x2A4, 0xFF);
                c.WriteAddress(0x232, 0xFF);
                c.WriteAddress(0x289, 0x04);
                c.WriteAddress(0x291, 0x49);
                c.WriteAddress(0x2AA, 0xB7);
                c.WriteAddress(0x2AB, 0x87);
                c.WriteAddress(0x2B1, 0xB7);
                c.WriteAddress(0x2B2, 0x87);
                c.WriteAddress(0x294, 0xA0);
                c.WriteAddress(0x1C4, 0x73);
                c.WriteAddress(0x29C, 0x24);
                c.WriteAddress(0x29F, 0x73);
                c.WriteAddress(0x333, 0x01);
            } 

            //Set interpolation
            if (interp == 1)
            {
                // Only interp values 1, 2, 4 and 8 are mapped; any other value leaves 0x112
                // unwritten after the soft reset. For the ID tested below, the codes for 4 and 8
                // are one lower than for the other chips.
                c.WriteAddress(0x112, 0x00);
            } else if (interp == 2)
            {
                c.WriteAddress(0x112, 0x01);
            } else if (interp == 4)
            {
                if (c.Info.ComponentId.Contains("AD9152")) {
                    c.WriteAddress(0x112, 0x02);
                } else {
                    c.WriteAddress(0x112, 0x03);
                }
            } else if (interp == 8)
            {
                if (c.Info.ComponentId.Contains("AD9152"))
                {
                    c.WriteAddress(0x112, 0x03);
                }
                else
                {
                    c.WriteAddress(0x112, 0x04);
                }
            }

            //PLL Settings 1.2
            if (pll == true)
            {
                // The PLL is configured before register 0x200 starts the device and before the
                // JESD link parameters are written.
                configureDACpll(refClk, FDac);  
            } 

            // Begin device startup
            c.WriteAddress(0x200, 0x00);  // normal operation
            // Writes link parameters for one or two links through register 0x300; see
            // configureJESDmode.
            configureJESDmode(dualLink, JESDMode, subclass1);

            // *** DO NOT CHANGE *** write '1' to FIFO even-drain enable
            c.WriteAddress(0x2A7, 0x01);

            if (!c.Info.ComponentId.Contains("AD9152")) {
                c.WriteAddress(0x2AE, 0x01);
            }

            // Slow down lanes if bitrate <11.5Gbit/s (div by4)
            var Int_sysref = 0x08;
            // Lane-rate ladder from the computed bitrate. 1.5e9–2.95e9 gives dig 2 and ser 2; any
            // other rate below 6.25e9 (including ≤1.5e9) gives ser 1; 6.25e9–12.5e9 adds 0x20 to
            // Int_sysref; 12.5e9 and above keeps all defaults. Example: 5e9 gives 0x230=0x08 and
            // 0x289=0x05; 10e9 gives 0x28 and 0x04; 2e9 gives 0x0A and 0x06.
            byte set_dig_div = 0x00;
            byte set_ser_div = 0x00;
            if (1.5e9 < bitrate && bitrate < 2.95e9) // div by 2 @ 5.9Gbps
            {
            	set_dig_div = 0x02;
            	set_ser_div = 0x02;
            }
            else if (bitrate < 6.25e9) 
            {
            	set_dig_div = 0x00;
            	set_ser_div = 0x01;
            }
            // Full speed > 6.25 Gbit/s
            else if (bitrate < 12.50e9)
            {
            	Int_sysref = Int_sysref + 0x20;
            	set_dig_div = 0x00;
            	set_ser_div = 0x00;
            }

            // Both values combine a base with the divider chosen above, so they must be written
            // after the ladder.
            c.WriteAddress(0x230, Convert.ToUInt32(Int_sysref + set_dig_div)); //250m series path, digital path divider div2, internal sysref has a 1MHz sine and 3.3MHz squ on it for rev c
            c.WriteAddress(0x206, 0x00);
            c.WriteAddress(0x206, 0x01);
            c.WriteAddress(0x289, Convert.ToUInt32(set_ser_div + 0x04));
            // Register 0x280 alternates 0x01 and 0x05 and ends on 0x01; the existing comments give
            // each write's effect.
            c.WriteAddress(0x280, 0x01); // disable pd all
            c.WriteAddress(0x280, 0x05); // enable all 4 lanes
            c.WriteAddress(0x280, 0x01); // disable pd all
            c.WriteAddress(0x280, 0x05); // enable all 4 lanes
            c.WriteAddress(0x280, 0x01); // disable pd all
            c.WriteAddress(0x314, 0x01);

            ulong value;
            // intModeVal is a mask of the low index bits: index 8 gives 255, 4 gives 15, 2 gives 3
            // and 1 gives 1.
            byte index = ModeDict[JESDMode][0];
            int intModeVal = Convert.ToInt16(Math.Pow(2, index) - 1);
            if (isFmcBoard)
            {
                if (c.Info.ComponentId.Contains("AD9152"))
                {
                    c.WriteAddress(0x308, 0x02); //SPI LID0 Adjust for CPRI 9GHz+ operation on AD9152
                    c.WriteAddress(0x309, 0x19); //SPI LID0 Adjust for CPRI 9GHz+ operation on AD9152
                }
                else
                {
                    // Each byte packs two 3-bit values, high three bits then low three bits:
                    // (6<<3)+7 = 0x37 and (4<<3)+5 = 0x25.
                    c.WriteAddress(0x308, Convert.ToUInt32(0b110 << 3) + 0b111);
                    c.WriteAddress(0x309, Convert.ToUInt32(0b100 << 3) + 0b101);
                    c.WriteAddress(0x30A, 0x02); //SPI LID0 Adjust for CPRI operation on AD9153
                    c.WriteAddress(0x30B, 0x19); //SPI LID0 Adjust for CPRI operation on AD9153
                }
            }
            else if (!c.Info.ComponentId.Contains("AD9152") && !dualLink && JESDMode != 0 && JESDMode != 1)
            {
                // Same packing with other pairs: (5<<3)+4 = 0x2C and (7<<3)+6 = 0x3E. This is used
                // only on non-FMC boards, in single-link modes other than 0 and 1, and for chips
                // that do not match the ID tested first.
                c.WriteAddress(0x308, Convert.ToUInt32(0b101 << 3) + 0b100);
                c.WriteAddress(0x309, Convert.ToUInt32(0b111 << 3) + 0b110);
                c.WriteAddress(0x30A, 0x08);
                c.WriteAddress(0x30B, 0x1A);
            } 

            if (!c.Info.ComponentId.Contains("AD9152"))
            {
                if (!isFmcBoard)
                {
                    if (dualLink)
                    {
                        // Non-FMC value for 0x201. Dual link repeats 15−mask in both nibbles; for
                        // example index 2 gives mask 3 and (12)+(12<<4) = 204. Modes 0/1 give
                        // 255−mask (index 8 gives 0). Other modes give 255−(mask<<4); for example
                        // index 4 gives 255−240 = 15, and index 2 gives 207.
                        value = (ulong) (((15 - intModeVal) + ((15 - intModeVal) << 4)));
                    }
                    else if (JESDMode == 0 || JESDMode == 1)
                    {
                        value = (ulong)(255 - intModeVal);
                    }
                    else
                    {
                        value = (ulong)(255 - (intModeVal << 4));
                    }
                    c.WriteAddress(0x201, value);
                }
                else if (dualLink == false)
                {
                    if (c.Info.ComponentId.Contains("AD9144") || c.Info.ComponentId.Contains("AD9154") ||
                        c.Info.ComponentId.Contains("AD9135") || c.Info.ComponentId.Contains("AD9136") ||
                        c.Info.ComponentId.Contains("AD80314"))
                    {
                        // On FMC boards with a single link, the value comes from a fixed table per
                        // mode instead of the mask formula; modes outside 0–10 write nothing here.
                        switch (JESDMode)
                        {
                            case 0:
                            case 1:
                                value = 0;
                                c.WriteAddress(0x201, value);
                                break;
                            case 2:
                            case 4:
                            case 5:
                            case 8:
                                value = 15;
                                c.WriteAddress(0x201, value);
                                break;
                            case 3:
                            case 6:
                            case 9:
                                value = 63;
                                c.WriteAddress(0x201, value);
                                break;
                            case 7:
                            case 10:
                                value = 127;
                                c.WriteAddress(0x201, value);
                                break;
                        }
                    }
                }
                else
                {
                    // Dual-link FMC table, applied only to the two IDs tested here and only for
                    // modes 11–13; any other mode writes nothing.
                    if (c.Info.ComponentId.Contains("AD9135") || c.Info.ComponentId.Contains("AD9136"))
                        switch (JESDMode)
                        {
                            case 11:
                                value = 0;
                                c.WriteAddress(0x201, value);
                                break;
                            case 12:
                                value = 15;
                                c.WriteAddress(0x201, value);
                                break;
                            case 13:
                                value = 63;
                                c.WriteAddress(0x201, value);
                                break;
                        }
                }
            }

            c.WriteAddress(0x201, 0x0);
            
            // A chip version of 0 uses the old bank-based sync and does LMFC alignment only in
            // subclass 1. Any other version writes 0x301 and always runs the new LMFC sequence.
            if (chip_version == 0)
            {
                syncOld(dualLink, subclass1);

                // Modes 0, 4, 8 and 9 give 32 octets and every other mode gives 16, the same
                // values as the fifth ModeDict byte.
                byte num_octets = 16;
                switch (JESDMode)
                {
                    case 0:
                    case 4:
                    case 8:
                    case 9:
                        num_octets = 32;
                        break;
                }

                if (subclass1)
                {
                    lmfcOld(f, num_octets, dualLink);
                }
                
            }
            else
            {
                ulong conv_m_sh;
                // 0x301 gets 1 for subclass 1 and 0 otherwise, before lmfcNew runs its sync
                // pulses.
                conv_m_sh = (subclass1 == true ? 1 : (ulong) 0);
                c.WriteAddress(0x301, conv_m_sh);
                // Standard new SYSREF
                lmfcNew(subclass1, dualLink, f);
            }
            
            // Update all pages
            c.Update(0x300);
            // Revert to bank A
            c.Update(0x008); 
            // The two Update calls run last, after all link and sync writes.
            c.ReadAllRegisters();
        }

        /// <summary>
        /// Programs the ad9516 clock chip's dividers from the JESD and clock settings. Each divider
        /// over 1 is written as a duplicated nibble (D−2)/2, with an extra stage for values above
        /// 32. A register 0x0 power-down, a 100 ms pause and a re-enable come before the divider
        /// writes.
        /// </summary>
        private void setUpAd9516(byte f, byte s, byte interp, double FDac, double fref, double fin, bool pll)
        {
            // mult is 32·S and clkfactor is 2·S/F. Example: S=1 and F=2 give mult 32 and clkfactor
            // 1.
            var mult = (byte) (32 * s);

            double clkfactor = 2.0 * s / f;
            double fpga_pll;
            double fpga_div;
            double pll_div;
            // With the PLL on, both FPGA values scale by fin/FDac and pll_div is fin/fref. With it
            // off, they are just mult·interp and clkfactor·interp, and pll_div is 1.
            if (pll == true)
            {
                //Determine the division required to get from the board clock rate to the FPGA clock rate
                fpga_pll = (fin / FDac) * mult * interp;
                fpga_div = (fin / FDac) * (clkfactor) * interp;
                pll_div = fin / fref;
            }
            else
            {
                fpga_pll = (mult) * interp;
                fpga_div = (clkfactor) * interp;
                pll_div = 1;
            }
            //for FMC Boards
            if (isFmcBoard)
            {
                // FMC boards double only the FPGA output divider, matching the doubled board clock
                // scale in DoInvoke.
                fpga_div = 2*fpga_div;
            }
            //Power down the CLKout4 to bring the FPGA_REFCLK to 0v and reset the AD9516 registers
            ad9516.WriteAddress(0x0, 0xbd);
            System.Threading.Thread.Sleep(100);
            //Reconfigure CLKout4 and set the registers for this use case
            ad9516.WriteAddress(0x0, 0x99);
            //sync disable global
            ad9516.WriteAddress(0x140, 0x02);
            ad9516.WriteAddress(0x141, 0x02);
            //LVPECL
            ad9516.WriteAddress(0x143, 0x02);
            //CLK_OUT3
            ad9516.WriteAddress(0xF1, 0x08);
            // Each divider has three cases: above 32, (1, 32], or exactly 1. Any other value, such
            // as a fraction at or below 1, writes none of its registers.
            if (fpga_pll > 32)
            {
                //PLL MODULUS of 32
                //PLL 3 Mode Divider bypass
                ad9516.WriteAddress(0x19C, 0x00);

                // Above 32 the value is first divided by 32. Example: 128 gives (4−2)/2 = 1, so
                // 0x19B gets 0x11; 64 gives 0 and writes 0x00.
                var div2_num = (int) ((double) fpga_pll / 32 - 2) / 2;
                var div2_val = (div2_num << 4) + div2_num;
                int div2_foo = div2_val;
                ad9516.WriteAddress(0x19B, (uint) (div2_foo));
                ad9516.WriteAddress(0x199, 0xFF);
            }
            else if ((fpga_pll > 1) & (fpga_pll <= 32))
            {
                //PLL VCODivider bypass
                ad9516.WriteAddress(0x19C, 0x20);
                // Example: fpga_pll 32 (S=1, interp 1, PLL off) gives (32−2)/2 = 15, so 0x199 gets
                // 0xFF; 8 gives 3, so 0x33.
                var div2_num = (int) ((double) fpga_pll - 2) / 2;
                var div2_val = (div2_num << 4) + div2_num;
                int div2_foo = div2_val;
                ad9516.WriteAddress(0x199, (uint) (div2_foo));
            }
            else if (fpga_pll == 1)
            {
                //PLL VCODivider and 3 mode divider bypass
                ad9516.WriteAddress(0x19C, 0x30);
            }

            //for clock out 2 and 3
            if (fpga_div > 32)
            {
                //DIV_OUT2 MODULUS of 32
                //DIV_OUT2 Mode Divider bypass
                ad9516.WriteAddress(0x1A1, 0x00);
                // Same encoding as the PLL divider. Example: 256 gives (8−2)/2 = 3, so 0x1A0 gets
                // 0x33.
                var div3_num = (int) ((double) fpga_div / 32 - 2) / 2;
                var div3_val = (div3_num << 4) + div3_num;
                int div3_foo = div3_val;
                ad9516.WriteAddress(0x1A0, (uint) (div3_foo));
                ad9516.WriteAddress(0x19E, 0xFF);
            }
            else if ((fpga_div > 1) & (fpga_div <= 32))
            {
                //DIV_OUT2 VCODivider bypass
                ad9516.WriteAddress(0x1A1, 0x20);
                // Example: fpga_div 4 (S=1, F=2, interp 2 on FMC) gives (4−2)/2 = 1, so 0x19E gets
                // 0x11.
                var div3_num = (int) ((double) fpga_div - 2) / 2;
                var div3_val = (div3_num << 4) + div3_num;
                int div3_foo = div3_val;
                ad9516.WriteAddress(0x19E, (uint) (div3_foo));
            }
            else if (fpga_div == 1)
            {
                //DIV_OUT2 VCODivider and 3 mode divider bypass
                ad9516.WriteAddress(0x1A1, 0x30);
            }

            //clock out 3 for 3v0
            if (pll_div > 1 & pll_div <= 32)
            {
                //DIV_OUT3 VCODivider bypass
                ad9516.WriteAddress(0x191, 0x00);
                // pll_div above 32, or non-integral at or below 1, writes neither 0x190 nor 0x191.
                // Example: fin 245.76e6 and fref 122.88e6 give 2, so 0x190 gets 0x00.
                var pll3_num2 = (int) (pll_div - 2) / 2;
                var pll3_val = (pll3_num2 << 4) + pll3_num2;
                int pll3_foo = pll3_val;
                ad9516.WriteAddress(0x190, (uint) (pll3_foo));
            }
            else if (pll_div == 1)
            {
                //DIV_OUT3 VCODivider bypass
                ad9516.WriteAddress(0x191, 0x80);
            }

            //LVPECL_PECL OUT4;OUT3  0x142
            ad9516.WriteAddress(0x0F2, 0xB);

            //LV PECL/PECL3
            ad9516.WriteAddress(0x0F3, 0xB);
            //Sync for LVPECL? 0x144
            ad9516.WriteAddress(0x0F4, 0xB);
            //Sync for LVPECL? 0x145
            ad9516.WriteAddress(0x0F5, 0xB);
            //no sync 0x2C8
            ad9516.WriteAddress(0x142, 0x01);
            //no sync LVPECL
            ad9516.WriteAddress(0x1E1, 0x01);
            //SDIO half duplex and MSB first
            ad9516.WriteAddress(0x232, 0x01);
        }

        /// <summary>
        /// Sets the on-chip DAC PLL: reference divider, VCO divider, integer multiplier, then loop
        /// and VCO settings, either fixed or from the lookup table. It ends by pulsing bit 7 of
        /// 0x83.
        /// </summary>
        private void configureDACpll(double refClk, double fdac)
        {
            // PLL reference divider
            var ref_div = Convert.ToByte(Math.Pow(2, (Math.Floor(Math.Log(refClk / 40e6, 2)))));
            // The divider is the power of two at or below refClk/40e6, doubled if FDac is under 12
            // times the divided reference. Example: 122.88e6 gives 3.072, so 2; with FDac 1e9,
            // 1e9/61.44e6 ≈ 16.3, so there is no doubling.
            if ((fdac / (refClk / ref_div)) < 12)
            {
                Console.WriteLine("True");
                ref_div = Convert.ToByte(ref_div * 2);
            }
            // Below 40 MHz the power is a fraction that Convert.ToByte rounds to 0 (0.5 rounds to
            // even, giving 0). The doubling check then sees fdac/infinity = 0 and doubles to 0, so
            // ref_div ends at 1 here.
            if (ref_div == 0)
            {
                ref_div = 1;
            }
            // 0x8C takes the power-of-two exponent: divider 1 gives 0, 2 gives 1, 4 gives 2.
            var div2 = Convert.ToByte(Math.Log(ref_div, 2));
            c.WriteAddress(0x8C, div2);
            //fVCO
            int vco_div = 4;
            // An FDac at or above 3e9, or below 0.375e9, leaves vco_div at 4 and 0x8B unwritten.
            if (1.5e9 <= fdac && fdac < 3e9)
            {
                vco_div = 4;
                c.WriteAddress(0x8B, 0x01);//set vco_div to 4
            }
            if (0.75e9 <= fdac && fdac < 1.5e9)
            {
                vco_div = 8;
                c.WriteAddress(0x8B, 0x02);//set vco_div to 8
            }
            if (0.375e9 <= fdac && fdac < 0.75e9)
            {
                vco_div = 16;
                c.WriteAddress(0x8B, 0x03);//set vco_div to 16
            }
            // Example: FDac 1e9, refClk 122.88e6 and ref_div 2 give 1e9/122.88e6 ≈ 8.14, which
            // rounds to 8.
            var int_fdac = (int) Math.Round(fdac / (2 * refClk / ref_div));
            
            // The multiplier is split into its low byte and bits 8–11; anything above 12 bits is
            // dropped.
            var int_fdac_low = int_fdac & 0xFF;
            var int_fdac_high = (int_fdac & 0xF00) >> 8;

            c.WriteAddress(0x85, (uint) int_fdac_low);
            c.WriteAddress(0x86, (uint) int_fdac_high);
            var refClk_short = Convert.ToInt32(refClk / ref_div);
            // mult is the VCO frequency, FDac × vco_div. Example: 1e9 × 8 = 8e9, which lands in
            // the 6.85e9 band below for the fixed-value chip.
            var mult = fdac * vco_div;
            //for 18ghz
            if (c.Info.ComponentId.Contains("AD9154"))
            {
                c.WriteAddress(0x87, 0x62);
                c.WriteAddress(0x88, 0xC9);
                c.WriteAddress(0x89, 0x0E);
                c.WriteAddress(0x8A, 0x12);
                c.WriteAddress(0x8D, 0x7B);
                c.WriteAddress(0x1B0, 0x00);
                c.WriteAddress(0x1B5, 0xC9);
                c.WriteAddress(0x1B9, 0x24);
                c.WriteAddress(0x1BC, 0x0D);
                c.WriteAddress(0x1BE, 0x02);
                c.WriteAddress(0x1BF, 0x8E);
                c.WriteAddress(0x1C0, 0x2A);
                c.WriteAddress(0x1C1, 0x2A);
                c.WriteAddress(0x1C4, 0x7E);
                c.WriteAddress(0x1C5, 0x06);
                //_______________________________________________
                if (mult >= 10.7e9)
                {
                    // The thresholds are checked from highest down, so each VCO frequency takes
                    // the first band it reaches.
                    c.WriteAddress(0x1B4, 0x78);
                    c.WriteAddress(0x1B6, 0x4D);
                    c.WriteAddress(0x1BB, 0x04);
                }
                else if (mult >= 8.72e9)
                {
                    c.WriteAddress(0x1B4, 0x60);
                    c.WriteAddress(0x1B6, 0x4D);
                    c.WriteAddress(0x1BB, 0x13);
                }
                else if (mult >= 6.85e9)
                {
                    c.WriteAddress(0x1B4, 0x60);
                    c.WriteAddress(0x1B6, 0x49);
                    c.WriteAddress(0x1BB, 0x13);
                }
                else
                {
                    c.WriteAddress(0x1B4, 0x60);
                    c.WriteAddress(0x1B6, 0x49);
                    c.WriteAddress(0x1BB, 0x15);
                }
            }
            else
            {
                // The reference is the divided reference rounded to whole Hz. getPLLData then
                // snaps it to 20 MHz and picks the closest VCO frequency, throwing if refFreqList
                // has no row for it.
                var valuepair = getPLLData(refClk_short, (long)mult);
                // Two 4-bit values share a byte (high nibble first). The varactor and output-level
                // values also get bit 7 and bit 6 set, and the bias value shifts the tcf value up
                // 3 bits.
                byte loop_filter_c2_shift_c1 = (byte) ((valuepair.loopC2 << 4) + valuepair.loopC1);
                byte loop_filter_r1_shift_c3 = (byte) ((valuepair.loopR1 << 4) + valuepair.loopC3);
                var loop_filter_r3 = valuepair.loopR3;
                var cp_current = valuepair.cpCurrent;
                var vco_cal_offset = (byte)(valuepair.vcoCalOffset << 3);
                var vco_varactor = (byte)((1 << 7) + valuepair.vcoVaractor);
                var vco_out_level = (byte)((1 << 6) + valuepair.vcoOut);
                byte vco_bias_shift_tcf = (byte) ((valuepair.vcoBiasTcf << 3) + valuepair.vcoBiasRef);
                var ext_varactor_ref = valuepair.varactorReference;

                c.WriteAddress(0x87, loop_filter_c2_shift_c1);//loop_filter_c2_shift_c1  135
                c.WriteAddress(0x88, loop_filter_r1_shift_c3);//loop_filter_r1_shift_c3  136
                c.WriteAddress(0x89, loop_filter_r3); //loop_filter_r3               137
                c.WriteAddress(0x8A, cp_current);//cp_current                  138
                c.WriteAddress(0x1B4, vco_cal_offset);//vco_cal_offset              436
                c.WriteAddress(0x1B5, vco_varactor);//vco_varactor                 437
                c.WriteAddress(0x1B6, vco_out_level);//vco_out_level                438
                c.WriteAddress(0x1BB, vco_bias_shift_tcf);//vco_bias_shift_tcf             443
                c.WriteAddress(0x1C5, ext_varactor_ref);//ext_varactor_ref               453
            }
            // PLL Settings 1.3
            c.WriteAddress(0x83, 0x10); //0x10
            // 0x83 goes 0x10, 0x90, 0x10, a single pulse on bit 7 that is left low, after all PLL
            // settings are in place.
            c.WriteAddress(0x83, 0x90); //0x90
            c.WriteAddress(0x83, 0x10); //0x10
        }

        /// <summary>
        /// Writes one set of link parameters per link. With dual link, register 0x300 selects 8
        /// then 12 before each pass; with a single link it selects 0. Most fields are written as
        /// value−1.
        /// </summary>
        private void configureJESDmode(bool dualLink, short JESDMode, bool subclass1)
        {
            var index = ModeDict[JESDMode][0];
            var ka = ModeDict[JESDMode][1];
            var f = ModeDict[JESDMode][2];
            var hd = ModeDict[JESDMode][3];
            var n = ModeDict[JESDMode][4];

            byte np = 16;
            byte jtx_sh_l = 16;
            byte cs = 0;

            // cs is 1 only when f is 1; it sets the value 128 in 0x45A and adds 1 to beta_mf.
            if (f == 1) cs = 1;
            var num_links = 1;
            if (dualLink) num_links = 2;
            for (var n_link = 0; n_link < num_links; n_link++)
            {
                if (dualLink)
                {
                    c.WriteAddress(0x300, (uint) ((n_link*4) + 8));
                }
                else
                {
                    c.WriteAddress(0x300, (uint) ((n_link*4)));
                }

                c.WriteAddress(0x452, 0x00);
                // Bit 7 is set, and the low bits hold index−1.
                c.WriteAddress(0x453, Convert.ToUInt32(128 + (index - 1)));
                c.WriteAddress(0x454, Convert.ToUInt32(f - 1));
                c.WriteAddress(0x476, f);

                c.WriteAddress(0x455, Convert.ToUInt32(n - 1));
                c.WriteAddress(0x456, Convert.ToUInt32(ka - 1));
                c.WriteAddress(0x457, Convert.ToUInt32(np - 1));
                if (subclass1)
                {
                    c.WriteAddress(0x458, Convert.ToUInt32(32 + (jtx_sh_l - 1)));
                }
                else
                {
                    c.WriteAddress(0x458, Convert.ToUInt32((jtx_sh_l - 1)));
                }
                
                c.WriteAddress(0x459, Convert.ToUInt32(32 + (hd - 1)));
                c.WriteAddress(0x45A, Convert.ToUInt32(cs*128));
                // The sum equals the field values written to 0x452–0x45A, with each single flag
                // bit (128 in 0x453 and 0x45A, 32 in 0x458 and 0x459) counted as 1. Example: mode
                // 0 (index 8, ka 4, f 1, hd 1, n 32, cs 1) gives 1+7+0+31+3+15+15+0+1+1 = 74, or
                // 75 in subclass 1.
                var beta_mf = (1 +
                               ((index - 1)) +
                               ((f - 1)) +
                               ((n - 1)) +
                               ((ka - 1)) +
                               ((np - 1)) +
                               ((jtx_sh_l - 1)) +
                               ((hd - 1)) +
                               1 +
                               (cs));
                beta_mf = subclass1 ? (beta_mf + 1) : beta_mf;
          		c.WriteAddress(0x45D, Convert.ToUInt32(beta_mf & 0xff));

                c.WriteAddress(0x478, 0x01);
                // The same lane mask as in configureAD9154: 2^index − 1 (index 4 gives 15).
                var intModeVal = Convert.ToInt16(Math.Pow(2, index) - 1);
                c.WriteAddress(0x46C, Convert.ToUInt32(intModeVal));
                c.WriteAddress(0x47D, Convert.ToUInt32(intModeVal));
            }
        }

        /// <summary>
        /// Steps 0x03A through four values, ending with continuous sync, then selects pages through
        /// 0x300: 0x0F for dual link, 0x01 for single. lmfcNew calls this twice.
        /// </summary>
        private void syncNew(bool dualLink)
        {
            //force all chip pages
            c.WriteAddress(0x03A, 0x00);
            //force pulse for sync
            c.WriteAddress(0x03A, 0x01);
            //Pulse sysref next
            //assert next SYREF local sync pulse
            c.WriteAddress(0x03A, 0x81);
            //assert above continuously
            c.WriteAddress(0x03A, 0xC1);
            if (dualLink)
            {
                c.WriteAddress(0x300, 0x0F);
            }
            else
            {
                c.WriteAddress(0x300, 0x01);
            }
        }

        /// <summary>
        /// Bank select 0x008 is 0x03 for dual link and 0x01 for single during the 0x033/0x034
        /// sequence. It always ends at 0x03 before the pages are selected through 0x300.
        /// </summary>
        private void syncOld(bool dualLink, bool subclass1)
        {
            //For subclass 1
            if (subclass1)
            {
                c.WriteAddress(0xF7, 0x18);
                c.WriteAddress(0x301, 0x01);
            }
            //Setup bank B, needed for old sync
            if (dualLink)
            {
                c.WriteAddress(0x008, 0x03);
            }
            else
            {
                c.WriteAddress(0x008, 0x01);
            }
            c.WriteAddress(0x033, 0x14);//use the sm_pd instead
            c.WriteAddress(0x034, 0x00);//use the sm_pd instead *** DO NOT CHANGE ***
            c.WriteAddress(0x034, 0x09);// "" ""
            c.WriteAddress(0x034, 0x89);// "" ""
            c.WriteAddress(0x033, 0x84);// "" ""
            c.WriteAddress(0x008, 0x03);//Setup
            if (dualLink)
            {
                c.WriteAddress(0x300, 0x0F);
            }
            else
            {
                c.WriteAddress(0x300, 0x01);
            }
        }

        /// <summary>
        /// The skew registers are cleared and synced first so the RAS count read afterwards is
        /// unskewed. That count, minus a fixed offset, is written back as skew and synced again
        /// before the link resets are released.
        /// </summary>
        private void lmfcNew(bool subclass1, bool dualLink, byte f)
        {
            //Trans link reset: assert individual link resets after new config
            c.WriteAddress(0x306, 0x0A);
            c.WriteAddress(0x307, 0x0A);

            //set skew registers to zero
            c.WriteAddress(0x304, 0x00);
            c.WriteAddress(0x305, 0x00);
            syncNew(dualLink);
            //Capture Ras count
            ushort ras_a;
            byte lid_adj;
            if (dualLink)
            {
                // Dual link reads 0x303 with offset 8; a single link reads 0x302 with offset 5.
                ras_a = c.ReadAddress(0x303);
                lid_adj = 0x08; //LID begins at 8 for AD9144 on FPGAHPC
            }
            else
            {
                ras_a = c.ReadAddress(0x302);
                lid_adj = 0x05;
            }
            byte skew_adj;
            //Calculate correct skew adjust based on F and subclass
            if (subclass1)
            {
                // Example: RAS 13, offset 5 and f 2 give 8·4/2 = 16. A negative difference stays
                // within 0–31 because of the mask.
                skew_adj = Convert.ToByte(((ras_a - lid_adj)*4/f) & 0x1F);
            }
            else
            {
                // Wraps into 0–7 even for a negative difference. Example: RAS 3 and offset 5 give
                // −2 % 8 = −2, then (−2+8) % 8 = 6.
                skew_adj = (byte)(((ras_a - lid_adj) % 8 + 8) % 8);
            }
            c.WriteAddress(0x304, skew_adj);
            c.WriteAddress(0x305, skew_adj);
            //Locally sync LMFC and enable chip pages
            syncNew(dualLink);

            //De-assert resets
            if (dualLink)
            {
                // Writing 0x0C then 0x0F (or 0x00 then 0x01) releases the links and ends with the
                // same page selection that syncNew uses.
                c.WriteAddress(0x300, 0x0C);
                c.WriteAddress(0x300, 0x0F);
            }
            else
            {
                c.WriteAddress(0x300, 0x00);
                c.WriteAddress(0x300, 0x01);
            }
        }

        /// <summary>
        /// k is the octet count from configureAD9154. f is 1, 2 or 4, so 4/f is 4, 2 or 1 in
        /// integer division. Skew comes from the midpoint of the two RAS readings, the old sync is
        /// redone, and the transceiver resets use a fresh 0x303 reading.
        /// </summary>
        private void lmfcOld(byte f, byte k, bool dualLink)
        {
            // Example: k 32 and f 1 give 32/4 = 8; k 16 and f 2 give 16/2 = 8; k 16 and f 4 give
            // 16.
            var quartl = k/(4/f);
            var ras_b = c.ReadAddress(0x302);
            var ras_c = c.ReadAddress(0x303);
            int ras = ras_c;
            // When the 0x303 count is below 0x302, it is taken to have wrapped, so one quartl is
            // added before averaging.
            if (ras_c < ras_b)
            {
                ras = ras_c +  quartl;
            }
            double adjustPulse = 3.5;
            // Example: ras_b 10, ras 12, quartl 8, f 2 give 11−3.5 = 7.5, which wraps to 7.5.
            // Convert.ToInt16 rounds it to the even 8, and ×2 gives 16.
            var skew_adj = Convert.ToInt16(((((ras_b + ras) * 0.5) - adjustPulse)%quartl + quartl)%quartl)*(4/f);
            c.WriteAddress(0x304, Convert.ToUInt32(skew_adj));
            c.WriteAddress(0x305, Convert.ToUInt32(skew_adj));
            // Always called with subclass 1, since lmfcOld runs only in that case.
            syncOld(dualLink, true);

            //Transceiver Reset sequence after sync adjustments have been made
            ras_c = c.ReadAddress(0x303);
            // The count is read again after the sync, so the reset registers get the post-sync
            // value plus 1.
            c.WriteAddress(0x306, Convert.ToUInt32(ras_c + 0x01));
            c.WriteAddress(0x307, Convert.ToUInt32(ras_c + 0x01));

            //Clear errors
            if (dualLink)
            {
                c.WriteAddress(0x300, 0x0C);
                c.WriteAddress(0x300, 0x0F);
            }
            else
            {
                c.WriteAddress(0x300, 0x00);
                c.WriteAddress(0x300, 0x01);
            }
        }

        /// <summary>
        /// Reads a tab-separated file, one PLL setting per line: column 1 is the reference
        /// frequency, column 4 is the VCO frequency key, and the other columns fill PLLValues. A
        /// short line or an unparsable field throws and stops loading at that line.
        /// </summary>
        private void CreateLookup(string file)
        {
            // Create a new StreamReader, and use it with a using block
            using (var fileStream = new StreamReader(file))
            {
                // Call the ReadLine method to read a line from the file, 
                // store it in the currentLine variable and check if it 
                // isn't null(meaning that we did not reach the end of the file)
                string currentLine;
                while ((currentLine = fileStream.ReadLine()) != null)
                {
                    // Call the Split method, passing a tab delimiter, 
                    // and store it in the data variable
                    var data = currentLine.Split('\t');
                    SortedList<long, PLLValues> freqRow;
                    // Parsed with NumberStyles.Float so exponent notation is accepted, but the
                    // value must still be a whole number that fits an int.
                    var pllRef = int.Parse(data[1], System.Globalization.NumberStyles.Float);
                    // Get the row for this specific pllref
                    if (!refFreqList.TryGetValue(pllRef, out freqRow))
                    {
                        // A new reference frequency gets its own sorted list the first time it is
                        // seen.
                        freqRow = new SortedList<long, PLLValues>();
                        refFreqList.Add(pllRef, freqRow);
                    }
                    var pllValue = new PLLValues(
                        Convert.ToInt16(data[0]), //band
                        int.Parse(data[2], System.Globalization.NumberStyles.Float), //loopBW
                        Convert.ToByte(data[3]), //index
                        int.Parse(data[5], System.Globalization.NumberStyles.Float), //vco kv
                        Convert.ToByte(data[6]), //vco out
                        Convert.ToByte(data[7]), //vco varactor
                        Convert.ToByte(data[8]), //vco bias ref
                        Convert.ToByte(data[9]), //vco bias tcf
                        Convert.ToByte(data[10]), //vco cal offset
                        Convert.ToByte(data[11]), //varactor reference
                        Convert.ToByte(data[12]), //cp current
                        Convert.ToByte(data[13]), //loop c2
                        Convert.ToByte(data[14]), //loop c1
                        Convert.ToByte(data[15]), //loop r1
                        Convert.ToByte(data[16]), //loop c3
                        Convert.ToByte(data[17]) //loop r3
                        );
                    // SortedList.Add throws on a second line with the same VCO frequency under the
                    // same reference.
                    freqRow.Add(long.Parse(data[4], System.Globalization.NumberStyles.Float), pllValue); //fvco

                }
            }
        }

        /// <summary>
        /// Rounds the reference to the nearest multiple of 20e6 (Math.Round with ties to even).
        /// Example: 61.44e6 gives 3.072, which rounds to 3 and becomes 60e6. A reference with no
        /// row throws KeyNotFoundException.
        /// </summary>
        private PLLValues getPLLData(int pllRef, long fVCO)
        {
            // Place REF on 20 MHz boundaries
            int adjPllRef = Convert.ToInt32(Math.Round(pllRef / 20e6) * 20e6);
            // Get the row of PLL frequencies for this pll reference value
            var freqRow = refFreqList[adjPllRef];
            // Iterate over the frequency values from this PLL reference freq seeing how close we can get to fVCO
            var freqs = freqRow.Keys;
            // Every row holds at least one entry because CreateLookup adds one when it creates the
            // row, so freqs[0] is present.
            var pllKey = freqs[0];
            var lowestDiff = Math.Abs(fVCO - pllKey); // find the closest fVCO to the one already calculated
            for (var i = 1; i < freqs.Count; i++)
            {
                var freq = freqs[i];
                var diff = Math.Abs(fVCO - freq);
                // A strict comparison, so on a tie the lower VCO frequency found first is kept.
                if (lowestDiff > diff)
                {
                    pllKey = freq;
                    lowestDiff = diff;
                }
            }
            return freqRow[pllKey];
        }
    }
}
