using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DortaTor.IXNEBEX.EvalBoard.AD9162;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.Vector.Common;
using Xunit;

namespace EvalBoards.Tests
{
    /// <summary>AD9162 (099) under the ADS7-V2 unit (155) with its JESD204 image loaded: operating modes and vector download.</summary>
    public class AD9162Tests : IDisposable
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        private readonly Units units = new Units();

        public void Dispose()
        {
            units.Dispose();
        }

        private static DataGenerated Ramp(string name, int index, int length, int step)
        {
            var ramp = new DataGenerated { DisplayName = name, DisplayIndex = index };
            ramp.DataNeeded += () => Enumerable.Range(0, length).Select(i => (double)(i * step)).ToArray();
            ramp.SetCount(length);
            return ramp;
        }

        [Fact]
        public void TheBoardIsFoundItsOperatingModeProgramsTheLinkAndChosenVectorsDownload()
        {
            IControllerDevice device = units.Register("ADS72", "ADS7V2 1.5.1440.52 2017-07-01");
            Units.LoadJesd204Image(device);
            var board = new PluginFinder<IEvalBoardInterface>("DortaTor.IXNEBEX.EvalBoard.", new object[] { device }).Plugins.OfType<EvalBoardInterface>().Single();
            string unit = device.FriendlyName + @"\Unit" + device.DeviceIndex + @"\";
            EvalBoardRef found = board.GetAttachedEvalBoards(new[] { @"ADS7-V2\Unit9\AD9164-FMC-EBZ", unit + "AD9162-FMC-EBZ" }).Single();
            Assert.Equal("AD9162", found.DisplayName);
            Assert.Throws<ArgumentException>(() => board.GenerateUI(new EvalBoardRef(device, "AD9999-FMC-EBZ", "AD9999"), null));

            using (var window = new Form())
            {
                var ui = board.GenerateUI(found, Units.ShowPanel(device, window));
                window.Controls.Add(ui);
                ui.DataFilesI = new IDataVector[] { Ramp("ramp", 1, 1024, 1), Ramp("steep", 2, 1024, 2), Ramp("short", 3, 1000, 1) };
                // as the unit's panel does once the FPGA image is in
                ui.InitializePanelAfterFpgaImageIsLoaded();
                ui.Enabled = true;
                var tx = ((IJESD204Core)device.ConverterInterface).Tx;

                // 1X: one converter on eight lanes; >1X on four lanes: two converters, one octet a frame
                Assert.Equal(new[] { 1, 8, 1, 4 }, new[] { tx.M, tx.L, tx.F, tx.S });
                Units.Find<ComboBox>(ui, "comboBox_operatingMode").SelectedItem = ">1X";
                Units.Find<ComboBox>(ui, "comboBox_laneCount").SelectedItem = "4";
                ui.GetType().GetMethod("comboBox_operatingMode_SelectionChangeCommitted", Private).Invoke(ui, new object[] { null, EventArgs.Empty });
                Assert.Equal(new[] { 2, 4, 1, 1 }, new[] { tx.M, tx.L, tx.F, tx.S });

                // a vector length that the link cannot repeat without a break is refused with the length to use
                var box1 = Units.Find<VectorSelectionBox>(ui, "vectorSelectionBox1");
                var check = (ClientData)ui.GetType().GetMethod("ValidateVector", Private).Invoke(ui, new object[] { box1, box1.DataVectors[2], "" });
                Assert.False(check.IsOK);
                Assert.Contains("Consider using a Record Length of 1024", check.Text);

                // the two vectors chosen download to the unit's memory: four samples of the first converter (high, then
                // low octets), then four of the second
                box1.SelectedVector = box1.DataVectors[0];
                var box2 = Units.Find<VectorSelectionBox>(ui, "vectorSelectionBox2");
                box2.SelectedVector = box2.DataVectors[1];
                var progress = Units.Find<Label>(ui, "lDownloadProgress");
                var download = Units.Find<Button>(ui, "button_download");
                download.Enabled = true;
                download.PerformClick();
                Units.WaitFor(() => progress.Text == "Done");
                new DeviceController(DeviceController.ListControllerBoards().Single()).FpgaRead(16, out byte[] memory, 0);
                Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 1, 2, 3, 0, 0, 0, 0, 0, 2, 4, 6 }, memory);
            }
        }
    }
}
