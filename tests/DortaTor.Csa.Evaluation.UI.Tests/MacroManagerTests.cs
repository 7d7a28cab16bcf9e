/*
 * Checks that OpenMacro reads [SKIP] and [Break] markers in any letter case, removes them from
 * each command's text and sets Skip or Breakpoint. Each test writes its own temporary .acemacro
 * file, which Dispose deletes.
 */
using System;
using System.IO;
using System.Linq;
using DortaTor.Csa.Evaluation.UI.Models;
using DortaTor.Csa.Objects;
using Xunit;

namespace DortaTor.Csa.Evaluation.UI.Tests
{
    public class MacroManagerTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".acemacro");

        public void Dispose() => File.Delete(this.file);

        [Fact]
        public void SkipAndBreakMarkersInAnyCaseAreTakenOutOfTheCommand()
        {
            File.WriteAllLines(this.file, new[] { "[SKIP]@Board.Dac: Foo(1);", "[Break]@Board.Dac: Foo(2);" });

            var commands = new MacroManager(new ObjectStore()).OpenMacro(this.file).MacroCommands;

            Assert.Equal(new[] { "@Board.Dac: Foo(1);", "@Board.Dac: Foo(2);" }, commands.Select(c => c.Command));
            Assert.True(commands[0].Skip);
            Assert.True(commands[1].Breakpoint);
        }
    }
}
