/*
 * Configures an evaluation board's clock chain and DAC in one scripted transaction. The Context
 * setter finds an ADF4355 synthesizer, an AD9508 clock buffer and one AD916x-family DAC among the
 * board's children. DoInvoke then selects the clock source over GPIO and programs the ADF4355, the
 * AD9508 and the DAC, in that order. Every setting comes from a scriptable property that must be
 * set before invocation, and small helper methods turn those fields into register values. The DAC
 * step reads the silicon revision, runs one of two register scripts and finishes with NCO setup,
 * plus an optional subclass 1 latency measurement. Any data-capture polling is paused while this
 * runs and resumed afterwards.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System;
using System.Linq;
using System.Numerics;
using System.Threading;

namespace Board.AD9162.Sequences
{
    /// <summary>
    /// AD9162 EvaluationBoard setup sequence, include setup for AD9508, AD9162, ADF4355 and related initial sequence
    /// </summary>
    [ContextName("Setup")]
    public class AD916xBoardSetupSequence : DeviceSequenceTransaction
    {
        /// <summary>
        /// Substrings matched against each child's ComponentId when the Context setter looks for
        /// the DAC.
        /// </summary>
        private readonly static string[] SUPPORTED_CHIP = new string[] { "AD9161", "AD9162", "AD9163", "AD9164" };
        /// <summary>
        /// The position of a rate in this table, not the rate itself, is the code placed in the low
        /// bits of register 0x110, so the order of entries matters.
        /// </summary>
        private readonly static int[] INTERPOLATION_RATES = new int[] { 1, 2, 3, 4, 6, 8, 12, 16, 24 };
        /// <summary>
        /// Subsets of the full table, chosen in the Context setter when the DAC's ComponentId
        /// contains "9161" or "9163".
        /// </summary>
        private readonly static int[] INTERPOLATION_RATES_AD9161 = new int[] { 2, 3, 4, 6, 8, 12, 16, 24 };
        private readonly static int[] INTERPOLATION_RATES_AD9163 = new int[] { 6, 8, 12, 16, 24 };
        /// <summary>
        /// DAC clock in Hz. DoInvoke divides it by 1e6 before passing it to setupADF4355.
        /// </summary>
        private double fdac;
        private byte interp = 1;
        private byte lanes = 8;
        private int sysref1div = 1;
        /// <summary>
        /// Lane rate in a unit that becomes GHz after division by 1e9. That GHz figure drives the
        /// AD9508 divider and the DAC threshold helpers.
        /// </summary>
        private double lanelinerate;
        /// <summary>
        /// false maps to 0 and true to 1, both on GPIO bit 3 and in board.ClockControl. Together
        /// with opMode 1 it also selects ADF4355 power 1.
        /// </summary>
        private bool clkSource = false;
        /// <summary>
        /// Reference clock in Hz; the default is 120 MHz. It feeds both the fPFD calculation and
        /// ADF4355 register 4.
        /// </summary>
        private decimal refClock = 120e6M;
        private decimal stepSize = 10000;
        /// <summary>
        /// Recomputed by DoInvoke on every run, so it is not a scriptable setting.
        /// </summary>
        private int power;
        /// <summary>
        /// Raw NCO words, written unchanged by setupNCO. Only their low 48 bits reach the device,
        /// and modulus and delta are written only when ddsEn is true.
        /// </summary>
        private ulong ncoFtw = 0;
        private ulong ncoModulus = 0;
        private ulong ncoDelta = 0;
        private bool ncoEn = false;
        private bool ddsEn = false;
        /// <summary>
        /// Mode 0 enforces the divisible-by-4 lane check in ad9508Reg0x15. setupNCO writes opMode*2
        /// to register 0x150.
        /// </summary>
        private int opMode;
        private bool invSincEn = false;
        private bool ddrFilterEn = false;
        private bool subClass = false;
        /// <summary>
        /// Written unmodified to register 0x152, once in the revision script and again at the end
        /// of setupNCO.
        /// </summary>
        private int decMode;
        private decimal ncoPhOff = 0;
        /// <summary>
        /// Level in dB relative to a full-scale code of 32767, converted by ad916xDCTestDataCal.
        /// </summary>
        private decimal dcData = 0;


        /// <summary>
        /// These values are added into the low bits of registers 0x07F, 0x082 and 0x083 by
        /// setClockParameter.
        /// </summary>
        private bool filtBWSel = false;
        private byte clkCrsCtrl = 0;
        private byte clkDutyCycle = 0;
        private byte clkPhase = 0;
        private enum ChipID
        {
            AD9161,
            AD9162,
            AD9163,
            AD9164
        }

        /// <summary>
        /// Per-chip interpolation table assigned by the Context setter.
        /// </summary>
        private int[] validInterpolationRate;
        /// <summary>
        /// When true, setupAD916x writes 0x99 to address 0x000 before its usual writes.
        /// </summary>
        private bool ad916xReset;

        private ChipID chID;
        private AD9162SystemBoard board;
        private WriteOnlyMemoryChip adf4355;
        private StandardMemoryChip ad9508;
        private StandardMemoryChip ad916x;

        /// <summary>
        /// Assigning a context resolves the three chips and the interpolation table once, so that
        /// later invocations use these cached references.
        /// </summary>
        public override IObjectNode Context
        {
            get => base.Context;
            set
            {
                base.Context = value;
                if (value != null)
                {
                    board = value as AD9162SystemBoard;
                    // FirstOrDefault leaves a field null when no child matches. If no DAC matches,
                    // the ComponentId check that follows throws a NullReferenceException.
                    adf4355 = board.Children.OfType<WriteOnlyMemoryChip>().FirstOrDefault(chip => chip.Info.ComponentId.Contains("ADF4355"));
                    ad9508 = board.Children.OfType<StandardMemoryChip>().FirstOrDefault(chip => chip.Info.ComponentId.Contains("AD9508"));
                    // The DAC lookup excludes the two clock chips and matches any supported id as
                    // a substring.
                    ad916x = board.Children.OfType<StandardMemoryChip>().FirstOrDefault(chip => chip != ad9508 && chip != adf4355 && SUPPORTED_CHIP.Any(id => chip.Info.ComponentId.Contains(id)));

                    // A ComponentId containing neither "9161" nor "9163" falls through to the full
                    // rate table.
                    if (ad916x.Info.ComponentId.Contains("9161"))
                    {
                        validInterpolationRate = INTERPOLATION_RATES_AD9161;
                    }
                    else if (ad916x.Info.ComponentId.Contains("9163"))
                    {
                        validInterpolationRate = INTERPOLATION_RATES_AD9163;
                    }
                    else
                    {
                        validInterpolationRate = INTERPOLATION_RATES;
                    }
                }
                else
                {
                    // Only the board and the two clock chips are cleared; ad916x and
                    // validInterpolationRate keep their previous values.
                    board = null;
                    ad9508 = null;
                    adf4355 = null;
                }
            }
        }

        /// <summary>
        /// The DAC clock in Hz, for example 5e9 for 5 GHz.
        /// </summary>
        [TransactionProperties(IsScriptable = true)]
        public double Fdac { get => fdac; set => fdac = value; }

        [TransactionProperties(IsScriptable = true)]
        public byte Interp { get => interp; set => interp = value; }

        [TransactionProperties(IsScriptable = true)]
        public byte Lanes { get => lanes; set => lanes = value; }

        /// <summary>
        /// AD9508 writes the value minus one as a 10-bit field, so the values that fit range from 1
        /// to 1024.
        /// </summary>
        [TransactionProperties(IsScriptable = true)]
        public int Sysref1div { get => sysref1div; set => sysref1div = value; }

        /// <summary>
        /// The lane rate, scaled so that dividing by 1e9 gives GHz; 10e9 means 10 GHz.
        /// </summary>
        [TransactionProperties(IsScriptable = true)]
        public double LaneLineRate { get => lanelinerate; set => lanelinerate = value; }

        [TransactionProperties(IsScriptable = true)]
        public bool clockSource { get => clkSource; set => clkSource = value; }

        [TransactionProperties(IsScriptable = true)]
        public decimal referenceClock { get => refClock; set => refClock = value; }

        /// <summary>
        /// Passed unchanged to the ADF4355 register 0–2 calculation together with the frequency in
        /// Hz.
        /// </summary>
        [TransactionProperties(IsScriptable = true)]
        public decimal adfStepSize { get => stepSize; set => stepSize = value; }

        [TransactionProperties(IsScriptable = true)]
        public ulong ncoFTW { get => ncoFtw; set => ncoFtw = value; }

        [TransactionProperties(IsScriptable = true)]
        public ulong ncoMOD { get => ncoModulus; set => ncoModulus = value; }

        [TransactionProperties(IsScriptable = true)]
        public ulong ncoDEL { get => ncoDelta; set => ncoDelta = value; }

        [TransactionProperties(IsScriptable = true)]
        public bool ncoEN { get => ncoEn; set => ncoEn = value; }

        [TransactionProperties(IsScriptable = true)]
        public bool ncoDDSEN { get => ddsEn; set => ddsEn = value; }

        [TransactionProperties(IsScriptable = true)]
        public decimal ncoPhaseOffset { get => ncoPhOff; set => ncoPhOff = value; }

        /// <summary>
        /// 0 selects the digital-mode check in ad9508Reg0x15; 1 combined with clockSource true
        /// gives ADF4355 power 1.
        /// </summary>
        [TransactionProperties(IsScriptable = true)]
        public int operationMode { get => opMode; set => opMode = value; }

        [TransactionProperties(IsScriptable = true)]
        public int decodeMode { get => decMode; set => decMode = value; }

        [TransactionProperties(IsScriptable = true)]
        public bool inverseSincEnable { get => invSincEn; set => invSincEn = value; }

        [TransactionProperties(IsScriptable = true)]
        public bool ddrFilterEnable { get => ddrFilterEn; set => ddrFilterEn = value; }

        [TransactionProperties(IsScriptable = true)]
        public decimal dcTestData { get => dcData; set => dcData = value; }

        [TransactionProperties(IsScriptable = true)]
        public bool SubClass { get => subClass; set => subClass = value; }

        [TransactionProperties(IsScriptable = true)]
        public bool FilterBandWidth { get => filtBWSel; set => filtBWSel = value; }

        [TransactionProperties(IsScriptable = true)]
        public byte ClkPhase { get => clkPhase; set => clkPhase = value; }

        [TransactionProperties(IsScriptable = true)]
        public byte ClkDutyCycle { get => clkDutyCycle; set => clkDutyCycle = value; }

        [TransactionProperties(IsScriptable = true)]
        public byte ClkCrsCtrl { get => clkCrsCtrl; set => clkCrsCtrl = value; }

        [TransactionProperties(IsScriptable = true)]
        public bool Ad916xReset { get => ad916xReset; set => ad916xReset = value; }

        /// <summary>
        /// Runs the whole setup in a fixed order: clock source, ADF4355, AD9508, then the DAC. The
        /// DAC steps read its revision register, so the clocks are configured first.
        /// </summary>
        protected override void DoInvoke()
        {
            DeviceSequenceTransaction DataCaptureCompleteSequence = null;
            bool polling = false;
            try
            {
                // First, check if FIFO processing is progressing
                if (board.Sequences.TryGetSequence(DeviceSequenceId.DataCaptureComplete, out DataCaptureCompleteSequence))
                {
                    if (DataCaptureCompleteSequence.IsPolling())
                    {
                        polling = true;
                        DataCaptureCompleteSequence.StopPolling();
                    }
                }

                selectClockSource(clkSource);
                // Power is 1 only when clkSource is true and opMode is 1; every other combination
                // gives 0.
                power = clkSource && opMode == 1 ? 1 : 0;
                // Fdac is converted to MHz here, for example 5e9 becomes 5000. setupADF4355
                // multiplies it back to Hz for registers 0 to 2.
                setupADF4355((decimal)fdac / 1000000M, refClock, stepSize, power);
                // The lane rate is converted to GHz here, for example 12.5e9 becomes 12.5.
                setupAD9508(lanes, interp, lanelinerate / 1e9, sysref1div);
                setupAD916x();
            }
            finally
            {
                // Resume buffer monitoring.
                if (polling)
                {
                    // Polling is restarted only if this invocation stopped it, and the finally
                    // block restarts it even when a setup step throws.
                    DataCaptureCompleteSequence.StartPolling();
                }
            }
        }

        /// <summary>
        /// Converts the flag to 0 or 1, drives it onto GPIO bit 3 and mirrors the same value into
        /// board.ClockControl.
        /// </summary>
        private void selectClockSource(bool clkSource)
        {
            int clkSourceValue = Convert.ToInt32(clkSource);

            gpioWrite(clkSourceValue, 3);
            board.ClockControl = clkSourceValue;
        }



        /// <summary>
        /// Writes one data bit at the given offset, always together with bit 0 set, through the
        /// board's GPIO write handler. The handler is locked for up to 1000 ms around its
        /// execution, and TryThrow surfaces any error the handler recorded.
        /// </summary>
        private void gpioWrite(int data, int offset)
        {
            if (board != null)
            {
                // The +1 always sets bit 0. With offset 3, data 1 gives 9 and data 0 gives 1.
                int gpioData = ((data & 1) << offset) + 1;

                if (board.TryLookupHandler(StandardHandlerId.GpioWrite, out var handler))
                {
                    if (handler is IGpioWriteHandler gpioWriteHandler)
                    {
                        gpioWriteHandler.Port = 0;
                        // Mask 9 covers bits 0 and 3, matching the bits that selectClockSource
                        // produces.
                        gpioWriteHandler.PortMask = 9;
                        gpioWriteHandler.Data = new BigInteger(gpioData);

                        handler.Locker.Lock(1000);
                        TransactionManager.ExecuteTransaction(handler);
                        handler.Locker.Unlock();
                        handler.TryThrow();
                    }
                    else
                        throw new InvalidOperationException("GPIO handlers do not implement expected interfaces.");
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

        private struct gpioData
        {
            public int data;
            public int offset;

            public int gpData
            {
                get => gpData;
                set => gpData = (data & 1) << offset;
            }
        }

        /// <summary>
        /// ORs the gpData value of every entry into one word and writes it with the same port and
        /// mask as gpioWrite. It does not add bit 0, and it throws whenever no handler is found,
        /// whatever the hardware state.
        /// </summary>
        private void gpioWriteList(gpioData[] dataList)
        {
            if (board != null)
            {
                int gpioData = 0;

                foreach (var d in dataList)
                {
                    int gpioBits = d.gpData;
                    gpioData |= gpioBits;
                }

                if (board.TryLookupHandler(StandardHandlerId.GpioWrite, out var handler))
                {
                    if (handler is IGpioWriteHandler gpioWriteHandler)
                    {
                        gpioWriteHandler.Port = 0;
                        gpioWriteHandler.PortMask = 9;
                        gpioWriteHandler.Data = new BigInteger(gpioData);

                        handler.Locker.Lock(1000);
                        TransactionManager.ExecuteTransaction(handler);
                        handler.Locker.Unlock();
                        handler.TryThrow();
                    }
                    else
                        throw new InvalidOperationException("GPIO handlers do not implement expected interfaces.");
                }
                else
                {
                    throw new InvalidOperationException("Could not resolve GPIO handlers.");
                }
            }
            else
            {
                throw new InvalidOperationException("Context for AD45245 GPIO sequence is not the correct type.");
            }
        }


        /// <summary>
        /// fDAC is in MHz and refClock in Hz. Thirteen register words are built, fixed or computed,
        /// and then written from register 12 down to register 0.
        /// </summary>
        private void setupADF4355(decimal fDAC, decimal refClock, decimal stepSize, int power)
        {

            uint[] regs = new uint[13];

            // The PFD frequency derived from refClock feeds registers 9, 10 and 0–2, so it is
            // computed before them.
            decimal fPFD = ADF4355Extensions.adf4355_cal_fPFD(refClock);

            regs[12] = 65;
            regs[11] = 398080;
            regs[10] = ADF4355Extensions.adf4355Reg0xA(fPFD);
            regs[9] = ADF4355Extensions.adf4355Reg0x9(fPFD);
            regs[8] = 16961602;
            regs[7] = 18874368;
            regs[6] = ADF4355Extensions.adf4355Reg0x6(fDAC);
            regs[5] = 524290;
            regs[4] = ADF4355Extensions.adf4355Reg0x4(refClock, power);
            regs[3] = 0;

            // This helper takes the output frequency in Hz, so the MHz value is multiplied back by
            // 1e6.
            uint[] tempreg = ADF4355Extensions.adf4355Reg0x0To0x2(fDAC * 1000000M, fPFD, stepSize);
            regs[2] = tempreg[2];
            regs[1] = tempreg[1];
            regs[0] = tempreg[0];

            // Two writes go to address 4 before the main loop; the loop later writes register 4
            // again with its computed value.
            adf4355.WriteAddress(4, 16);
            adf4355.WriteAddress(4, 838896516);

            // The loop runs downward, so register 0 is written last.
            for (int i = 12; i >= 0; i--)
            {
                // The register number sits in the low 4 bits and the data above it. For example,
                // regs[12] = 65 gives 65 << 4 + 12 = 1052.
                var regValue = (regs[i] << 4) + (uint)i;
                adf4355.WriteAddress(Convert.ToUInt16(i), regValue);
            }
        }

        /// <summary>
        /// Programs output dividers from the lane count, interpolation and lane rate, first with an
        /// interim divider value and then the final one. It waits one second before the DAC setup
        /// starts.
        /// </summary>
        private void setupAD9508(int lanes, byte interpRate, double laneRateInGHz, int sysrefDiv)
        {
            uint firstWrite = 0;

            // Computes the final divider value and, through the ref argument, the interim one
            // written first.
            uint reg0x15 = ad9508Reg0x15(lanes, interpRate, laneRateInGHz, ref firstWrite);

            ad9508.WriteAddress(0x00, 0x81);

            // The interim divider goes to 0x15 before the three 0x94 writes, and the final value
            // replaces it afterwards.
            ad9508.WriteAddress(0x15, firstWrite);

            ad9508.WriteAddress(0x1f, 0x94);
            ad9508.WriteAddress(0x25, 0x94);
            ad9508.WriteAddress(0x2B, 0x94);

            ad9508.WriteAddress(0x15, reg0x15);

            // The same SYSREF divider minus one is written to two output pairs, with the low 8
            // bits in the first register and bits 8–9 in the second. For example, a divider of 512
            // gives 511, which writes 0xFF and 0x01.
            ad9508.WriteAddress(0x21, (ushort)(((sysrefDiv - 1) & 0xFF)));
            ad9508.WriteAddress(0x22, (ushort)(((sysrefDiv - 1) & 0x300) >> 8));

            ad9508.WriteAddress(0x27, (ushort)(((sysrefDiv - 1) & 0xFF)));
            ad9508.WriteAddress(0x28, (ushort)(((sysrefDiv - 1) & 0x300) >> 8));

            // These writes replace the 0x94 written earlier to 0x25 and 0x2B, with a value that
            // depends on subClass.
            if (subClass)
            {
                ad9508.WriteAddress(0x25, 0x18);
                ad9508.WriteAddress(0x2B, 0x18);
            }
            else
            {
                ad9508.WriteAddress(0x25, 0x98);
                ad9508.WriteAddress(0x2B, 0x98);
            }

            Thread.Sleep(1000);
        }

        /// <summary>
        /// Brings up the DAC: optional reset write, the common writes, a revision-specific script,
        /// clock trim, two updates and a final read of all registers.
        /// </summary>
        private void setupAD916x()
        {
            if (ad916xReset)
            {
                ad916x.WriteAddress(0x000, 0x99);
            }

            ad916x.WriteAddress(0x000, 0x18);
            ad916x.WriteAddress(0x200, 0x01);

            // Revision 2 gets its own script; 0 or 3 and above use the revision 3 script; 1 is
            // rejected with an ArgumentException.
            ushort chipRevision = ad916x.ReadAddress(0x006);
            if (chipRevision == 2)
            {
                setupAD916xRev2();
            }

            else if (chipRevision >= 3 || chipRevision == 0)
            {
                setupAD916xRev3();
            }
            else throw new ArgumentException("Device revision is not supported!");

            // Clock trim runs after the revision script, so its read-modify-write sees the values
            // that script left.
            setClockParameter();
            ad916x.Update();
            ad916x.Update(0x300);

            // Reads back every register after the updates, presumably so the chip object reflects
            // the device state.
            ad916x.ReadAllRegisters();
        }
        /// <summary>
        /// Revision 2 script. It writes 0x475 as 0x09 and later as 0x01, runs subclass setup or
        /// sets 0x300 directly, and ends with setupNCO.
        /// </summary>
        private void setupAD916xRev2()
        {

            ad916x.WriteAddress(0x0D2, 0x52);
            ad916x.WriteAddress(0x0D2, 0xD2);
            ad916x.WriteAddress(0x606, 0x02);
            ad916x.WriteAddress(0x607, 0x00);
            ad916x.WriteAddress(0x604, 0x01);
            ad916x.WriteAddress(0x058, 0x03);
            ad916x.WriteAddress(0x090, 0x1E);
            ad916x.WriteAddress(0x080, 0x00);
            ad916x.WriteAddress(0x040, 0x00);
            // This fixed 0x04 is later replaced by the lane-rate value from ad916xReg0x289.
            ad916x.WriteAddress(0x289, 0x04);
            ad916x.WriteAddress(0x020, 0x0F);
            ad916x.WriteAddress(0x4B8, 0xFF);
            ad916x.WriteAddress(0x4B9, 0x01);
            ad916x.WriteAddress(0x047, 0x01);
            ad916x.WriteAddress(0x049, 0x17);
            ad916x.WriteAddress(0x04A, 0x04);
            ad916x.WriteAddress(0x04E, 0x15);
            ad916x.WriteAddress(0x059, 0x0F);
            ad916x.WriteAddress(0x05A, 0x08);
            ad916x.WriteAddress(0x079, 0x81);
            ad916x.WriteAddress(0x480, 0x38);
            ad916x.WriteAddress(0x481, 0x38);
            ad916x.WriteAddress(0x482, 0x38);
            ad916x.WriteAddress(0x483, 0x38);
            ad916x.WriteAddress(0x484, 0x38);
            ad916x.WriteAddress(0x485, 0x38);
            ad916x.WriteAddress(0x486, 0x38);
            ad916x.WriteAddress(0x487, 0x38);
            ad916x.WriteAddress(0x093, 0x00);
            ad916x.WriteAddress(0x094, 0x00);
            ad916x.WriteAddress(0x096, 0x0D);
            ad916x.WriteAddress(0x09E, 0x85);
            ad916x.WriteAddress(0x091, 0xE9);
            ad916x.WriteAddress(0x0E8, 0x20);
            // decMode is written as an unsigned register value; a negative int would wrap when
            // cast to uint.
            ad916x.WriteAddress(0x152, (uint)decMode);
            ad916x.WriteAddress(0x300, 0x00);
            ad916x.WriteAddress(0x475, 0x09);

            // Throws ArgumentOutOfRangeException when interp is not in the full rate table.
            var regValue = ad916xReg0x110(lanes, interp);
            ad916x.WriteAddress(0x110, regValue);

            regValue = ad916xReg0x230((decimal)lanelinerate / 1e9M);
            ad916x.WriteAddress(0x230, regValue);

            regValue = ad916xReg0x289((decimal)lanelinerate / 1e9M);
            ad916x.WriteAddress(0x289, regValue);

            regValue = ad916xReg0x084((decimal)lanelinerate / 1e9M);
            ad916x.WriteAddress(0x084, regValue);

            ad916x.WriteAddress(0x200, 0x00);
            ad916x.WriteAddress(0x201, 0x00);

            ad916x.WriteAddress(0x284, 0x62);
            ad916x.WriteAddress(0x285, 0xC9);
            ad916x.WriteAddress(0x286, 0x0E);
            ad916x.WriteAddress(0x287, 0x12);
            ad916x.WriteAddress(0x28B, 0x00);
            ad916x.WriteAddress(0x2A7, 0x01);
            ad916x.WriteAddress(0x2AE, 0x01);
            ad916x.WriteAddress(0x206, 0x00);
            ad916x.WriteAddress(0x206, 0x01);
            ad916x.WriteAddress(0x28F, 0x3C);
            ad916x.WriteAddress(0x291, 0x49);
            ad916x.WriteAddress(0x290, 0x89);
            ad916x.WriteAddress(0x294, 0x24);
            ad916x.WriteAddress(0x296, 0x03);
            ad916x.WriteAddress(0x297, 0x0D);
            ad916x.WriteAddress(0x299, 0x02);
            ad916x.WriteAddress(0x29A, 0x8E);
            ad916x.WriteAddress(0x29B, 0x0E);
            ad916x.WriteAddress(0x29C, 0x28);
            ad916x.WriteAddress(0x29E, 0x1F);
            ad916x.WriteAddress(0x2A0, 0x06);
            ad916x.WriteAddress(0x2A4, 0x88);
            ad916x.WriteAddress(0x29F, 0x78);
            ad916x.WriteAddress(0x2AA, 0xBA);
            ad916x.WriteAddress(0x2AB, 0x8A);
            ad916x.WriteAddress(0x2B1, 0xBB);
            ad916x.WriteAddress(0x2B2, 0x8A);

            ad916x.WriteAddress(0x218, 0x01);
            ad916x.WriteAddress(0x232, 0xFF);
            ad916x.WriteAddress(0x268, 0x62);
            ad916x.WriteAddress(0x476, 0x14);
            ad916x.WriteAddress(0x206, 0x00);
            ad916x.WriteAddress(0x206, 0x01);
            ad916x.WriteAddress(0x280, 0x03);
            // With subclass 1, 0x458 gets 0x2F and the latency measurement runs. Otherwise 0x458
            // gets 0x0F and 0x300 is set to 1 directly.
            if (subClass)
            {
                ad916x.WriteAddress(0x458, 0x2F);
                setupSubClass1();
            }
            else
            {
                ad916x.WriteAddress(0x458, 0x0F);
                ad916x.WriteAddress(0x300, 0x01);
            }
            ad916x.WriteAddress(0x475, 0x1);
            setupNCO();
        }

        /// <summary>
        /// Revision 3 script. Unlike revision 2, it writes 0x111 before the lane settings and
        /// stores a checksum of registers 0x450–0x45C into 0x45D.
        /// </summary>
        private void setupAD916xRev3()
        {
            ad916x.WriteAddress(0x0D2, 0x52);
            ad916x.WriteAddress(0x0D2, 0xD2);
            ad916x.WriteAddress(0x606, 0x02);
            ad916x.WriteAddress(0x607, 0x00);
            ad916x.WriteAddress(0x604, 0x01);
            ad916x.WriteAddress(0x058, 0x03);
            ad916x.WriteAddress(0x090, 0x1E);
            ad916x.WriteAddress(0x080, 0x00);
            ad916x.WriteAddress(0x040, 0x00);
            ad916x.WriteAddress(0x020, 0x0F);
            ad916x.WriteAddress(0x09E, 0x85);
            ad916x.WriteAddress(0x091, 0xE9);
            ad916x.WriteAddress(0x0E8, 0x20);
            ad916x.WriteAddress(0x152, (uint)decMode);
            ad916x.WriteAddress(0x300, 0x00);

            ad916x.WriteAddress(0x4B8, 0xFF);
            ad916x.WriteAddress(0x4B9, 0x01);
            ad916x.WriteAddress(0x480, 0x38);
            ad916x.WriteAddress(0x481, 0x38);
            ad916x.WriteAddress(0x482, 0x38);
            ad916x.WriteAddress(0x483, 0x38);
            ad916x.WriteAddress(0x484, 0x38);
            ad916x.WriteAddress(0x485, 0x38);
            ad916x.WriteAddress(0x486, 0x38);
            ad916x.WriteAddress(0x487, 0x38);


            var regValue = ad916xReg0x110(lanes, interp);
            ad916x.WriteAddress(0x110, regValue);

            // This early write of 0x111 is repeated twice by setupNCO with the same value.
            regValue = ad916xReg0x111(invSincEn, ncoEn, ddrFilterEn, ddsEn, filtBWSel);
            ad916x.WriteAddress(0x111, regValue);

            regValue = ad916xReg0x230((decimal)lanelinerate / 1e9M);
            ad916x.WriteAddress(0x230, regValue);

            regValue = ad916xReg0x289((decimal)lanelinerate / 1e9M);
            ad916x.WriteAddress(0x289, regValue);
            regValue = ad916xReg0x084((decimal)lanelinerate / 1e9M);
            ad916x.WriteAddress(0x084, regValue);

            ad916x.WriteAddress(0x200, 0x00);

            // 0x475 stays at 0x09 while 0x458, 0x459 and the checksum are written, then returns to
            // 0x01.
            ad916x.WriteAddress(0x475, 0x09);

            if (subClass)
            {
                ad916x.WriteAddress(0x458, 0x2F);
            }
            else
            {
                ad916x.WriteAddress(0x458, 0x0F);
            }

            ad916x.WriteAddress(0x459, 0x2F);
            // The checksum is read only after 0x458 and 0x459 are written, so their new values are
            // part of the sum.
            ushort checksum = checksumCal();
            ad916x.WriteAddress(0x45D, checksum);
            ad916x.WriteAddress(0x475, 0x01);

            ad916x.WriteAddress(0x201, 0x00);

            ad916x.WriteAddress(0x29E, 0x1F);

            ad916x.WriteAddress(0x280, 0x03);

            // Subclass setup runs before 0x206 and 0x300 are toggled, so the toggles below follow
            // its own final 0x300 writes.
            if (subClass)
            {
                // Subclass 1 config
                setupSubClass1();
            }

            ad916x.WriteAddress(0x206, 0x00);
            ad916x.WriteAddress(0x206, 0x01);

            // 0x300 is cleared and then set, in both subclass and non-subclass cases.
            ad916x.WriteAddress(0x300, 0x00);
            ad916x.WriteAddress(0x300, 0x01);

            ad916x.WriteAddress(0x024, 0x1F);
            ad916x.WriteAddress(0x4BA, 0xFF);
            ad916x.WriteAddress(0x4BB, 0x01);

            setupNCO();
        }

        /// <summary>
        /// Writes the NCO control, the 48-bit FTW, optional modulus and delta, the phase offset,
        /// then the mode and DC test value. Register 0x111 is written both first and last.
        /// </summary>
        private void setupNCO()
        {
            var regValue = ad916xReg0x111(invSincEn, ncoEn, ddrFilterEn, ddsEn, filtBWSel);

            // Splits the raw scriptable words into six bytes each, with index 0 as the low byte on
            // little-endian platforms; any bits above 48 are dropped.
            NcoParameter ftws = ad916xNcoParaConvert(ncoFtw, ncoModulus, ncoDelta);

            // Throws ArgumentOutOfRangeException when the phase does not fit a signed 16-bit
            // value.
            byte[] ncoPhaseOffsets = ad916xNcoPhaseOffsetCal(ncoPhOff);

            // Throws OverflowException from Convert.ToUInt16 when the level exceeds about +6.02
            // dB.
            ushort dcTestData = ad916xDCTestDataCal(dcData);
            ad916x.WriteAddress(0x111, regValue);
            ad916x.WriteAddress(0x113, 0x00);

            // The high byte goes to the highest address first, and the low byte lands in 0x114.
            ad916x.WriteAddress(0x119, ftws.ftw[5]);
            ad916x.WriteAddress(0x118, ftws.ftw[4]);
            ad916x.WriteAddress(0x117, ftws.ftw[3]);
            ad916x.WriteAddress(0x116, ftws.ftw[2]);
            ad916x.WriteAddress(0x115, ftws.ftw[1]);
            ad916x.WriteAddress(0x114, ftws.ftw[0]);

            // Modulus and delta registers are left untouched when ddsEn is false.
            if (ddsEn)
            {
                ad916x.WriteAddress(0x129, ftws.modulus[5]);
                ad916x.WriteAddress(0x128, ftws.modulus[4]);
                ad916x.WriteAddress(0x127, ftws.modulus[3]);
                ad916x.WriteAddress(0x126, ftws.modulus[2]);
                ad916x.WriteAddress(0x125, ftws.modulus[1]);
                ad916x.WriteAddress(0x124, ftws.modulus[0]);

                ad916x.WriteAddress(0x12F, ftws.delta[5]);
                ad916x.WriteAddress(0x12E, ftws.delta[4]);
                ad916x.WriteAddress(0x12D, ftws.delta[3]);
                ad916x.WriteAddress(0x12C, ftws.delta[2]);
                ad916x.WriteAddress(0x12B, ftws.delta[1]);
                ad916x.WriteAddress(0x12A, ftws.delta[0]);
            }

            ad916x.WriteAddress(0x11D, ncoPhaseOffsets[1]);
            ad916x.WriteAddress(0x11C, ncoPhaseOffsets[0]);
            // 0x113 is pulsed 0, 1, 0 after the frequency and phase writes, so those values are
            // applied together.
            ad916x.WriteAddress(0x113, 0x00);
            ad916x.WriteAddress(0x113, 0x01);
            ad916x.WriteAddress(0x113, 0x00);


            // The mode is shifted up one bit, so opMode 1 writes 0x02.
            ad916x.WriteAddress(0x150, (byte)(opMode * 0x2));
            // The low byte of the DC code goes to 0x14F and the high byte to 0x14E.
            ad916x.WriteAddress(0x14F, (byte)dcTestData);
            ad916x.WriteAddress(0x14E, (ushort)((dcTestData & 0xFF00) >> 8));

            ad916x.WriteAddress(0x111, regValue);
            ad916x.WriteAddress(0x152, (byte)decMode);

        }
        /// <summary>
        /// Takes ten samples of register 0x302. Each pass waits for 0x281 to become nonzero, runs
        /// the commented register steps and then samples. The spread of the samples sets the
        /// latency and offset registers.
        /// </summary>
        private void setupSubClass1()
        {
            ushort[] LOS_PTR = new ushort[10];

            for (int i = 0; i < LOS_PTR.Length; i++)
            {
                int timeout = 0;
                // The wait polls up to 10 times at 50 ms intervals, about 500 ms, before giving
                // up.
                while (ad916x.ReadAddress(0x281) == 0 && timeout < 10)
                {
                    Thread.Sleep(50);
                    timeout++;
                }

                // A timeout on any pass aborts the whole setup with a TimeoutException.
                if (timeout >= 10) throw new TimeoutException("Can't lock SERDES PLL!");

                //Setup LEMC counter
                ad916x.WriteAddress(0x039, 0x0C);

                //Set PLL to minimum frequcency
                ad916x.WriteAddress(0x036, 0x00);

                //Set PLL to minimum bandwidth
                ad916x.WriteAddress(0x034, 0x00);

                // Read Scratch pad
                ad916x.ReadAddress(0x036);

                //Reset LEMC counter
                ad916x.WriteAddress(0x03A, 0x00);

                //Start LEMC counter
                ad916x.WriteAddress(0x03A, 0x02);

                //Trigger an early sync
                ad916x.WriteAddress(0x034, 0x00);

                //Capture LEMC counter LOS pointer and LEMC counter on LSBs
                ad916x.ReadAddress(0x035);
                ad916x.ReadAddress(0x034);

                //Setup DMAs to compare PC count against LEMC count
                ad916x.WriteAddress(0x300, 0x01);

                // Only this sample is stored; the earlier reads in the loop are issued but not
                // kept.
                LOS_PTR[i] = ad916x.ReadAddress(0x302);
            }

            ushort data1 = LOS_PTR.Max();
            int data2 = LOS_PTR.Min();
            // Latency equals max − min + 2; for example, samples ranging from 5 to 8 give latency
            // 5 and offset 4.
            ushort P_DATAPATH_LATENCY = (ushort)(data1 + 1 - (data2 - 1));
            // Clamped so that a minimum sample of 0 or 1 gives offset 0 instead of a negative
            // value.
            ushort P_LEMC_OFFSET = (data2 - 1) > 0 ? (ushort)(data2 - 1) : (ushort)0;
            ad916x.WriteAddress(0x306, P_DATAPATH_LATENCY);
            ad916x.WriteAddress(0x304, P_LEMC_OFFSET);
            // 0x300 is cleared and set again so the new latency and offset are applied.
            ad916x.WriteAddress(0x300, 0x00);
            ad916x.WriteAddress(0x300, 0x01);
        }

        /// <summary>
        /// Sums the 13 registers 0x450–0x45C into a uint and keeps only the low 16 bits of the
        /// total.
        /// </summary>
        private ushort checksumCal()
        {
            uint checksumResults = 0;

            for (ushort i = 0; i < 13; i++)
                checksumResults += ad916x.ReadAddress((ushort)(i + 0x450));

            return (ushort)checksumResults;
        }

        /// <summary>
        /// Read-modify-write on three registers. It keeps the top 4 bits of 0x083, the top 3 of
        /// 0x082 and the top 2 of 0x07F, and adds the scriptable values into the cleared low bits.
        /// Values up to 15, 31 and 63 stay within those fields.
        /// </summary>
        private void setClockParameter()
        {
            ushort regValue = (ushort)(ad916x.ReadAddress(0x083) & 0xF0);
            regValue += clkCrsCtrl;
            ad916x.WriteAddress(0x083, regValue);

            regValue = (ushort)(ad916x.ReadAddress(0x082) & 0xE0);
            regValue += clkDutyCycle;
            ad916x.WriteAddress(0x082, regValue);

            regValue = (ushort)(ad916x.ReadAddress(0x07F) & 0xC0);
            regValue += clkPhase;
            ad916x.WriteAddress(0x07F, regValue);
        }

        /// <summary>
        /// Returns the final AD9508 divider value and sets firstWrite to an interim value. Below 8
        /// GHz the interim value is scaled down by ceil(8 / rate).
        /// </summary>
        private uint ad9508Reg0x15(int lanes, byte interpRate, double laneRateInGHz, ref uint firstWrite)
        {

            uint regValue = 0;
            try
            {
                // In mode 0, interp × lanes must be a multiple of 4; for example, interp 3 with 2
                // lanes (product 6) throws.
                if (((interpRate * lanes) % 4) != 0 && operationMode == 0 /* Digital mode */)
                {
                    throw new InvalidOperationException("The FPGA divider ratio needed for the board with the selected lanes " +
                                                    "and interpolation combination can't be generated by the AD9508 as it requires " +
                                                    "a non-integer divider. Select a lane and interpolation combination whose product " +
                                                    "(interpolation * lanes) is divisible by 4.");
                }

                if (interpRate > 1)
                {
                    // Integer arithmetic gives interp × lanes / 4 − 1. For example, interp 2 with
                    // 8 lanes gives 32 / 2 / 4 − 1 = 3.
                    var regTemp = ((2 * interpRate * lanes) / 2 / 4) - 1;
                    regValue = (uint)((regTemp > 0) ? regTemp : 0);
                }
                else
                {
                    // Without interpolation the value is 2 × lanes / 4 − 1; 8 lanes gives 3.
                    regValue = ((uint)(2 * lanes) / 4) - 1;
                }

                if (laneRateInGHz > 8.0)
                {
                    firstWrite = regValue;
                }
                else
                {
                    // For example, a final value of 3 at 4 GHz gives ceil(8 / 4) = 2, then floor(4
                    // / 2) − 1 = 1.
                    firstWrite = (uint)(Math.Floor((regValue + 1) / Math.Ceiling(8.0 / laneRateInGHz))) - 1;
                }
            }
            catch (OverflowException oe)
            {
                // An overflow anywhere above zeroes both the final and the interim values.
                regValue = 0;
                firstWrite = 0;
            }

            return regValue;
        }

        private uint ad916xReg0x110(int lanes, byte interpRate)
        {
            // The index always comes from the full rate table, even for AD9161 and AD9163.
            // Example: interp 4 with 8 lanes gives 8 × 16 + 3 = 131 (0x83). A rate not in the
            // table is rejected.
            if (!INTERPOLATION_RATES.Contains(interpRate))
                throw new ArgumentOutOfRangeException("interpRate", "Interpolation rate is not supported by this device.");
            var tempArray = Array.FindIndex(INTERPOLATION_RATES, s => s == interpRate);
            return (uint)((lanes * 16) + tempArray);
        }

        /// <summary>
        /// Builds the register from a fixed 0x08, plus 0x20 at 6.25 GHz or more, plus 0x02 below 3
        /// GHz or 0x04 below 1.5 GHz. For example, 10 GHz gives 0x28 and 1 GHz gives 0x0C.
        /// </summary>
        private uint ad916xReg0x230(decimal laneRateInGHz)
        {
            int highRateBit = ((laneRateInGHz >= 6.25M) ? 0x20 : 0x0);
            uint fixedBit = 0x08;
            uint lowRateBits = (uint)((laneRateInGHz < 3) ? ((laneRateInGHz < 1.5M) ? 0x04 : 0x02) : 0x00);

            return ((uint)highRateBit + fixedBit + lowRateBits);
        }
        /// <summary>
        /// Returns 0 at 6.25 GHz or more, 1 from 3 up to 6.25 GHz, and 2 below 3 GHz.
        /// </summary>
        private uint ad916xReg0x289(decimal laneRateInGHz)
        {
            return (uint)((laneRateInGHz < 6.25M) ? ((laneRateInGHz < 3) ? 0x02 : 0x01) : 0x00);
        }

        private uint ad916xReg0x084(decimal laneRateInGHz)
        {
            return (uint)((laneRateInGHz < 1.5M) ? 0x10 : 0x00);
        }

        /// <summary>
        /// Sums one bit per flag: inverse sinc 0x80, NCO 0x40, filter bandwidth 0x10, DDS 0x04, DDR
        /// 0x01. All five set gives 0xD5.
        /// </summary>
        private uint ad916xReg0x111(Boolean InverSINCEn, Boolean NCOEn, Boolean DDREn, Boolean DDSEn, Boolean filtBW)
        {
            return (uint)((InverSINCEn ? 0x80 : 0x00) + (NCOEn ? 0x40 : 0x00) +
                    (filtBW ? 0x10 : 0x00) + (DDSEn ? 0x4 : 0x00) + (DDREn ? 0x1 : 0x00));
        }

        /// <summary>
        /// Converts an NCO frequency and DAC clock into six FTW bytes, with the low byte first on
        /// little-endian platforms. outFreq receives the frequency the truncated word actually
        /// produces.
        /// </summary>
        private byte[] ad916xNcoFTWsCal(decimal ncoFreqInHz, decimal fDacInHz, ref decimal outFreq)
        {
            byte[] ftw = new byte[6];
            ulong ftwValue = 0;

            decimal modulus = (decimal)Math.Pow(2, 48);

            try
            {
                /* (1) Get 48-bits integer value of FTW based on NCO frequency and Fdac. */
                if (ncoFreqInHz > 0)
                {
                    // For example, 1 GHz at 4 GHz gives 0.25 × 2^48 = 70368744177664.
                    ftwValue = Convert.ToUInt64(Math.Floor((ncoFreqInHz / fDacInHz) * modulus));
                    outFreq = (ftwValue / (modulus - 1)) * fDacInHz;
                }
                else
                {
                    // A negative or zero frequency is wrapped by adding fDAC. For example, −1 GHz
                    // at 4 GHz gives 0.75 × 2^48. Zero gives 2^48, whose low six bytes are all
                    // zero.
                    ftwValue = Convert.ToUInt64(Math.Floor(((fDacInHz + ncoFreqInHz) / fDacInHz) * modulus));
                    outFreq = -(modulus - ftwValue) / (modulus - 1) * fDacInHz;
                }
            }
            catch (OverflowException oe)
            {
                throw new ArgumentException("FTW overflow, check your NCO and DAC frequency!");
            }
            /* (2) Convert 48-bits integer value of FTW into 6 bytes data */

            ftw = BitConverter.GetBytes(ftwValue).Take(6).ToArray();
            return ftw;
        }

        /// <summary>
        /// Maps degrees onto a signed 16-bit word, with 180° corresponding to 2^15. Values from
        /// −180° up to, but not including, 180° fit; 180° itself overflows.
        /// </summary>
        private byte[] ad916xNcoPhaseOffsetCal(decimal phaseOffsetInDegree)
        {
            byte[] phaseOffset = new byte[2];
            try
            {
                // For example, 90° gives 16384, stored as bytes 0x00 and 0x40; the
                // decimal-to-short cast truncates toward zero.
                phaseOffset = BitConverter.GetBytes((short)((phaseOffsetInDegree / 180) * (decimal)Math.Pow(2, 15)));
            }
            catch (OverflowException oe)
            {
                throw new ArgumentOutOfRangeException("Phase offset overflow.Valid value must within the range between -180° and 180°.");
            }
            return phaseOffset;
        }

        /// <summary>
        /// Splits f / fDAC × 2^48 into an integer FTW plus a fraction, delta / modulus, in lowest
        /// terms. For example, 1 GHz at 3 GHz gives FTW floor(2^48 / 3), remainder 1, modulus 3 and
        /// delta 1.
        /// </summary>
        private byte[] ad916xNcoModulusCal(decimal ncoFreqInHz, decimal fDacInHz, ref byte[] mod, ref byte[] delt, ref ulong modvalue,
                                            ref ulong deltvalue, ref decimal outFreq)
        {
            if (ncoFreqInHz < 0)
            {
                throw new ArgumentOutOfRangeException("Bad NCO frequency! Make sure Fnco > 0!");
            }

            byte[] ftw = new byte[6];

            decimal modulus = (decimal)Math.Pow(2, 48);
            ulong ftwValue = Convert.ToUInt64(Math.Floor((ncoFreqInHz / fDacInHz) * modulus));

            // Reducing the frequency ratio by its greatest common divisor first keeps the
            // numerator and denominator small.
            var hcf = BigInteger.GreatestCommonDivisor(new BigInteger(ncoFreqInHz), new BigInteger(fDacInHz));

            try
            {
                ulong tempNumber = (ulong)ncoFreqInHz / (ulong)hcf;
                ulong tempDenominator = (ulong)fDacInHz / (ulong)hcf;
                var tempA = new BigInteger((tempNumber * Math.Pow(2, 48)));
                var tempB = new BigInteger((uint)tempDenominator * ftwValue);

                // The remainder is what the truncated FTW leaves out: numerator × 2^48 −
                // denominator × FTW.
                BigInteger remainder = tempA - tempB;

                hcf = BigInteger.GreatestCommonDivisor(remainder, (BigInteger)tempDenominator);

                modvalue = Convert.ToUInt64(tempDenominator / (ulong)hcf);
                deltvalue = (ulong)(remainder / hcf);

                // Adding delta / modulus to the FTW gives the exact frequency the FTW, modulus and
                // delta produce together.
                outFreq = (ftwValue + deltvalue / (decimal)modvalue) * fDacInHz / modulus;
            }
            catch (OverflowException oe)
            {

            }

            ftw = BitConverter.GetBytes(ftwValue).Take(6).ToArray();
            mod = BitConverter.GetBytes(modvalue).Take(6).ToArray();
            delt = BitConverter.GetBytes(deltvalue).Take(6).ToArray();

            return ftw;
        }

        /// <summary>
        /// Splits three raw 64-bit words into six-byte arrays for setupNCO; the upper two bytes of
        /// each are discarded.
        /// </summary>
        private NcoParameter ad916xNcoParaConvert(ulong ftw, ulong mod, ulong delt)
        {
            NcoParameter para;

            para.ftw = BitConverter.GetBytes(ftw).Take(6).ToArray();
            para.modulus = BitConverter.GetBytes(mod).Take(6).ToArray();
            para.delta = BitConverter.GetBytes(delt).Take(6).ToArray();

            return para;
        }

        private struct NcoParameter
        {
            public byte[] ftw;
            public byte[] modulus;
            public byte[] delta;
        }

        /// <summary>
        /// Equivalent to 32767 × 10^(dB / 20), rounded half away from zero. For example, 0 dB gives
        /// 32767 and −20 dB gives 3277.
        /// </summary>
        private ushort ad916xDCTestDataCal(decimal dataIndB)
        {
            return Convert.ToUInt16(Math.Round(Math.Pow(10, ((double)dataIndB + (20 * Math.Log10(32767.0))) / 20.0), MidpointRounding.AwayFromZero));
        }

    }
}
