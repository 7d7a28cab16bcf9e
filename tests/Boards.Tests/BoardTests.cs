using System.Linq;
using System.Numerics;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Device.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Chips;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Hardware.VirtualSupport.Protocol;
using DortaTor.Csa;
using Xunit;

namespace Boards.Tests
{
    /// <summary>
    /// The boards that add nothing to BoardBase or ControllerBoardBase: each is installed from its plug-in folder
    /// (after the plug-ins of its chip and base board), and BoardRepository builds it from its board XML with that chip.
    /// </summary>
    public class BoardTests
    {
        [Fact]
        public void BoardIsBuiltFromItsPluginWithTheChipOfItsChipPlugin()
        {
            var host = BoardHost.Load("Chip.AD5667R", "Board.AD5667R");

            var board = host.Board("AD5667R");

            Assert.Equal("Board.AD5667R.AD5667RBoard", board.GetType().FullName);
            Assert.Equal("EVAL-AD5667R", board.Info.Name);
            Assert.Same(board, board.Children.OfType<ChipBase>().Single(c => c.GetType().FullName == "Chip.AD5667R.AD5667RChip").Parent);
        }

        [Fact]
        public void AD5767BoardSelectsTheComponentOfItsBoardName()
        {
            var host = BoardHost.Load("Chip.AD5767", "Board.AD5767");

            Assert.Equal(0, ((IDeviceParameter<int>)host.Board("AD5767").Parameters["virtual-parameter-component_selector"]).Data);
            var ardz = host.Board("AD5767ARDZ");
            Assert.Equal(1, ((IDeviceParameter<int>)ardz.Parameters["virtual-parameter-component_selector"]).Data);
            Assert.Equal("Chip.AD5767.AD5767Chip", ardz.Children.OfType<ChipBase>().Single().GetType().FullName);
        }

        [Fact]
        public void AD738XBoardNameGivesTheVariantOfItsPartNumber()
        {
            var host = BoardHost.Load(CaptureServices, "Chip.AD738X", "Board.AD738X");

            // The part's variant digit, 40 more for a four-channel part, the two digits plus 400 for an ADAQ part.
            var ids = new[] { "AD7386", "AD73864", "ADAQ43804" };
            Assert.Equal(new[] { 6, 46, 480 }, ids.Select(id => ((IDeviceParameter<int>)host.Board(id).Parameters["virtual-parameter-board_name"]).Data));
            // Each board holds the AD738X chip of its part, which takes its channels and resolution from that name.
            Assert.Equal(new[] { "AD7386", "AD7386-4", "ADAQ4380-4" }, ids.Select(id => host.Board(id).Children.OfType<ChipBase>().Single().Info.Name));
        }

        [Fact]
        public void AD7616BoardDrivesTheChipResetFromGpio2OfItsSdpPort()
        {
            var host = BoardHost.Load(CaptureServices, "Chip.AD7616", "Board.AD7616");

            var board = host.Board("AD7616");
            var chip = board.Children.OfType<ChipBase>().Single();
            var sdp = board.Ports.Single();
            var reset = ((IGpioPortProvider)chip).Ports.Single(p => p.UniqueId == "ad7616pins");

            // GPIO 2 (bit 2 of the SDP port) is the chip's !RESET (bit 0 of its port).
            Assert.Equal(BigInteger.One, reset.Data);
            sdp.Data = 0;
            Assert.Equal(BigInteger.Zero, reset.Data);
        }

        // The chip's Reset pulses its !RESET pin, which GPIO 2 of the board's SDP port drives, low and high on the
        // controller (through the chip's WriteGpios). Three channels of a simultaneous capture make a sequencer of two
        // steps, which ConfigureChannels writes only after that reset, pulsing the SDP port the same way.
        [Fact]
        public void AD7616ResetPulsesGpio2OfTheSdpPortAndPrecedesALongerSequence()
        {
            var host = BoardHost.Load(
                c =>
                {
                    CaptureServices(c);
                    c.Register(
                        Component.For<StandardWriteGpiosSequence>().Named(typeof(StandardWriteGpiosSequence).ComponentName()).LifestyleTransient(),
                        Component.For<WriteGpioTransaction>().LifestyleTransient(),
                        Component.For<SetBoolParameterTransaction>().LifestyleTransient(),
                        Component.For<SetRegisterTransaction>().LifestyleTransient(),
                        Component.For<ProtocolHandler>().ImplementedBy<GpioDirectionHandler>().Named("Hardware.VirtualSupport.GpioDirection").LifestyleTransient(),
                        Component.For<ProtocolHandler>().ImplementedBy<GpioWriteHandler>().Named("Hardware.VirtualSupport.GpioWrite").LifestyleTransient(),
                        Component.For<ProtocolHandler>().ImplementedBy<GpioReadHandler>().Named("Hardware.VirtualSupport.GpioRead").LifestyleTransient());
                },
                "Chip.AD7616",
                "Board.AD7616");
            var board = host.Board("AD7616");
            var chip = (StandardCaptureChip)board.Children.OfType<ChipBase>().Single();
            var sdp = board.Ports.Single();
            var levels = new List<BigInteger>();
            foreach (var pin in sdp.PortParameters)
            {
                pin.DataChanged += (s, e) => levels.Add(sdp.Data);
            }

            BoardHost.Run(chip, "@Reset");
            Assert.Equal(new[] { BigInteger.Zero, new BigInteger(4) }, levels.Distinct());

            chip.ChannelConfiguration.AutoSequence = true;
            foreach (var channel in chip.Channels)
            {
                channel.CaptureSettings.IsEnabled = channel.Name == "VA0" || channel.Name == "VA1" || channel.Name == "VB0";
            }

            levels.Clear();
            BoardHost.Run(chip, "@ConfigureChannels");
            Assert.Equal(new[] { "VA0", "VB0", "VA1", "Dummy" }, chip.ChannelConfiguration.ChannelSequence.Select(c => c.Name));
            // It runs the reset with the chip's bindings off; the pulse reaches the SDP port all the same.
            Assert.Equal(new[] { BigInteger.Zero, new BigInteger(4) }, levels.Distinct());
        }

        /// <summary>
        /// A capture chip takes the analyzer factory and its analyzers from the program's container.
        /// </summary>
        private static void CaptureServices(IWindsorContainer c) => EvaluationInstaller.InstallCapture(c);
    }
}
