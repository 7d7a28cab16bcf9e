using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.EvalBoard.AD9142;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.IdlePatternTool;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>
    /// AD9142 family (069) on the SDP-H1: the board on USB is named by its part and shows the 72-pin panel, whose
    /// download interleaves I and Q in the board's bit order beside the frame sync and TX ENABLE row; the TX ENABLE
    /// designer and the idle pattern form.
    /// </summary>
    public class AD9142Tests
    {
        private static IDataVector Vector(double[] samples)
        {
            var vector = new DataGenerated { DisplayName = "v" + samples.Length };
            vector.DataNeeded += () => samples;
            vector.SetCount(samples.Length);
            return vector;
        }

        private static EvalBoardDeviceUserControl ShowBoard(UnitHost host, string path)
        {
            var item = host.ListBoards(path).Single(b => b.Interface is AD9142);
            var board = host.Show<EvalBoardDeviceUserControl>(item);
            Assert.Equal("UserInterface_72pin", board.GetType().Name);
            // the unit's LVDS port left at 16 bits (both rows go out), then the panel's step once the image is in
            host.Device.WriteRegister(0x388, 4);
            board.InitializePanelAfterFpgaImageIsLoaded();
            return board;
        }

        [Fact]
        public void TheBoardOnUsbIsShownAndAChosenVectorDownloadsReversedBesideFrameSyncAndTxEnable()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                Assert.Equal("AD9142A", host.ListBoards(@"USB\VID_0456&PID_7024\AD9142A-EBZ").Single(b => b.Interface is AD9142).Device.DisplayName);
                var board = ShowBoard(host, @"USB\VID_0456&PID_7024\AD9142-EBZ");

                UnitHost.Download(board, "vectorSelectionBoxI", 128);

                // per word: the data row (I, Q, I, Q ... each 16 bits reversed for the AD9142-EBZ wiring), then the
                // control row: frame sync once a loop (bit 0, the first 8 words) and TX ENABLE always on (bit 1).
                // -64 = 0xFFC0 -> 0x03FF; Q none = 0; -63 = 0xFFC1 -> 0x83FF; -62 -> 0x43FF; -61 -> 0xC3FF; -60 -> 0x23FF.
                new DeviceController(host.UnitPath).FpgaRead(40, out byte[] memory);
                Assert.Equal(new byte[]
                {
                    0xFF, 0x03, 3, 0, 0, 0, 3, 0, 0xFF, 0x83, 3, 0, 0, 0, 3, 0, 0xFF, 0x43, 3, 0,
                    0, 0, 3, 0, 0xFF, 0xC3, 3, 0, 0, 0, 3, 0, 0xFF, 0x23, 2, 0, 0, 0, 2, 0,
                }, memory);
            }
        }

        [Fact]
        public void TheTxEnableDesignerGatesTxEnableWhereTheIDataIdles()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var board = ShowBoard(host, @"USB\VID_0456&PID_7024\AD9142-EBZ");
                board.Enabled = true;
                // I idles at 0 for its first 40 samples, then 1000; Q 7
                var i = Vector(Enumerable.Range(0, 128).Select(n => n < 40 ? 0.0 : 1000).ToArray());
                var q = Vector(Enumerable.Repeat(7.0, 128).ToArray());
                board.DataFilesI = new[] { i };
                board.DataFilesQ = new[] { q };
                ((VectorSelectionBox)board.Controls.Find("vectorSelectionBoxI", true).Single()).SelectedVector = i;
                ((VectorSelectionBox)board.Controls.Find("vectorSelectionBoxQ", true).Single()).SelectedVector = q;
                board.DataFilesQ = new[] { q };
                ((CheckBox)board.Controls.Find("checkBox_txe", true).Single()).Checked = true;

                OnDialog<Form>(((Button)board.Controls.Find("button_txe_designer", true).Single()).PerformClick,
                    dialog => ((Button)dialog.Controls.Find("button_auto", true).Single()).PerformClick(), "TxEnable");

                var download = (Button)board.Controls.Find("button_download", true).Single();
                download.Enabled = true;
                download.PerformClick();
                UnitHost.Until(() => download.Enabled);

                // Auto-Detect: off (0) where I and both neighbours are 0 (samples 0..38), on from 39. Each entry
                // gates 4 words of the control row (256 words: entries 0..63), so TX ENABLE (bit 1) is on from word
                // 4 * 39 = 156; frame sync (bit 0) marks the first 8 words.
                new DeviceController(host.UnitPath).FpgaRead(1024, out byte[] memory);
                var control = Enumerable.Range(0, 256).Select(w => memory[4 * w + 2]).ToArray();
                Assert.Equal(Enumerable.Repeat((byte)1, 8).Concat(Enumerable.Repeat((byte)0, 148)).Concat(Enumerable.Repeat((byte)2, 100)), control);
            }
        }

        [Fact]
        public void TheIdlePatternFormSetsTheUnitsIdlePattern()
        {
            PluginFinderBase.AddPluginRepositories(new[] { AppDomain.CurrentDomain.BaseDirectory });
            var device = new PatternGenerator();
            var plugin = new PluginFinder<IEvalBoardInterface>("DortaTor.IXNEBEX.EvalBoard.", new object[] { device }).Plugins.OfType<AD9142>().Single();
            using (var window = new Form())
            using (var panel = plugin.GenerateUI(plugin.UnconnectedEvalBoard, null))
            {
                window.Controls.Add(panel);
                window.Show();
                panel.Enabled = true;
                var button = (Button)panel.Controls.Find("button_idlePattern", true).Single();
                Assert.True(button.Visible);

                OnDialog<Form_idlePattern>(button.PerformClick, dialog =>
                {
                    ((CheckBox)dialog.Controls.Find("checkBox_enabled", true).Single()).Checked = true;
                    ((TextBox)dialog.Controls.Find("textBox_pattern", true).Single()).Lines = new[] { "0x8000", "0x7FFF", "0", "1", "2", "3", "4", "5" };
                    ((Button)dialog.Controls.Find("button_apply", true).Single()).PerformClick();
                });
                Assert.True(device.Enabled);
                Assert.Equal(new uint[] { 0x8000, 0x7FFF, 0, 1, 2, 3, 4, 5 }, device.Pattern);
            }
        }

        /// <summary>Runs ACT on the first dialog of type T (named NAME) shown while OPEN runs, then closes it.</summary>
        private static void OnDialog<T>(Action open, Action<T> act, string name = null) where T : Form
        {
            Exception failure = null;
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (name == null || f.GetType().Name == name));
                    if (dialog == null)
                        return;
                    timer.Stop();
                    try
                    {
                        act(dialog);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                    dialog.Close();
                };
                timer.Start();
                open();
            }
            if (failure != null)
                throw failure;
        }

        /// <summary>
        /// A pattern generator unit with an idle pattern (no hardware plug-in of one is built): the panel's idle
        /// pattern button is for such units. It keeps the pattern it is given.
        /// </summary>
        private class PatternGenerator : IDPGControllerDevice, IHardwareIdlePattern
        {
            public string FriendlyName { get; set; } = "IXNEBEX3";
            public int DeviceIndex { get; set; }
            public bool IsFpgaImageLoaded { get { return true; } }
            public IHardwareFirmware Firmware { get { return null; } }
            public Dictionary<string, EvalBoardInfo> EvalBoardInfos { get; } = new Dictionary<string, EvalBoardInfo>();
            public bool ResetPending { get { return false; } }
            public IConverterInterface ConverterInterface { get; set; }
            public bool LoadFpgaImage(string fpgaImageFilePath) { return true; }
            public uint ReadRegister(uint address) { return 0; }
            public void WriteRegister(uint address, uint value) { }
            public IndividualUnitControl UnitControl() { return null; }
            public void Dispose() { }
            public event SynchronizationModeEventHandler SynchronizationModeChanged { add { } remove { } }
            public SynchronizationMode SynchronizationMode { get { return SynchronizationMode.Single; } }
            public IHardwareIdlePattern IdlePattern { get { return this; } }
            public bool Enabled { get; set; }
            public uint[] Pattern { get; set; } = new uint[8];
            public void SetPatternInt1D(int[] pattern) { Pattern = pattern.Select(p => (uint)p).ToArray(); }
            public void SetPatternInt2D(int[,] pattern) { throw new NotSupportedException(); }
        }
    }
}
