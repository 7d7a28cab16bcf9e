using System;
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.EvalBoard.AD9146;
using DortaTor.IXNEBEX.Hardware.SDPH1;
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.Vector.Common;
using EvalBoards.Tests;
using Xunit;

namespace EvalBoards.Legacy.Tests
{
    /// <summary>
    /// AD9146 family (047) on the SDP-H1: the board on USB is named by its part and shows the 48-pin panel, whose
    /// byte-mode download sends I and Q a byte a word beside the control row (frame sync, TX ENABLE); the TX ENABLE
    /// designer.
    /// </summary>
    public class AD9146Tests
    {
        private static UserInterface48pin ShowBoard(UnitHost host, string path, string part)
        {
            var item = host.ListBoards(path).Single(b => b.Interface is AD9146);
            Assert.Equal(part, item.Device.DisplayName);
            var board = host.Show<UserInterface48pin>(item);
            return board;
        }

        [Fact]
        public void TheBoardOnUsbIsShownAndAChosenVectorDownloadsInBytesBesideFrameSync()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                // AD80225A is told apart from the AD80225 it contains; its panel has no data width choice
                var board = ShowBoard(host, @"USB\VID_0456&PID_7024\AD80225A", "AD80225A");
                Assert.False(board.Controls.Find("comboBox_dataWidth", true).Single().Enabled);

                UnitHost.Download(board, "vectorSelectionBoxI", 256);

                // byte mode: 4 words a sample (I high, I low, Q high, Q low; Q none = 0), each beside its control
                // word: TX ENABLE always on (bit 12) with frame sync DCI / 16 (bit 0, the first 16 of each 32 words).
                // -128 = 0xFF80 -> 0xFF, 0x80; -127 -> 0xFF, 0x81; both LVDS ports, so the width register holds 4.
                new DeviceController(host.UnitPath).FpgaRead(32, out byte[] memory);
                Assert.Equal(new byte[]
                {
                    0xFF, 0, 0x01, 0x10, 0x80, 0, 0x01, 0x10, 0, 0, 0x01, 0x10, 0, 0, 0x01, 0x10,
                    0xFF, 0, 0x01, 0x10, 0x81, 0, 0x01, 0x10, 0, 0, 0x01, 0x10, 0, 0, 0x01, 0x10,
                }, memory);
                Assert.Equal(4u, ((SDPH1Device)host.Device).ReadRegister(0x388));
            }
        }

        [Fact]
        public void TheTxEnableDesignerGatesTxEnableWhereTheIDataIdles()
        {
            using (var host = new UnitHost("SDPH1", "SDPH1 1.5.0.0 2016-03-01"))
            {
                var board = ShowBoard(host, @"USB\VID_0456&PID_7024\AD9146", "AD9146");
                board.Enabled = true;
                // I idles at 8192 for its first 100 samples, then 1000; Q 7
                var i = Vector(Enumerable.Range(0, 256).Select(n => n < 100 ? 8192.0 : 1000).ToArray());
                var q = Vector(Enumerable.Repeat(7.0, 256).ToArray());
                board.DataFilesI = new[] { i };
                board.DataFilesQ = new[] { q };
                ((VectorSelectionBox)board.Controls.Find("vectorSelectionBoxI", true).Single()).SelectedVector = i;
                ((VectorSelectionBox)board.Controls.Find("vectorSelectionBoxQ", true).Single()).SelectedVector = q;
                board.DataFilesQ = new[] { q };
                ((CheckBox)board.Controls.Find("checkBox_txe", true).Single()).Checked = true;

                Units.OnDialog<TxEnable>(((Button)board.Controls.Find("button_txe_designer", true).Single()).PerformClick,
                    dialog => ((Button)dialog.Controls.Find("button_auto", true).Single()).PerformClick());

                var download = (Button)board.Controls.Find("button_download", true).Single();
                download.Enabled = true;
                download.PerformClick();
                UnitHost.Until(() => download.Enabled);

                // Auto-Detect: off where I and both neighbours idle (samples 0..98), on from 99. Each sample is 4
                // words, so the control row's high byte holds TX ENABLE (bit 12) and the byte-mode flag (bit 10),
                // 0x14, from word 4 * 99 = 396 of the 1024.
                new DeviceController(host.UnitPath).FpgaRead(4096, out byte[] memory);
                var control = Enumerable.Range(0, 1024).Select(w => memory[4 * w + 3]).ToArray();
                Assert.Equal(Enumerable.Repeat((byte)0, 396).Concat(Enumerable.Repeat((byte)0x14, 628)), control);
            }
        }

        private static IDataVector Vector(double[] samples)
        {
            var vector = new DataGenerated { DisplayName = "v" + samples.Length };
            vector.DataNeeded += () => samples;
            vector.SetCount(samples.Length);
            return vector;
        }
    }
}
