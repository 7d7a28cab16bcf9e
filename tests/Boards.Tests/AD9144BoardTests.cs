/*
 * Tests the board setup sequence on two variants of the board, a plug-in launch, and refusal of a
 * board clock that is too low. The host field is loaded again for each test, because xUnit builds
 * a new instance for every test. Setup fills the sequence's properties through dynamic and runs
 * it, but it leaves the error unchecked so each caller decides how to handle it. Read wraps one
 * raw register read and checks it for errors. The launch test points EXEDIR at a temporary folder
 * and runs the sequence. It then finds the started process by scanning /proc for its plug-in
 * argument, and kills it before checking its arguments. It restores EXEDIR and removes the folder
 * in every case.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Castle.MicroKernel.Registration;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Transactions;
using Xunit;

namespace Boards.Tests
{
    public class AD9144BoardTests
    {
        private readonly BoardHost host = BoardHost.Load("Chip.AD9144", "Board.AD9144");

        private static ulong Read(StandardMemoryChip chip, ushort address)
        {
            var read = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
            read.Context = chip;
            read.Address = address;
            TransactionManager.ExecuteTransaction(read);
            read.TryThrow();
            return (ulong)read.Result;
        }

        /// <summary>
        /// Returns the sequence without calling TryThrow, so the refusal test can assert on the
        /// exception itself.
        /// </summary>
        private static DeviceSequenceTransaction Setup(BoardBase board, double fin)
        {
            Assert.True(board.Sequences.TryGetSequence("@Setup", out var setup));
            // JESD mode 0 (F = 1, S = 1), interpolation 2, a 1.5 GHz DAC clock from the board clock, the AD9516 programmed.
            dynamic properties = setup;
            // The casts give the dynamic binder short and byte values, to match the sequence's
            // property types.
            properties.JesdMode = (short)0;
            properties.Interp = (byte)2;
            properties.Fdac = 1.5e9;
            // A fin of 0 turns the DAC PLL off, so the DAC clock comes from the board clock
            // directly.
            properties.DacPll = fin != 0;
            properties.Fin = fin;
            properties.RefClk = 100e6;
            properties.DoClockSetup = true;
            TransactionManager.ExecuteTransaction(setup);
            return setup;
        }

        /// <summary>
        /// The same setup runs on both board variants; only the FPGA divider word at 0x19E differs,
        /// 0x11 against 0x33.
        /// </summary>
        [Theory]
        [InlineData("AD9144", "AD9144-EBZ", 0x11)]
        [InlineData("AD9144-FMC", "AD9144-FMC-EBZ", 0x33)]
        public void SetupProgramsTheAD9516DividersAndTheDacLink(string id, string name, ulong fpgaDivider)
        {
            var board = this.host.Board(id);
            Assert.Equal(name, board.Info.Name);
            var chips = board.Children.OfType<StandardMemoryChip>().ToArray();
            // The order fixes chips[0] as the clock chip and chips[1] as the DAC for the reads
            // below.
            Assert.Equal(new[] { "AD9516", "AD9144" }, chips.Select(c => c.Info.ComponentId));

            // With fin 0 the PLL is off, so no range check on the board clock applies.
            Setup(board, 0).TryThrow();

            // JESD clock 32 * S * interp = 64 (cascaded, 0x199 all ones), FPGA clock 2 * S / F * interp = 4 (doubled on the
            // FMC board), reference divider bypassed.
            Assert.Equal(new ulong[] { 0x00, 0xFF, fpgaDivider, 0x20, 0x80 }, new ushort[] { 0x19C, 0x199, 0x19E, 0x1A1, 0x191 }.Select(a => Read(chips[0], a)));
            // The DAC (revision register 0: the older sync) ends with link A enabled.
            Assert.Equal(1UL, Read(chips[1], 0x300));
        }

        [Fact]
        public void StartIxnebexStartsThePatternGeneratorWithTheProgramAndPluginFolders()
        {
            // The program folder, as the main program sets EXEDIR, holds the plug-in folder that the configuration lists.
            var exeDir = Path.Combine(Path.GetTempPath(), "ixnebex-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(exeDir, "Plugins"));
            // EXEDIR belongs to the whole process, so its value is saved here and restored in
            // finally.
            var programExeDir = Environment.GetEnvironmentVariable("EXEDIR");
            Environment.SetEnvironmentVariable("EXEDIR", exeDir);
            try
            {
                // Registers PluginFolderConfiguration in the container as a singleton before the
                // components load.
                var host = BoardHost.Load(c => c.Register(Component.For<PluginFolderConfiguration>().LifestyleSingleton()), "Chip.AD9144", "Board.AD9144");
                // The argument is matched by exact string, so it uses the same backslash form as
                // the started command line.
                var pluginArgument = "/alienAssemblyFolder=" + exeDir + @"\Plugins";

                BoardHost.Run(host.Board("AD9144-FMC"), "StartIxnebex");

                // The started program, found by its arguments.
                string[] arguments = null;
                var pid = 0;
                var watch = Stopwatch.StartNew();
                // The process may not be in /proc yet when the sequence returns, so the scan
                // repeats until it is found or 20 seconds pass.
                while (pid == 0 && watch.Elapsed < TimeSpan.FromSeconds(20))
                {
                    foreach (var process in Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(d => d.All(char.IsDigit)))
                    {
                        try
                        {
                            // cmdline holds the arguments separated by NUL characters; a process
                            // that exits between the listing and this read causes an IOException
                            // and is skipped.
                            arguments = File.ReadAllText("/proc/" + process + "/cmdline").Split('\0');
                        }
                        catch (IOException)
                        {
                            continue;
                        }

                        if (arguments.Contains(pluginArgument))
                        {
                            // The break ends the inner scan, and a nonzero pid also ends the
                            // polling loop.
                            pid = int.Parse(process);
                            break;
                        }
                    }
                }

                Assert.NotEqual(0, pid);
                // The process is killed before the remaining assertions, so a failing assertion
                // does not leave it running.
                Process.GetProcessById(pid).Kill();
                Assert.EndsWith("IXNEBEXDownloader.exe", arguments.First(a => a.EndsWith(".exe")));
                // The second plug-in folder is the test's own base directory.
                Assert.Contains("/alienAssemblyFolder=" + AppDomain.CurrentDomain.BaseDirectory, arguments);
            }
            finally
            {
                Environment.SetEnvironmentVariable("EXEDIR", programExeDir);
                // Deletes recursively, including the Plugins subfolder.
                Directory.Delete(exeDir, true);
            }
        }

        [Fact]
        public void SetupRefusesABoardClockTooLowToDivideDownForTheFpgaBeforeWritingAnything()
        {
            var board = this.host.Board("AD9144");

            // With the DAC PLL on, the FPGA needs 1.5 GHz / 4 from the 100 MHz board clock.
            var error = Assert.ThrowsAny<Exception>(() => Setup(board, 100e6).TryThrow());
            // The sequence transaction wraps the error, so the range exception is its inner
            // exception; 375 MHz cannot be divided down from 100 MHz.
            Assert.IsType<ArgumentOutOfRangeException>(error.InnerException);
            // 0x199 is still 0, while a successful setup writes 0xFF there, so the refusal came
            // before any register write.
            Assert.Equal(0UL, Read(board.Children.OfType<StandardMemoryChip>().First(), 0x199));
        }
    }
}
