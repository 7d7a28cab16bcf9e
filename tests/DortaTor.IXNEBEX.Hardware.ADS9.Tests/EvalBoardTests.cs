/*
 * Checks that the ADS9-V2 unit's panel lists a configurable loop board from a board plug-in.
 * Configuring the board's FPGA image from the panel must either hand the board the device's
 * register IO or, when the image file is missing, show an error box and leave the panel usable.
 * ConfigureFpga is shared by both tests: it shows the panel, checks the listing, clicks the
 * configure button and pumps window messages until the test's predicate holds or 20 seconds pass.
 * Each test sets the outcome by writing or deleting loop.bit and a register value.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Hardware.SDPH1.Tests;
using DortaTor.IXNEBEX.Interfaces;
using Xunit;

namespace DortaTor.IXNEBEX.Hardware.ADS9.Tests
{
    /// <summary>
    /// The unit's panel lists the configurable eval boards that the plug-ins in the registered plug-in folders
    /// find on its FMC connector; the board's FPGA image, configured from the panel, gives the board the unit's
    /// register IO.
    /// </summary>
    public class EvalBoardTests : IDisposable
    {
        /// <summary>
        /// Configuration points at loop.bit beside the board's assembly. FpgaConfigurationVersion
        /// reads register 0x100 in hex through the register IO, and is empty while the board has
        /// none.
        /// </summary>
        private const string Boards = @"
            using System.IO;
            using System.Linq;
            using DortaTor.IXNEBEX.Interfaces;
            using DortaTor.IXNEBEX.UI;
            namespace DortaTor.IXNEBEX.EvalBoard.Loop9 {
                public class LoopBoard : IConfigurableEvalBoardInterface {
                    public LoopBoard(IControllerDevice device) { Device = device; }
                    public IControllerDevice Device { get; private set; }
                    public string FriendlyName { get { return ""Loop board""; } }
                    public string[] CompatiblePatternGenerators { get { return new[] { ""ADS9-V2"" }; } }
                    public EvalBoardRef UnconnectedEvalBoard { get { return null; } }
                    public EvalBoardRef[] GetAttachedEvalBoards(string[] paths) {
                        return paths.Where(p => p.EndsWith(@""\LOOP-FMC-EBZ"")).Select(p => new EvalBoardRef(Device, p, ""Loop on "" + p)).ToArray();
                    }
                    public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef board, IndividualUnitControl parent) { return new EvalBoardDeviceUserControl(); }
                    public string Configuration { get { return Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), ""loop.bit""); } }
                    public string FpgaConfigurationVersion { get { return FpgaRegisterIo == null ? """" : FpgaRegisterIo.ReadRegisters(0x100, 1)[0].ToString(""X""); } }
                    public string DeviceConnectionType { get { return ""axi""; } }
                    public bool IsSupportedFpgaConfigLoaded { get { return false; } }
                    public IFpgaRegisterIo FpgaRegisterIo { get; set; }
                }
            }";

        /// <summary>
        /// Static and lazy, so the plug-in is added once however many tests run, and Value gives
        /// the folder that holds it.
        /// </summary>
        private static readonly Lazy<string> BoardFolder = new Lazy<string>(() => PluginFolder.AddBoardPlugin("Loop9", Boards));

        private readonly PluginFolder folder = new PluginFolder();

        public void Dispose()
        {
            folder.Dispose();
        }

        /// <summary>Shows the unit's panel, refreshed as on a connect event, and configures the FPGA from it.</summary>
        private static IConfigurableEvalBoardInterface ConfigureFpga(Ads9SeriesDevice device, Form window, Func<IConfigurableEvalBoardInterface, bool> done)
        {
            var panel = device.UnitControl();
            window.Controls.Add(panel);
            window.Show();
            panel.RefreshEvalBoards(new string[0]);

            var list = (ComboBox)panel.Controls.Find("comboBox_EvalBoard", true).Single();
            var item = (EvalBoardComboBoxItem)list.Items.Cast<object>().Single();
            Assert.Equal(@"Loop on ADS9-V2\Unit" + device.DeviceIndex + @"\P1\LOOP-FMC-EBZ", item.ToString());
            var board = (IConfigurableEvalBoardInterface)item.Interface;
            // Before configuring, the board has no register IO.
            Assert.Null(board.FpgaRegisterIo);

            // the controller keeps its width beside the board's panel
            var configure = (Button)panel.Controls.Find("button_fpgaConfigure", true).Single();
            Assert.True(configure.Parent.Width >= configure.Right);

            configure.PerformClick();
            DateTime end = DateTime.Now.AddSeconds(20);
            // The loop keeps the UI thread pumping so the click's work and any dialog can run.
            // After 20 seconds it returns the board anyway, leaving the caller's asserts to fail.
            while (!done(board) && DateTime.Now < end)
                Application.DoEvents();
            return board;
        }

        [Fact]
        public void TheBoardIsListedAndGetsTheRegisterIoOnceItsFpgaImageIsConfigured()
        {
            string image = Path.Combine(BoardFolder.Value, "loop.bit");
            // Sixteen zero bytes are enough for the image file to exist.
            File.WriteAllBytes(image, new byte[16]);
            IHardwareInterface plugin = folder.FindPlugin("ADS9");
            var device = (Ads9SeriesDevice)plugin.RegisterDevice(folder.AttachUnit("ADS9V2"));
            try
            {
                // The loop board reads its version from register 0x100, so the panel must show
                // 1234 once the board has register IO.
                device.WriteRegister(0x100, 0x1234);
                using (var window = new Form())
                {
                    IConfigurableEvalBoardInterface board = ConfigureFpga(device, window, b => b.FpgaRegisterIo != null);

                    Assert.True(device.IsFpgaImageLoaded);
                    // The board gets the device's own register IO instance.
                    Assert.Same(device.FpgaRegisterIo, board.FpgaRegisterIo);
                    Assert.Equal("1234", window.Controls.Find("textBox_fpgaVersion", true).Single().Text);
                }
            }
            finally
            {
                plugin.UnregisterDevice(device);
            }
        }

        [Fact]
        public void AMissingFpgaImageIsReportedAndThePanelCanBeUsedAgain()
        {
            // Deleting the image makes configuration fail; File.Delete does nothing if the file is
            // already gone.
            File.Delete(Path.Combine(BoardFolder.Value, "loop.bit"));
            IHardwareInterface plugin = folder.FindPlugin("ADS9");
            var device = (Ads9SeriesDevice)plugin.RegisterDevice(folder.AttachUnit("ADS9V2"));
            string shown = null;
            try
            {
                using (var window = new Form())
                using (var closer = new Timer { Interval = 50 })
                {
                    // the error box (and any other window) is read and closed
                    closer.Tick += (s, e) =>
                    {
                        // A WinForms timer ticks on the UI thread, so while ConfigureFpga pumps
                        // messages this closes every form other than the test window, keeping the
                        // last title seen.
                        foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != window).ToArray())
                        {
                            shown = open.Text;
                            open.Close();
                        }
                    };
                    closer.Start();
                    Control view = null;
                    // The wait ends only once an error box has been seen and the controller view
                    // is enabled again.
                    IConfigurableEvalBoardInterface board = ConfigureFpga(device, window, b => shown != null && (view = window.Controls.Find("deviceControllerView", true).Single()).Enabled);

                    Assert.Equal("IXNEBEXDownloader", shown);
                    Assert.True(view.Enabled);
                    Assert.False(device.IsFpgaImageLoaded);
                    // A failed load leaves no image loaded and the board without register IO.
                    Assert.Null(board.FpgaRegisterIo);
                }
            }
            finally
            {
                plugin.UnregisterDevice(device);
            }
        }
    }
}
