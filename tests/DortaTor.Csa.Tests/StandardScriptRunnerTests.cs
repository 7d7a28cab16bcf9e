/*
 * Runs a shell script that prints 100000 lines while no output writer is given, and checks that
 * the runner still ends within 20 seconds with exit code 4. The runner is aborted afterwards in
 * every case.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DortaTor.Csa.Scripting;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class StandardScriptRunnerTests
    {
        [Fact]
        public void ScriptPrintingMoreThanAPipeHoldsEndsWithoutAnOutputWriter()
        {
            // The program sets EXEDIR when it starts; a value another test left behind is kept.
            if (!Directory.Exists(Environment.ExpandEnvironmentVariables("%EXEDIR%")))
            {
                Environment.SetEnvironmentVariable("EXEDIR", Path.GetTempPath());
            }

            var runner = new StandardScriptRunner();
            runner.Init("Shell", "None", new Uri("/bin/sh"), new[] { "*.sh" });

            var run = Task.Run(() => runner.Execute("yes hello | head -n 100000\nexit 4"));
            try
            {
                Assert.True(run.Wait(20000));
                Assert.Equal(4, run.Result);
            }
            finally
            {
                // Aborting in finally stops the process if the wait ran out before the script
                // ended.
                runner.Abort();
            }
        }
    }
}
