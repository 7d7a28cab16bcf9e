using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;

namespace DortaTor.IXNEBEX.Hardware.SDPH1.Tests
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

        /// <summary>
        /// Builds an eval-board plug-in from SOURCE as DortaTor.IXNEBEX.EvalBoard.NAME.dll in a folder of its own,
        /// which becomes a plug-in folder, as the downloader's /alienAssemblyFolder folders are; returns that folder.
        /// </summary>
        public static string AddBoardPlugin(string name, string source)
        {
            string boards = Path.Combine(Path.GetTempPath(), "ixnebex-boards-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(boards);
            var references = new[] { typeof(IHardwareDevice), typeof(DortaTor.Vector.Common.IDataVector), typeof(EvalBoardInfo), typeof(System.Windows.Forms.UserControl) }
                .Select(t => t.Assembly.Location).Distinct().Concat(new[] { "System.dll", "System.Core.dll" }).ToArray();
            using (var compiler = new CSharpCodeProvider())
            {
                var results = compiler.CompileAssemblyFromSource(new CompilerParameters(references, Path.Combine(boards, "DortaTor.IXNEBEX.EvalBoard." + name + ".dll")), source);
                Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            }
            PluginFinderBase.AddPluginRepositories(new[] { boards });
            return boards;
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
