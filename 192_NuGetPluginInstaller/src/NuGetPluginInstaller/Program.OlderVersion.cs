/*
 * Installs NuGet packages from one or more source folders into a destination folder from the
 * command line. Main requires exactly two arguments and passes them on; the installer merges the
 * sources, picks the latest package versions whose Id contains "Board.", drops those the
 * destination already holds and installs the rest. The exit code is 1 for bad usage, -1 if any
 * install threw, otherwise 0.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

using NuGet;

namespace NugetPluginInstaller
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: " + AppDomain.CurrentDomain.FriendlyName + " \"Source path\" \"Destination path\"");
                return 1;
            }

            NuGetPluginInstaller objector = new NuGetPluginInstaller();

            return objector.NewMethod(args);
        }
    }
    class NuGetPluginInstaller
    {



        public int NewMethod(string[] args)
        {
            int r = 0;
            // FileMode.Create truncates any earlier log, so the temp file only holds the current
            // run's trace output.
            System.IO.FileStream stream = new FileStream(Path.GetTempPath() + "NuGetPLuginInstaller.log", FileMode.Create);
            TextWriterTraceListener tracer = new TextWriterTraceListener(stream);
            Trace.Listeners.Add(tracer);
            // The first argument may name several sources split by semicolons, so "a;b" yields two
            // repositories.
            string[] SPath = args[0].Split(';');
            string DPath = args[1];
            PackageRepositoryFactory factory = new PackageRepositoryFactory();
            List<IPackageRepository> Repos = new List<IPackageRepository>();
            foreach(string s in SPath){
                Repos.Add(factory.CreateRepository(s+"\\"));
            }
            
            


            var mgr = new AggregateRepository(Repos);



            # region Find package by any means necessary

            foreach (var repository in mgr.Repositories)
            {
                Trace.WriteLine("Package Source: " + repository.Source);
            }

            IQueryable<IPackage> x = mgr.GetPackages();

            var ids = from w in x
                       where (w.Id.Contains("Board."))
                       orderby w.Id
                       select w;

            var IdList = ids.AsCollapsed();
            // Only packages flagged as the latest version are kept from the collapsed query.
            var IdList2 = IdList.Where(p => p.IsLatestVersion).ToList();
            var mgr2 = new PackageManager(mgr, DPath);
            
            #endregion
            mgr2.LocalRepository.PackageSaveMode = PackageSaveModes.Nuspec;

            mgr2.Logger = new myLogger();
            
            mgr2.LocalRepository.GetPackages();

            // Subtracts the packages already in the destination repository, so a rerun installs
            // only what remains.
            var thing = IdList2.Except(mgr2.LocalRepository.GetPackages()); ;

            foreach (var p in thing)
            {
                Console.WriteLine("Installing " + p.Id + " " + p.Version);
                
                try {
                    // Dependencies are installed too (ignoreDependencies is false) and prerelease
                    // versions are allowed.
                    mgr2.InstallPackage(p, false, true);               

                }
                catch (Exception e){
                    Console.WriteLine("Failed to install " + p.Id + " " + e.Message);
                    // A failure marks the result -1 but the loop keeps installing the remaining
                    // packages.
                    r = -1;
                } 
            }

            
            // The flush writes the buffered source list to the log before the listener is removed.
            Trace.Flush();
            Trace.Listeners.Remove(tracer);
            tracer.Dispose();


            return r;
        }
    }
    public class myLogger : ILogger, IFileConflictResolver
    {


        public FileConflictResolution ResolveFileConflict(string message)
        {
            Console.WriteLine(message + " ignoring");

            // Ignore leaves the existing file in place instead of overwriting it.
            return FileConflictResolution.Ignore;
        }

        public void Log(MessageLevel level, string message, params object[] args)
        {
            // The message is used as a format string, with args filling its placeholders.
            Console.WriteLine(message, args);
        }
    }
}
