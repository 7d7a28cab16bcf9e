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
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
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
        private readonly LinduinoHost host = new LinduinoHost("LT0002A");

        private ControllerBoardBase linduino => this.host.Linduino;

        public void Dispose() => this.host.Dispose();

        [Fact]
        public void LinduinoBoardOfThePluginAcquiresTheFoundControllerAndTheArduinoUnoIsNoLinduino()
        {
            var linduino = this.linduino;

            Assert.Equal("Board.Linduino.LinduinoControllerBoard", linduino.GetType().FullName);
            Assert.Equal("Linduino", linduino.Info.Name);
            Assert.Equal(new[] { "connector.quikeval", "connector.shield" }, linduino.Connectors.Select(c => c.Info.ConnectorTypeId));
            Assert.Equal(ControllerAttachmentState.Attached, linduino.Controller.AttachmentState);
            Assert.StartsWith("VID_0403&PID_6001", linduino.Controller.HardwareId, StringComparison.OrdinalIgnoreCase);
            Assert.True(((IDeviceParameter<bool>)linduino.Parameters["virtual-parameter-is-linduino"]).Data);

            var uno = ((BoardLoader)this.host.Host.Repository.GetComponent("ArduinoUnoBoard")).Load();
            Assert.False(((IDeviceParameter<bool>)uno.Parameters["virtual-parameter-is-linduino"]).Data);
        }

        [Fact]
        public void SpiWriteOneWritesEveryWordWidthToTheBoard()
        {
            BoardHost.Run(this.linduino, "@SpiWriteOne");

            // A word of the pattern 11 22 33 .. goes out most significant byte first: its top byte addresses a
            // register and 0x11 is written last (the 64-bit word starts with 0x88, a read).
            Assert.Equal(new byte[] { 0x11, 0x11, 0x11 }, new[] { 0x22, 0x33, 0x44 }.Select(this.host.Board.Register));
            Assert.Equal(0, this.host.Board.Register(0x11));
        }

        [Fact]
        public void SpiWriteOneFailsWhenTheBoardIsGone()
        {
            var linduino = this.linduino;
            this.host.Board.Dispose();

            Assert.True(linduino.Sequences.TryGetSequence("@SpiWriteOne", out var write));
            TransactionManager.ExecuteTransaction(write);

            Assert.True(write.HasException);
        }

        [Fact]
        public void SpiWriteManyU16SendsTheWords0To63EachInItsOwnFrame()
        {
            BoardHost.Run(this.linduino, "@SpiWriteManyU16");

            // Each word, high byte first, between chip select low and high; the board acknowledges each frame.
            Assert.Contains(string.Concat(Enumerable.Range(0, 64).Select(i => $"xS00S{i:X2}XZ")), this.host.Board.Received.ToString());
        }

        [Fact]
        public void SpiReadAndWriteReadSequencesReadTheirWordsBackOverALoopbackOnly()
        {
            var linduino = this.linduino;
            this.host.Board.Loopback = true;

            BoardHost.Run(linduino, "@SpiWriteReadMany");
            BoardHost.Run(linduino, "@SpiReadOne");

            this.host.Board.Loopback = false;
            Assert.True(linduino.Sequences.TryGetSequence("@SpiReadOne", out var read));
            TransactionManager.ExecuteTransaction(read);
            Assert.Equal("Did not get the expected MOSI State", read.ErrorCause.Message);
        }

        [Fact]
        public void GpioWriteManyLeavesTheLevelsOfItsLastWrites()
        {
            BoardHost.Run(this.linduino, "@GpioWriteMany");

            // GPIO writes are not acknowledged: wait until the board has taken them all.
            for (var length = -1; length != this.host.Board.Received.Length; System.Threading.Thread.Sleep(100))
            {
                length = this.host.Board.Received.Length;
            }

            // The walk ends on bit 99 % 6 = 3 of the shield pins; the QuikEval GPIO toggles last to 1.
            Assert.Equal(new[] { false, false, false, true, false, false }, this.host.Board.ShieldPins);
            Assert.True(this.host.Board.QuikEvalGpio);
        }

        [Fact]
        public void CheckFirmwareAndEchoManyPassOnTheBoardsSketch()
        {
            var linduino = this.linduino;

            BoardHost.Run(linduino, "@CheckFirmware");
            BoardHost.Run(linduino, "@EchoMany");

            Assert.Contains("tabcdefghijklmnopqrsxyzuvZ", this.host.Board.Received.ToString());
        }

        [Fact]
        public void RunCustomCommandGetsThePingReplyAsBytesAndAsALine()
        {
            BoardHost.Run(this.linduino, "@RunCustomCommand");

            Assert.Contains("PZPZ", this.host.Board.Received.ToString());
        }

        [Fact]
        public void LoadFirmwareProgramsTheSketchThatTheBoardNamesAndTheBoardComesBackReset()
        {
            // The board names the placeholder sketch of its plug-in folder (FirmwareLoad's FirmwarePath), which it
            // resolves to "<plug-in folder>\sketch.hex"; avrdude, as the Arduino IDE installs it, reads its
            // configuration from "..\etc\avrdude.conf" beside it. avrdude takes each as one file name here (and
            // Mono's file calls would not), so ln makes them.
            var tools = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var sketch = Path.Combine(BoardHost.PluginsFolder, "Board.Linduino");
            Directory.CreateDirectory(tools);
            Process.Start("ln", $"-s /usr/bin/avrdude \"{tools}/avrdude\"").WaitForExit();
            Process.Start("ln", $"-s /etc/avrdude.conf \"{tools}/..\\etc\\avrdude.conf\"").WaitForExit();
            Process.Start("ln", $"-s \"{sketch}/sketch.hex\" \"{sketch}\\sketch.hex\"").WaitForExit();
            this.host.SerialSettings.AvrDudePath = Path.Combine(tools, "avrdude");
            try
            {
                // The sequence stores a marker on the board, has it programmed and asks for the marker back.
                BoardHost.Run(this.linduino, "@LoadFirmware");

                Assert.Contains("tababababuPZ", this.host.Board.Received.ToString());
                Assert.Equal(new byte[] { 0x0C, 0x94, 0x5C, 0x00 }, this.host.Board.Flash(4));
            }
            finally
            {
                Process.Start("rm", $"\"{sketch}\\sketch.hex\"").WaitForExit();
                Directory.Delete(tools, true);
            }
        }
    }
}
