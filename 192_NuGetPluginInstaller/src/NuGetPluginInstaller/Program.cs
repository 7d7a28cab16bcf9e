/*
 * Command-line entry point: needs exactly two arguments, splits the first on semicolons into
 * source paths, and returns the installer's result as the exit code.
 */
using System;

namespace NuGetPluginInstaller
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: " + AppDomain.CurrentDomain.FriendlyName + " \"Source path\" \"Destination path\"");
                // A wrong argument count exits with 1.
                return 1;
            }

            string[] sourcePaths = args[0].Split(';');
            string packageInstallPath = args[1];

            NuGetPluginInstaller NuGetPluginInstaller = new NuGetPluginInstaller();
            return NuGetPluginInstaller.NewMethod(sourcePaths, packageInstallPath);

        }
    }
}
