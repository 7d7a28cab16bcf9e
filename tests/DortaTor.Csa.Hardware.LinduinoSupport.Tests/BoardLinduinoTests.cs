using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Boards.Tests;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Events;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.LinduinoSupport.Protocol;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Settings;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using Microsoft.Win32;
using Xunit;

namespace DortaTor.Csa.Hardware.LinduinoSupport.Tests
{
    /// <summary>
    /// The Linduino controller board of plug-in Board.Linduino (129), built by BoardRepository and joined to the
    /// controller that 070's finder reports through the controller manager, as the program does; its test
    /// sequences run on the Linduino played on a pseudo-terminal.
    /// </summary>
    public sealed class BoardLinduinoTests : IDisposable
    {
        private const string DeviceKey = @"SYSTEM\CurrentControlSet\Enum\FTDIBUS\VID_0403+PID_6001+LT0002A";

        private readonly PtyBoard board = new PtyBoard();
        private readonly BoardHost host;
        private readonly AcquiringFinder finder;
        private readonly ControllerManager manager;
        private readonly TransactionBroker broker;
        private readonly SerialPortConfiguration serialSettings = new SerialPortConfiguration();

        public BoardLinduinoTests()
        {
            using (var parameters = Registry.LocalMachine.CreateSubKey(DeviceKey + @"\0000\Device Parameters"))
            {
                parameters.SetValue("PortName", this.board.PortName);
            }

            var settings = new ConfigurationSettingsManager(new NamedFactory(), new ISettingsProvider[] { this.serialSettings });
            var handlers = new NamedFactory().Add("Hardware.LinduinoSupport.LinduinoCustomCommand", typeof(LinduinoCustomCommandHandler))
                .Add("Hardware.LinduinoSupport.FirmwareLoad", () => new LinduinoFirmwareLoadHandler(new NoMessageBox(), settings));
            foreach (var type in new[] { typeof(LinduinoSpiWriteReadHandler), typeof(LinduinoSpiWriteHandler), typeof(LinduinoSpiReadHandler), typeof(LinduinoGpioWriteHandler), typeof(LinduinoFirmwareCheckHandler) })
            {
                handlers.Add("Hardware.LinduinoSupport." + type.Name.Replace("Linduino", string.Empty).Replace("Handler", string.Empty), type);
            }

            this.host = BoardHost.Load("Board.Linduino");
            var broker = this.broker = new TransactionBroker(handlers, null, new TransactionPropertyParser());
            this.finder = new AcquiringFinder(this.host.Repository, broker, new NoUsbNotifier(), settings);
            this.manager = new ControllerManager(new AggregateFinder(this.host.Container.Resolve<IGenericFactory>(), new IControllerFinder[] { this.finder }, this.host.Repository, broker));
            this.manager.RefreshControllerList();

            // The controller closes its port 100 ms after the last unlock, and a later lock that opens it again
            // reads what is pending; under Mono that read times out on a quiet port, so the test keeps it open.
            this.finder.Acquire(this.finder.ControllerList.Single().HardwareId).Lock(1000);
        }

        public void Dispose()
        {
            this.manager.Dispose();
            this.finder.Dispose();
            Registry.LocalMachine.DeleteSubKeyTree(DeviceKey, false);
            this.board.Dispose();
        }

        /// <summary>
        /// The board as a session holds it: built from its plug-in, in a subsystem, with the found Linduino acquired.
        /// </summary>
        private ControllerBoardBase AcquiredBoard(string componentId = "LinduinoBoard")
        {
            var controllerBoard = (ControllerBoardBase)((BoardLoader)this.host.Repository.GetComponent(componentId)).Load(new AccessProvider(AccessLevel.WriteRead));
            new EvalSubsystem(new EventMediator()).AddComponent(controllerBoard);
            controllerBoard.Acquirer.Acquire(this.manager.ControllerList.Single());
            return controllerBoard;
        }

        [Fact]
        public void LinduinoBoardOfThePluginAcquiresTheFoundControllerAndTheArduinoUnoIsNoLinduino()
        {
            var linduino = this.AcquiredBoard();

            Assert.Equal("Board.Linduino.LinduinoControllerBoard", linduino.GetType().FullName);
            Assert.Equal("Linduino", linduino.Info.Name);
            Assert.Equal(new[] { "connector.quikeval", "connector.shield" }, linduino.Connectors.Select(c => c.Info.ConnectorTypeId));
            Assert.Equal(ControllerAttachmentState.Attached, linduino.Controller.AttachmentState);
            Assert.StartsWith("VID_0403&PID_6001", linduino.Controller.HardwareId, StringComparison.OrdinalIgnoreCase);
            Assert.True(((IDeviceParameter<bool>)linduino.Parameters["virtual-parameter-is-linduino"]).Data);

            var uno = ((BoardLoader)this.host.Repository.GetComponent("ArduinoUnoBoard")).Load();
            Assert.False(((IDeviceParameter<bool>)uno.Parameters["virtual-parameter-is-linduino"]).Data);
        }

        [Fact]
        public void SpiWriteOneWritesEveryWordWidthToTheBoard()
        {
            BoardHost.Run(this.AcquiredBoard(), "@SpiWriteOne");

            // A word of the pattern 11 22 33 .. goes out most significant byte first: its top byte addresses a
            // register and 0x11 is written last (the 64-bit word starts with 0x88, a read).
            Assert.Equal(new byte[] { 0x11, 0x11, 0x11 }, new[] { 0x22, 0x33, 0x44 }.Select(this.board.Register));
            Assert.Equal(0, this.board.Register(0x11));
        }

        [Fact]
        public void SpiWriteManyU16SendsTheWords0To63EachInItsOwnFrame()
        {
            BoardHost.Run(this.AcquiredBoard(), "@SpiWriteManyU16");

            // Each word, high byte first, between chip select low and high; the board acknowledges each frame.
            Assert.Contains(string.Concat(Enumerable.Range(0, 64).Select(i => $"xS00S{i:X2}XZ")), this.board.Received.ToString());
        }

        [Fact]
        public void SpiReadAndWriteReadSequencesReadTheirWordsBackOverALoopbackOnly()
        {
            var linduino = this.AcquiredBoard();
            this.board.Loopback = true;

            BoardHost.Run(linduino, "@SpiWriteReadMany");
            BoardHost.Run(linduino, "@SpiReadOne");

            this.board.Loopback = false;
            Assert.True(linduino.Sequences.TryGetSequence("@SpiReadOne", out var read));
            TransactionManager.ExecuteTransaction(read);
            Assert.Equal("Did not get the expected MOSI State", read.ErrorCause.Message);
        }

        [Fact]
        public void GpioWriteManyLeavesTheLevelsOfItsLastWrites()
        {
            BoardHost.Run(this.AcquiredBoard(), "@GpioWriteMany");

            // GPIO writes are not acknowledged: wait until the board has taken them all.
            for (var length = -1; length != this.board.Received.Length; System.Threading.Thread.Sleep(100))
            {
                length = this.board.Received.Length;
            }

            // The walk ends on bit 99 % 6 = 3 of the shield pins; the QuikEval GPIO toggles last to 1.
            Assert.Equal(new[] { false, false, false, true, false, false }, this.board.ShieldPins);
            Assert.True(this.board.QuikEvalGpio);
        }

        [Fact]
        public void CheckFirmwareAndEchoManyPassOnTheBoardsSketch()
        {
            var linduino = this.AcquiredBoard();

            BoardHost.Run(linduino, "@CheckFirmware");
            BoardHost.Run(linduino, "@EchoMany");

            Assert.Contains("tabcdefghijklmnopqrsxyzuvZ", this.board.Received.ToString());
        }

        [Fact]
        public void RunCustomCommandGetsThePingReplyAsBytesAndAsALine()
        {
            BoardHost.Run(this.AcquiredBoard(), "@RunCustomCommand");

            Assert.Contains("PZPZ", this.board.Received.ToString());
        }

        [Fact]
        public void LoadFirmwareProgramsTheSketchThatTheBoardNamesAndTheBoardComesBackReset()
        {
            // The firmware comes from a protocol setting of the board XML (FirmwareLoad's FirmwarePath, a file of the
            // plug-in folder); no board of this commit names one, so the test installs the plug-in with one that names
            // its sketch. avrdude as in LinduinoTests.
            var plugin = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Board.Linduino");
            var tools = Path.Combine(Path.GetDirectoryName(plugin), "tools");
            Directory.CreateDirectory(plugin);
            Directory.CreateDirectory(tools);
            foreach (var file in Directory.GetFiles(Path.Combine(BoardHost.PluginsFolder, "Board.Linduino")))
            {
                File.Copy(file, Path.Combine(plugin, Path.GetFileName(file)));
            }

            var manifest = Path.Combine(plugin, "Board.Linduino.extensions.xml");
            File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("          <Sequence Name=\"Board.Linduino.CheckFirmware\" />", "          <ProtocolConfig Targets=\"FirmwareLoad\"><Setting Name=\"FirmwarePath\" Value=\"sketch.hex\" /></ProtocolConfig>\n          <Sequence Name=\"Board.Linduino.CheckFirmware\" />"));
            File.WriteAllText(Path.Combine(plugin, "sketch.hex"), ":100000000C945C000C946E000C946E000C946E00CA\n:00000001FF\n");
            Process.Start("ln", $"-s /usr/bin/avrdude \"{tools}/avrdude\"").WaitForExit();
            Process.Start("ln", $"-s /etc/avrdude.conf \"{tools}/..\\etc\\avrdude.conf\"").WaitForExit();
            // The board resolves the setting to "<plug-in folder>\\sketch.hex", which avrdude takes as one file name.
            Process.Start("ln", $"-s \"{plugin}/sketch.hex\" \"{plugin}\\sketch.hex\"").WaitForExit();
            this.serialSettings.AvrDudePath = Path.Combine(tools, "avrdude");
            try
            {
                // The sequence stores a marker on the board, has it programmed and asks for the marker back.
                var boards = BoardHost.Load(plugin);
                var manager = new ControllerManager(new AggregateFinder(boards.Container.Resolve<IGenericFactory>(), new IControllerFinder[] { this.finder }, boards.Repository, this.broker));
                manager.RefreshControllerList();
                var linduino = (ControllerBoardBase)((BoardLoader)boards.Repository.GetComponent("LinduinoBoard")).Load(new AccessProvider(AccessLevel.WriteRead));
                new EvalSubsystem(new EventMediator()).AddComponent(linduino);
                linduino.Acquirer.Acquire(manager.ControllerList.Single());
                BoardHost.Run(linduino, "@LoadFirmware");

                Assert.Contains("tababababuPZ", this.board.Received.ToString());
                Assert.Equal(new byte[] { 0x0C, 0x94, 0x5C, 0x00 }, this.board.Flash(4));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(plugin), true);
            }
        }
    }
}
