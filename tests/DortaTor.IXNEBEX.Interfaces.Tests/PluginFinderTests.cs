/*
 * Compiles small hardware and eval-board assemblies into a fresh temp folder, points the IXNEBEX
 * Path registry value at it and runs the two finders over it. HardwarePluginFinder is expected to
 * create only the IXNEBEX class of an assembly that has one. EvalBoardPluginFinder is expected to
 * create only the board types that implement IEvalBoardInterface and take the device, passing them
 * a RealProxy that stands in for a pattern generator. The constructor sets the registry value for
 * each test; Dispose puts back the old value, or deletes it if there was none, then removes the
 * folder.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;

namespace DortaTor.IXNEBEX.Interfaces.Tests
{
    /// <summary>
    /// Builds hardware and evaluation board plug-ins into a fresh folder, points the IXNEBEX
    /// installation key at it, as the installer does, and lets the finders load them.
    /// </summary>
    public class PluginFinderTests : IDisposable
    {
        private const string Key = @"HKEY_LOCAL_MACHINE\SOFTWARE\DortaTor\IXNEBEX\";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ixnebex-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read during field initialization, before the constructor overwrites the value, so
        /// Dispose can restore it.
        /// </summary>
        private readonly object previousPath = Registry.GetValue(Key, "Path", null);

        /// <summary>
        /// The hardware plug-in does nothing; only its class name IXNEBEX, its namespace and its
        /// FriendlyName are checked.
        /// </summary>
        private const string Hardware = @"
            using DortaTor.IXNEBEX.Interfaces;
            namespace DortaTor.IXNEBEX.Hardware.Loop {
                public class IXNEBEX : IHardwareInterface {
                    public string FriendlyName { get { return ""Loop""; } }
                    public IControllerDevice[] AttachedDevices { get { return new IControllerDevice[0]; } }
                    public IControllerDevice[] AttachedDevicesFromPaths(string[] paths) { return new IControllerDevice[0]; }
                    public IControllerDevice[] GetRegisteredDevices() { return new IControllerDevice[0]; }
                    public IControllerDevice RegisterDevice(string path) { return null; }
                    public IControllerDevice UnregisterDevice(string path) { return null; }
                    public IControllerDevice UnregisterDevice(IControllerDevice device) { return null; }
                    public bool IsSupportedDevice(string path) { return false; }
                }
            }";

        /// <summary>
        /// LoopBoard takes the device and builds its name from it. NeedsNoDevice has only a
        /// parameterless constructor, and NotABoard does not implement the interface, so the test
        /// expects neither of the two to be created.
        /// </summary>
        private const string Boards = @"
            using DortaTor.IXNEBEX.Interfaces;
            using DortaTor.IXNEBEX.UI;
            namespace DortaTor.IXNEBEX.EvalBoard.Loop {
                public class LoopBoard : IEvalBoardInterface {
                    public LoopBoard(IHardwareDevice device) { Device = device; FriendlyName = ""Loop on "" + device.FriendlyName; }
                    public IHardwareDevice Device { get; private set; }
                    public string FriendlyName { get; private set; }
                    public string[] CompatiblePatternGenerators { get { return new[] { ""ADS7-V2"" }; } }
                    public EvalBoardRef UnconnectedEvalBoard { get { return null; } }
                    public EvalBoardRef[] GetAttachedEvalBoards(string[] paths) { return new EvalBoardRef[0]; }
                    public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef board, IndividualUnitControl parent) { return null; }
                }
                public class NeedsNoDevice : LoopBoard {
                    public NeedsNoDevice() : base(null) { }
                }
                public class NotABoard {
                    public NotABoard(IHardwareDevice device) { }
                }
            }";

        /// <summary>A pattern generator that only tells its name, as a connected device would.</summary>
        private class Device : RealProxy
        {
            /// <summary>
            /// The proxy presents itself as IHardwareDevice, so its transparent proxy can be cast
            /// to that interface.
            /// </summary>
            public Device() : base(typeof(IHardwareDevice)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // The FriendlyName getter answers "ADS7-V2", the generator LoopBoard lists as
                // compatible; every other call returns null.
                return new ReturnMessage(call.MethodName == "get_FriendlyName" ? "ADS7-V2" : null, null, 0, call.LogicalCallContext, call);
            }
        }

        public PluginFinderTests()
        {
            Directory.CreateDirectory(folder);
            // Writing under HKEY_LOCAL_MACHINE needs the rights to do so, or the test fails here.
            Registry.SetValue(Key, "Path", folder);
        }

        public void Dispose()
        {
            if (previousPath != null)
                Registry.SetValue(Key, "Path", previousPath);
            else
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DortaTor\IXNEBEX", true))
                    key?.DeleteValue("Path", false);
            // A folder that cannot be deleted is left behind, so cleanup never fails a test.
            try { Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        private void Compile(string fileName, string source)
        {
            // Distinct drops duplicate assembly paths when two of these types live in the same
            // assembly.
            var references = new[] { typeof(IHardwareDevice), typeof(DortaTor.Vector.Common.IDataVector), typeof(DortaTor.IXNEBEX.HardwareControl.EvalBoardInfo), typeof(System.Windows.Forms.UserControl) }
                .Select(t => t.Assembly.Location).Distinct().Concat(new[] { "System.dll" }).ToArray();
            var parameters = new CompilerParameters(references, Path.Combine(folder, fileName));
            using (var compiler = new CSharpCodeProvider())
            {
                var results = compiler.CompileAssemblyFromSource(parameters, source);
                // The compiler errors become the failure message, so a broken snippet shows why.
                Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            }
        }

        [Fact]
        public void HardwarePluginFinderCreatesTheIxnebexClassOfEachHardwareAssembly()
        {
            Compile("DortaTor.IXNEBEX.Hardware.Loop.dll", Hardware);
            // This assembly has no IXNEBEX class, so Single passes only if the finder skips it.
            Compile("DortaTor.IXNEBEX.Hardware.Empty.dll", "namespace DortaTor.IXNEBEX.Hardware.Empty { public class Other { } }");

            var plugin = Assert.Single(new HardwarePluginFinder().FindPlugins());

            Assert.Equal("DortaTor.IXNEBEX.Hardware.Loop.IXNEBEX", plugin.GetType().FullName);
            Assert.Equal("Loop", plugin.FriendlyName);
        }

        [Fact]
        public void EvalBoardPluginFinderCreatesEachBoardTypeWithTheDevice()
        {
            Compile("DortaTor.IXNEBEX.EvalBoard.Loop.dll", Boards);
            // Calls on the transparent proxy are routed to Device.Invoke.
            var device = (IHardwareDevice)new Device().GetTransparentProxy();

            var board = Assert.Single(new EvalBoardPluginFinder().FindPlugins(device));

            Assert.Equal("DortaTor.IXNEBEX.EvalBoard.Loop.LoopBoard", board.GetType().FullName);
            // The name "Loop on ADS7-V2" can only come from the device's FriendlyName, which shows
            // the proxy reached the constructor.
            Assert.Equal("Loop on ADS7-V2", board.FriendlyName);
            // The same assembly gives no boards under the filter "Other".
            Assert.Empty(new EvalBoardPluginFinder().FindPluginsFiltered(device, "Other"));
        }
    }
}
