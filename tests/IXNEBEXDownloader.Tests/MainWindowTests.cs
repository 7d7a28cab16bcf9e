using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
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

        private readonly Form1 form = new Form1();

        public MainWindowTests()
        {
            Form1.ConnectedControllers.Clear();
        }

        public void Dispose()
        {
            form.Close();
            form.Dispose();
            Form1.ConnectedControllers.Clear();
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
            const string Key = @"HKEY_LOCAL_MACHINE\SOFTWARE\DortaTor\IXNEBEX\";
            object previousPath = Registry.GetValue(Key, "Path", null);
            Registry.SetValue(Key, "Path", AppDomain.CurrentDomain.BaseDirectory);
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", "ADS9V2");
            try
            {
                form.Show();
                DateTime end = DateTime.Now.AddSeconds(10);
                while (Form1.ConnectedControllers.Count == 0 && DateTime.Now < end)
                    Application.DoEvents();

                ConnectedController unit = Assert.Single(Form1.ConnectedControllers);
                Assert.Equal("ADS9-V2", unit.Device.FriendlyName);
                Assert.IsType<DortaTor.IXNEBEX.Hardware.ADS9.IndividualUnitPlugin>(unit.Control);
                Assert.Same(form, unit.Control.TopLevelControl);
                Assert.Equal("1 hardware plug-in(s) ADS9 Series Interface; 1 unit(s) connected", form.Controls.OfType<StatusStrip>().Single().Items[0].Text);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", null);
                if (previousPath != null)
                    Registry.SetValue(Key, "Path", previousPath);
                else
                    using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DortaTor\IXNEBEX", true))
                        key?.DeleteValue("Path", false);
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
                DateTime end = DateTime.Now.AddSeconds(5);
                while (!dialog.ControlBox && DateTime.Now < end)
                    Application.DoEvents();

                Assert.True(dialog.ControlBox);
                Assert.False(dialog.IsDisposed);
                Assert.Equal("Error occurred while updating firmware. Try resetting device.", dialog.Controls["label1"].Text);
            }
        }
    }
}
