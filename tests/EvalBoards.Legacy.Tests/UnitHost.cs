using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.IXNEBEX.UI;
using Microsoft.Win32;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>
    /// The test's output folder as the installed IXNEBEX folder and as the downloader's plug-in folder,
    /// and one unit asked of the SDP API stand-in, registered with its hardware plug-in, whose panel
    /// lists the eval boards that the plug-ins find for it.
    /// </summary>
    public sealed class UnitHost : IDisposable
    {
        private const string Key = @"HKEY_LOCAL_MACHINE\SOFTWARE\DortaTor\IXNEBEX\";
        private const string UnitSetting = "SDPAPI1_STANDIN_UNIT";
        private readonly object previousPath = Registry.GetValue(Key, "Path", null);
        private readonly IHardwareInterface plugin;
        private readonly Form form = new Form();

        public UnitHost(string hardware, string unit)
        {
            // The program's UI thread: the panel's FPGA image load ends (and initializes the board) on this thread's
            // message loop, not on a thread of the test runner.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Registry.SetValue(Key, "Path", AppDomain.CurrentDomain.BaseDirectory);
            PluginFinderBase.AddPluginRepositories(new[] { AppDomain.CurrentDomain.BaseDirectory });
            Environment.SetEnvironmentVariable(UnitSetting, unit);
            plugin = new HardwarePluginFinder().FindPluginsFiltered(hardware).Single();
            UnitPath = DeviceController.ListControllerBoards().Single();
            Device = plugin.RegisterDevice(UnitPath);
            Panel = Device.UnitControl();
            form.Controls.Add(Panel);
            form.Show();
        }

        public string UnitPath { get; }

        public IControllerDevice Device { get; }

        public IndividualUnitControl Panel { get; }

        /// <summary>The eval boards that the unit's panel lists after looking at these paths.</summary>
        public EvalBoardComboBoxItem[] ListBoards(params string[] devicePaths)
        {
            Panel.RefreshEvalBoards(devicePaths);
            return ((ComboBox)Panel.Controls.Find("comboBox_evalBoard", true).Single()).Items.Cast<EvalBoardComboBoxItem>().ToArray();
        }

        /// <summary>The board control that the panel shows once the user picks this board in its list.</summary>
        public T Show<T>(EvalBoardComboBoxItem item) where T : EvalBoardDeviceUserControl
        {
            var list = (ComboBox)Panel.Controls.Find("comboBox_evalBoard", true).Single();
            list.SelectedItem = item;
            Panel.GetType().GetMethod("comboBox_evalBoard_SelectionChangeCommitted", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(Panel, new object[] { list, EventArgs.Empty });
            return Board<T>();
        }

        /// <summary>The board control that the panel shows for its selected board, once the panel's FPGA image load has ended.</summary>
        public T Board<T>() where T : EvalBoardDeviceUserControl
        {
            var loading = Panel.Controls.Find("fpgaLoadProgressBar", true).Single();
            Until(() => !loading.Visible);
            return AllControls(Panel).OfType<T>().Single();
        }

        private static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (var d in AllControls(c))
                    yield return d;
            }
        }

        /// <summary>
        /// Chooses a ramp of the given length (from -length/2 up) in the panel's vector box and
        /// presses its download button, then waits until the panel takes the download as done.
        /// </summary>
        public static void Download(EvalBoardDeviceUserControl board, string box, int length, string button = "button_download")
        {
            var vector = new DortaTor.Vector.Common.DataGenerated { DisplayName = "ramp" };
            vector.DataNeeded += () => Enumerable.Range(0, length).Select(i => (double)(i - length / 2)).ToArray();
            vector.SetCount(length);
            board.Enabled = true;
            board.DataFilesI = new DortaTor.Vector.Common.IDataVector[] { vector };
            board.DataFilesQ = new DortaTor.Vector.Common.IDataVector[0];
            var choice = board.Controls.Find(box, true).Single();
            if (choice is VectorSelectionBox selectionBox)
                selectionBox.SelectedVector = vector;
            else
                ((ComboBox)choice).SelectedItem = vector;
            var download = (Button)board.Controls.Find(button, true).Single();
            download.Enabled = true;
            download.PerformClick();
            Until(() => download.Enabled);
        }

        /// <summary>Runs the UI's messages until the condition holds, as the program's message loop would.</summary>
        public static void Until(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        public void Dispose()
        {
            form.Dispose();
            plugin.UnregisterDevice(Device);
            Environment.SetEnvironmentVariable(UnitSetting, null);
            if (previousPath != null)
                Registry.SetValue(Key, "Path", previousPath);
            else
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DortaTor\IXNEBEX", true))
                    key?.DeleteValue("Path", false);
        }
    }
}
