/*
 * Runs the console server. It loads the native libiio library, then opens two WCF services on
 * named pipes, the controller finder and the controller service, and keeps them running until the
 * user types exit. The library is loaded before any host is built. Hosts in the shared list are
 * closed or aborted in a finally block once the try block ends.
 */
namespace DortaTor.Csa.IIOWCFServerHelper
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.ServiceModel;
    using IIOWCFServerHelper.ServiceImplementations;
    using System.Collections.Generic;
    using iio;

    public static class StartUp
    {
        /// <summary>
        /// Filled in Main. The finally block walks this list to shut hosts down, so a host must be
        /// added here to be closed.
        /// </summary>
        private static List<ServiceUtility> serviceUtilities = new List<ServiceUtility>();

        public static void Main(string[] args)
        {
            // Registered first so that an exception escaping Main is printed with a restart
            // notice. The handler only writes to the console and does not prevent the process from
            // terminating.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(ApplicationUnhandledExceptionHandler);

            try
            {
                Console.WriteLine("***********\t\tLibIIO WCF Server\t\t**********");
                Console.WriteLine(String.Format("***********\t\tVersion {0}\t\t\t**********", Assembly.GetExecutingAssembly().GetName().Version));
                Console.WriteLine("***********\t\tLoading, please wait...\t\t********** " + Environment.NewLine);
                // Three candidate locations: the System special folder, the SystemX86 special
                // folder and the directory holding this executable.
                var libiioSystemPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "libiio.dll");
                var libiioSystemX86Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "libiio.dll");
                var libiioLocalPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "libiio.dll");

                var loadedLibiio = false;
                var loadedLibiioPath = string.Empty;
                // The copy next to the executable is tried first. A system copy is tried only when
                // that copy is missing or fails to load.
                if (File.Exists(libiioLocalPath))
                {
                    loadedLibiio = NativeAssemblyLoader.TryLoadNativeAssembly(libiioLocalPath);
                    loadedLibiioPath = loadedLibiio ? libiioLocalPath : loadedLibiioPath;
                }
                // A 64-bit process falls back to the System folder and a 32-bit one to SystemX86.
                // NativeAssemblyLoader rejects any file whose bitness differs from the process.
                if (!loadedLibiio && Environment.Is64BitProcess)
                {
                    loadedLibiio = NativeAssemblyLoader.TryLoadNativeAssembly(libiioSystemPath);
                    loadedLibiioPath = loadedLibiio ? libiioSystemPath : loadedLibiioPath;
                }
                else if (!loadedLibiio && !Environment.Is64BitProcess)
                {
                    loadedLibiio = NativeAssemblyLoader.TryLoadNativeAssembly(libiioSystemX86Path);
                    loadedLibiioPath = loadedLibiio ? libiioSystemX86Path : loadedLibiioPath;
                }


                // Returning here leaves the service list empty, so the finally block has no host
                // to close.
                if (!loadedLibiio)
                {
                    Console.WriteLine("****************************************************** " + Environment.NewLine +
                        "****************************************************** " + Environment.NewLine +
                        "**********************  ERROR  *********************** " + Environment.NewLine +
                        ">>> Unable to locate LibIIO " + Environment.NewLine +
                        ">>> Do you have LibIIO installed ? " + Environment.NewLine +
                        ">>> Github --> https://github.com/dortatorinc/libiio " + Environment.NewLine +
                        ">>> Please install and relaunch the LibIIO WCF Server  " + Environment.NewLine +
                        ">>> Press any key to exit.  " + Environment.NewLine +
                        "***************************************************** " + Environment.NewLine +
                        "***************************************************** " + Environment.NewLine +
                        "***************************************************** " + Environment.NewLine);
                    Console.ReadKey();
                    return;
                }

                // The version is read from the file that actually loaded. For example, file major
                // part 0 and minor part 21 print as 0.21.
                var versionInfo = FileVersionInfo.GetVersionInfo(loadedLibiioPath);
                var libiiolVersion = $"{versionInfo.FileMajorPart}.{versionInfo.FileMinorPart}";
                Console.WriteLine("***********\t\tLoading libiio version " + libiiolVersion + "\t\t**********");
                Console.WriteLine($"***********\t\tLoading libiio-sharp version {typeof(Context).Assembly.GetName().Version}\t\t**********{Environment.NewLine}");

                // Both hosts share one base address and differ only by endpoint identifier, so
                // each pipe endpoint is the base address plus IIOFinder or IIOController.
                serviceUtilities.Add(new ServiceUtility(typeof(IIOControllerFinderService), typeof(WCFServiceUtility.ServiceInterfaces.IControllerFinderService), "net.pipe://localhost", "IIOFinder"));
                serviceUtilities.Add(new ServiceUtility(typeof(IIOControllerService), typeof(WCFServiceUtility.ServiceInterfaces.IControllerService), "net.pipe://localhost", "IIOController"));


                // A host that fails to open is reported on the console, and the loop goes on to
                // the next one.
                serviceUtilities.ForEach((service) =>
                {
                    service.GenerateHost();
                    try
                    {
                        //Open the WCF service so it's ready to accept messages
                        service.Host.Open();
                        Console.WriteLine(">>> Host open: " + service.Identifier + Environment.NewLine);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(">>> Exception --> " + e.Message);
                    }
                });

                Console.WriteLine("To stop process type \"exit\" and press enter");
                var instructions = string.Empty;
                // The comparison is ordinal, so only a lowercase exit ends the loop; any other
                // input is ignored.
                while (!instructions.Equals("exit", StringComparison.Ordinal))
                {
                    instructions = Console.ReadLine();
                }

            }
            finally
            {

                // Every registered host is closed; one whose open call faulted is aborted instead.
                serviceUtilities.ForEach((service) =>
                {
                    // A faulted host is aborted because calling Close on a faulted WCF
                    // communication object throws.
                    if (service.Host.State == CommunicationState.Faulted)
                    {
                        service.Host.Abort();
                    }
                    else
                    {
                        service.Host.Close();
                    }
                });
            }
        }

        /// <summary>
        /// Runs for exceptions that reach the AppDomain unhandled. It prints the exception object's
        /// string form, which for an exception includes its type, message and stack trace.
        /// </summary>
        private static void ApplicationUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            Console.WriteLine($"IIO WCF Server Helper has run into an unhandled exception: {e.ExceptionObject}");
            Console.WriteLine($"Please restart process, if issue persists contact ACE support support@vendor.example \nwith details of the unhandled exception");
        }

    }
}
