using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.IXNEBEX.UI;
using Microsoft.Win32;
using Xunit;

namespace EvalBoards.Tests
{
    /// <summary>
    /// The test's output folder as the installed IXNEBEX folder (hardware plug-ins) and as the eval-board plug-in
    /// folder, and one unit asked of the SDP API stand-in, as the downloader finds it.
    /// </summary>
    public sealed partial class Units : IDisposable
    {
        private const string Key = @"HKEY_LOCAL_MACHINE\SOFTWARE\DortaTor\IXNEBEX\";
        private readonly object previousPath = Registry.GetValue(Key, "Path", null);
        private IHardwareInterface plugin;
        private IControllerDevice device;

        public Units()
        {
            Registry.SetValue(Key, "Path", AppDomain.CurrentDomain.BaseDirectory);
            PluginFinderBase.AddPluginRepositories(new[] { AppDomain.CurrentDomain.BaseDirectory });
        }

        /// <summary>Registers a unit of the hardware plug-in NAME on the stand-in's unit KIND.</summary>
        public IControllerDevice Register(string name, string unit)
        {
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", unit);
            plugin = new HardwarePluginFinder().FindPluginsFiltered(name).Single();
            device = plugin.RegisterDevice(DeviceController.ListControllerBoards().Single());
            return device;
        }

        /// <summary>
        /// Loads an FPGA image into the unit whose identity registers name a JESD204 module on FMC 1 (ADS7-V2, built
        /// 04/29/16), as the unit's panel does once the image file is chosen; its converter interface is then the JESD204 core.
        /// </summary>
        public static void LoadJesd204Image(IControllerDevice device)
        {
            device.WriteRegister(0xFF, 0x02);
            device.WriteRegister(0x300, 0x01);
            device.WriteRegister(0xFC, 0x04);
            device.WriteRegister(0xFD, 0x29);
            device.WriteRegister(0xFE, 0x16);
            string image = System.IO.Path.GetTempFileName();
            try
            {
                Assert.True(device.LoadFpgaImage(image));
            }
            finally
            {
                System.IO.File.Delete(image);
            }
        }

        /// <summary>The unit's panel in a shown window, its board list refreshed as on a connect event.</summary>
        public static IndividualUnitControl ShowPanel(IControllerDevice device, Form window)
        {
            IndividualUnitControl panel = device.UnitControl();
            window.Controls.Add(panel);
            window.Show();
            panel.RefreshEvalBoards(new string[0]);
            Application.DoEvents();
            return panel;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>Pumps the window messages until the condition holds (download threads report through Invoke).</summary>
        public static void WaitFor(Func<bool> condition)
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
            if (device != null)
                plugin.UnregisterDevice(device);
            Environment.SetEnvironmentVariable("SDPAPI1_STANDIN_UNIT", null);
            if (previousPath != null)
                Registry.SetValue(Key, "Path", previousPath);
        }
    }

    /// <summary>
    /// A pattern generator with an idle pattern, made by the test where no hardware plug-in of one has landed:
    /// it keeps its register writes and idle pattern.
    /// </summary>
    public class PatternGenerator : IDPGControllerDevice, IHardwareIdlePattern
    {
        public readonly List<KeyValuePair<uint, uint>> Writes = new List<KeyValuePair<uint, uint>>();
        public string FriendlyName { get; set; } = "IXNEBEX3";
        public int DeviceIndex { get; set; }
        public bool IsFpgaImageLoaded { get { return true; } }
        public IHardwareFirmware Firmware { get { return null; } }
        public Dictionary<string, EvalBoardInfo> EvalBoardInfos { get; } = new Dictionary<string, EvalBoardInfo>();
        public bool ResetPending { get { return false; } }
        public IConverterInterface ConverterInterface { get; set; }
        public bool LoadFpgaImage(string fpgaImageFilePath) { return true; }
        public uint ReadRegister(uint address) { return 0; }
        public void WriteRegister(uint address, uint value) { Writes.Add(new KeyValuePair<uint, uint>(address, value)); }
        public IndividualUnitControl UnitControl() { return null; }
        public void Dispose() { }
        public event SynchronizationModeEventHandler SynchronizationModeChanged;
        public SynchronizationMode SynchronizationMode { get { return SynchronizationMode.Single; } }
        public IHardwareIdlePattern IdlePattern { get { return this; } }
        public bool Enabled { get; set; }
        public uint[] Pattern { get; set; } = new uint[8];
        public void SetPatternInt1D(int[] pattern) { Pattern = pattern.Select(p => (uint)p).ToArray(); }
        public void SetPatternInt2D(int[,] pattern) { throw new NotSupportedException(); }
    }
}
