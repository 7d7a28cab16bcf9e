/*
 * Drives the main form as a user would and checks controls and registers against each other. The
 * constructor points the current directory at the test output folder, builds the form, and takes
 * the AD9144 chip of the one attached board from InitializeApp. Each test presets registers
 * through that chip, chooses the board, acts on a control or button, and then reads registers or
 * control state back, so every test relies on the form and this chip seeing the same registers.
 * The last test instead starts the program as its own process over a broken board list and checks
 * how it exits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DortaTor.HSC.SPI.Backend;
using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;
using Xunit;

namespace DortaTor.HSC.SPI.GUI.Tests
{
    /// <summary>
    /// The program as its user runs it: the main form over the board list, chip XML and GUI schema of the program
    /// folder, with the AD9144 board that the setting attaches through the Evaluation Board Service stand-in (a
    /// register memory), whose registers the backend sets and reads.
    /// </summary>
    public sealed class GuiTests : IDisposable
    {
        /// <summary>
        /// The form under test; xUnit builds a new class instance for each test and calls Dispose
        /// after it, so every test gets a fresh form.
        /// </summary>
        private readonly HSCDemoGUI form;
        /// <summary>
        /// Handle used to preset registers before the GUI reads them and to check what the GUI
        /// wrote.
        /// </summary>
        private readonly Chip dac;

        public GuiTests()
        {
            // Relative paths, such as the boards folder that the last test copies from, resolve
            // against the test output folder rather than wherever the runner was started.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            this.form = new HSCDemoGUI();
            var app = new InitializeApp();
            // Single throws unless exactly one listed board reports IsAttached, so a setup without
            // an attached board fails here and not inside a test.
            app.ActiveBoard = app.GetListOfBoards().Single(b => b.IsAttached);
            this.dac = app.ActiveBoard.GetChip("AD9144");
        }

        public void Dispose()
        {
            this.form.Dispose();
        }

        /// <summary>
        /// Controls.Find with true searches every descendant; First throws when no control of that
        /// name has type T, so a renamed control fails loudly.
        /// </summary>
        private T Find<T>(string name) where T : Control => this.form.Controls.Find(name, true).OfType<T>().First();

        /// <summary>
        /// Depth-first and pre-order: each child comes before its own descendants, and the parent
        /// itself is left out.
        /// </summary>
        private IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(this.All(c)));

        /// <summary>
        /// The list order is asserted before selecting, which guarantees that index 0 is the
        /// attached board whose selection builds the tabs.
        /// </summary>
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
            // Registers are preset before the board is chosen because choosing it performs the
            // first read. The value 0x07, a run of three low bits, is what the thermometer check
            // below expects to see as 3.
            this.dac.WriteAddress(0x084, 0x02);
            this.dac.WriteAddress(0x201, 0x07);

            this.ChooseAttachedBoard();

            Assert.Equal(new[] { "Quick start", "DAC" }, this.Find<TabControl>("tabControl1").TabPages.Cast<TabPage>().Select(t => t.Text));
            // Ordinal order compares character codes, so "PLLBandGraphElement" comes before
            // "PageElement" ('L' is 0x4C, 'a' is 0x61).
            var kinds = this.All(this.form).OfType<UIElement>().Select(e => e.GetType().Name).Distinct().OrderBy(n => n, StringComparer.Ordinal);
            Assert.Equal(new[] { "ButtonElement", "ChromiumStartupElement", "Indicator", "ManualGroupElement", "NCOElement", "NumberScroll", "OptionElement", "PLLBandGraphElement", "PageElement", "TableGroupElement", "ThermometerElement" }, kinds);
            // Both Single calls require exactly one Indicator with exactly one Led inside it; its
            // on state follows from the 0x02 preset above.
            Assert.True(this.All(this.All(this.form).OfType<Indicator>().Single()).OfType<Led>().Single().Value);
            Assert.Equal(3, this.All(this.form).OfType<ThermometerElement>().SelectMany(this.All).OfType<Tank>().Single().Value);
        }

        [Fact]
        public void AValueChangedOnAControlIsWrittenAndARegisterReadRefreshesTheControls()
        {
            // Both registers are cleared so that the control starts at 0 and one step up writes
            // exactly 0x01.
            this.dac.WriteAddress(0x040, 0x00);
            this.dac.WriteAddress(0x041, 0x00);
            this.ChooseAttachedBoard();
            NumberScroll scroll = this.All(this.form).OfType<NumberScroll>().Single(s => s.Name == "IDAC_FS_ADJ");
            NumericEdit edit = this.All(scroll).OfType<NumericEdit>().Single();
            // Captured so the test can show that an accepted write leaves the control's colour
            // unchanged.
            System.Drawing.Color back = scroll.BackColor;

            edit.UpButton();

            Assert.Equal(0x01, this.dac.ReadAddress(0x040));
            Assert.Equal(back, scroll.BackColor);

            // The registers are changed behind the GUI, so only the Read all button can bring 0x10
            // into the edit; 0x084 is preset again so the LED check still holds.
            this.dac.WriteAddress(0x040, 0x10);
            this.dac.WriteAddress(0x084, 0x02);
            this.Find<System.Windows.Forms.Button>("buttonReadAll").PerformClick();

            Assert.Equal(0x10, edit.Value);
            Assert.True(this.All(this.All(this.form).OfType<Indicator>().Single()).OfType<Led>().Single().Value);
        }

        [Fact]
        public void SignedBinaryStepsThroughTheSignBitAndRefusesRangesBeyondItsWidth()
        {
            this.dac.WriteAddress(0x135, 0x00);
            this.ChooseAttachedBoard();
            NumericEdit edit = this.All(this.All(this.form).OfType<NumberScroll>().Single(s => s.Name == "DC_OFFSET")).OfType<NumericEdit>().Single();

            // Starting from 0, one step down writes 0x20, the top bit of the 6-bit field on its
            // own, and the next gives 0x21. Two steps up go back through 0x20 to 0x00.
            edit.DownButton();
            Assert.Equal(0x20, this.dac.ReadAddress(0x135));
            edit.DownButton();
            Assert.Equal(0x21, this.dac.ReadAddress(0x135));
            edit.UpButton();
            edit.UpButton();
            Assert.Equal(0x00, this.dac.ReadAddress(0x135));

            // GetNextValue leaves 31 as it is. With 6 bits and one of them for the sign,
            // magnitudes stop at 31, so 32 is refused, just as -129 is for 8-bit two's complement,
            // whose range is -128 to 127.
            var coercion = new SignedBinary(6, 63, 31);
            Assert.Equal(31, coercion.GetNextValue(edit, new NumericCoercionModeArgs(31)));
            Assert.Throws<ArgumentOutOfRangeException>(() => new SignedBinary(6, 63, 32));
            Assert.Throws<ArgumentOutOfRangeException>(() => new TwosComp(8, -129, 127));
        }

        [Fact]
        public void QuickConfigureWritesTheInterpolationAndLmfcDelayThatItComputes()
        {
            // Both presets must be in place before the board is chosen; the 10 at 0x302 is where
            // the delay arithmetic below starts.
            this.dac.WriteAddress(0x006, 0x01);
            this.dac.WriteAddress(0x302, 10);
            this.ChooseAttachedBoard();
            // Every quick-start input is set before the click, since the click computes its writes
            // from the values the controls hold at that moment.
            this.Find<ComboBox>("comboBoxDualLink").SelectedItem = "single link";
            this.Find<ComboBox>("comboBoxJESD").SelectedIndex = 0;
            this.Find<ComboBox>("comboBoxInterp").SelectedItem = "2";
            this.Find<CheckBox>("checkBoxPLL").Checked = true;
            this.Find<NumericEdit>("numericEditrefClk").Value = 160e6;
            this.Find<NumericEdit>("Fin").Value = 400e6;

            // The click is the only step that writes 0x112 and 0x304 in this test.
            this.Find<System.Windows.Forms.Button>("DacOnly").PerformClick();

            // The registers of the chip's map, read back as the user reads them.
            Assert.Equal(0x01, this.dac.ReadAddress(0x112));
            // subclass 1 delay (10 - 5) * 4 / F
            Assert.Equal(20, this.dac.ReadAddress(0x304));
        }

        [Fact]
        public void QuickConfigureWaitsForAJesdModeAndWritesAnInRangeDelayOnTheOlderChipPath()
        {
            // Unlike the test above, 0x006 is cleared here; 0x302 and 0x303 are set to 1 before
            // the board is read.
            this.dac.WriteAddress(0x006, 0x00);
            this.dac.WriteAddress(0x302, 1);
            this.dac.WriteAddress(0x303, 1);
            this.ChooseAttachedBoard();
            this.Find<ComboBox>("comboBoxDualLink").SelectedItem = "single link";
            this.Find<ComboBox>("comboBoxInterp").SelectedItem = "2";
            // No JESD mode is chosen yet, so this click must leave 0x112 at 0x00.
            this.Find<System.Windows.Forms.Button>("DacOnly").PerformClick();
            Assert.Equal(0x00, this.dac.ReadAddress(0x112));

            // Once mode 0 is chosen, the same click goes through and writes the delay.
            this.Find<ComboBox>("comboBoxJESD").SelectedIndex = 0;
            this.Find<System.Windows.Forms.Button>("DacOnly").PerformClick();

            // mode 0: 8 LMFC steps; (1 - 3.5) mod 8 = 5.5, rounded to 6, times 4 / F
            Assert.Equal(24, this.dac.ReadAddress(0x304));
        }

        [Fact]
        public void AThermometerFlagsAValueThatIsNoRunOfLowBitsWithoutWritingIt()
        {
            // 0x05 is binary 101, which is not a run of low bits, so the first read after choosing
            // the board must already turn the thermometer red.
            this.dac.WriteAddress(0x201, 0x05);

            this.ChooseAttachedBoard();

            ThermometerElement thermometer = this.All(this.form).OfType<ThermometerElement>().Single();
            Assert.Equal(System.Drawing.Color.Red, thermometer.BackColor);

            // A valid read followed by an invalid one must end red again, and the register keeps
            // 0x05, which shows that flagging writes no corrected value.
            this.dac.WriteAddress(0x201, 0x07);
            this.Find<System.Windows.Forms.Button>("buttonReadAll").PerformClick();
            this.dac.WriteAddress(0x201, 0x05);
            this.Find<System.Windows.Forms.Button>("buttonReadAll").PerformClick();

            Assert.Equal(System.Drawing.Color.Red, thermometer.BackColor);
            Assert.Equal(0x05, this.dac.ReadAddress(0x201));
        }

        [Fact]
        public void ABoardListThatFailsValidationEndsTheProgramWithItsMessage()
        {
            // A unique temp folder keeps repeated or parallel runs apart; the finally block
            // deletes it.
            string folder = Path.Combine(Path.GetTempPath(), "hscspi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "boards"));
            try
            {
                // The schema is copied unchanged. Replace puts an extra "<Gui>x</Gui>" before
                // every "<GUI>", so the board list no longer validates.
                File.Copy(Path.Combine("boards", "BoardSchema.xsd"), Path.Combine(folder, "boards", "BoardSchema.xsd"));
                File.WriteAllText(Path.Combine(folder, "boards", "PublicBoards.xml"),
                    File.ReadAllText(Path.Combine("boards", "PublicBoards.xml")).Replace("<GUI>", "<Gui>x</Gui><GUI>"));
                // The program runs as a separate process under mono because the failure ends it.
                // The working directory is the temp folder, so it reads the broken list.
                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DortaTor.HSC.SPI.GUI.exe") + "\"")
                {
                    WorkingDirectory = folder,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                };
                // MONO_IOMAP=all lets Mono resolve file paths regardless of letter case and path
                // separator.
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (Process program = Process.Start(start))
                {
                    // Standard output is read to the end before waiting, so the child cannot block
                    // on a full pipe; the wait is capped at 60 seconds.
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
