/*
 * Sends every NuGet log call to the console as plain text, without a prefix. The level is ignored,
 * so debug and error messages look alike. The async variants do the same write on the thread pool
 * and return that task.
 */
using NuGet.Common;
using System;
using System.Threading.Tasks;

namespace PluginInstallerConsoleApp
{
    public class PluginInstallerLogger : ILogger
    {
        public void LogDebug(string data)
        {
            Console.WriteLine(data);
        }

        public void LogVerbose(string data)
        {
            Console.WriteLine(data);
        }

        public void LogInformation(string data)
        {
            Console.WriteLine(data);
        }

        public void LogMinimal(string data)
        {
            Console.WriteLine(data);
        }

        public void LogWarning(string data)
        {
            Console.WriteLine(data);
        }

        public void LogError(string data)
        {
            Console.WriteLine(data);
        }

        public void LogInformationSummary(string data)
        {
            Console.WriteLine(data);
        }

        /// <summary>
        /// The level is not used, so every message is printed.
        /// </summary>
        public void Log(LogLevel level, string data)
        {
            Console.WriteLine(data);
        }

        public Task LogAsync(LogLevel level, string data)
        {
            // The returned task completes once the line has been written.
            return Task.Run(() => { Console.WriteLine(data); });
        }

        public void Log(ILogMessage message)
        {
            Console.WriteLine(message.Message);
        }

        public Task LogAsync(ILogMessage message)
        {
            return Task.Run(() => { Console.WriteLine(message.Message); });
        }
    }
}
