/*
 * Tests MainViewModel's conversion of macro recordings to hex in a temp folder. A recording is
 * written in the macro format and converted through the view model. The output is compared with
 * what HexGenerator produces for the same file opened through MacroManager, and with literal
 * lines. xUnit builds a new instance for every test, so each test gets its own folder, which
 * Dispose deletes recursively.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation.CodeGeneration.Generators;
using DortaTor.Csa.Evaluation.UI.Models;
using DortaTor.Csa.Objects;
using MacroToHexConverter.ViewModels;
using Xunit;

namespace MacroToHexConverter.Tests
{
    public class ConverterTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps one test's source and output files away from any other
        /// test's files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ConverterTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose() => Directory.Delete(this.folder, true);

        [Fact]
        public void ARecordedMacroConvertsToTheHexThatTheHexGeneratorWritesForIt()
        {
            // Lines as the macro tool saves a recording: context, named arguments, nested commands and comments.
            var source = Path.Combine(this.folder, "Setup.acemacro");
            File.WriteAllLines(source, new[]
            {
                "# Bring up the chip",
                @"@\System\Subsystem_1\Board\Chip: WriteRegister(Address = 0x20, Data = 0x5F);",
                @">> @\System\Subsystem_1\Board\Chip: RawWriteRegister(0x21, 8'h0A);",
                @"[skip]@\System\Subsystem_1\Board\Chip: ReadRegister(0x20); // check",
            });
            var viewModel = new MainViewModel { SourceFile = source };

            // OrderBy makes the check independent of the order in which the view model lists its
            // two formats.
            Assert.Equal(new[] { "BuiltIn.ACE Hex", "BuiltIn.Hex" }, viewModel.OutputFormats.OrderBy(f => f));
            viewModel.SelectedFormat = "BuiltIn.Hex";
            Assert.True(viewModel.CanConvert);
            Assert.True(viewModel.Convert());

            var expected = new HexGenerator().Generate(new MacroManager(new ObjectStore()).OpenMacro(source));
            // The output is written next to the source, under the same name with a .txt extension:
            // Setup.acemacro gives Setup.txt.
            Assert.Equal(expected, File.ReadAllText(Path.Combine(this.folder, "Setup.txt")));
            // Values lose the 0x prefix and leading zeros, so 8'h0A is written as A, and the read
            // line has no data field.
            Assert.Equal(new[] { "# Bring up the chip", "W \t20\t5F\t", "W \t21\tA\t", "R \t20\t" }, File.ReadAllLines(viewModel.TargetFile));

            // Unticked options leave comments, nested and skipped commands out.
            viewModel.IncludeOptions.ToList().ForEach(o => o.IsSelected = false);
            Assert.True(viewModel.Convert());
            Assert.Equal(new[] { "W \t20\t5F\t" }, File.ReadAllLines(viewModel.TargetFile));
        }

        [Fact]
        public void AMissingMacroFileIsReportedAndNothingIsWritten()
        {
            // Nothing creates this file, so the source path names a missing macro.
            var viewModel = new MainViewModel { SourceFile = Path.Combine(this.folder, "Gone.acemacro") };

            // CanConvert accepts a source path whose file does not exist; the missing file is only
            // caught inside Convert, which returns false and sets StatusMessage.
            Assert.True(viewModel.CanConvert);
            Assert.False(viewModel.Convert());
            Assert.Contains("does not exist", viewModel.StatusMessage);
            // TargetFile is still derived from the source path after the failure, so the check
            // looks at the exact file that would have been written.
            Assert.False(File.Exists(viewModel.TargetFile));
        }
    }
}
