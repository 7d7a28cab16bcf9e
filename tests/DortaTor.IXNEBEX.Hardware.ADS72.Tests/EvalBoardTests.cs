/*
 * Adds a loop board plug-in, given as C# source, through PluginFolder.AddBoardPlugin. It then
 * writes an exclude list beside the plug-in assembly and shows the ADS7-V2 unit's panel in a form.
 * The test checks that the loop board is the single entry in the panel's list and that the board's
 * panel is opened.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Hardware.SDPH1.Tests;
using DortaTor.IXNEBEX.Interfaces;
using Xunit;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Tests
{
    /// <summary>
    /// The unit's panel lists the eval boards that the eval-board plug-ins in the registered plug-in
    /// folders find on its FMC connector, each plug-in made for this unit, and opens the first one.
    /// </summary>
    public class EvalBoardTests : IDisposable
    {
        /// <summary>
        /// The board claims any path ending in \LOOP-FMC-EBZ and names ADS7-V2, the unit's friendly
        /// name, as compatible. Its panel is named loopPanel so it can be found below.
        /// </summary>
        private const string Boards = @"
            using System.Linq;
            using DortaTor.IXNEBEX.Interfaces;
            using DortaTor.IXNEBEX.UI;
            namespace DortaTor.IXNEBEX.EvalBoard.Loop7 {
                public class LoopBoard : IEvalBoardInterface {
                    public LoopBoard(IControllerDevice device) { Device = device; }
                    public IControllerDevice Device { get; private set; }
                    public string FriendlyName { get { return ""Loop board""; } }
                    public string[] CompatiblePatternGenerators { get { return new[] { ""ADS7-V2"" }; } }
                    public EvalBoardRef UnconnectedEvalBoard { get { return null; } }
                    public EvalBoardRef[] GetAttachedEvalBoards(string[] paths) {
                        return paths.Where(p => p.EndsWith(@""\LOOP-FMC-EBZ"")).Select(p => new EvalBoardRef(Device, p, ""Loop on "" + p)).ToArray();
                    }
                    public EvalBoardDeviceUserControl GenerateUI(EvalBoardRef board, IndividualUnitControl parent) { return new EvalBoardDeviceUserControl { Name = ""loopPanel"" }; }
                }
            }";

        private readonly PluginFolder folder = new PluginFolder();

        public void Dispose()
        {
            folder.Dispose();
        }

        [Fact]
        public void TheBoardOnTheFmcConnectorIsListedByItsPluginAndItsPanelOpens()
        {
            PluginFolder.AddBoardPlugin("Loop7", Boards);
            // a blank line in the exclude list excludes no board
            string excludeFile = Path.Combine(Path.GetDirectoryName(typeof(IndividualUnitPlugin).Assembly.Location), "IxnebexEvalBoardExclude.txt");
            // The list sits next to the assembly holding IndividualUnitPlugin and names AD9208,
            // not the loop board, so the board must still be listed.
            File.WriteAllText(excludeFile, "AD9208" + Environment.NewLine + Environment.NewLine);

            IHardwareInterface plugin = folder.FindPlugin("ADS72");
            IControllerDevice device = plugin.RegisterDevice(folder.AttachUnit("ADS7V2 1.5.1440.52 2017-07-01"));
            try
            {
                using (var window = new Form())
                {
                    var panel = device.UnitControl();
                    window.Controls.Add(panel);
                    window.Show();
                    // No paths are passed in, yet the entry checked below names the unit's own P1
                    // connector.
                    panel.RefreshEvalBoards(new string[0]);
                    // DoEvents lets queued window messages run so the board's panel is in place
                    // before the controls are searched.
                    Application.DoEvents();

                    var list = (ComboBox)panel.Controls.Find("comboBox_evalBoard", true).Single();
                    var item = (EvalBoardComboBoxItem)list.Items.Cast<object>().Single();
                    Assert.Equal(@"Loop on ADS7-V2\Unit" + device.DeviceIndex + @"\P1\LOOP-FMC-EBZ", item.ToString());
                    Assert.Single(panel.Controls.Find("loopPanel", true));
                }
            }
            finally
            {
                plugin.UnregisterDevice(device);
                // The exclude list is deleted so it does not apply to other tests.
                File.Delete(excludeFile);
            }
        }
    }
}
