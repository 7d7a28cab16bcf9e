using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Hardware.ADS9;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.Vector.Common;
using Xunit;
using AD9986 = DortaTor.IXNEBEX.EvalBoard.AD9986;

namespace EvalBoards.Tests
{
    /// <summary>AD9986 (100) as the ADS9-V2 unit's plug-in (045) finds it: JESD204 modes and the chunked vector download.</summary>
    public class AD9986Tests : IDisposable
    {
        private readonly Units units = new Units();

        public void Dispose()
        {
            units.Dispose();
        }

        [Fact]
        public void ATwoLinkDownloadWhoseSecondLinkIsShorterIsPaddedWithZeros()
        {
            var lanes = new[] { new byte[] { 1, 2, 3, 4 }, new byte[] { 5, 6 } };
            byte[] memory = AD9986.Jesd204Control.Jesd204TxExtensions.MemoryFormat(lanes, 2, new DortaTor.HsxEvalPack.Jesd204Lib.Jesd204LinkParams { L = 1 }).ToArray();
            // Link 0's lane fills the first 256-byte block, link 1's lane the second.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0, 5, 6, 0 }, memory.Take(5).Concat(memory.Skip(256).Take(3)));
        }

        [Fact]
        public void ACaptureReadSetsTheRequestedSizeBeforeItStartsTheCapture()
        {
            var calls = new List<string>();
            var api = new AD9986.RemoteEvalApi(Recorder.Of<AD9986.Jesd204Control.IAd9986Jesd204Tx>(calls));
            api.CaptureRead(40000, true);
            Assert.Equal(new[] { "set_CaptureSize", "StartCapture", "ReadCapture" }, calls);
        }

        [Fact]
        public void TheBoardIsFoundItsModeProgramsTheLinksAChosenVectorDownloadsAndItsDebugPanelWritesRegisters()
        {
            var device = (Ads9SeriesDevice)units.Register("ADS9", "ADS9V2");
            string image = System.IO.Path.GetTempFileName();
            Assert.True(device.LoadFpgaImage(image));
            System.IO.File.Delete(image);
            var board = new PluginFinder<IConfigurableEvalBoardInterface>("DortaTor.IXNEBEX.EvalBoard.", new object[] { device }).Plugins.OfType<AD9986.EvalBoardInterface>().Single();
            string unit = device.FriendlyName + @"\Unit" + device.DeviceIndex + @"\";
            EvalBoardRef found = board.GetAttachedEvalBoards(new[] { unit + @"P1\AD9986-FMC-EBZ" }).Single();
            Assert.Equal("AD9986", found.DisplayName);
            Assert.Throws<ArgumentException>(() => AD9986.EvalBoardDeviceModesFactory.GetInstance().CreateEvalBoardDeviceModes("AD9999"));

            var shown = new List<string>();
            using (var window = new Form())
            using (var closer = new Timer { Interval = 50 })
            {
                // a message box the panel shows is noted and closed
                closer.Tick += (s, e) =>
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != window).ToArray())
                    {
                        shown.Add(open.Text);
                        open.Close();
                    }
                };
                closer.Start();
                var ui = board.GenerateUI(found, Units.ShowPanel(device, window));
                window.Controls.Add(ui);
                ui.DataFilesI = new IDataVector[0];
                ui.InitializePanelAfterFpgaImageIsLoaded();
                ui.Enabled = true;
                var modes = Units.Find<ComboBox>(ui, "comboBox_jesdMode");
                var status = Units.Find<TextBox>(ui, "textBox_jesdParamsHw");
                Units.WaitFor(() => modes.Items.Count > 0 && status.Text.Length > 1);
                // the link as the unit starts (all registers 0) is no mode of the board's table, which the panel reports
                var message = Units.Find<Control>(ui, "textBox_bottomMsgBar");
                Assert.Equal("Unknown JESD204 configuration.", message.Text);

                // a mode chosen in the panel programs both links with the parameters of its table row
                var mode = modes.Items.Cast<AD9986.EvalBoardJesd204ModeParams>().First(m => m.L > 1 && !m.IsDualLink);
                modes.SelectedIndex = modes.Items.IndexOf(mode);
                typeof(AD9986.AD9986UserControl).GetMethod("comboBox_jesdMode_SelectionChangeCommitted", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(ui, new object[] { modes, EventArgs.Empty });
                Units.WaitFor(() => status.Text.StartsWith("M:" + mode.M + "  L:" + mode.L + "  S:" + mode.S + "  F:" + mode.F + "  K:" + mode.K));
                Assert.Equal("", message.Text);

                // a vector chosen for the converters downloads in chunks to the pattern memory
                var ramp = new DataGenerated { DisplayName = "ramp", DisplayIndex = 1 };
                ramp.DataNeeded += () => Enumerable.Range(0, 4096).Select(i => (double)i).ToArray();
                ramp.SetCount(4096);
                ui.DataFilesI = new IDataVector[] { ramp };
                var vectors = Units.Find<AD9986.VectorSelectionArray>(ui, "vectorSelectionArray1");
                vectors.SelectedDataVectors = Enumerable.Repeat(ui.DataFilesI.Single(), 4).ToArray();
                Units.Find<Button>(ui, "button_download").PerformClick();
                Units.WaitFor(() => ui.Enabled && device.FpgaMemoryIo.ReadMemory(0x0C018000, 1)[0] != 0);
                Assert.Equal(new uint[] { 0x00010000, 0x00030002, 0x00050004 }, device.FpgaMemoryIo.ReadMemory(0x0C018000, 3));

                // in development mode the debug panel pokes an FPGA register, and a SPI write to the part goes through
                // the FPGA's SPI master: chip select, 24-bit transfer, address word, then the data byte in bits 8..15
                ((AD9986.AD9986UserControl)ui).SetDevelopmentMode(true);
                Units.Find<TextBox>(ui, "textBox_registerAddress").Text = "100";
                Units.Find<TextBox>(ui, "textBox_registerWriteVal").Text = "CAFE";
                Units.Find<Button>(ui, "button_WriteReg").PerformClick();
                Assert.Equal(0xCAFEu, device.ReadRegister(0x08000100));
                Units.Find<Button>(ui, "button_initSpiMaster").PerformClick();
                const uint spiMaster = 0x11280000;
                Assert.Equal(new uint[] { 0, 0x18, 0x1800, 1 }, new[] { device.ReadRegister(0x08000901), device.ReadRegister(spiMaster + 0x225), device.ReadRegister(spiMaster + 0x22A), device.ReadRegister(spiMaster + 0x22B) });
                Assert.Empty(shown);
            }
        }

        /// <summary>The board's JESD204 control as a remote client drives it: each call is noted by name.</summary>
        private class Recorder : RealProxy
        {
            private readonly List<string> calls;

            private Recorder(Type type, List<string> calls) : base(type)
            {
                this.calls = calls;
            }

            public static T Of<T>(List<string> calls)
            {
                return (T)new Recorder(typeof(T), calls).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                calls.Add(call.MethodName);
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
