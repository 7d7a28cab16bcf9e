/*
 * Exercises the IIO support layer against the machine's registry and trace output. The helper
 * launcher reads an executable path from an installer registry key. The context scanner and
 * collection share a created context by its URI until it is disposed. The controller finder scans
 * USB, network and serial settings, reports failures through Trace and registers device classes
 * with the USB notifier. Each test writes the HKLM keys it needs and removes them in finally, so
 * running it needs the right to write there.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DortaTor.Csa;
using DortaTor.Csa.Hardware.Settings;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using Microsoft.Win32;
using Xunit;
using DortaTor.Csa.Tests;

namespace Hardware.IIOSupport.Tests
{
    public class IIOSupportTests
    {
        /// <summary>
        /// The launcher reads the "FullPath" value of this key under HKLM.
        /// </summary>
        private const string WrapperKey = @"Software\Example Labs\LibIIO WCF Wrapper";
        private const string WrapperName = "DortaTor.Csa.IIOWCFServerHelper";

        /// <summary>
        /// Windows always has this key; the finder looks under it for the COM ports of tinyiiod boards.
        /// </summary>
        private const string UsbDevicesKey = @"SYSTEM\CurrentControlSet\Enum\USB";

        /// <summary>
        /// The helper executable and iio-context.xml are expected in the test's output folder.
        /// </summary>
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        // Under Mono a managed program's process name is "mono-sgen", so the helper's "already running"
        // check by name never matches here, and the helper itself stops at once on Linux (it needs the
        // Windows libiio.dll); its net.pipe services are tested directly in its own tests.
        [Fact]
        public void ProcessWrapperHelper_StartsTheWcfHelperFromTheInstallersRegistryPath()
        {
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(WrapperKey))
                {
                    // FullPath names an executable that exists in the test folder, so the launch
                    // succeeds.
                    key.SetValue("FullPath", Path.Combine(Dir, WrapperName + ".exe"));
                }

                Assert.True(ProcessWrapperHelper.TrySetUpProcessWrapper());

                using (var key = Registry.LocalMachine.CreateSubKey(WrapperKey))
                {
                    // The key still exists, but the path lies under a "missing" subfolder, so the
                    // launch must fail.
                    key.SetValue("FullPath", Path.Combine(Dir, "missing", WrapperName + ".exe"));
                }

                Assert.False(ProcessWrapperHelper.TrySetUpProcessWrapper());
            }
            finally
            {
                // The false argument means no exception is thrown if the key is already gone.
                // Deleting it here leaves no entry for the final assertion.
                Registry.LocalMachine.DeleteSubKeyTree(WrapperKey, false);
            }

            // Without the installer's registry entry the helper cannot be found.
            Assert.False(ProcessWrapperHelper.TrySetUpProcessWrapper());
        }

        [Fact]
        public void ContextScanner_ListsTheDevicesOfAnXmlContext_AndTheCollectionHandsItOutUntilDisposed()
        {
            // The "xml:" prefix makes the scanner read the context from a file instead of a
            // server.
            var uri = "xml:" + Path.Combine(Dir, "iio-context.xml");

            var context = IIOContextScanner.CreateContext(uri);
            try
            {
                Assert.Equal("xml", context.Name);
                Assert.Equal("test carrier", context.Attributes["hw_carrier"]);
                var device = Assert.Single(context.Devices);
                Assert.Equal(("iio:device0", "ad7291"), (device.ID, device.Name));
                Assert.Equal("voltage0", Assert.Single(device.Channels).ID);
                // While the context is alive, the collection hands out the very same instance for
                // its URI.
                Assert.True(IIOContextCollection.TryAcquireContext(uri, out var found));
                Assert.Same(context, found);
            }
            finally
            {
                context.Dispose();
            }

            // After Dispose the URI no longer resolves, so disposing takes the context out of the
            // collection.
            Assert.False(IIOContextCollection.TryAcquireContext(uri, out _));
            var e = Assert.Throws<IIOContextException>(() => IIOContextScanner.CreateContext("xml:" + Path.Combine(Dir, "missing.xml")));
            // ControllerId carries the URI, so the name of the file that failed appears in the
            // error.
            Assert.Contains("missing.xml", e.ControllerId);
        }

        [Fact]
        public void Finder_ScansUsbNetworkAndSettings_AndReportsWhatItFindsHere()
        {
            var trace = new TraceLines();
            var broker = new TransactionBroker(new NoFactory(), null, new TransactionPropertyParser());
            new TransactionManager(broker, new NoPolling());
            var ethernet = new EthernetServerConfiguration(Enumerable.Empty<IPlatformValidatorProvider>());
            // The default server row, pointed at an IIO server on this machine (no iiod runs here).
            var server = ethernet.Settings.Items.GetSetting("Servers").Items.Single();
            server.Items.GetSetting("HostIP").Value = "127.0.0.1";
            server.Items.GetSetting("Protocol").Value = "1";
            var notifier = new RecordingUsbNotifier();
            // Records whether the USB key already existed, so finally removes only a key this test
            // created.
            bool addUsbKey = Registry.LocalMachine.OpenSubKey(UsbDevicesKey) == null;
            // CreateSubKey opens the key when it is present, so this line changes nothing on
            // Windows and creates the key elsewhere; the returned handle is disposed at once.
            Registry.LocalMachine.CreateSubKey(UsbDevicesKey).Dispose();
            // The listener is added before the finder is made, so its trace lines from the start
            // are kept.
            Trace.Listeners.Add(trace);

            try
            {
                using (var finder = new IIOControllerFinder(new EmptyRepository(), ethernet, new SerialPortConfiguration(), broker, notifier))
                {
                    finder.Refresh();

                    // The failure is traced asynchronously, so WaitFor polls. On timeout, all the
                    // collected lines become the assertion message. Ordinal comparison keeps
                    // culture out of the prefix match.
                    Assert.True(WaitFor(() => trace.Lines.Any(l => l.StartsWith("Failed to create IIO Controller: ip:127.0.0.1", StringComparison.Ordinal))), string.Join("\n", trace.Lines));
                    Assert.Empty(finder.AttachedControllers);
                    Assert.Empty(finder.ControllerList);
                    // Assert.Equal compares in order, so the finder must register exactly these
                    // two classes and in this sequence.
                    Assert.Equal(new[] { new Guid("{a5dcbf10-6530-11d2-901f-00c04fb951ed}"), new Guid("{004f0043-004d-0035-0000-0000ae1b439d}") }, notifier.Registered);
                }
            }
            finally
            {
                Trace.Listeners.Remove(trace);
                if (addUsbKey)
                {
                    Registry.LocalMachine.DeleteSubKeyTree(UsbDevicesKey, false);
                }
            }
        }

        [Fact]
        public void Finder_StopsListeningForUsbDevicesWhenDisposed()
        {
            var broker = new TransactionBroker(new NoFactory(), null, new TransactionPropertyParser());
            new TransactionManager(broker, new NoPolling());
            var ethernet = new EthernetServerConfiguration(Enumerable.Empty<IPlatformValidatorProvider>());
            ethernet.Settings.Items.GetSetting("Servers").Items.Single().Items.GetSetting("HostIP").Value = "127.0.0.1";
            var notifier = new RecordingUsbNotifier();
            var finder = new IIOControllerFinder(new EmptyRepository(), ethernet, new SerialPortConfiguration(), broker, notifier);
            finder.Refresh();
            // After Refresh the finder has registered at least one USB device class.
            Assert.NotEmpty(notifier.Registered);

            // The notifier's Remove drops one entry per call, so Dispose must deregister each
            // registration to leave the list empty.
            finder.Dispose();

            Assert.Empty(notifier.Registered);
        }

        /// <summary>
        /// Polls up to 100 times, 100 ms apart (about 10 seconds), then checks once more so the
        /// result reflects the final state. It returns false instead of throwing on timeout.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }

            return condition();
        }
    }
}
