using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.EvalBoard.AD9172;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.Vector.Common;
using Xunit;

namespace EvalBoards.Tests
{
    /// <summary>AD9172 (109) under the ADS7-V2 unit (155) with its JESD204 image loaded: mode settings and vector download.</summary>
    public class AD9172Tests : IDisposable
    {
        private readonly Units units = new Units();

        public void Dispose()
        {
            units.Dispose();
        }

        private const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

        [Fact]
        public void TheBoardIsFoundItsModeProgramsTheLinkAndAChosenVectorDownloads()
        {
            IControllerDevice device = units.Register("ADS72", "ADS7V2 1.5.1440.52 2017-07-01");
            Units.LoadJesd204Image(device);
            var board = new PluginFinder<IEvalBoardInterface>("DortaTor.IXNEBEX.EvalBoard.", new object[] { device }).Plugins.OfType<EvalBoardInterface>().Single();
            string unit = device.FriendlyName + @"\Unit" + device.DeviceIndex + @"\";
            EvalBoardRef found = board.GetAttachedEvalBoards(new[] { unit + "AD9172-FMC-EBZ", @"ADS7-V2\Unit9\AD9171-FMC-EBZ" }).Single();
            Assert.Equal("AD9172", found.DisplayName);
            Assert.Throws<ArgumentException>(() => board.GenerateUI(new EvalBoardRef(device, "", "AD9999"), null));

            using (var window = new Form())
            {
                var ui = (AD9172UserControl)board.GenerateUI(found, Units.ShowPanel(device, window));
                window.Controls.Add(ui);
                ui.DataFilesI = new IDataVector[0];
                // as the unit's panel does once the FPGA image is in
                ui.InitializePanelAfterFpgaImageIsLoaded();
                ui.Enabled = true;
                var tx = ((IJESD204Core)device.ConverterInterface).Tx;

                // choosing a mode in the panel programs the link parameters of its table row (once the panel's own
                // start-up commands are done)
                var commands = (System.ComponentModel.BackgroundWorker)typeof(AD9172UserControl).GetField("backgroundWorker3", Private).GetValue(ui);
                Units.WaitFor(() => !commands.IsBusy);
                var modes = Units.Find<ComboBox>(ui, "comboBox_jesdMode");
                var mode = modes.Items.Cast<EvalBoardJesd204ModeParams>().First(m => m.L != tx.L && !m.IsDualLink);
                modes.SelectedIndex = modes.Items.IndexOf(mode);
                typeof(AD9172UserControl).GetMethod("comboBox_jesdMode_SelectionChangeCommitted", Private).Invoke(ui, new object[] { modes, EventArgs.Empty });
                Units.WaitFor(() => !commands.IsBusy);
                Assert.Equal(new[] { mode.M, mode.L, mode.F, mode.K, mode.N, mode.Np }, new[] { tx.M, tx.L, tx.F, tx.K, tx.N, tx.Np });
                Assert.Equal(mode.Id, modes.SelectedValue);

                // a subclass chosen in the panel goes to the link, with the trigger input mode the unit knows
                var subclasses = Units.Find<ComboBox>(ui, "comboBox_SubclassTriggerOption");
                subclasses.SelectedIndex = 1;
                typeof(AD9172UserControl).GetMethod("comboBox_SubclassTriggerOption_SelectionChangeCommitted", Private).Invoke(ui, new object[] { subclasses, EventArgs.Empty });
                Units.WaitFor(() => !commands.IsBusy);
                Assert.Equal("", Units.Find<Label>(ui, "label_statusInfo").Text);
                Assert.Equal(SubclassMode.Subclass1, tx.Subclass);

                // a vector chosen for the converters downloads to the unit's pattern memory
                var ramp = new DataGenerated { DisplayName = "ramp", DisplayIndex = 1 };
                ramp.DataNeeded += () => Enumerable.Range(0, 128).Select(i => (double)i).ToArray();
                ramp.SetCount(128);
                ui.DataFilesI = new IDataVector[] { ramp };
                var vectors = Units.Find<VectorSelectionArray>(ui, "vectorSelectionArray1");
                vectors.SelectedDataVectors = Enumerable.Repeat(ui.DataFilesI.Single(), 4).ToArray();
                var download = (System.ComponentModel.BackgroundWorker)typeof(AD9172UserControl).GetField("backgroundWorker1", Private).GetValue(ui);
                Units.Find<Button>(ui, "button_download").PerformClick();
                Units.WaitFor(() => !download.IsBusy);
                Assert.Equal("Download finished.", Units.Find<Label>(ui, "label_statusInfo").Text);

                // the unit's memory holds the samples of the four converters side by side, 16 bits each, MSB first
                new DeviceController(DeviceController.ListControllerBoards().Single()).FpgaRead(16, out byte[] memory, 0);
                Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 0, 1, 0, 1, 0, 1 }, memory);
            }
        }
    }
}
