using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DortaTor.HSC.SPI.Backend;
using DortaTor.IXNEBEX.EvaluationBoards;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DortaTor.HSC.SPI.GUI.Tests
{
    /// <summary>
    /// The program as its user runs it: the main form over the board list, chip XML and GUI schema of the program
    /// folder, with the AD9144 board attached through the Evaluation Board Service stand-in (a register memory).
    /// </summary>
    public sealed class GuiTests : IDisposable
    {
        private readonly EvalBoardReference usb = Client.Attach("AD9144-EBZ");
        private readonly HSCDemoGUI form;

        public GuiTests()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            this.form = new HSCDemoGUI();
        }

        public void Dispose()
        {
            this.form.Dispose();
        }

        private T Find<T>(string name) where T : Control => this.form.Controls.Find(name, true).OfType<T>().First();

        private IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(this.All(c)));

        private void ChooseAttachedBoard()
        {
            this.form.Show();
            ComboBox boards = this.Find<ComboBox>("comboBoxBoards");
            Assert.Equal(new[] { "AD9144-EBZ (Attached)", "AD9144-FMC-EBZ" }, boards.Items.Cast<object>().Select(b => b.ToString()));
            boards.SelectedIndex = 0;
        }

        [Fact]
        public void ChoosingABoardBuildsItsTabsAndControlsFromTheSchemaAndReadsItsRegisters()
        {
            this.usb.StatusRegisters[0x084] = new byte[] { 0x02 };
            this.usb.Registers[0x201] = new byte[] { 0x07 };

            this.ChooseAttachedBoard();

            Assert.Equal(new[] { "Quick start", "DAC" }, this.Find<TabControl>("tabControl1").TabPages.Cast<TabPage>().Select(t => t.Text));
            var kinds = this.All(this.form).OfType<UIElement>().Select(e => e.GetType().Name).Distinct().OrderBy(n => n, StringComparer.Ordinal);
            Assert.Equal(new[] { "ButtonElement", "ChromiumStartupElement", "Indicator", "ManualGroupElement", "NCOElement", "NumberScroll", "OptionElement", "PLLBandGraphElement", "PageElement", "TableGroupElement", "ThermometerElement" }, kinds);
            Assert.True(this.All(this.All(this.form).OfType<Indicator>().Single()).OfType<Led>().Single().Value);
            Assert.Equal(3, this.All(this.form).OfType<ThermometerElement>().SelectMany(this.All).OfType<Tank>().Single().Value);
        }

        [Fact]
        public void AValueChangedOnAControlIsWrittenAndARegisterReadRefreshesTheControls()
        {
            this.ChooseAttachedBoard();
            NumberScroll scroll = this.All(this.form).OfType<NumberScroll>().Single(s => s.Name == "IDAC_FS_ADJ");
            NumericEdit edit = this.All(scroll).OfType<NumericEdit>().Single();
            System.Drawing.Color back = scroll.BackColor;

            edit.UpButton();

            Assert.Equal(new byte[] { 0x00, 0x40, 0x01 }, this.usb.Writes.Last(w => w.Value[1] == 0x40).Value);
            Assert.Equal(back, scroll.BackColor);

            this.usb.Registers[0x040] = new byte[] { 0x10 };
            this.usb.StatusRegisters[0x084] = new byte[] { 0x02 };
            this.Find<System.Windows.Forms.Button>("buttonReadAll").PerformClick();

            Assert.Equal(0x10, edit.Value);
            Assert.True(this.All(this.All(this.form).OfType<Indicator>().Single()).OfType<Led>().Single().Value);
        }

        [Fact]
        public void SignedBinaryStepsThroughTheSignBitAndRefusesRangesBeyondItsWidth()
        {
            this.ChooseAttachedBoard();
            NumericEdit edit = this.All(this.All(this.form).OfType<NumberScroll>().Single(s => s.Name == "DC_OFFSET")).OfType<NumericEdit>().Single();

            edit.DownButton();
            Assert.Equal(new byte[] { 0x20 }, this.usb.Registers[0x135]);
            edit.DownButton();
            Assert.Equal(new byte[] { 0x21 }, this.usb.Registers[0x135]);
            edit.UpButton();
            edit.UpButton();
            Assert.Equal(new byte[] { 0x00 }, this.usb.Registers[0x135]);

            var coercion = new SignedBinary(6, 63, 31);
            Assert.Equal(31, coercion.GetNextValue(edit, new NumericCoercionModeArgs(31)));
            Assert.Throws<ArgumentOutOfRangeException>(() => new SignedBinary(6, 63, 32));
            Assert.Throws<ArgumentOutOfRangeException>(() => new TwosComp(8, -129, 127));
        }

        [Fact]
        public void QuickConfigureWritesTheLinkPllAndLmfcSettingsThatItComputes()
        {
            this.usb.StatusRegisters[0x006] = new byte[] { 0x01 };
            this.usb.StatusRegisters[0x302] = new byte[] { 10 };
            this.ChooseAttachedBoard();
            this.Find<ComboBox>("comboBoxDualLink").SelectedItem = "single link";
            this.Find<ComboBox>("comboBoxJESD").SelectedIndex = 0;
            this.Find<ComboBox>("comboBoxInterp").SelectedItem = "2";
            this.Find<CheckBox>("checkBoxPLL").Checked = true;
            this.Find<NumericEdit>("numericEditrefClk").Value = 160e6;
            this.Find<NumericEdit>("Fin").Value = 400e6;

            this.Find<System.Windows.Forms.Button>("DacOnly").PerformClick();

            Func<int, byte> reg = a => this.usb.Registers[a].Single();
            Assert.Equal(0x01, reg(0x112));
            // PLL: 1.5 GHz from 160 MHz / 4 is round(18.75) = 19; the 6 GHz VCO takes the first row of the table
            Assert.Equal(2, reg(0x8C));
            Assert.Equal(19, reg(0x85));
            Assert.Equal(0x44, reg(0x1B6));
            // mode 0 with subclass 1: L = 8 with scrambling, checksum 0x4B
            Assert.Equal(0x87, reg(0x453));
            Assert.Equal(0x4B, reg(0x45D));
            // subclass 1 delay (10 - 5) * 4 / F
            Assert.Equal(20, reg(0x304));
            Assert.Equal(20, reg(0x305));
            Assert.Equal(0x01, reg(0x300));
        }

        [Fact]
        public void TheCalibrationAveragesTheCodesOfEachDacAndWritesThemBack()
        {
            var app = new InitializeApp();
            app.ActiveBoard = app.GetListOfBoards().Single(b => b.IsAttached);
            this.usb.StatusRegisters[0x0E9] = new byte[] { 0x80 };
            this.usb.StatusRegisters[0x0EB] = new byte[] { 0x25 };

            new AD9144Calibrate(app.ActiveBoard.GetChip("AD9144"));

            List<byte[]> writes = this.usb.Writes.Select(w => w.Value).ToList();
            Assert.Equal(4, writes.Count(w => w.SequenceEqual(new byte[] { 0x00, 0xED, 0xA6 })));
            Assert.Equal(4 * 51, writes.Count(w => w.SequenceEqual(new byte[] { 0x00, 0xEB, 0x25 })));
            Assert.Equal(
                new[] { new byte[] { 0x00, 0xEA, 0x3F }, new byte[] { 0x00, 0xEB, 0x25 }, new byte[] { 0x00, 0xEC, 0x80 }, new byte[] { 0x00, 0xEC, 0x00 } },
                writes.Skip(writes.Count - 4));
        }

        [Fact]
        public void ABoardListThatFailsValidationEndsTheProgramWithItsMessage()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hscspi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "boards"));
            try
            {
                File.Copy(Path.Combine("boards", "BoardSchema.xsd"), Path.Combine(folder, "boards", "BoardSchema.xsd"));
                File.WriteAllText(Path.Combine(folder, "boards", "PublicBoards.xml"),
                    File.ReadAllText(Path.Combine("boards", "PublicBoards.xml")).Replace("<GUI>", "<Gui>x</Gui><GUI>"));
                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DortaTor.HSC.SPI.GUI.exe") + "\"")
                {
                    WorkingDirectory = folder,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (Process program = Process.Start(start))
                {
                    string output = program.StandardOutput.ReadToEnd();
                    Assert.True(program.WaitForExit(60000));
                    Assert.Equal(255, program.ExitCode);
                    Assert.Contains("Gui", output);
                    Assert.Contains("PublicBoards.xml", output);
                    Assert.Contains("Line: 4", output);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
