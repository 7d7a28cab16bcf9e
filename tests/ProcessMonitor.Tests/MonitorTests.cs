using System;
using System.Threading.Tasks;
using Xunit;

namespace DortaTor.Zenrator.App.ProcessMonitor.Tests
{
    public class MonitorTests
    {
        [Fact]
        public void MutexIsFreeForTheNextLauncherOnceTheProgramHasExited()
        {
            var mutexName = "PmTestAgain-" + Guid.NewGuid().ToString("N");

            Monitor.Run(mutexName, 5000, "/bin/true", null);

            // The first launcher's thread is still running; another launcher gets the mutex all the same.
            Task.Run(() => Monitor.Run(mutexName, 100, "/bin/true", null)).GetAwaiter().GetResult();
        }
    }
}
