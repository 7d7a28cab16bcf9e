using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;
using DortaTor.Vector.Common.DataVectorExtension;
using Microsoft.Win32;
using Xunit;

namespace IXNEBEXDownloader.Tests
{
    /// <summary>
    /// Form1 as the connection jobs use it: called from the processor's thread, it shows, refreshes
    /// and removes a unit's panel on its own thread and keeps ConnectedControllers for the service.
    /// </summary>
    [Collection("ConnectedControllers")]
    public class MainWindowTests : IDisposable
    {
        private class UnitControl : IndividualUnitControl
        {
            public string[] RefreshedWith;

            public override void RefreshEvalBoards(string[] connectedDevicePaths)
            {
                RefreshedWith = connectedDevicePaths;
            }
        }

        private const string Key = @"HKEY_LOCAL_MACHINE\SOFTWARE\DortaTor\IXNEBEX\";
        private readonly object previousPath = Registry.GetValue(Key, "Path", null);
        private readonly Form1 form;

        public MainWindowTests()
        {
            Form1.ConnectedControllers.Clear();
            // the test's folder as the program's /alienAssemblyFolder, given before the window (and its
            // vector loader) is made: the board and vector file plug-ins are found there
            PluginFinderBase.AddPluginRepositories(new[] { AppDomain.CurrentDomain.BaseDirectory });
            form = new Form1();
        }

        public void Dispose()
        {
            form.Close();
            form.Dispose();
            Form1.ConnectedControllers.Clear();
            // a unit stays open until its plug-in lets it go, and the stand-in lists no open unit
            foreach (IHardwareInterface hardware in form.GetHardwareInterfaces())
                foreach (IControllerDevice device in hardware.GetRegisteredDevices())
                    hardware.UnregisterDevice(device);
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", null);
            if (previousPath != null)
                Registry.SetValue(Key, "Path", previousPath);
            else
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DortaTor\IXNEBEX", true))
                    key?.DeleteValue("Path", false);
        }

        /// <summary>
        /// Shows the window with the test's folder as the installed IXNEBEX folder and one unit of
        /// the SDP API stand-in on USB (ADS9-V2 unless named); waits until the condition holds.
        /// </summary>
        private ConnectedController ShowAds9Unit(Func<bool> shown, string unit = "ADS9V2")
        {
            Registry.SetValue(Key, "Path", AppDomain.CurrentDomain.BaseDirectory);
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", unit);
            form.Show();
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!shown() && DateTime.Now < end)
                Application.DoEvents();
            return Assert.Single(Form1.ConnectedControllers);
        }

        private static void FromWorker(Action call)
        {
            Task task = Task.Run(call);
            while (!task.IsCompleted)
                Application.DoEvents();
            task.Wait();
        }

        [Fact]
        public void UnitPanelsComeAndGoFromTheProcessorThread()
        {
            UnitControl control = new UnitControl();
            IControllerDevice device = Fake.Of<IControllerDevice>((name, args) => name == "UnitControl" ? control : null);
            form.Show();

            FromWorker(() => form.ShowDevicePanel(device));

            Assert.Same(device, Assert.Single(Form1.ConnectedControllers).Device);
            Assert.Same(form, control.TopLevelControl);
            Assert.True(control.Visible);
            Assert.Equal(control.Parent.ClientSize.Width - control.Parent.Margin.Horizontal, control.Width);

            FromWorker(() => form.RefreshEvalBoards(device, "LOOP#1"));
            Assert.Empty(control.RefreshedWith);

            FromWorker(() => form.RemoveDevicePanel(device));

            Assert.Empty(Form1.ConnectedControllers);
            Assert.True(control.IsDisposed);
        }

        [Fact]
        public void TheUnitOnUsbIsShownInThePanelOfItsHardwarePlugin()
        {
            ConnectedController unit = ShowAds9Unit(() => Form1.ConnectedControllers.Count > 0);

            Assert.Equal("ADS9-V2", unit.Device.FriendlyName);
            Assert.IsType<DortaTor.IXNEBEX.Hardware.ADS9.IndividualUnitPlugin>(unit.Control);
            Assert.Same(form, unit.Control.TopLevelControl);
            string status = form.Controls.OfType<StatusStrip>().Single().Items[0].Text;
            Assert.StartsWith("2 hardware plug-in(s) ", status);
            Assert.Contains("ADS9 Series Interface", status);
            Assert.EndsWith("; 1 unit(s) connected", status);
        }

        /// <summary>
        /// The remote service, over net.tcp as other programs call it, on the ADS7-V2 unit that the
        /// window connected: registers and the JESD204 core of its FPGA image reach the unit, and
        /// before the image is loaded (no JESD204 core) the JESD204 calls answer as with no unit.
        /// </summary>
        [Fact]
        public void TheRemoteServiceReachesTheConnectedUnit()
        {
            ConnectedController unit = ShowAds9Unit(() => Form1.ConnectedControllers.Count > 0, "ADS7V2 1.5.1440.52 2017-07-01");
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string address = "net.tcp://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/IXNEBEX";
            probe.Stop();
            ServiceHost host = Program.OpenServiceHost(address);
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            try
            {
                // The host serves its calls on the window's thread, as in the program: the client
                // calls from a worker while this thread pumps the window messages.
                using (var dpg = new ChannelFactory<IDPGService>(binding, address + "/DPG"))
                using (var jesd204 = new ChannelFactory<IJesd204CoreService>(binding, address + "/Jesd204Core"))
                {
                    IDPGService service = dpg.CreateChannel();
                    IJesd204CoreService core = jesd204.CreateChannel();
                    FromWorker(() => Assert.Equal("ADS7-V2 FPGA: not loaded", service.GetStatus()));
                    FromWorker(() => core.WriteRegister(0x1F0, 0x5A));
                    Assert.Equal(0x5Au, unit.Device.ReadRegister(0x1F0));
                    FromWorker(() => Assert.Equal(0, core.GetL(Jesd204XcvrType.Tx)));

                    Assert.True(unit.Device.LoadFpgaImage(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FpgaImages", "ADS7V2_JESD.bin")));
                    FromWorker(() => Assert.Equal(0x96u, core.ReadRegister(0x316)));
                    IJESD204Core jesd204Core = (IJESD204Core)unit.Device.ConverterInterface;
                    FromWorker(() => Assert.Equal(jesd204Core.Tx.M, core.GetM(Jesd204XcvrType.Tx)));
                    ushort[][] sent = Enumerable.Range(0, jesd204Core.Tx.M).Select(i => Enumerable.Range(i, 64).Select(x => (ushort)(x * 3)).ToArray()).ToArray();
                    FromWorker(() => core.DownloadData(sent));
                    // the unit's pattern memory (DDR 1, from address 0), where the JESD204 transmitter puts
                    // the converter's samples as big-endian words
                    var device = (DortaTor.IXNEBEX.Hardware.ADS72.Ads7SeriesDevice)unit.Device;
                    var memory = (DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7.Ads7FpgaMemIoBlackfin)device.Ads7SeriesIoFactory.CreateMemIo(device.RegIo, 0);
                    byte[] bytes = memory.ReadMemory(0, 128);
                    ushort[] read = Enumerable.Range(0, 64).Select(i => (ushort)(bytes[2 * i] << 8 | bytes[2 * i + 1])).ToArray();
                    Assert.Equal(sent[0], read);
                }
            }
            finally
            {
                host.Abort();
            }
        }

        [Fact]
        public void AVectorFileAddedInTheLoaderReachesTheUnitPanelAndItsBoardPanel()
        {
            string file = Path.Combine(Path.GetTempPath(), "ixnebex-vector-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(file, new[] { "0", "100", "-100" });
            try
            {
                ConnectedController unit = ShowAds9Unit(() => Form1.ConnectedControllers.Count > 0
                    && Form1.ConnectedControllers[0].Control.Controls.Find("AD9986UserControl", true).Any());
                var board = (EvalBoardDeviceUserControl)unit.Control.Controls.Find("AD9986UserControl", true).Single();
                DataFileLoader loader = form.Controls.OfType<DataFileLoader>().Single();

                // The handler behind drag and drop and the open-file button.
                typeof(DataFileLoader).GetMethod("LoadVectorFileControls", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(loader, new object[] { new[] { file } });

                IDataVector vector = Assert.Single(loader.LoadedFiles);
                Assert.Same(vector, unit.Control.DataFilesI.Single());
                Assert.Same(vector, unit.Control.DataFilesQ.Single());
                Assert.Same(vector, ((DataVectorX)board.DataFilesI.Single()).DataVectors.Single());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void FailedFirmwareUpdateKeepsItsDialogOpenWithTheError()
        {
            IFirmwareUpdater updater = Fake.Of<IFirmwareUpdater>((name, args) =>
                name == "get_FirmwareFileName" ? "missing.ldr" : name == "UpdateFirmware" ? (object)1 : null);

            using (FirmwareUpdateForm dialog = new FirmwareUpdateForm(updater))
            {
                dialog.Show();
                DateTime end = DateTime.Now.AddSeconds(20);
                while (!dialog.ControlBox && DateTime.Now < end)
                    Application.DoEvents();

                Assert.True(dialog.ControlBox);
                Assert.False(dialog.IsDisposed);
                Assert.Equal("Error occurred while updating firmware. Try resetting device.", dialog.Controls["label1"].Text);
            }
        }
    }
}
