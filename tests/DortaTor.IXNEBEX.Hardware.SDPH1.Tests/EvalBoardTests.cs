using System;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using Xunit;

namespace DortaTor.IXNEBEX.Hardware.SDPH1.Tests
{
    /// <summary>
    /// The unit's panel lists the eval boards that the eval-board plug-ins in the registered plug-in
    /// folders find on its FMC connector, each plug-in made for this unit.
    /// </summary>
    public class EvalBoardTests : IDisposable
    {
        /// <summary>
        /// The board names only "SDPH1" among its compatible pattern generators. Its
        /// GetAttachedEvalBoards turns each matching path into one EvalBoardRef on its own device,
        /// so the text of the listed item is the full FMC path.
        /// </summary>
        private const string Boards = @"
            using System.Linq;
            using DortaTor.IXNEBEX.Interfaces;
            using DortaTor.IXNEBEX.UI;
            namespace DortaTor.IXNEBEX.EvalBoard.Loop {
                public class LoopBoard : IEvalBoardInterface {
                    public LoopBoard(IControllerDevice device) { Device = device; }
                    public IControllerDevice Device { get; private set; }
                    public string FriendlyName { get { return ""Loop board""; } }
                    public string[] CompatiblePatternGenerators { get { return new[] { ""SDPH1"" }; } }
                    public EvalBoardRef UnconnectedEvalBoard { get { return null; } }
                    public EvalBoardRef[] GetAttachedEvalBoards(string[] paths) {
                        return paths.Where(p => p.EndsWith(@""\LOOP-FMC-EBZ"")).Select(p => new EvalBoardRef(Device, p, ""Loop on "" + p)).ToArray();
                    }
                    public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef board, IndividualUnitControl parent) { return new EvalBoardDeviceUserControl(); }
                }
            }";

        private readonly PluginFolder folder = new PluginFolder();

        public void Dispose()
        {
            folder.Dispose();
        }

        [Fact]
        public void TheBoardOnTheFmcConnectorIsListedByItsPlugin()
        {
            // AddBoardPlugin is static and adds the repository to the whole process, not only to
            // this fixture.
            PluginFolder.AddBoardPlugin("Loop", Boards);

            IHardwareInterface plugin = folder.FindPlugin("SDPH1");
            IControllerDevice device = plugin.RegisterDevice(folder.AttachUnit("SDPH1 1.5.0.0 2016-03-01"));
            try
            {
                using (var panel = device.UnitControl())
                {
                    // The panel is given no paths, yet the expected item carries the unit's FMC
                    // path, so the loop board receives paths from somewhere other than this empty
                    // array.
                    panel.RefreshEvalBoards(new string[0]);

                    var list = (ComboBox)panel.Controls.Find("comboBox_evalBoard", true).Single();
                    // Single fails on zero or several items, so no other plug-in may add a board
                    // for this unit.
                    var item = (EvalBoardComboBoxItem)list.Items.Cast<object>().Single();
                    Assert.Equal(@"Loop on SDPH1\Unit1\P1\LOOP-FMC-EBZ", item.ToString());
                }
            }
            finally
            {
                // The device is unregistered even when an assertion fails, so the registration
                // does not outlive the test.
                plugin.UnregisterDevice(device);
            }
        }
    }
}
