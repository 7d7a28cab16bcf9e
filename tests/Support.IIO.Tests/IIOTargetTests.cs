using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Castle.MicroKernel.Registration;
using DortaTor.Csa;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Events;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Settings;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using Boards.Tests;
using Hardware.IIOSupport;
using Microsoft.Win32;
using Support.IIO.Chips;
using Xunit;

namespace Support.IIO.Tests
{
    /// <summary>
    /// An IIO target made for the run: Debian's iiod serves the context that libiio builds from an XML description
    /// (`iiod -u xml:FILE`, moved to port 30432), and socat passes the IIO network protocol from libiio's port 30431
    /// on 127.0.0.1, which the finder's ethernet setting reaches, on to it and shows what goes over the wire. libiio's
    /// XML context lists devices, channels and attributes but refuses attribute reads and writes (ENOSYS), and iiod
    /// hands that answer back.
    /// </summary>
    public sealed class IIOTargetTests : IDisposable
    {
        /// <summary>
        /// The system configuration device, and a DAC whose output channel plays buffered samples.
        /// </summary>
        internal const string ContextXml =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<!DOCTYPE context [<!ELEMENT context (context-attribute*,device*)><!ELEMENT context-attribute EMPTY><!ELEMENT device (channel*,attribute*,debug-attribute*)><!ELEMENT channel (scan-element?,attribute*)><!ELEMENT attribute EMPTY><!ELEMENT scan-element EMPTY><!ELEMENT debug-attribute EMPTY><!ATTLIST context name CDATA #REQUIRED description CDATA #IMPLIED><!ATTLIST context-attribute name CDATA #REQUIRED value CDATA #REQUIRED><!ATTLIST device id CDATA #REQUIRED name CDATA #IMPLIED><!ATTLIST channel id CDATA #REQUIRED type (input|output) #REQUIRED name CDATA #IMPLIED><!ATTLIST scan-element index CDATA #REQUIRED format CDATA #REQUIRED scale CDATA #IMPLIED><!ATTLIST attribute name CDATA #REQUIRED filename CDATA #IMPLIED><!ATTLIST debug-attribute name CDATA #REQUIRED>]>" +
            "<context name=\"xml\" description=\"IIO target of the test\">" +
            "<context-attribute name=\"hw_carrier\" value=\"test carrier\" />" +
            "<device id=\"iio:device0\" name=\"system_config\">" +
            "<channel id=\"voltage0\" type=\"input\"><scan-element index=\"0\" format=\"le:u12/16&gt;&gt;0\" /><attribute name=\"raw\" filename=\"in_voltage0_raw\" /></channel>" +
            "<attribute name=\"sampling_frequency\" />" +
            "<attribute name=\"reconfigure_system\" />" +
            "</device><device id=\"iio:device1\" name=\"dac\">" +
            "<channel id=\"voltage0\" type=\"output\"><scan-element index=\"0\" format=\"le:s12/16&gt;&gt;0\" /><attribute name=\"raw\" filename=\"out_voltage0_raw\" /></channel>" +
            "</device></context>";

        private const string UsbDevicesKey = @"SYSTEM\CurrentControlSet\Enum\USB";

        private readonly bool addUsbKey;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "iio-target-" + Guid.NewGuid().ToString("N"));
        private readonly List<Process> processes = new List<Process>();
        private readonly TraceLines trace = new TraceLines();
        private readonly StringWriterLines wire = new StringWriterLines();

        public IIOTargetTests()
        {
            Directory.CreateDirectory(this.folder);
            Trace.Listeners.Add(this.trace);

            // Windows always has this key; the finder looks under it for the COM ports of tinyiiod boards.
            this.addUsbKey = Registry.LocalMachine.OpenSubKey(UsbDevicesKey) == null;
            Registry.LocalMachine.CreateSubKey(UsbDevicesKey).Dispose();
        }

        [Fact]
        public void TheFinderFindsTheContext_ItsBoardAndChipComeFromThePlugins_AndTheChipReachesTheContext()
        {
            this.Serve("test carrier");
            var host = this.Find("Hardware.IIOSupport", "Support.IIO");
            var manager = host.Container.Resolve<ControllerManager>();
            var finder = host.Container.Resolve<AggregateFinder>().Finders.OfType<IIOControllerFinder>().Single();
            var controller = finder.AttachedControllers.Single();
            Assert.Equal("ip:127.0.0.1", controller.Identifier);

            // The system of the controller: the generic IIO controller board of the Hardware.IIOSupport plug-in, and
            // the context's devices, for which no board plug-in is installed.
            var components = controller.SystemInfo.Components.ToArray();
            Assert.Equal("IIOControllerBoardGeneric", components[0].Info.ComponentId);
            Assert.IsAssignableFrom<IEvalUnknownComponent>(components[1]);
            var board = (ControllerBoardBase)((BoardLoader)components[0]).Load(new AccessProvider(AccessLevel.WriteRead));
            new EvalSubsystem(new EventMediator()).AddComponent(board);
            board.Acquirer.Acquire(manager.ControllerList.Single());

            // The Support.IIO plug-in's chip for the context's system_config device, on that board.
            var chip = (SystemConfig)host.Container.Resolve<IChipFactory>().GetChip("Support.IIO.SystemConfig");
            chip.InitAccessControl(new AccessProvider(AccessLevel.WriteRead));
            chip.Parent = board;

            // Capture set-up: the context through the IIO handlers, a capture channel for the buffered channel.
            BoardHost.Run(chip, "@GetIIOInfoSequence");
            Assert.Equal("test carrier", chip.ContextAttributes["hw_carrier"]);
            Assert.Equal(new[] { "voltage0" }, chip.Channels.Select(c => c.Name));
            Assert.True(chip.Parameters.FindVirtualParameter<bool>("datacaptureavailable").Data);

            // The attribute parameters take their first value from the device: the reads reach the context,
            // which refuses them, so the wizard gets no attribute parameter.
            BoardHost.Run(chip, "@PopulateIIOInitWizardSequence");
            Assert.Contains("Failed to create Attribute Info for sampling_frequency", this.trace.Lines);
            this.AssertOnTheWire("READ iio:device0 sampling_frequency");
            Assert.Empty(chip.AttributesInfo);

            // A write as an attribute parameter makes it: it goes over the wire to the context, and libiio's
            // refusal is logged and reaches the caller as the write handler reports it.
            var attribute = chip.DeviceInfo.Attributes.Single(a => a.Name == "sampling_frequency");
            Assert.ThrowsAny<Exception>(() => chip.AttributeController.WriteAttributeValue(attribute, "48000"));
            // (the length counts the closing NUL)
            this.AssertOnTheWire("WRITE iio:device0 sampling_frequency 6");
            this.AssertOnTheWire("48000");
            Assert.Contains(this.trace.Lines, l => l.StartsWith("Failed to write value 48000 to attribute: sampling_frequency", StringComparison.Ordinal) && l.Contains("-38 (Function not implemented"));
        }

        [Fact]
        public void TheControllerOfAZedBoardContextIsTheZedBoardOfItsPlugin()
        {
            this.Serve("Xilinx Zynq ZED");
            var host = this.Find("Hardware.IIOSupport", "Board.JalbeVo");
            var finder = host.Container.Resolve<AggregateFinder>().Finders.OfType<IIOControllerFinder>().Single();

            var board = finder.AttachedControllers.Single().SystemInfo.Components.First();
            Assert.Equal("IIOControllerBoardZedBoard", board.Info.ComponentId);
            Assert.Equal("Board.JalbeVo.ADIIOZedBoard", ((BoardLoader)board).Load(new AccessProvider(AccessLevel.WriteRead)).GetType().FullName);
        }

        [Fact]
        public void TheControllerThatAnotherFinderMakesForTheSameBoardWaitsForItsLock()
        {
            this.Serve("test carrier");
            var host = this.Find("Hardware.IIOSupport");
            var c = host.Container;
            var first = c.Resolve<AggregateFinder>().Finders.OfType<IIOControllerFinder>().Single().AttachedControllers.Single();

            // A second program's finder (as another process has it) makes its own controller of the same board.
            using (var other = new IIOControllerFinder(host.Repository, c.Resolve<EthernetServerConfiguration>(), c.Resolve<SerialPortConfiguration>(), TransactionManager.TransactionBroker, new NoUsbNotifier(), new OkMessageBox(), c.Resolve<ControllerManager>()))
            {
                other.Refresh();
                Assert.True(WaitFor(() => other.AttachedControllers.Any()), string.Join("\n", this.trace.Lines));
                first.Lock();
                Assert.ThrowsAny<Exception>(() => other.AttachedControllers.Single().Lock(100));
                first.Unlock();
            }
        }

        /// <summary>
        /// The plug-ins installed; the IIO server row of the ethernet settings points at the target's host (its port
        /// left at the row's default), and the finder that the plug-in registers with AggregateFinder scans it when the
        /// plug-in is loaded.
        /// </summary>
        private BoardHost Find(params string[] pluginIds)
        {
            var host = BoardHost.Load(
                c =>
                {
                    c.Register(
                        Component.For<ControllerManager>().LifestyleSingleton(),
                        Component.For<ExtensionPoint, AggregateFinder>().LifestyleSingleton(),
                        Component.For<ITransactionBroker>().UsingFactoryMethod(() => TransactionManager.TransactionBroker),
                        Component.For<EthernetServerConfiguration>().LifestyleSingleton(),
                        Component.For<SerialPortConfiguration>().LifestyleSingleton(),
                        Component.For<IUsbAttachmentNotifier>().Instance(new NoUsbNotifier()),
                        Component.For<IMessageBoxService>().Instance(new OkMessageBox()));
                    EvaluationInstaller.InstallCapture(c);
                    var server = c.Resolve<EthernetServerConfiguration>().Settings.Items.GetSetting("Servers").Items.Single();
                    server.Items.GetSetting("HostIP").Value = "127.0.0.1";
                    server.Items.GetSetting("Protocol").Value = "1";
                },
                pluginIds);
            var manager = host.Container.Resolve<ControllerManager>();
            manager.RefreshControllerList();
            Assert.True(WaitFor(() => manager.ControllerList.Any()), string.Join("\n", this.trace.Lines));
            return host;
        }

        /// <summary>
        /// Serves the context of the carrier <paramref name="carrier"/> on 127.0.0.1:30431.
        /// </summary>
        private void Serve(string carrier)
        {
            var xml = Path.Combine(this.folder, "context.xml");
            File.WriteAllText(xml, ContextXml.Replace("test carrier", carrier));
            this.Start("iiod", $"-u xml:{xml} -p 30432", null);
            WaitForPort(30432);
            this.Start("socat", "-v TCP-LISTEN:30431,bind=127.0.0.1,reuseaddr,fork TCP:127.0.0.1:30432", this.wire);
            WaitForPort(30431);
        }

        public void Dispose()
        {
            Trace.Listeners.Remove(this.trace);
            if (this.addUsbKey)
            {
                Registry.LocalMachine.DeleteSubKeyTree(UsbDevicesKey, false);
            }

            foreach (var process in this.processes)
            {
                try
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
                catch (InvalidOperationException)
                {
                }

                process.Dispose();
            }

            Directory.Delete(this.folder, true);
        }

        private void Start(string program, string arguments, StringWriterLines errors)
        {
            var process = new Process { StartInfo = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true } };
            process.ErrorDataReceived += (s, e) => errors?.Add(e.Data);
            process.OutputDataReceived += (s, e) => { };
            process.Start();
            process.BeginErrorReadLine();
            process.BeginOutputReadLine();
            this.processes.Add(process);
        }

        /// <summary>
        /// socat shows the traffic on its error output, which the test reads as it comes.
        /// </summary>
        private void AssertOnTheWire(string text) => Assert.True(WaitFor(() => this.wire.Text.Contains(text)), text + " not sent");

        private static void WaitForPort(int port)
        {
            Assert.True(WaitFor(() =>
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return true;
                    }
                }
                catch (SocketException)
                {
                    return false;
                }
            }), "nothing listens on port " + port);
        }

        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 150 && !condition(); i++)
            {
                Thread.Sleep(100);
            }

            return condition();
        }

        /// <summary>
        /// The program's USB notifier is a WPF window; no USB device arrives here.
        /// </summary>
        private sealed class NoUsbNotifier : IUsbAttachmentNotifier
        {
            public void Register(Guid deviceClass, UsbAttachmentEvent handler)
            {
            }

            public void Deregister(Guid deviceClass, UsbAttachmentEvent handler)
            {
            }
        }

        private sealed class OkMessageBox : IMessageBoxService
        {
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.OK;
        }

        private sealed class StringWriterLines
        {
            private readonly System.Text.StringBuilder text = new System.Text.StringBuilder();

            public string Text
            {
                get
                {
                    lock (this.text)
                    {
                        return this.text.ToString();
                    }
                }
            }

            public void Add(string line)
            {
                lock (this.text)
                {
                    this.text.AppendLine(line);
                }
            }
        }

        private sealed class TraceLines : TraceListener
        {
            private readonly List<string> lines = new List<string>();

            public string[] Lines
            {
                get
                {
                    lock (this.lines)
                    {
                        return this.lines.ToArray();
                    }
                }
            }

            public override void Write(string message) => this.WriteLine(message);

            public override void WriteLine(string message)
            {
                lock (this.lines)
                {
                    this.lines.Add(message);
                }
            }
        }
    }
}
