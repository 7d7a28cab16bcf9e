/*
 * Configures an evaluation board's AD9516 clock chip and its AD9122 or AD9121 DAC from scriptable
 * properties when the transaction runs. Setting Context finds the two chips among the board's
 * children. DoInvoke then pauses the board's polling sequence and writes the AD9516 power-down and
 * divider registers. It next writes the AD9122 PLL, interpolation, data format and NCO registers,
 * and resumes polling if it had been running. The properties only store values; ranges are checked
 * during invocation, so a bad value throws after earlier registers have already been written.
 */
using System;
using System.Linq;
using System.Timers;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Objects;

namespace Board.AD9122.Sequence
{
    [ContextName("Setup")]
    class AD9122BoardSetupSequence : DeviceSequenceTransaction
    {
        private int interp;
        private decimal fad9516;
        private decimal fDac;
        private decimal fVco;
        private decimal fData;
        private decimal fDci;
        private decimal fRefClk;
        private bool pllMod;
        private int dataBusWidth;
        private int divN1;
        private int divN0;
        private byte vcoBand;
        private bool pllEnable;
        private int dataFmt;
        private BoardBase board;
        private StandardMemoryChip ad9122;
        private StandardMemoryChip ad9516;

        // Set data format
        [TransactionProperties(IsScriptable = true)]
        public int DataFmt
        {
            get
            {
                return dataFmt;
            }

            set
            {
                // Stored unchecked. During setup it is shifted left by 7 and added into AD9122
                // register 0x3, so 0 or 1 clears or sets bit 7.
                dataFmt = value;
            }
        }

        // Set interpolation factor
        [TransactionProperties(IsScriptable = true)]
        public int Interp
        {
            get
            {
                return interp;
            }

            set
            {
                // Not checked here: setInterpolation accepts only 1, 2, 4 or 8 and throws for
                // anything else.
                interp = value;
            }
        }

        // Set fad9516
        [TransactionProperties(IsScriptable = true)]
        public decimal Fad9516
        {
            get
            {
                return fad9516;
            }

            set
            {
                // Divided by Fdac and by FDci, and each quotient is truncated to an integer
                // divider. For example, 2000 / 1000 gives 2, and 2000 / 900 gives 2 as well.
                fad9516 = value;
            }
        }

        // Set fdac
        [TransactionProperties(IsScriptable = true)]
        public decimal Fdac
        {
            get
            {
                return fDac;
            }

            set
            {
                fDac = value;
            }
        }

        // Set fData
        [TransactionProperties(IsScriptable = true)]
        public decimal FData
        {
            get
            {
                return fData;
            }

            set
            {
                fData = value;
            }
        }

        // Set fDci
        [TransactionProperties(IsScriptable = true)]
        public decimal FDci
        {
            get
            {
                return fDci;
            }

            set
            {
                fDci = value;
            }
        }

        // Set PLL Mode
        [TransactionProperties(IsScriptable = true)]
        public bool PllMode
        {
            get
            {
                return pllMod;
            }

            set
            {
                pllMod = value;
            }
        }

        // Set FRef
        [TransactionProperties(IsScriptable = true)]
        public decimal RefClk
        {
            get
            {
                return fRefClk;
            }

            set
            {
                fRefClk = value;
            }
        }

        // Set FVCO
        [TransactionProperties(IsScriptable = true)]
        public decimal FVco
        {
            get
            {
                return fVco;
            }
            set
            {
                fVco = value;
            }
        }

        // Set N1
        [TransactionProperties(IsScriptable = true)]
        public int DivN1
        {
            get
            {
                return divN1;
            }

            set
            {
                // Used twice: as the exponent for the AD9516 reference divider, 2^(DivN1+1), and
                // as the low bits of the AD9122 PLL control word.
                divN1 = value;
            }
        }

        // Set N0
        [TransactionProperties(IsScriptable = true)]
        public int DivN0
        {
            get
            {
                return divN0;
            }

            set
            {
                // Shifted left by 2 and added into the AD9122 PLL control word written to register
                // 0xD.
                divN0 = value;
            }
        }



        // Set VCO Band
        [TransactionProperties(IsScriptable = true)]
        public byte VcoBand
        {
            get
            {
                return vcoBand;
            }

            set
            {
                // Added to 0b11000000 and written to AD9122 register 0xA, but only when both
                // PllEnable and PllMode are true.
                vcoBand = value;
            }
        }

        // Set PLL Enable
        [TransactionProperties(IsScriptable = true)]
        public bool PllEnable
        {
            get
            {
                return pllEnable;
            }

            set
            {
                // When false, AD9122 register 0xA is written as 0, and the PLL control and mode
                // writes are skipped.
                pllEnable = value;
            }
        }


        [TransactionProperties(IsScriptable = true)]
        public int DataBusWidth
        {
            get
            {
                return dataBusWidth;
            }

            set
            {
                // Added directly into the low bits of AD9122 register 0x3, next to the bits
                // preserved from its current value.
                dataBusWidth = value;
            }
        }

        public override IObjectNode Context
        {
            get
            {
                return base.Context;
            }

            set
            {
                // The base is updated first. When the new context is null, the cached chip
                // references are cleared so that stale chips are not reused.
                base.Context = value;

                if (value != null)
                {
                    board = value as BoardBase;
                    // Picks the first child whose component id contains "AD9516". This is null if
                    // no child matches.
                    ad9516 = (from chip in board.Children.OfType<StandardMemoryChip>()
                              where chip.Info.ComponentId.Contains("AD9516")
                              select chip).FirstOrDefault();
                    // Excludes the chip already chosen as the clock chip and accepts either DAC
                    // id. The result is null if no child matches.
                    ad9122 = (from chip in board.Children.OfType<StandardMemoryChip>()
                              where chip != ad9516 && (chip.Info.ComponentId.Contains("AD9122") || chip.Info.ComponentId.Contains("AD9121"))
                              select chip).FirstOrDefault();
                }
                else
                {
                    board = null;
                    ad9122 = null;
                    ad9516 = null;
                }
            }
        }

        protected override void DoInvoke()
        {
            DeviceSequenceTransaction ii = null;
            bool isPolling = false;
            // Stop polling to avoid transaction conflict/error
            try
            {
                // Polling is stopped only if the polling sequence exists and is active. The flag
                // records this, so that polling is restarted only when this code stopped it.
                if (board.Sequences.TryGetSequence(DeviceSequenceId.PollingCommandSequence, out ii) && ii.IsPolling())
                {
                    isPolling = true;
                    ii.StopPolling();
                }

                // The AD9516 clock registers are written before the AD9122 registers.
                setupAD9516();
                setupAD9122();
                
            }
            finally
            {
                // Runs even when setup throws, for example on an out-of-range divider, so polling
                // is not left stopped.
                if (isPolling)
                {
                    ii.StartPolling();
                }
            }
            
        }

        // setuply register address writes for AD9516
        private void setupAD9516()
        {
            // Every call passes true for all three clocks, which selects the 0b1100 and 0b10
            // values.
            setClockPD(true, true, true);
            setDacDiv();
            setDciDiv();
            setRefDiv();

            // Written after all three dividers have been set.
            ad9516.WriteAddress(0x1E1, 0b1);
            ad9516.WriteAddress(0x232, 0b1);
        }

        private void setClockPD(bool dacClk, bool dciClk, bool refClk)
        {
            // Power down for three clocks
            if (dacClk)
                ad9516.WriteAddress(0xF2, 0b1100);
            else
                ad9516.WriteAddress(0xF2, 0b1110);
            if (dciClk)
                ad9516.WriteAddress(0x142, 0b10);
            else
                ad9516.WriteAddress(0x142, 0b1);
            if (refClk)
                ad9516.WriteAddress(0x140, 0b10);
            else
                ad9516.WriteAddress(0x140, 0b1);
        }

        private void setDacDiv()
        {

            // A zero Fdac makes the decimal division throw DivideByZeroException. A ratio below 1
            // truncates to 0 and falls into the out-of-range branch.
            int DacDiv = (int)(Fad9516 / Fdac);
            if (DacDiv == 1)
            {
                // For a ratio of 1, the divide word is cleared and bit 7 of 0x194 is set instead
                // of programming a divider.
                ad9516.WriteAddress(0x193, 0b0);
                ad9516.WriteAddress(0x194, 0b10000000);
            }
            else if (DacDiv > 1 && DacDiv < 33)
            {
                ad9516.WriteAddress(0x194, 0b0);
                ulong binConv = calDivWord(DacDiv);
                ad9516.WriteAddress(0x193, binConv);
            }
            else
                throw new ArgumentOutOfRangeException("Divider must be within range from 1 to 32");
        }

        /// <summary>
        /// Follows the same pattern as the DAC divider, but uses 0x1A1 and 0x1A0 for the ratio-1
        /// case. These are the same values that the reference divider writes to 0x19C and 0x19B.
        /// </summary>
        private void setDciDiv()
        {
            int DciDiv = (int)(Fad9516 / fDci);
            if (DciDiv == 1)
            {
                ad9516.WriteAddress(0x19E, 0b0);
                ad9516.WriteAddress(0x1A1, 0b00110000);
                ad9516.WriteAddress(0x1A0, 0b10011010);
            }
            else if (DciDiv > 1 && DciDiv < 33)
            {
                ad9516.WriteAddress(0x1A1, 0b00100000);
                ad9516.WriteAddress(0x1A0, 0b0);
                ulong binConv = calDivWord(DciDiv);
                ad9516.WriteAddress(0x19E, binConv);
            }
            else
                throw new ArgumentOutOfRangeException("Divider must be within range from 1 to 32");
        }

        private void setRefDiv()
        {
            // Always a power of two. It equals 1 only when DivN1 is -1, so the valid DivN1 range
            // is -1 to 4. For example, DivN1 = 5 gives 64 and throws.
            double refDiv = Math.Pow(2, divN1 + 1);
            if (refDiv == 1)
            {
                ad9516.WriteAddress(0x199, 0b0);
                ad9516.WriteAddress(0x19C, 0b00110000);
                ad9516.WriteAddress(0x19B, 0b10011010);
            }
            else if (refDiv > 1 && refDiv < 33)
            {
                ad9516.WriteAddress(0x19B, 0b0);
                ad9516.WriteAddress(0x19C, 0b00100000);
                // Applies the same formula as calDivWord to d = 2^(DivN1+1). For example, DivN1 =
                // 4 gives d = 32, so 16*30/2 + 30/2 = 240 + 15 = 255 (0xFF). DivN1 = 0 gives d = 2
                // and the word 0.
                ulong binConv = (ulong)(16 * (Math.Pow(2, divN1 + 1) - 2) / 2 + (Math.Pow(2, divN1 + 1) - 2) / 2);
                ad9516.WriteAddress(0x199, binConv);
            }
            else
                throw new ArgumentOutOfRangeException("Divider must be within range from 1 to 32");
        }

        /// <summary>
        /// Math.Pow(2, log2) recovers the ratio d. The word is then 8*(d-2) + (d-2)/2, truncated by
        /// the cast. For example, d = 4 gives 16 + 1 = 17 (0x11), d = 3 gives 8 + 0.5, which
        /// truncates to 8, and d = 2 gives 0.
        /// </summary>
        private ulong calDivWord(int divRatio)
        {
            double log2 = Math.Log(divRatio, 2);
            return (ulong)(16 * (Math.Pow(2, log2) - 2) / 2 + (Math.Pow(2, log2) - 2) / 2);
        }

        // setupure AD9122 registers to tune PLL frequency.
        private void setupAD9122()
        {
            if (pllEnable)
            {
                // The PLL control word goes to 0xD before the mode and band are written to 0xA.
                ulong PLL_Control = calPLLControl();
                ad9122.WriteAddress(0xD, PLL_Control);
                setPLLMode();
            }
            else
            {
                ad9122.WriteAddress(0xA, 0b00000000);
            }
            setInterpolation();
            // Keeps only bits 2 to 4 of the current register value and adds the format and
            // bus-width settings. For example, reading 0x0C with DataFmt = 1 and DataBusWidth = 1
            // gives 0x0C + 0x80 + 0x01 = 0x8D.
            ulong REG3 = (ulong)(ad9122.ReadAddress(0x3) & 0b00011100) + (ulong)(dataFmt << 7) + (ulong)dataBusWidth;
            ad9122.WriteAddress(0x3, REG3);
            ad9122.WriteAddress(0x10, 0b01001000); // setup to 1x1 NCO mode

            ad9122.WriteAddress(0x17, 0b00000100);
            // Writes 2 and then 0 to register 0x18, so the bit is set and then cleared again.
            ad9122.WriteAddress(0x18, 0b00000010);
            ad9122.WriteAddress(0x18, 0b00000000);
            // Refreshes the cached view of every DAC register after the writes.
            ad9122.ReadAllRegisters();
        }

        // Sets TX Path
        private void setInterpolation()
        {
            // Each higher factor clears one more register, starting from 0x1C. Factor 1 writes all
            // ones, factor 2 clears 0x1C, factor 4 clears 0x1C and 0x1D, and factor 8 clears all
            // three.
            if (interp == 1)
            {
                ad9122.WriteAddress(0x1C, 0x01);
                ad9122.WriteAddress(0x1D, 0x01);
                ad9122.WriteAddress(0x1E, 0x01);
            }
            else if (interp == 2)
            {
                ad9122.WriteAddress(0x1C, 0x00);
                ad9122.WriteAddress(0x1D, 0x01);
                ad9122.WriteAddress(0x1E, 0x01);
            }
            else if (interp == 4)
            {
                ad9122.WriteAddress(0x1C, 0x00);
                ad9122.WriteAddress(0x1D, 0x00);
                ad9122.WriteAddress(0x1E, 0x01);
            }
            else if (interp == 8)
            {
                ad9122.WriteAddress(0x1C, 0x00);
                ad9122.WriteAddress(0x1D, 0x00);
                ad9122.WriteAddress(0x1E, 0x00);
            }
            else
                throw new ArgumentOutOfRangeException("Invalid interpolation");
        }

        // Calculest PLL control from two dividers of N1 and N0 values.
        private ulong calPLLControl()
        {
            // For example, DivN0 = 2 and DivN1 = 1 give 208 + 8 + 1 = 217 (0xD9). The parts are
            // added, not masked, so each value must stay within its own bits.
            return (ulong)(0b11010000 + (divN0 << 2) + divN1);
        }

        // Enables / Disables PLL mode
        private void setPLLMode()
        {
            if (pllMod)
            {
                // 0xA is first written as 0b11000000, and then with the band added. For example,
                // VcoBand = 0x20 ends as 0xE0.
                ad9122.WriteAddress(0xA, 0b11000000); //10
                ulong REG10 = (ulong)(0b11000000 + vcoBand);
                ad9122.WriteAddress(0xA, REG10);
            }
            else
            {
                // In this branch the final value of 0xA is 0b10000000, with bit 6 cleared.
                ad9122.WriteAddress(0xA, 0b11000000); //10
                ad9122.WriteAddress(0xA, 0b10000000); //10
            }
        }

        // Should be called after AD9122's setup is done.
        private void readRegMap()
        {
            // Uses only the first register map, and reads back each of its registers one at a time
            // by address.
            IRegisterMap regMap = ad9122.MemoryMap.RegisterMaps.FirstOrDefault();
            foreach (IRegister reg in regMap.Registers)
            {
                ad9122.ReadAddress((ushort)reg.Address);
            }
        }
    }
}
