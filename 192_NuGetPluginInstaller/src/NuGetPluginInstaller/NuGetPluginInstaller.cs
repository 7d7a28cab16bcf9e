/*
 * Installs or updates packages whose ids begin with "Board." or "Hardware." from one or more
 * source folders into an install folder, then walks their dependencies and installs any that are
 * missing. NewMethod builds one aggregate repository from all sources, keeps the latest version of
 * each matching package, and for each one installs it when its id is absent locally or updates it
 * when a different version is present, then calls CheckDependents. The shared returnCode starts at
 * 0 and is set to -1 by failed installs and updates and by the damaged-package path, and it
 * becomes the result. preRelease decides whether pre-release versions count as latest throughout.
 * Progress goes to the console, while Trace output goes to a log file in the temp folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Versioning;

using NuGet;
using System.Diagnostics;

namespace NuGetPluginInstaller
{
    class NuGetPluginInstaller
    {
        /// <summary>
        /// Shared by NewMethod, updatepackage and CheckDependents.
        /// </summary>
        int returnCode;

        // installed pacakge manager 
        PackageManager packageManager;
        /// <summary>
        /// True selects IsAbsoluteLatestVersion below and lets install, update and dependency
        /// resolution choose pre-release versions.
        /// </summary>
        bool preRelease = true;

        public int NewMethod(string[] packageSourcePaths, string packageInstallPath)
        {
            // File.Create replaces any log left by an earlier run; the listener sends Trace output
            // here until the finally block removes it.
            FileStream fileTarget = File.Create(Path.GetTempPath() + "NuGetPLuginInstaller.log");
            TextWriterTraceListener textTarget = new TextWriterTraceListener(fileTarget);
            Trace.Listeners.Add(textTarget);
            try
            {

            PackageRepositoryFactory factory = new PackageRepositoryFactory();

            var packageSources = new List<IPackageRepository>();
            foreach (var packageSourcePath in packageSourcePaths)
            {
                packageSources.Add(factory.CreateRepository(packageSourcePath + "\\"));
            }

            AggregateRepository packageRepository = new AggregateRepository(packageSources);
            foreach (var s in packageRepository.Repositories)
            {
                Trace.WriteLine("Package Source: " + s.Source);
            }

            IQueryable<IPackage> packageListQuery = packageRepository.GetPackages().Where(p => p.Id.StartsWith("Board.") || p.Id.StartsWith("Hardware."));
            IEnumerable<IPackage> packageList = packageListQuery.OrderBy(p => p.Id).AsCollapsed(); ;

            if (preRelease)
            {
                // ToList evaluates the query once, so the loop below does not query the sources
                // again.
                packageList = packageList.Where(p => p.IsAbsoluteLatestVersion).ToList();
            }
            else
            {
                packageList = packageList.Where(p => p.IsLatestVersion).ToList();
            }

            packageManager = new PackageManager(
                sourceRepository: packageRepository,
                path: packageInstallPath);

            // Installed packages keep only their .nuspec in the install folder, not the .nupkg.
            packageManager.LocalRepository.PackageSaveMode =  PackageSaveModes.Nuspec ;
            packageManager.Logger = new myLogger();

            IPackageRepository localRepository = packageManager.LocalRepository;

            foreach (var package in packageList)
            {
                try
                {
                    // Example: local has Board.X 1.0 and the source's latest is 1.1, so the id
                    // exists but this version does not and the package is updated; if 1.1 is
                    // already installed, neither branch runs and only dependencies are checked.
                    bool exists = localRepository.Exists(package.Id);
                    if (!exists)
                    {
                        Console.WriteLine("Installing " + package.Id + " " + package.Version);
                        try
                        {
                            // Passing false for ignoring dependencies means the package's
                            // dependencies are installed with it.
                            packageManager.InstallPackage(package, false, preRelease);

                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Failed to install " + package.Id + " " + e.Message);
                            returnCode = -1;
                        }
                    }
                    else if (!localRepository.Exists(package))
                    {
                        updatepackage(package);
                    }

                CheckDependents(package);
                }
                catch
                {
                    // Any exception from the existence checks, the update or the dependency walk
                    // lands here; the package is treated as damaged, returnCode becomes -1 even if
                    // the forced update then succeeds, and a failure there is only printed.
                    Console.WriteLine("Installed package " + package.Id + " is damaged; forcing update");
                    returnCode = -1;
                    try
                    {
                        updatepackage(package);
                        CheckDependents(package);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Failed to update " + package.Id + " " + e.Message);
                    }
                }
            }

            // Flushed so all lines reach the file before the listener is removed in the finally
            // block.
            Trace.Flush();
            return returnCode;
            }
            finally
            {
                // Removed before disposal so later Trace calls do not write to a closed stream.
                Trace.Listeners.Remove(textTarget);
                textTarget.Dispose();
            }
        }

        /// <summary>
        /// Failures are printed and set returnCode to -1 instead of being thrown; false leaves
        /// dependencies alone, and CheckDependents deals with them afterwards.
        /// </summary>
        private void updatepackage(IPackage p)
        {
            Console.WriteLine("Updating " + p.Id);
            try
            {
                packageManager.UpdatePackage(p, false, preRelease);

            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to update " + p.Id + " " + e.Message);
                returnCode = -1;
            }
        }

        /// <summary>
        /// Depth-first walk of p's dependencies for the .NET Framework 4.0 Client Profile: each
        /// dependency is resolved against the source repositories; if missing locally it is
        /// installed, otherwise it is recursed into. An unresolvable dependency ends the loop over
        /// p's remaining dependencies without changing returnCode.
        /// </summary>
        private void CheckDependents(IPackage p)
        {
            IEnumerable<PackageDependency> dependents = p.GetCompatiblePackageDependencies(new FrameworkName(".NETFramework,Version=v4.0,Profile=Client"));

            foreach (PackageDependency dependent in dependents)
            {
                var localPackage = packageManager.SourceRepository.ResolveDependency(dependent, preRelease, false);
                if (localPackage == null)
                {
                    Console.WriteLine("Failed to resolve depenedency " + dependent.Id + dependent.VersionSpec);
                    break;
                }

                if (!packageManager.LocalRepository.Exists(localPackage))
                {
                    Console.WriteLine("Installing Missing Dependency " + localPackage.Id + " " + localPackage.Version);
                    try
                    {
                        packageManager.InstallPackage(localPackage, false, preRelease);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Failed to install " + localPackage.Id + " " + e.Message);
                        returnCode = -1;
                    }
                    // No recursion here, since InstallPackage was asked to bring in this package's
                    // own dependencies.
                    continue;
                }
                CheckDependents(localPackage);
            }
        }
    }

    /// <summary>
    /// Writes NuGet log messages to the console and answers every file conflict with Ignore.
    /// </summary>
    public class myLogger : ILogger, IFileConflictResolver
    {
        public FileConflictResolution ResolveFileConflict(string message)
        {
            Console.WriteLine(message + " ignoring");
            return FileConflictResolution.Ignore;
        }

        public void Log(MessageLevel level, string message, params object[] args)
        {
            // message is used as the format string, with args filling its placeholders.
            Console.WriteLine(message, args);
        }
    }
}
