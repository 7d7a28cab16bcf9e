using System;
using System.Linq;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using Microsoft.Win32;
using Xunit;

// The tests share the stand-in's unit setting and the plug-in's registered units.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DortaTor.IXNEBEX.Hardware.ADS72.Tests
{
    /// <summary>
    /// The test's output folder, which holds the plug-in, as the installed IXNEBEX folder (the key the
    /// installer sets), and one unit asked of the SDP API stand-in, as the downloader finds it.
    /// </summary>
    public sealed class PluginFolder : IDisposable
    {
        private const string Key = @"HKEY_LOCAL_MACHINE\SOFTWARE\DortaTor\IXNEBEX\";
        private const string UnitSetting = "SDPAPI1_STANDIN_UNIT";
        private readonly object previousPath = Registry.GetValue(Key, "Path", null);

        public PluginFolder()
        {
            Registry.SetValue(Key, "Path", AppDomain.CurrentDomain.BaseDirectory);
        }

        public IHardwareInterface FindPlugin(string name)
        {
            return new HardwarePluginFinder().FindPluginsFiltered(name).Single();
        }

        /// <summary>Asks the stand-in for one unit and returns its path as the downloader lists it.</summary>
        public string AttachUnit(string unit)
        {
            Environment.SetEnvironmentVariable(UnitSetting, unit);
            return unit == null ? null : DeviceController.ListControllerBoards().Single();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(UnitSetting, null);
            if (previousPath != null)
                Registry.SetValue(Key, "Path", previousPath);
            else
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DortaTor\IXNEBEX", true))
                    key?.DeleteValue("Path", false);
        }
    }
}
