/*
 * Tests the macro tool end to end. Transactions run while IsRecording is on are recorded, and a
 * saved macro plays back from file. Play stops at a failing command and pauses at a breakpoint. A
 * session element saves and restores macros, a recorded sequence transaction plays its macro, and
 * a macro is exported through a code generator. Each test instance gets a fresh transaction
 * manager, object store, macro manager, view model and temp file. CountTransaction.Total is
 * static, so the constructor resets it to 0.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.CodeGeneration;
using DortaTor.Csa.Evaluation.CodeGeneration.Generators;
using DortaTor.Csa.Evaluation.CodeGeneration.Interfaces;
using DortaTor.Csa.Evaluation.UI.Models;
using MacroManagerSessionElement = DortaTor.Csa.Evaluation.UI.Models.Sessions.MacroManagerSessionElement;
using DortaTor.Csa.Evaluation.UI.Services;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.UI.Tests
{
    public class MacroTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".acemacro");
        private readonly TransactionManager transactionManager;
        private readonly ObjectStore store = new ObjectStore();
        private readonly MacroManager macroManager;
        private readonly MacroViewModel viewModel;

        public MacroTests()
        {
            // The broker creates transactions through TypeFactory, which finds them by component
            // name when a macro line is played.
            this.transactionManager = new TransactionManager(new TransactionBroker(new TypeFactory(), null, new TransactionPropertyParser()), new NoPolling());
            this.macroManager = new MacroManager(this.store);
            this.viewModel = new MacroViewModel(this.macroManager, this.store, this.transactionManager, null, null);
            CountTransaction.Total = 0;
        }

        public void Dispose() => File.Delete(this.file);

        /// <summary>
        /// Builds a macro line from the transaction's component name, the arguments in parentheses
        /// and a semicolon; Line&lt;CountTransaction&gt;("Step = 3") gives that name followed by
        /// "(Step = 3);".
        /// </summary>
        private static string Line<T>(string arguments) => typeof(T).ComponentName() + "(" + arguments + ");";

        [Fact]
        public void TheMacroToolRecordsWhatTheUserRunsAndPlaysTheSavedMacroBack()
        {
            var macro = new Macro { Name = "Setup" };
            this.viewModel.AddMacro(macro);
            this.viewModel.CurrentMacro = macro;
            this.viewModel.IsRecording = true;

            var count = TransactionManager.TransactionBroker.Create<CountTransaction>();
            count.Step = 3;
            // Only this run is recorded; the run after IsRecording is turned off adds no command.
            TransactionManager.ExecuteTransaction(count);
            this.viewModel.IsRecording = false;
            TransactionManager.ExecuteTransaction(count);

            Assert.Equal(Line<CountTransaction>("Step = 3"), macro.MacroCommands.Single().Command);
            Assert.True(this.macroManager.SaveMacro(macro, this.file));

            // Reset so that only the playback counts: the one recorded step of 3 gives Total 3.
            CountTransaction.Total = 0;
            Assert.True(this.viewModel.PlayMacroFile(this.file));
            Assert.Equal(3, CountTransaction.Total);
        }

        [Fact]
        public void AMacroLineGivesItsNestingContextAndComment()
        {
            var command = new MacroCommand(">> @Board.Dac: Foo(1); # sets the DAC");

            Assert.Equal(2, command.Level);
            Assert.True(command.IsContextAware);
            Assert.Equal("Board.Dac", command.TargetPath);
            Assert.Equal("sets the DAC", command.Comment);
            Assert.Equal(">> Foo(1);", command.PrefixedShortCommand);
            // A nested line is only played as part of the command above it.
            Assert.True(command.Skip);
        }

        [Fact]
        public void PlayStopsAtTheFirstFailingCommandAndKeepsItsError()
        {
            // The lines run Count 1, then the failing transaction, then Count 5; the bare "1" sets
            // Step. A Total of 1 afterwards shows the third line never ran.
            File.WriteAllLines(this.file, new[] { Line<CountTransaction>("1"), Line<FailTransaction>(string.Empty), Line<CountTransaction>("5") });

            Assert.False(this.viewModel.PlayMacroFile(this.file));

            var commands = this.viewModel.CurrentMacro.MacroCommands;
            Assert.Equal(1, CountTransaction.Total);
            // The failing line is marked RanWithError with the exception's message kept, and the
            // line after it stays Idle.
            Assert.Equal(MacroCommandState.RanWithError, commands[1].State);
            Assert.Contains("the chip did not answer", commands[1].ErrorMessage);
            Assert.Equal(MacroCommandState.Idle, commands[2].State);
        }

        [Fact]
        public void PlayPausesAtABreakpointUntilContinued()
        {
            // Line two has a breakpoint and line three is skipped. Play runs line one (Total 1)
            // and pauses before line two; Continue then adds 10 but not 100, giving 11.
            File.WriteAllLines(this.file, new[] { Line<CountTransaction>("1"), "[break]" + Line<CountTransaction>("10"), "[skip]" + Line<CountTransaction>("100") });
            var macro = this.macroManager.OpenMacro(this.file);

            // Play returns true while paused at the breakpoint.
            Assert.True(this.viewModel.Play(macro));
            Assert.True(this.viewModel.IsPlayPaused);
            Assert.Equal(1, CountTransaction.Total);

            this.viewModel.ContinuePlayCommand.Execute(null);

            Assert.False(this.viewModel.IsPlayPaused);
            Assert.Equal(11, CountTransaction.Total);
        }

        [Fact]
        public void TheSessionKeepsItsMacros()
        {
            var macro = new Macro("Setup", this.file, new MacroCommand(Line<CountTransaction>("2")), new MacroCommand(Line<CountTransaction>("3")));
            var element = new MacroManagerSessionElement("macros", 0, this.store, this.macroManager);
            element.Open();
            this.macroManager.AddMacro(macro);
            var saved = new XElement("Session");
            // Save writes the macros into the Session element. Close then empties the manager, so
            // the later Open(saved) must restore them from the XML alone.
            element.Save(saved);
            element.Close();
            Assert.Empty(this.macroManager.Macros);

            element.Open(saved);

            var restored = this.macroManager.Macros.Single();
            Assert.Equal("Setup", restored.Name);
            Assert.Equal(new[] { Line<CountTransaction>("2"), Line<CountTransaction>("3") }, restored.MacroCommands.Select(c => c.Command));
            // The store's root ends up holding the macro manager as its single child.
            Assert.Same(this.macroManager, this.store.RootNode.Children.Single());
        }

        [Fact]
        public void ARecordedSequencePlaysItsMacroOnItsDevice()
        {
            File.WriteAllLines(this.file, new[] { Line<CountTransaction>("4") });
            var device = new Devices.VirtualDevice();
            // Context is the device the sequence runs on; MacroPath points at a one-line macro
            // with Step 4.
            var sequence = new RealRecordedSequenceTransaction(this.macroManager) { MacroPath = this.file, Context = device };

            TransactionManager.ExecuteTransaction(sequence);
            sequence.TryThrow();
            TransactionManager.ExecuteTransaction(sequence);
            sequence.TryThrow();

            // Two runs of the one-line macro with Step 4 give 4 + 4 = 8.
            Assert.Equal(8, CountTransaction.Total);
        }

        [Fact]
        public void AMacroIsExportedInTheLanguagePicked()
        {
            // Only the macro generator is registered, so it is the single language offered.
            var exporter = new SourceCodeExporterService(new CodeGeneratorFactory(new TypeFactory(), new ICodeGenerator[] { new MacroGenerator() }));
            var export = new LanguageExportViewModel(exporter)
            {
                Macro = new Macro("Setup", null, new MacroCommand(Line<CountTransaction>("1")) { Skip = true }),
            };
            var exported = false;
            // The flag shows that ExportAction was called when the export ran.
            export.ExportAction = () => exported = true;

            Assert.Equal(new[] { "ACE Macro" }, export.Languages);
            export.SelectedLanguage = "ACE Macro";
            export.ExportCommand.Execute(null);

            Assert.True(exported);
            Assert.Contains(Line<CountTransaction>("1") + " [skip]", export.GeneratedSource);
        }
    }
}
