/*
 * Exercises the ADF4371 chip's derived frequencies and its script sequences: PFD and N
 * computation, the VCO band divider, half-PFD handling, temperature, lock and VCO-calibration
 * readbacks, calibration-file loading, and the polled frequency sweep and calibration-table
 * writes. Register values are planted by setting a bitfield parameter and writing its register; a
 * sequence is then run and parameters or device reads are checked. The sweep and table tests route
 * polling through the nested Polling stub, whose set of transactions shows which sequence is being
 * polled. The CSV tests use a table file in the plugin folder and a temporary file, and clear or
 * delete them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using Chips.Tests;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Transactions;
using Xunit;

namespace ChipPlugins.Tests
{
    public class ADF4371Tests
    {
        private readonly ChipHost host = ChipHost.Load("Chip.ADF4371", "ADF4371");

        [Fact]
        public void PfdFrequencyFollowsTheReferenceDoublerAndRCounter()
        {
            this.host.Parameter<decimal>("virtual-parameter-RefFreq").Data = 100000000M;
            this.host.Parameter<int>("REF_DOUB").Data = 1;
            this.host.Parameter<byte>("R_WORD").Data = 1;
            this.host.Run("ApplySettings");

            // 100 MHz is doubled and then divided by R = 1, which gives 200 MHz, and R reaches
            // reg_r as 1.
            Assert.Equal(200000000M, this.host.Parameter<decimal>("virtual-parameter-PFDFreq").Data);
            Assert.Equal(new BigInteger(1), this.host.Read("reg_r"));

            // An R counter of 0 counts as 32.
            this.host.Parameter<byte>("R_WORD").Data = 0;
            // So the PFD becomes 200 MHz / 32 = 6.25 MHz.
            Assert.Equal(6250000M, this.host.Parameter<decimal>("virtual-parameter-PFDFreq").Data);
        }

        [Fact]
        public void APfdOfExactly125MHzSetsTheVcoBandDivider()
        {
            // With a 125 MHz reference and R = 1, the PFD sits exactly on the 125 MHz boundary.
            this.host.Parameter<decimal>("virtual-parameter-RefFreq").Data = 125000000M;
            this.host.Parameter<byte>("R_WORD").Data = 1;
            this.host.Run("ApplySettings");

            // 125 MHz / 2.4 MHz = 52.08, rounded up, without halving the PFD.
            Assert.Equal(new BigInteger(53), this.host.Read("reg_vco_band_div"));
        }

        [Fact]
        public void NValueIsTheIntegerWordPlusTheFractionsOverTwoToThe25()
        {
            this.host.Parameter<BigInteger>("MOD2WORD").Data = 4;
            this.host.Parameter<BigInteger>("FRAC2WORD").Data = 2;
            this.host.Parameter<BigInteger>("FRAC1WORD").Data = 1 << 24;
            this.host.Parameter<BigInteger>("BIT_INTEGER_WORD").Data = 50;

            // FRAC2/MOD2 = 2/4 = 0.5 is added to FRAC1 = 2^24 before the sum is divided by 2^25,
            // so N comes out just over 50.5.
            Assert.Equal(50M + (16777216M + 0.5M) / 33554432M, this.host.Parameter<decimal>("virtual-parameter-N").Data);
        }
    
        [Fact]
        public void VcoCalReadLogsTheBandAndReadbacksToTheTableAndClearTableLeavesItsHeader()
        {
            // This is the table file's header row, which ClearTable leaves behind.
            const string Header = "\"VCO Frequency\",\"VCO Core\",\"VCO Band\",\"VCO Bias\"";
            var file = Path.Combine(ChipHost.PluginsFolder, "Chip.ADF4371", "VCOCalibrationBypassReadbackData.csv");
            // Register 111 is planted with 4 and register 110 with 0x55 (85), each by setting its
            // readback field and writing the register.
            this.host.Parameter<BigInteger>("readback_1").Data = 4;
            this.host.Write("reg_readback1");
            this.host.Parameter<BigInteger>("VCO_DATA_READBACK").Data = 0x55;
            this.host.Write("reg_readback0");
            try
            {
                // The last row must hold 5 GHz, 3 from the one-hot readback, and 85 twice from
                // register 110.
                this.host.Run("@VCOCalRead");

                // Register 111 is one-hot: 4 is band 3; register 110 gives the voltage, then the bias.
                Assert.Equal("\"5000000000\",\"3\",\"85\",\"85\"", File.ReadAllLines(file).Last());
                Assert.Equal(new BigInteger(3), this.host.Parameter<BigInteger>("VCO_FSM_READBACK").Data);
            }
            finally
            {
                // ClearTable runs even if an assertion fails, so the shared table file is reset
                // for later runs.
                this.host.Run("@ClearTable");
            }

            Assert.Equal(Header, File.ReadAllText(file));
        }
    
        [Fact]
        public void HalfPfdDoublesTheRCounterAbove125MHzAndReverseHalfPfdWritesItBackHalved()
        {
            // 200 MHz / R 1 is above 125 MHz, so HalfPFD doubles R to 2, raises the flag and sets
            // bit 2 of reg_sd.
            this.host.Parameter<decimal>("virtual-parameter-RefFreq").Data = 200000000M;
            this.host.Parameter<byte>("R_WORD").Data = 1;

            this.host.Run("@HalfPFD");
            Assert.Equal(2, this.host.Parameter<byte>("R_WORD").Data);
            Assert.True(this.host.Parameter<bool>("virtual-parameter-PFDFreqFlag").Data);
            Assert.Equal(new BigInteger(4), this.host.Read("reg_sd") & 4);

            // ReverseHalfPFD writes R back as 2 / 2 = 1 and clears bit 2 of reg_sd.
            this.host.Run("@ReverseHalfPFD");
            Assert.Equal(new BigInteger(1), this.host.Read("reg_r"));
            Assert.Equal(BigInteger.Zero, this.host.Read("reg_sd") & 4);
        }

        [Fact]
        public void MakeItVisibleShowsTheTemperatureReadbackWhenTheMuxOutputIsOn()
        {
            // With the mux output enabled, MakeItVisible turns on the visibility flag for the
            // temperature readback.
            this.host.Parameter<int>("MUXOUT_EN").Data = 1;

            this.host.Run("@MakeItVisible");

            Assert.True(this.host.Parameter<bool>("virtual-parameter-TRB_Visibility").Data);
        }

        [Fact]
        public void TempReadbackConvertsTheAdcResultAndSwitchesTheAdcOffAgain()
        {
            // A planted ADC result of 110 must convert to 26.5 °C, and reg_adc must read 2 once
            // the sequence has run.
            this.host.Parameter<BigInteger>("VCO_DATA_READBACK").Data = 110;
            this.host.Write("reg_readback0");

            this.host.Run("@TempReadback");

            Assert.Equal(26.5M, this.host.Parameter<decimal>("virtual-parameter-TempDegC").Data);
            Assert.Equal(new BigInteger(2), this.host.Read("reg_adc"));
        }

        [Fact]
        public void LockReadbackTakesTheLockBitOfRegister7C()
        {
            // A lock_status of 3 has the lock bit set, so the check reads 1.
            this.host.Parameter<BigInteger>("lock_status").Data = 3;
            this.host.Write("reg_lock");

            this.host.Run("@LockReadback");

            Assert.Equal(1M, this.host.Parameter<decimal>("virtual-parameter-LockStatusCheck").Data);
        }

        [Fact]
        public void ReadBitfieldsUncouplesTheVcoForASmallReadback()
        {
            // Even with the VCO coupled beforehand, ReadBitfields must leave bit 3 of reg_trk
            // clear.
            this.host.Parameter<int>("Coupled_VCO").Data = 1;

            this.host.Run("@ReadBitfields");

            Assert.Equal(BigInteger.Zero, this.host.Read("reg_trk") & 8);
        }

        [Fact]
        public void RevisionNumberSetsTheAlcReferencesOfRevisionA()
        {
            // A nonzero field is planted first, so reading 0x20 afterwards shows that the sequence
            // rewrote the whole register.
            this.host.Parameter<BigInteger>("ALC_REF_DAC_NOM_VCO3").Data = 0xA;
            this.host.Write("reg_alc");

            this.host.Run("@RevisionNumber");

            Assert.Equal(new BigInteger(0x20), this.host.Read("reg_alc"));
        }

        [Fact]
        public void LoadCalFileReadsTheChosenFile()
        {
            var file = Path.Combine(Path.GetTempPath(), "adf4371-cal.csv");
            var path = this.host.Parameter<string>("virtual-parameter-cal_file_path");
            try
            {
                // Two rows of numbers load without error.
                File.WriteAllText(file, "1,2\n3,4\n");
                path.Data = file;
                this.host.Run("@LoadCalFile");

                // A non-numeric cell makes the sequence fail, and the exception Run throws carries
                // a FormatException as its inner exception.
                File.WriteAllText(file, "1,x\n");
                Assert.IsType<FormatException>(Assert.ThrowsAny<Exception>(() => this.host.Run("@LoadCalFile")).InnerException);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void StartStopSweepStartsTheSweepAtItsStartFrequencyPollsTheStepThatMovesItOnAndStopsOnTheNextRun()
        {
            // The stub is handed to a new TransactionManager over the shared broker, and the
            // IsPolling checks below pass only when the sequence's polling calls reach this stub.
            var polling = new Polling();
            new TransactionManager(TransactionManager.TransactionBroker, polling);
            this.host.Parameter<decimal>("virtual-parameter-VCOstartfreq").Data = 4800000000M;
            this.host.Parameter<int>("virtual-parameter-SweepTimeDelay").Data = 1;
            // The SweepStep sequence is fetched so that its polling state can be checked.
            this.host.Chip.Sequences.TryGetSequence("SweepStep", out var step);

            // The first run starts the sweep: the current sweep frequency and the VCO frequency
            // both take the 4.8 GHz start, and SweepStep is polled.
            this.host.Run("@StartStopSweep");
            Assert.Equal(4800000000M, this.host.Parameter<decimal>("virtual-parameter-SweepCurrFreq").Data);
            Assert.Equal(4800000000M, this.host.Parameter<decimal>("virtual-parameter-VCOfreq").Data);
            Assert.True(polling.IsPolling(step));

            // Each polled step moves the VCO frequency on by the spacing and applies it.
            this.host.Run("@SweepStep");
            // One step moves 4.8 GHz to 4.801 GHz, which is a 1 MHz spacing in this chip's state.
            Assert.Equal(4801000000M, this.host.Parameter<decimal>("virtual-parameter-SweepCurrFreq").Data);
            Assert.Equal(4801000000M, this.host.Parameter<decimal>("virtual-parameter-VCOfreq").Data);

            // A second run turns the sweep off, and the step is no longer polled.
            this.host.Run("@StartStopSweep");
            Assert.False(polling.IsPolling(step));
        }

        [Fact]
        public void StartStopWriteDataPutsTheVcoInTestModeAndPollsTheTableWriteThatAppliesEachRow()
        {
            var polling = new Polling();
            new TransactionManager(TransactionManager.TransactionBroker, polling);
            // The chip has a single CsvParameter, and it receives the two-row calibration table.
            this.host.Chip.Parameters.OfType<CsvParameter>().Single().Data = Table;
            this.host.Parameter<int>("virtual-parameter-SweepTimeDelay").Data = 1;
            // CalCurrIt starts at 3 so the test can show that the run resets it to 0.
            this.host.Parameter<int>("virtual-parameter-CalCurrIt").Data = 3;
            this.host.Chip.Sequences.TryGetSequence("VCOCalSortWrite", out var write);

            // Starting the write must clear bit 2 of reg_sd, put 1 in the low three bits of
            // reg_fsm and poll VCOCalSortWrite.
            this.host.Run("@StartStopWriteData");

            Assert.Equal(0, this.host.Parameter<int>("virtual-parameter-CalCurrIt").Data);
            Assert.Equal(BigInteger.Zero, this.host.Read("reg_sd") & 4);
            Assert.Equal(BigInteger.One, this.host.Read("reg_fsm") & 7);
            Assert.True(polling.IsPolling(write));

            // The polled write applies the table's rows in turn.
            var bands = new List<BigInteger>();
            // Every change of reg_si_band is recorded, so the first row's band 130 is seen even
            // though the second row's 140 is what remains.
            this.host.Register("reg_si_band").DataChanged += (s, e) => bands.Add(this.host.Register("reg_si_band").Data);
            this.host.Run("@VCOCalSortWrite");
            Assert.Contains(new BigInteger(130), bands);
            Assert.Equal(new BigInteger(140), this.host.Read("reg_si_band"));
            // The VCO frequency ends on the second row's 5.2 GHz.
            Assert.Equal(5200000000M, this.host.Parameter<decimal>("virtual-parameter-VCOfreq").Data);
        }

        [Fact]
        public void VcoCalWriteStepAppliesTheTableRowOfTheCurrentIteration()
        {
            this.host.Chip.Parameters.OfType<CsvParameter>().Single().Data = Table;
            // Iteration 1 selects the second data row, because iterations count from 0.
            this.host.Parameter<int>("virtual-parameter-CalCurrIt").Data = 1;

            this.host.Run("@VCOCalWriteStep");

            // That row gives 5.2 GHz, 0x78 in reg_si_vco and band 140, and the step advances
            // CalCurrIt to 2.
            Assert.Equal(5200000000M, this.host.Parameter<decimal>("virtual-parameter-VCOfreq").Data);
            Assert.Equal(new BigInteger(0x78), this.host.Read("reg_si_vco"));
            Assert.Equal(new BigInteger(140), this.host.Read("reg_si_band"));
            Assert.Equal(2, this.host.Parameter<int>("virtual-parameter-CalCurrIt").Data);
        }

        /// <summary>
        /// A header and two rows: 5.1 GHz with core 2, band 130 and bias 5, then 5.2 GHz with core
        /// 4, band 140 and bias 7.
        /// </summary>
        private const string Table = "VCO Frequency,VCO Core,VCO Band,VCO Bias\n5100000000,2,130,5\n5200000000,4,140,7\n";

        /// <summary>
        /// Keeps the transactions that are polling (the program's polling manager needs WPF).
        /// </summary>
        private sealed class Polling : IPollingManager
        {
            /// <summary>
            /// Holds the transactions being polled; as a set, a repeated start of the same
            /// transaction is not added twice.
            /// </summary>
            private readonly HashSet<Transaction> tasks = new HashSet<Transaction>();

            public event EventHandler<PollingEventArgs> PollingStatusChanged;

            public int UIMilliInterval { get; set; }

            public int UILoadMillis => 0;

            public bool Enabled { get; set; }

            public int MaxLimitViolation { get; set; }

            /// <summary>
            /// Returns 1 when the transaction is newly added and 0 when it is already being polled.
            /// </summary>
            public int StartUISafePolling(Transaction task, bool immediate) => this.tasks.Add(task) ? 1 : 0;

            /// <summary>
            /// Only the Transaction overloads work: the IPollingTask and id-based calls throw, and
            /// IsPolling by id reports false.
            /// </summary>
            public int StartPolling(IPollingTask pollTask) => throw new NotSupportedException();

            public void StopPolling(Transaction task) => this.tasks.Remove(task);

            public void StopPolling(int taskId) => throw new NotSupportedException();

            public bool IsPolling(Transaction task) => this.tasks.Contains(task);

            public bool IsPolling(int taskId) => false;
        }
    }
}
