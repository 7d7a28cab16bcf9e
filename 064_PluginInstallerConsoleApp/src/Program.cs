/*
 * Checks for exactly two arguments and keeps only the source paths that exist as directories. It
 * then runs the installer and waits at most ten minutes for it. It returns 1 on a usage error or a
 * timeout, and otherwise the installer's own result.
 */
using System;
using System.IO;
using System.Linq;

namespace PluginInstallerConsoleApp
{
    class Program
    {

        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: " + AppDomain.CurrentDomain.FriendlyName + " " + "\"Source path\"" + " " + "\"Destination path\"");
                return 1;
            }

            // Example: "a;b" where only a exists gives [a]; if none exist, an empty array is
            // passed on.
            var sources = args[0].Split(';').Where(path => Directory.Exists(path)).ToArray();
            var destination = args[1];

            var pluginInstaller = new PluginInstaller();
            var task = pluginInstaller.InstallPluginAsync(sources, destination);
            // 10 × 60 × 1000 = 600000 ms, ten minutes.
            var taskFinished = task.Wait(10 * 60 * 1000);
            if (taskFinished == false)
            {
                Console.WriteLine("Timeout: Plug-in installation has been runnig over 10 minutes.");
                // Main returns without waiting for the installer task.
                return 1;
            }
            return task.Result;
        }
    }
}
