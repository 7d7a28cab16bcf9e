/*
 * Drives CreateEvalSystemDumpCommand with fake file dialogs and message boxes. It can run only
 * once EvalSystemManager holds a system, and it writes to the picked path. A write into a missing
 * folder sets Abort and shows exactly one error box. Each test gets its own folder under
 * TestFolders, which Dispose deletes.
 */
using System;
using System.IO;
using DortaTor.Csa.App.UI.Commands;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Transactions;
using Xunit;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.App.UI.Tests
{
    /// <summary>
    /// Dumping the evaluation system to a file the user picks.
    /// </summary>
    public sealed class EvalSystemDumpTests : IDisposable
    {
        private readonly string folder = TestFolders.File("dump-" + Guid.NewGuid().ToString("N"));

        public EvalSystemDumpTests()
        {
            Directory.CreateDirectory(this.folder);
            // The manager is built and dropped, because the tests need the constructor's effect
            // and not the instance.
            new TransactionManager(new TransactionBroker(null, null, new TransactionPropertyParser()), new NoPolling());
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void DumpRunsOnceThereIsASystemAndAFailedWriteIsShown()
        {
            var systems = new EvalSystemManager();
            var dialogs = new FileDialogs { Path = Path.Combine(this.folder, "system.txt") };
            var messageBoxes = new MessageBoxes();
            var dump = new CreateEvalSystemDumpCommand(systems, new CreateEvalSystemDumpTransaction(systems), dialogs, messageBoxes);
            var changes = 0;
            dump.CanExecuteChanged += (s, e) => changes++;
            Assert.False(dump.CanExecute(null));

            // Assigning a system raises CanExecuteChanged exactly once.
            systems.System = new EvalSystem();
            Assert.Equal(1, changes);
            Assert.True(dump.CanExecute(null));

            dump.Execute(null);
            Assert.False(dump.Abort);
            Assert.True(File.Exists(dialogs.Path));

            // This folder is never created, so the write fails.
            dialogs.Path = Path.Combine(this.folder, "no such folder", "system.txt");
            dump.Execute(null);
            Assert.True(dump.Abort);
            Assert.Equal("Save Session Error!", Assert.Single(messageBoxes.Shown).Title);
        }
    }
}
