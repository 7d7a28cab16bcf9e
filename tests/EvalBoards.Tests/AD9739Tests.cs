/*
 * Drives the AD9739 plug-in in two ways. The first test selects the board's unconnected entry in
 * an SDPH1 unit's panel and waits for the panel to enable the board. It then downloads a
 * 256-sample ramp and reads the pattern memory back. The second builds the board UI against the
 * in-test PatternGenerator, fills the idle-pattern dialog through Units.OnDialog and checks what
 * the generator received.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.IdlePatternTool;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.Vector.Common;
using Xunit;

namespace EvalBoards.Tests
{
    /// <summary>AD9739 (153): found by the SDP-H1 unit's panel, shown there, and its vector downloaded to the unit.</summary>
    public class AD9739Tests : IDisposable
    {
        private readonly Units units = new Units();

        public void Dispose()
        {
            units.Dispose();
        }

        [Fact]
        public void TheBoardIsListedForTheUnitAndAChosenVectorDownloadsToItsPatternMemory()
        {
            // Register expects exactly one controller board and one matching hardware plug-in.
            IControllerDevice device = units.Register("SDPH1", "SDPH1 1.5.0.0 2016-03-01");
            using (var window = new Form())
            {
                var panel = Units.ShowPanel(device, window);
                // the board on the FMC connector is not one that the plug-in detects: it offers its unconnected entry
                Units.Find<CheckBox>(panel, "checkBox_hideDisconnected").Checked = false;
                var list = Units.Find<ComboBox>(panel, "comboBox_evalBoard");
                // One matching item joins to "*AD9739"; a second would add a "|" and fail the
                // check.
                Assert.Equal("*AD9739", string.Join("|", list.Items.Cast<EvalBoardComboBoxItem>().Where(i => i.Interface.FriendlyName.StartsWith("AD9739 "))));
                list.SelectedItem = list.Items.Cast<EvalBoardComboBoxItem>().Single(i => i.ToString() == "*AD9739");
                // Setting SelectedItem in code does not raise SelectionChangeCommitted, so the
                // panel's private handler is invoked by reflection.
                typeof(DortaTor.IXNEBEX.Hardware.SDPH1.IndividualUnitPlugin).GetMethod("comboBox_evalBoard_SelectionChangeCommitted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(panel, new object[] { list, EventArgs.Empty });
                // Walking up from the vector box's parents reaches the EvalBoardDeviceUserControl
                // that holds it.
                var board = panel.Controls.Find("vectorSelectionBox1", true).Single().Parent;
                while (!(board is EvalBoardDeviceUserControl))
                    board = board.Parent;
                Assert.Equal("GenericUserInterface", board.GetType().Name);

                // the unit panel loads the board's FPGA image, then initializes and enables the board
                Units.WaitFor(() => board.Enabled);

                // The ramp runs from -100 up to 665 in steps of 3, all within the short range used
                // for the readback.
                double[] samples = Enumerable.Range(0, 256).Select(i => (double)(i * 3 - 100)).ToArray();
                var vector = new DataGenerated { DisplayName = "ramp" };
                vector.DataNeeded += () => samples;
                vector.SetCount(samples.Length);
                var box = Units.Find<VectorSelectionBox>(board, "vectorSelectionBox1");
                ((EvalBoardDeviceUserControl)board).DataFilesI = new IDataVector[] { vector };
                box.SelectedVector = vector;
                ((EvalBoardDeviceUserControl)board).DataFilesI = new IDataVector[] { vector };
                var download = Units.Find<Button>(board, "button_download");
                Assert.True(download.Enabled);
                // The button is disabled while the download runs and enabled again when it ends,
                // which WaitFor polls for while pumping messages.
                download.PerformClick();
                Assert.False(download.Enabled);
                Units.WaitFor(() => download.Enabled);

                // 256 samples at 2 bytes each make 512 bytes; BitConverter gives machine order, so
                // on a little-endian machine -100 is expected as 0x9C, 0xFF.
                new DeviceController(DeviceController.ListControllerBoards().Single()).FpgaRead(512, out byte[] memory);
                Assert.Equal(samples.SelectMany(s => BitConverter.GetBytes((short)s)).ToArray(), memory);
            }
        }

        [Fact]
        public void TheIdlePatternFormSetsTheUnitsIdlePattern()
        {
            var device = new PatternGenerator();
            var board = new PluginFinder<IEvalBoardInterface>("DortaTor.IXNEBEX.EvalBoard.", new object[] { device }).Plugins
                .Single(p => p.FriendlyName == "AD9739 Evaluation Board Interface");
            // This matches PatternGenerator's default FriendlyName.
            Assert.Contains("IXNEBEX3", board.CompatiblePatternGenerators);
            using (var window = new Form())
            using (var panel = board.GenerateUI(board.UnconnectedEvalBoard, null))
            {
                window.Controls.Add(panel);
                window.Show();
                var button = Units.Find<Button>(panel, "button_idlePattern");
                panel.Enabled = true;
                Assert.True(button.Visible);

                // The timer starts before the click, so its ticks fire inside the modal dialog's
                // message loop.
                Units.OnDialog<Form_idlePattern>(button.PerformClick, dialog =>
                {
                    Units.Find<CheckBox>(dialog, "checkBox_enabled").Checked = true;
                    Units.Find<TextBox>(dialog, "textBox_pattern").Lines = new[] { "0x00000200", "0x1FFF", "42", "0", "1", "2", "3", "4" };
                    Units.Find<Button>(dialog, "button_apply").PerformClick();
                });
                Assert.True(device.Enabled);
                // Both 0x-prefixed and decimal lines are parsed: 0x00000200 becomes 0x200, and 42
                // stays 42.
                Assert.Equal(new uint[] { 0x200, 0x1FFF, 42, 0, 1, 2, 3, 4 }, device.Pattern);

            }
        }
    }
}
