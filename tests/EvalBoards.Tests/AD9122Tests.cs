/*
 * Registers an SDP-H1 unit, shows its panel in a form, lists the boards for an AD9122 USB path and
 * builds the AD9122 board's control from the chosen item. Pressing its filter tool button opens a
 * dialog, in whose callback the test reads the overall response plot while switching the two
 * filters on one at a time, then checks what it gathered.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DortaTor.IXNEBEX.EvalBoard.AD9122;
using DortaTor.IXNEBEX.FilterTool;
using DortaTor.IXNEBEX.Interfaces;
using NationalInstruments.UI;
using Xunit;

namespace EvalBoards.Tests
{
    /// <summary>AD9122 (017) on the SDP-H1 unit: its panel opens the filter tool (108), which designs the interpolation filters from its settings.</summary>
    public class AD9122Tests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and calls Dispose after it, so every test gets
        /// its own Units and releases it.
        /// </summary>
        private readonly Units units = new Units();

        public void Dispose()
        {
            units.Dispose();
        }

        /// <summary>
        /// Reads the tool's named private WaveformPlot field by reflection and returns the y of
        /// every point, dropping x; a renamed field makes GetField return null and the test fail
        /// here.
        /// </summary>
        private static double[] Curve(FilterTool tool, string plot)
        {
            var p = (WaveformPlot)typeof(FilterTool).GetField(plot, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tool);
            return Enumerable.Range(0, p.Count).Select(i => { p.GetPoint(i, out double x, out double y); return y; }).ToArray();
        }

        [Fact]
        public void ThePanelsFilterToolShowsTheResponseOfTheFiltersItsSettingsChoose()
        {
            IControllerDevice device = units.Register("SDPH1", "SDPH1 1.5.0.0 2016-03-01");
            using (var window = new Form())
            {
                var panel = Units.ShowPanel(device, window);
                panel.RefreshEvalBoards(new[] { @"\\?\usb#vid_0456&pid_7024#AD9122" });
                var list = Units.Find<ComboBox>(panel, "comboBox_evalBoard");
                var item = list.Items.Cast<EvalBoardComboBoxItem>().Single(i => i.Interface is AD9122);
                Assert.Equal("AD9122", item.ToString());
                var board = item.Interface.GenerateUI(item.Device, panel);
                window.Controls.Add(board);
                board.Enabled = true;

                // Filled inside the dialog callback and asserted only after OnDialog returns.
                double[] off = null, first = null, both = null;
                string reg1C = null;
                Units.OnDialog<Form_filtertoolcontrol>(Units.Find<Button>(board, "button_filtertool").PerformClick, dialog =>
                {
                    var tool = (FilterTool)dialog.Controls[0];
                    off = Curve(tool, "waveformPlot_overall");
                    Units.Find<CheckBox>(tool, "checkBox_filter1_enable").Checked = true;
                    first = Curve(tool, "waveformPlot_overall");
                    reg1C = Units.Find<TextBox>(tool, "textBox_reg1C").Text;
                    Units.Find<CheckBox>(tool, "checkBox_filter2_enable").Checked = true;
                    both = Curve(tool, "waveformPlot_overall");
                });
                // the overall response is that of the filters switched on, each near 0 dB in its passband
                Assert.Empty(off);
                Assert.Equal("0x00", reg1C);
                Assert.NotEmpty(first);
                Assert.InRange(first.Max(), -0.5, 0.5);
                Assert.Equal(first.Length, both.Length);
                Assert.InRange(both.Max(), -0.5, 0.5);
                // Both curves have the same number of points, so switching on the second filter
                // shows as more of them falling below -40 dB while the peak stays within half a
                // dB.
                Assert.True(both.Count(v => v < -40) > first.Count(v => v < -40));
            }
        }
    }
}
