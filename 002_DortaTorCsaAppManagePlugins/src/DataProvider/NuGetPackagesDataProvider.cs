/*
 * Lists, installs and removes NuGet plugin packages in a local output directory, keeping all state
 * in static fields. Listing first tries a helper reader process: a background task launches it
 * with the repository path and Port, a second task subscribes to it over NetMQ on localhost and
 * queues parsed packages, and the calling thread drains that queue until a shared event says the
 * feed is done. If that yields nothing, NuGet.exe list runs through a generated batch file
 * redirected to a temp file, and a line state machine parses the result. Installs run NuGet.exe
 * install, collect its output through a BlockingCollection and record the package in
 * LoadedPackages. Configure must run before anything reads OutputDirectory, because the static
 * constructor leaves it null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Collections.Concurrent;
using System.Threading;
using DortaTor.Csa.Plugins;
using System.Configuration;
using DortaTor.Csa.Repositories;
using NetMQ;
using NetMQ.Sockets;



namespace DortaTor.Csa.App.Manage.Plugins.DataProvider
{
    /// <summary>
    ///  Nuget specific extension of base PluginDataProvider class.
    /// </summary>
    internal static class NuGetPackagesDataProvider
    {
        /// <summary>
        /// Separates the fields of each record the reader process publishes; ReadODataInfo splits
        /// on it through fieldDelimiters.
        /// </summary>
        internal const string FieldDelimiter = "$";
        internal const string IpcAddressFormat = @"tcp://127.0.0.1:{0}";
        /// <summary>
        /// Used by RepositoryTimeout when the PluginRepositoryTimeoutInSeconds app setting is
        /// missing, blank or not an integer.
        /// </summary>
        internal const int PluginRepositoryTimeoutInSecondsDefault = 30;
        /// <summary>
        /// Gate between the NuGet list task and its caller: the task sets it in its finally block,
        /// the caller waits on it and resets it afterwards so the next call blocks again.
        /// </summary>
        static private ManualResetEvent startProcessingNugetOutputStream = new ManualResetEvent(false);
        /// <summary>
        /// Set by ReadODataInfo's finally block or by a failed reader launch; GetOData polls it and
        /// resets it once its loop ends.
        /// </summary>
        static private ManualResetEvent finishedProcessingODataFeed = new ManualResetEvent(false);
        /// <summary>
        /// Set once the wait on the reader process ends, whether by exit, timeout or launch
        /// failure; ReadODataInfo checks it after each empty receive to know when to stop.
        /// </summary>
        static private ManualResetEvent odataReaderExited = new ManualResetEvent(false);
        /// <summary>
        /// Filled by ReadODataInfo on a worker thread and drained by GetOData on the calling
        /// thread, so a concurrent queue is needed.
        /// </summary>
        static private ConcurrentQueue<Package> odataListQueue = new ConcurrentQueue<Package>();
        /// <summary>
        /// Install output lines pass from the OutputDataReceived handler to
        /// InstallPackageViaNuGetUtilityProcess through this collection; it is replaced after every
        /// install because one marked complete accepts no more items.
        /// </summary>
        static private BlockingCollection<string> outputPackageInstall = new BlockingCollection<string>();
        /// <summary>
        /// Stores the value after environment-variable expansion by the setter; null until set.
        /// </summary>
        static private string nugetConfigurationPath = null;
        static private string nugetRepositoryPath = null;
        static private string pluginInstallPath = null;
        /// <summary>
        /// Char array form of FieldDelimiter, built once, as string.Split here takes a char array.
        /// </summary>
        static private char[] fieldDelimiters = NuGetPackagesDataProvider.FieldDelimiter.ToCharArray();
        /// <summary>
        /// Timeout in seconds, cached on first read of RepositoryTimeout; null means the app
        /// setting has not been read yet.
        /// </summary>
        static private int? pluginRepositoryTimeoutInSeconds = null;

        /// <summary>
        /// Gets local loaded packages.
        /// </summary>
        /// <remarks>
        /// List of packages loaded into executables..
        /// </remarks>
        static public Dictionary<string, int> LoadedPackages { get; set; }

        /// <summary>
        /// Gets or sets local output directory.
        /// </summary>
        static public string OutputDirectory { get; set; }

        /// <summary>
        /// Gets or sets file path to the NuGet configuration file.
        /// </summary>
        static public string NuGetConfigurationPath
        {
            get
            {
                return nugetConfigurationPath;
            }

            set
            {
                // Variables are expanded on assignment, so "%TEMP%\Cfg.config" is stored as the
                // full path; a null value throws ArgumentNullException, and Configure only assigns
                // non-blank values.
                nugetConfigurationPath = Environment.ExpandEnvironmentVariables(value);
            }
        }

        /// <summary>
        /// Gets or sets file path to the NuGet repository.
        /// </summary>
        static public string NuGetRepositoryPath
        {
            get
            {
                return nugetRepositoryPath;
            }

            set
            {
                // Expanded like the other paths; the stored value also decides
                // IsRepositoryHttpBased and is written into the generated NuGet config.
                nugetRepositoryPath = Environment.ExpandEnvironmentVariables(value);
            }
        }

        /// <summary>
        /// Gets or sets file path to the local plugins installation directory.
        /// </summary>
        static public string PlugInInstallPath
        {
            get
            {
                return pluginInstallPath;
            }

            set
            {
                // Expanded on assignment; Configure copies the result into OutputDirectory.
                pluginInstallPath = Environment.ExpandEnvironmentVariables(value);
            }
        }

        /// <summary>
        /// Gets if the repository is web URL based.
        /// </summary>
        static public bool IsRepositoryHttpBased
        {
            get
            {
                return NuGetRepositoryPath.Contains("http");
            }
        }

        /// <summary>
        /// Gets the character field delimiters.
        /// </summary>
        static private char[] FieldDelimiters
        {
            get
            {
                return fieldDelimiters;
            }
        }

        /// <summary>
        /// Gets the NuGet OutputDirectory argument.
        /// </summary>
        static private string OutputDirectoryArgument
        {
            get
            {
                // Trailing separators are trimmed, so "C:\plugins\" becomes  -o "C:\plugins"; a
                // backslash just before the closing quote would otherwise be read as an escaped
                // quote by the usual Windows argument parsing.
                return string.Format(" -o \"{0}\"", NuGetPackagesDataProvider.OutputDirectory.TrimEnd('\\', '/'));
            }
        }

        /// <summary>
        /// Gets the NuGet ConfigFile argument.
        /// </summary>
        static private string ConfigFileArgument
        {
            get
            {
                // Quoted so a configuration path containing spaces stays one argument.
                return string.Format(" -ConfigFile \"{0}\"", NuGetPackagesDataProvider.NuGetConfigurationPath);
            }
        }

        /// <summary>
        /// Gets the local executing path to NuGet utility.
        /// </summary>
        static private string NuGetExePath
        {
            get
            {
                // NuGet.exe is expected in a NuGetUtility subfolder beside the entry assembly.
                return Path.Combine(BaseDirectory, @"NuGetUtility\NuGet.exe");
            }
        }

        /// <summary>
        /// Gets the directory of the executing application.
        /// </summary>
        static private string BaseDirectory
        {
            get
            {
                // Resolved from the entry assembly on every read.
                return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            }
        }

        /// <summary>
        /// Gets the local executing path to plugin odata reader.
        /// </summary>
        static private string PluginOdataReaderPath
        {
            get
            {
                // The reader executable is expected beside the entry assembly.
                return Path.Combine(BaseDirectory, "PluginODataReader.exe");
            }
        }

        /// <summary>
        /// Gets the service port.
        /// </summary>
        static private int Port { get; set; }

        /// <summary>
        /// Gets the service repository timeout in milliseconds.
        /// </summary>
        static private int RepositoryTimeout 
        {
            get
            {
                // The app setting is read once and then cached; the cache holds seconds and the
                // getter returns milliseconds.
                if (!pluginRepositoryTimeoutInSeconds.HasValue)
                {
                    string prt = ConfigurationManager.AppSettings["PluginRepositoryTimeoutInSeconds"];
                    // The default is stored first, so a missing, blank or unparsable setting
                    // leaves 30 seconds in place.
                    pluginRepositoryTimeoutInSeconds = NuGetPackagesDataProvider.PluginRepositoryTimeoutInSecondsDefault;
                    if (!string.IsNullOrWhiteSpace(prt))
                    {
                        int rt = 0;
                        if (int.TryParse(prt, out rt))
                        {
                            pluginRepositoryTimeoutInSeconds = rt;
                        }
                    }
                }

                // Example: a setting of "45" yields 45000 ms and a missing one yields 30000 ms;
                // "0" makes WaitForExit return at once, so a still-running process is killed, and
                // values above 2147483 overflow the int product.
                return pluginRepositoryTimeoutInSeconds.Value * 1000;
            }
        }

        /// <summary>
        /// Determine if the package is installed given version.
        /// </summary>
        /// <param name="packageName">Name of package.</param>
        /// <param name="version">Version of package.</param>
        /// <returns></returns>
        static internal bool IsVersionAvailable(string packageName, string version)
        {
            // Plain concatenation, so OutputDirectory must end with a separator; with "C:\p\",
            // "Board.X" and "1.2.0" the checked path is "C:\p\Board.X.1.2.0".
            return Directory.Exists(OutputDirectory + packageName + "." + version);
        }

        /// <summary>
        /// Determine if the package is installed.
        /// </summary>
        /// <param name="packageName">Name of package.</param>
        /// <returns></returns>
        static internal bool IsInstalled(string packageName)
        {
            // A directory named after the package, exactly or followed by a version, counts as
            // installed.
            packageName = packageName.ToLower();
            // Both names are lower-cased, so matching ignores case; throws while OutputDirectory
            // is null, i.e. before Configure.
            foreach (string packageDirectory in Directory.GetDirectories(OutputDirectory))
            {
                string directoryName = Path.GetFileName(packageDirectory).ToLower();
                // Example with "board.x": "board.x" and "board.x.1.2.0" match, but "board.x.extra"
                // does not, because the character after the dot must be a digit.
                if (directoryName == packageName || (directoryName.StartsWith(packageName + ".", StringComparison.Ordinal) && directoryName.Length > packageName.Length + 1 && char.IsDigit(directoryName[packageName.Length + 1])))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Remove locally installed plugin.
        /// </summary>
        /// <param name="packageName">Name of package.</param>
        static internal void RemoveLocalPackage(string packageName)
        {
            // Each directory named after the package, exactly or followed by a version, is deleted
            // recursively.
            packageName = packageName.ToLower();
            // Matching works as in IsInstalled, so "board.x.1.0.0" and "board.x.2.0.0" are both
            // deleted.
            foreach (string packageDirectory in Directory.GetDirectories(OutputDirectory))
            {
                string directoryName = Path.GetFileName(packageDirectory).ToLower();
                if (directoryName == packageName || (directoryName.StartsWith(packageName + ".", StringComparison.Ordinal) && directoryName.Length > packageName.Length + 1 && char.IsDigit(directoryName[packageName.Length + 1])))
                {
                    // The recursive delete removes the whole version folder, including unpacked
                    // files.
                    Directory.Delete(packageDirectory, true);
                }
            }

            // The key is the lower-cased name, matching how LoadedPackages entries are added, so a
            // later InstallPackage runs NuGet again instead of returning early.
            if (LoadedPackages.ContainsKey(packageName))
            {
                LoadedPackages.Remove(packageName);
            }
        }

        /// <summary>
        /// Refresh package meta data that would included dependencies.
        /// </summary>
        /// <param name="packageName">Name of package.</param>
        /// <param name="searchTerms">Search terms.</param>
        /// <returns></returns>
        static internal List<string> RefreshDependenciesList(string packageName, string searchTerms="")
        {
            // Each call does a full repository listing through the reader process or NuGet.exe;
            // the first package whose name starts with packageName (case-sensitive) supplies the
            // result, otherwise an empty list is returned.
            foreach (Package item in GetRepositoryPackages())
            {
                if (item.PackageName.StartsWith(packageName))
                {
                    return item.Dependencies;
                }
            }

            return new List<string>();
        }

        /// <summary>
        /// Identify package currently loaded on the system.
        /// </summary>
        /// <param name="packageName">Name of package.</param>
        /// <returns></returns>
        static internal Package GetLocallyInstalledPackage(string packageName)
        {
            // The test is a lower-cased substring match on the whole directory path, and the first
            // directory in enumeration order that matches is returned; null means no directory
            // matched.
            packageName = packageName.ToLower();
            foreach (string packageDirectory in Directory.GetDirectories(OutputDirectory))
            {
                if (packageDirectory.ToLower().Contains(packageName))
                {
                    // IsInstalled is set before the nuspec is read, because a directory existing
                    // here means the package is on disk.
                    return GetPackageAttributesFromNuspecFile(new Package() { IsInstalled = true }, packageDirectory);
                }
            }

            return null;
        }

        /// <summary>
        /// Identify all packages currently loaded on the system.
        /// </summary>
        /// <returns></returns>
        static internal Packages GetLocallyInstalledPackages()
        {
            var packages = new Packages();
            // Every subdirectory is treated as a package; an unreadable nuspec or package in any
            // of them throws out of this method.
            foreach (string packageDirectory in Directory.GetDirectories(OutputDirectory))
            {
                packages.Add(GetPackageAttributesFromNuspecFile(new Package() { IsInstalled = true }, packageDirectory));
            }

            return packages;
        }

        /// <summary>
        /// Obtains data OData packages inforamtion.
        /// </summary>
        /// <returns>Grid display packages.</returns>
        static private Packages GetOData()
        {
            // Returning an empty list sends ListPackages on to the NuGet.exe query.
            Packages packageReturn = new Packages();
            // By pass if repository is not HTTP based.
            if (!IsRepositoryHttpBased)
            {
                return packageReturn;
            }

            try
            {
                // Returns at once; the process launch and the subscriber both run on background
                // tasks.
                GetWebODataViaWinProcess();
                Thread.Sleep(5);
                // The loop busy-polls without sleeping; checking the queue as well as the event
                // keeps packages enqueued just before the event was set from being dropped.
                do
                {
                    Package package = null;
                    // Polling continues until finishedProcessingODataFeed is set, by
                    // ReadODataInfo's finally block or when the reader fails to launch, and the
                    // queue is drained.
                    if (odataListQueue.TryDequeue(out package))
                    {
                        string packageDirectory = OutputDirectory + package.PackageName + "." + package.Version;
                        bool isVersionAvailable = Directory.Exists(packageDirectory);

                        bool isPackageInstalled = IsInstalled(package.PackageName);
                        bool isPackageVersionAvailable = IsVersionAvailable(package.PackageName, package.Version);
                        DebugTrace(package.PackageName);

                        package.IsInstalled = IsInstalled(package.PackageName);
                        package.IsNewVersionAvailable = !(IsVersionAvailable(package.PackageName, package.Version));
                        package.Dependencies = GetPluginChipDependencies(package.PackageName, package.Version);
                        packageReturn.Add(package);
                    }
                }
                while (!finishedProcessingODataFeed.WaitOne(0) || !odataListQueue.IsEmpty);
            }
            finally
            {
                // The event is manual-reset and would otherwise stay set, making the next GetOData
                // loop stop at once.
                finishedProcessingODataFeed.Reset();
            }

            return packageReturn;
        }

        /// <summary>
        /// Runs the reader process on a background task and ties its lifetime to the subscriber
        /// through odataReaderExited and finishedProcessingODataFeed.
        /// </summary>
        static private void GetWebODataViaWinProcess()
        {
            Task.Factory.StartNew(() =>
            {
                DebugTrace("GetWebODataViaWinProcess()");
                // Cleared before launch so ReadODataInfo does not see the exit signal left by an
                // earlier run.
                odataReaderExited.Reset();
                using (Process proc = new Process())
                {
                    try
                    {
                        // The reader receives the repository path and Port as two space-separated
                        // arguments, giving it the endpoint to publish on.
                        proc.StartInfo = new ProcessStartInfo
                        {
                            Arguments = string.Format("{0} {1}", NuGetRepositoryPath, Port),
                            CreateNoWindow = true,
                            FileName = PluginOdataReaderPath,
                            UseShellExecute = false,
                        };

                        proc.Start();

                        // Read output for each and every enqueue.
                        Task.Factory.StartNew(() =>
                        {
                            // The subscriber starts only after the process has started, on its own
                            // task, and runs while this task waits for the exit.
                            ReadODataInfo();
                        });

                        // On timeout the process is killed; the finally block then sets
                        // odataReaderExited, which lets ReadODataInfo return on its next empty
                        // receive and set finishedProcessingODataFeed.
                        if (!proc.WaitForExit(RepositoryTimeout))
                        {
                            // Since we are waiting for thread completion. This is directed timeout since repository is not there.
                            KillProcess(proc);
                            throw new RepositoryTimeoutException("Wait for 'PluginOdataReader.exe' process timed out.");
                        }
                    }
                    catch (RepositoryTimeoutException)
                    {
                        // Rethrown so the timeout leaves the task instead of being logged by the
                        // general handler below.
                        throw;
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine("Failed to launch 'PluginOdataReader.exe'. Error=" + e.Message);
                        // If the launch failed the subscriber may never have started, so the event
                        // is set here to let GetOData's loop end.
                        finishedProcessingODataFeed.Set();
                    }
                    finally
                    {
                        // Set on every path so the subscriber can stop once the publisher stops
                        // sending.
                        odataReaderExited.Set();
                    }
                }
            });
        }

        /// <summary>
        /// Receives records from the reader process and turns each into a Package on
        /// odataListQueue, ending on the exit marker, on an empty receive after the reader has
        /// exited, or on any exception.
        /// </summary>
        static private void ReadODataInfo()
        {
            // The publish endpoint is Port; the handshake endpoint below is Port + 1.
            string ipcAddress = string.Format(NuGetPackagesDataProvider.IpcAddressFormat, Port);
            DebugTrace("Subscriber::IpcAddress=" + ipcAddress);

            try
            {
                string odataStreamPackageRaw = string.Empty;
                // Receive timeout of one second, after which the loop checks whether the reader
                // has exited.
                TimeSpan timeSpanTwen4SecWait = new TimeSpan(0, 0, 0, 1);

                using (NetMQContext context = NetMQContext.Create())
                {
                    using (SubscriberSocket torrentSubscriber = context.CreateSubscriberSocket())
                    {
                        // An empty prefix subscribes to every message.
                        torrentSubscriber.Subscribe(string.Empty);

                        torrentSubscriber.Connect(ipcAddress);

                        Thread.Sleep(1);

                        // Publish/subscribe sockets drop messages sent before a subscriber is
                        // connected, so "+START+" is sent over a request socket and the reply is
                        // awaited before any records are read; this receive has no timeout.
                        using (var resyncClient = context.CreateSocket(NetMQ.zmq.ZmqSocketType.Req))
                        {
                            resyncClient.Connect(string.Format(NuGetPackagesDataProvider.IpcAddressFormat, Port + 1));

                            // Request synchronization.
                            resyncClient.Send("+START+", false);

                            // Confirmation of request received.
                            odataStreamPackageRaw = resyncClient.ReceiveString();
                            DebugTrace("Sychronize message received:" + odataStreamPackageRaw);

                        }

                        // OData Loop.
                        while (true)
                        {
                            // An empty or timed-out receive is handled as "no data" by the check
                            // below.
                            odataStreamPackageRaw = torrentSubscriber.ReceiveString(timeSpanTwen4SecWait);

                            DebugTrace("OData Received:" + odataStreamPackageRaw);
                            if (string.IsNullOrWhiteSpace(odataStreamPackageRaw))
                            {
                                // The reader process has ended without sending the exit marker.
                                if (odataReaderExited.WaitOne(0))
                                {
                                    return;
                                }

                                // Short pause before retrying the receive.
                                Thread.Sleep(1);
                            }
                            else
                            {
                                // If the writer closed stream.
                                if (odataStreamPackageRaw.StartsWith("+EXIT+"))
                                {
                                    return;
                                }

                                // Records are "$"-separated in the order id, version, title, tags,
                                // description, dependencies. Empty fields are kept by the split,
                                // so every field stays in its position.
                                string[] fields = odataStreamPackageRaw.Split(NuGetPackagesDataProvider.FieldDelimiters, StringSplitOptions.None);
                                // Records with fewer than six fields leave the missing ones empty;
                                // any fields after the sixth are ignored.
                                int fieldCount = fields.Length;

                                // Check for field overflow given the delimiters.
                                string arrayDependenciesString = ParseField(fieldCount > 5 ? fields[5] : string.Empty);
                                string arrayDescriptionString = ParseField(fieldCount > 4 ? fields[4] : string.Empty);
                                string arrayIdString = ParseField(fieldCount > 0 ? fields[0] : string.Empty);
                                string arrayTagsString = ParseField(fieldCount > 3 ? fields[3] : string.Empty);
                                string arrayTitleString = ParseField(fieldCount > 2 ? fields[2] : string.Empty);
                                string arrayVersionString = ParseField(fieldCount > 1 ? fields[1] : string.Empty);

                                Package package = new Package()
                                {
                                    Dependencies = new List<string>(arrayDependenciesString.Split("|".ToCharArray())),
                                    Description = arrayDescriptionString,
                                    PackageName = arrayIdString,
                                    Tags = arrayTagsString,
                                    Title = arrayTitleString,
                                    Version = arrayVersionString
                                };
                                // Packages are queued in arrival order for GetOData.
                                odataListQueue.Enqueue(package);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including the socket setup, ends the loop and is only logged.
                Trace.WriteLine(string.Format("Failed to process OData response. Error={0}", e.Message));
            }
            finally
            {
                // Set on every exit path, so GetOData's polling loop can end.
                finishedProcessingODataFeed.Set();
            }
        }

        /// <summary>
        /// The body is empty, so every DebugTrace call has no effect.
        /// </summary>
        static private void DebugTrace(string message)
        {
        }

        /// <summary>
        /// Null or whitespace-only input becomes an empty string; anything else is returned
        /// unchanged, without trimming, e.g. "  " gives "" but " a " stays " a ".
        /// </summary>
        static private string ParseField(string arrayField)
        {
            if(!string.IsNullOrWhiteSpace(arrayField))
            {
                return arrayField;
            }

            return string.Empty;
        }

        /// <summary>
        /// Obtain data from local repository.
        /// </summary>
        /// <param name="verbose">verbosity flag.</param>
        /// <returns></returns>
        static private Packages QueryRepositoryViaNuGetUtilityProcess(bool verbose = true)
        {
            // Returns an empty list when NuGet.exe produced no output file.
            Packages packageReturn = new Packages();

            try
            {
                // The output file has a fixed name under the user's temp folder, so each call
                // replaces the previous result.
                string outputFilePath = string.Format(@"{0}Contoso\ACE\{1}", Path.GetTempPath(), @"8BAE4692-ED81-41F6-BFBD-16873C6DFAC1.out");
                // Deleted first so a file from an earlier run is not parsed as this run's output.
                PurgeTemporaryFile(outputFilePath);

                // Use file redirect for touching 'NuGet.exe''.
                Trace.WriteLine(string.Format("QueryRepositoryViaNuGetUtilityProcess(verbose={0})", verbose));
                // NuGet.exe is run through cmd.exe and a batch file so its output is redirected
                // into a file instead of being read from a pipe.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        using (Process proc = new Process())
                        {
                            proc.StartInfo = new ProcessStartInfo
                            {
                                Arguments = string.Format(@"/C {0}", WriteTemporaryBatchFileToDisk(verbose, outputFilePath)),
                                CreateNoWindow = true,
                                UseShellExecute = false,
                                WindowStyle = ProcessWindowStyle.Hidden,
                                FileName = string.Format(@"{0}\cmd.exe", System.Environment.GetFolderPath(System.Environment.SpecialFolder.SystemX86))
                            };

                            proc.Start();

                            // On timeout the partial output file is removed before the kill, so
                            // the caller finds no file and returns an empty list.
                            if (!proc.WaitForExit(RepositoryTimeout))
                            {
                                PurgeTemporaryFile(outputFilePath);
                                KillProcess(proc);
                                throw new RepositoryTimeoutException("Wait for 'NuGet.exe' process timed out.");
                            }
                        }
                    }
                    catch (RepositoryTimeoutException)
                    {
                        // Rethrown, so the timeout stays in the task; the finally block still
                        // opens the gate.
                        throw;
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(string.Format("NuGet process exception = {0}", e.Message));
                    }
                    finally
                    {
                        // Mucky queing mechanism not the best but handles odd behavior in NuGet list output and file redirecting.
                        startProcessingNugetOutputStream.Set();
                    }
                });

                // Blocks until the task finishes; the only limit is the RepositoryTimeout wait
                // inside the task.
                startProcessingNugetOutputStream.WaitOne();
                // A missing file, after a timeout or a failed launch, leaves the result empty.
                if (File.Exists(outputFilePath))
                {
                    // Using true, false when there is no output stream rediretion as we are mapping to a file.
                    using (FileStream file = File.OpenRead(outputFilePath))
                    {
                        using (StreamReader outStreamNuGet = new StreamReader(file))
                        {
                            packageReturn = ExtractPackagesListFromNuGetOutputStream(outStreamNuGet);
                        }
                    }
                }
            }
            finally
            {
                // Reset the process step gate.
                startProcessingNugetOutputStream.Reset();
            }

            return packageReturn;
        }

        /// <summary>
        /// Writes a one-line batch file that runs NuGet.exe list and redirects its output into
        /// outputFileName, and returns the batch file name for cmd /C.
        /// </summary>
        static private string WriteTemporaryBatchFileToDisk(bool verbose, string outputFileName)
        {
            string arguments = NuGetListArguments(verbose);
            // The batch file uses a relative name, so it is created in the process's current
            // working directory.
            PurgeTemporaryFile("Temp-4B2D9FE6-211E-4A19-A96D-5B0EDD2AE042.bat");
            PurgeTemporaryFile(outputFileName);

            LogNuGetExecution(arguments);
            // Example content: "C:\app\NuGetUtility\NuGet.exe" list  -ConfigFile
            // "C:\cfg\NuGet.config" -Verbosity detailed > "C:\tmp\x.out".
            File.WriteAllText(@"Temp-4B2D9FE6-211E-4A19-A96D-5B0EDD2AE042.bat", string.Format("\"{0}\" {1} > \"{2}\"", NuGetExePath, arguments, outputFileName));
            return "Temp-4B2D9FE6-211E-4A19-A96D-5B0EDD2AE042.bat";
        }

        static private void PurgeTemporaryFile(string fileName)
        {
            // Missing files are skipped, so purging is harmless when nothing is there.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        static private void KillProcess(Process proc)
        {
            try
            {
                // Exceptions from Kill, such as when the process has already exited, are
                // swallowed.
                proc.Kill();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs NuGet.exe install on a background task, collects its output lines on the calling
        /// thread, and returns them once the process has exited.
        /// </summary>
        static private List<string> InstallPackageViaNuGetUtilityProcess(string arguments, string packageName)
        {
            List<string> result = new List<string>();
            LogNuGetExecution(arguments);
            // Standard output is redirected so lines arrive through OutputDataReceived instead of
            // a console.
            ProcessStartInfo nugetInstallOutputRaw = new ProcessStartInfo
            {
                Arguments = arguments,
                CreateNoWindow = true,
                FileName = NuGetExePath,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };

            Task.Factory.StartNew(() =>
            {
                using (Process proc = new Process())
                {
                    proc.StartInfo = nugetInstallOutputRaw;

                    // To avoid deadlocks, always read the output stream first and then wait.
                    proc.OutputDataReceived += new DataReceivedEventHandler(ListInstallPackagesOutputDataReceivedEventHandler);
                    // The handler is attached before Start so no early output line is missed.
                    proc.Start();
                    proc.BeginOutputReadLine();
                    // Parameterless WaitForExit also waits for asynchronous output reading to
                    // reach end of stream, so every line has been added before CompleteAdding
                    // runs.
                    proc.WaitForExit();
                    // After this, IsCompleted turns true as soon as the collection is empty, which
                    // ends the collecting loop.
                    outputPackageInstall.CompleteAdding();
                }
            });

            try
            {
                // The loop collects every line of NuGet output and ends once the install process
                // has exited and its output has been drained.
                while (!outputPackageInstall.IsCompleted)
                {
                    string nugetPackageInstallMessage = null;
                    if (outputPackageInstall.TryTake(out nugetPackageInstallMessage))
                    {
                        result.Add(nugetPackageInstallMessage);
                    }
                }

                // The package is recorded as loaded once the install has finished and the
                // package directory exists.
                if (!IsPackageLoaded(packageName) && IsInstalled(packageName))
                {
                    // Keys are lower-cased and the value is always 1; only the presence of the key
                    // is used.
                    LoadedPackages.Add(packageName.ToLower(), 1);
                }

                return result;
            }
            finally
            {
                // A collection marked complete cannot take more items, so a fresh one replaces it
                // for the next install.
                outputPackageInstall.Dispose();
                outputPackageInstall = new BlockingCollection<string>();
            }

        }

        /// <summary>
        /// Configure the static state of the NuGet plugin data provider.
        /// </summary>
        /// <param name="pluginInstallPath">Path to where plugins will be installed.</param>
        /// <param name="repositoryPath">NuSpec based repository location.</param>
        /// <param name="repositoryConfigurationPath">Temporary configuration file generated based on configuration.</param>
        public static void Configure(string pluginInstallPath, string repositoryPath, string repositoryConfigurationPath)
        {
            // Blank arguments leave the previously set path unchanged.
            if(!string.IsNullOrWhiteSpace(pluginInstallPath))
            {
                NuGetPackagesDataProvider.PlugInInstallPath = pluginInstallPath;
            }

            if(!string.IsNullOrWhiteSpace(repositoryPath))
            {
                NuGetPackagesDataProvider.NuGetRepositoryPath = repositoryPath;
            }

            if(!string.IsNullOrWhiteSpace(repositoryConfigurationPath))
            {
                NuGetPackagesDataProvider.NuGetConfigurationPath = repositoryConfigurationPath;
            }

            // Must follow the path assignments, because it writes the config file to
            // NuGetConfigurationPath and embeds NuGetRepositoryPath.
            ConfigureNuGetUtility();

            // All directory checks build paths from OutputDirectory by plain concatenation, so the
            // install path should end with a separator.
            NuGetPackagesDataProvider.OutputDirectory = NuGetPackagesDataProvider.PlugInInstallPath;
            Trace.WriteLine("PlugInInstallPath      =" + NuGetPackagesDataProvider.PlugInInstallPath);
            Trace.WriteLine("NuGetRepositoryPath    =" + NuGetPackagesDataProvider.NuGetRepositoryPath);
            Trace.WriteLine("NuGetConfigurationPath =" + NuGetPackagesDataProvider.NuGetConfigurationPath);
            Trace.WriteLine("OutputDirectory        =" + OutputDirectory);
        }

        /// <summary>
        /// Initialize NuGetPackagesDataProvider static data properties.
        /// </summary>
        static NuGetPackagesDataProvider()
        {
            // Keys are lower-cased package names; see IsPackageLoaded.
            LoadedPackages = new Dictionary<string, int>();
            // PlugInInstallPath is still null here, so OutputDirectory stays null until Configure
            // runs.
            OutputDirectory = NuGetPackagesDataProvider.PlugInInstallPath;
            // If no port is free this throws, which surfaces as a TypeInitializationException on
            // the first use of the class.
            InitializePort();
        }

        /// <summary>
        /// Retrieve observable collection special for repository UI component that would include IsInstalled and IsNewVersionAvailable status.
        /// </summary>
        /// <param name="getDetails">Indicates whether to get details.</param>
        /// <returns></returns>
        static public Packages GetRepositoryPackages(bool getDetails = true)
        {
            // getDetails only sets NuGet.exe's verbosity in the fallback query; the reader-process
            // path ignores it.
            Packages packageReturn = new Packages();
            foreach (Package containedPackage in ListPackages(getDetails))
            {
                // Keeps LoadedPackages in step with the disk, so a package listed here and already
                // installed makes InstallPackage return early.
                if (!IsPackageLoaded(containedPackage.PackageName) && IsInstalled(containedPackage.PackageName))
                {
                    LoadedPackages.Add(containedPackage.PackageName.ToLower(), 1);
                }

                // Each package is copied into a new object; the Dependencies list is shared with
                // the source package, not copied.
                packageReturn.Add(new Package()
                {
                    Dependencies = containedPackage.Dependencies,
                    Description = containedPackage.Description,
                    IsInstalled = containedPackage.IsInstalled,
                    IsNewVersionAvailable = containedPackage.IsNewVersionAvailable,
                    PackageName = containedPackage.PackageName,
                    Tags = containedPackage.Tags,
                    Title = containedPackage.Title,
                    Version = containedPackage.Version
                });
            }

            return packageReturn;
        }

        static public List<string> InstallPackage(string packageName)
        {
            // Already-loaded packages return an empty list without starting NuGet.exe;
            // LoadedPackages is filled only by listings and earlier installs.
            string arguments = NuGetInstallArguments(packageName);
            return IsPackageLoaded(packageName) ? new List<string>() : InstallPackageViaNuGetUtilityProcess(arguments, packageName);
        }

        /// <summary>
        /// Establise Port ID via available TCP/IP host port.
        /// </summary>
        /// <returns>TCP/IP format of port used for 0MQ sockets.</returns>
        private static int InitializePort()
        {
            // The search starts at 5999 and moves up one port at a time.
            Port = 5999; 
            int port = Port;

            while (!IsPortAvailable(port))
            {
                port++;

                // Too many attemots at availiable port.
                if ((port - Port) > 50)
                {
                    throw new InvalidOperationException("Failed to find available TCP/IP port.");
                }
            }

            // The property holds the port that passed the test, for the reader arguments and the
            // socket endpoints.
            Port = port;
            return port;
        }

        /// <summary>
        /// Determine port availability.
        /// </summary>
        /// <param name="port">TCP/IP port used for validation.</param>
        /// <returns>true if given port is not used.</returns>
        private static bool IsPortAvailable(int port)
        {
            bool isAvailable = true;

            try
            {
                // A port counts as free if a listener can be started and stopped on it at the
                // first address resolved for "localhost"; only a SocketException marks it as
                // taken, and other exceptions propagate.
                TcpListener tcpListener = new TcpListener(Dns.GetHostEntry("localhost").AddressList[0], port);
                tcpListener.Start();
                tcpListener.Stop();
            }
            catch (SocketException)
            {
                isAvailable = false;
            }

            return isAvailable;
        }

        static private Packages ListPackages(bool getDetails = true)
        {
            // Timed so the finally block can trace how long the listing took.
            DateTime startTime = DateTime.Now;
            Packages packageReturn = new Packages();
            try
            {
                // The reader-process feed is tried first; it returns empty at once for
                // repositories that are not HTTP based.
                packageReturn = GetOData();
                // An empty result, whether from a non-HTTP repository, a failed feed or a feed
                // with no packages, triggers the NuGet.exe query.
                if (packageReturn.Count == 0)
                {
                    // Since web ODATA requests timed out re-query package repository via NuGet.exe.
                    foreach (Package containedPackage in QueryRepositoryViaNuGetUtilityProcess(getDetails))
                    {
                        packageReturn.Add(new Package()
                        {
                            Dependencies = containedPackage.Dependencies,
                            Description = containedPackage.Description,
                            IsInstalled = containedPackage.IsInstalled,
                            IsNewVersionAvailable = containedPackage.IsNewVersionAvailable,
                            PackageName = containedPackage.PackageName,
                            Tags = containedPackage.Tags,
                            Title = containedPackage.Title,
                            Version = containedPackage.Version
                        });
                    }
                }
            }
            finally
            {
                // Logged even when an exception escapes; e.g. 1.25 s prints [H 0]:[M 0]:[S 1][MS
                // 250].
                DateTime endTime = DateTime.Now;
                TimeSpan elapsedTime = endTime.Subtract(startTime);
                Trace.WriteLine(string.Format("List packages. Elapsed time = [H {0}]:[M {1}]:[S {2}][MS {3}].",
                    elapsedTime.Hours, elapsedTime.Minutes, elapsedTime.Seconds, elapsedTime.Milliseconds));
            }

            return packageReturn;
        }

        static private bool IsPackageLoaded(string packageName)
        {
            int loadedCount = 0;
            // Lower-cases the name to match the stored keys; the stored value is ignored.
            return LoadedPackages.TryGetValue(packageName.ToLower(), out loadedCount);
        }

        static private void ConfigureNuGetUtility()
        {
            string nugetConfigFilePath = NuGetConfigurationPath;

            // Any existing file is removed first so the generated config fully replaces it.
            if (File.Exists(nugetConfigFilePath))
            {
                File.Delete(nugetConfigFilePath);
            }

            // The repository path becomes both the only package source and the active source; it
            // is inserted into the XML as is.
            string nugetConfigFileContent = string.Format(@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <packageRestore>
    <add key=""enabled"" value=""True"" />
    <add key=""automatic"" value=""False"" />
  </packageRestore>
  <packageSources>
    <add key=""DortaTor ACE NuGet Package source"" value=""{0}"" />
  </packageSources>
  <disabledPackageSources />
  <activePackageSource>
    <add key=""ACE"" value=""{0}"" />
  </activePackageSource>
</configuration>
", NuGetRepositoryPath);

            // File.CreateText creates the file, or overwrites it if it exists.
            using (StreamWriter outFile = File.CreateText(nugetConfigFilePath))
            {
                outFile.Write(nugetConfigFileContent);
                outFile.Close();
            }

            Trace.WriteLine(string.Format("Write Nuget configuration file to path={0}\r\nContent:\r\n{1}", NuGetConfigurationPath, nugetConfigFileContent));
        }

        /// <summary>
        /// Parses NuGet list output where each package is a block of consecutive non-empty lines:
        /// name, then an indented version, then an indented description.
        /// </summary>
        static private Packages ExtractPackagesListFromNuGetOutputStream(StreamReader outStreamServiceQiUri)
        {
            Packages localPackages = new Packages();
            try
            {
                int index = 0;
                // Short pause before reading begins.
                Thread.Sleep(5);
                while (!(outStreamServiceQiUri.EndOfStream))
                {
                    string packageId = string.Empty;
                    string packageDescription = string.Empty;
                    string packageVersion = string.Empty;
                    
                    string line = outStreamServiceQiUri.ReadLine();

                    bool isLineValid = !(string.IsNullOrEmpty(line));
                    // Blank lines, "GET http" request echoes and "No Data" or "No packages found"
                    // messages reset the state and are skipped.
                    bool isVersionOrDescription = isLineValid ? (line.StartsWith("GET http") || line.Trim().StartsWith("No Data") || line.Trim().StartsWith("No packages found")) : true;
                    if (!isLineValid || isVersionOrDescription)
                    {
                        index = 0;
                        continue;
                    }

                    // Consumes one block; lines after the third fall through the switch without
                    // effect.
                    do
                    {
                        // User state machine to align with NuGet repository output.
                        // Package Name = i = 0
                        // Version = i = 1
                        // Package Description = i = 2
                        switch (index++)
                        {
                            case 0:
                                packageId = string.Empty;
                                // Names containing a colon or space are treated as non-package
                                // lines and leave the id empty, but the rest of the block is still
                                // read.
                                if(!line.Contains("No packages found") && !line.Contains(":") && !line.Contains(" "))
                                {
                                    packageId = line ?? string.Empty;
                                }
                                break;
                            case 1:
                                packageVersion = string.Empty;
                                // Only an indented line is taken as the version, trimmed of
                                // spaces.
                                if (line.StartsWith(" "))
                                {
                                    packageVersion = (line ?? string.Empty).Trim();
                                }
                                break;
                            case 2:
                                packageDescription = string.Empty;
                                // A package is added only when the third line is indented; the
                                // description keeps its leading spaces.
                                if (line.StartsWith(" "))
                                {
                                    packageDescription = line ?? string.Empty;

                                    string currentPackageDirectory = OutputDirectory + packageId + "." + packageVersion;
                                    bool isCurrentVersionAvailable = Directory.Exists(currentPackageDirectory);

                                    bool isPackageInstalled = IsInstalled(packageId);
                                    bool isPackageVersionAvailable = IsVersionAvailable(packageId, packageVersion);
                                    // Example: listed version 1.2.0 with only "Board.X.1.1.0" on
                                    // disk makes IsNewVersionAvailable true.
                                    bool isLatestVersionAvailable = !(isPackageVersionAvailable);

                                    localPackages.Add(new Package()
                                    {
                                        PackageName = packageId,
                                        Description = packageDescription,
                                        Version = packageVersion,
                                        IsInstalled = isPackageInstalled,
                                        IsNewVersionAvailable = isLatestVersionAvailable,
                                        Dependencies = GetPluginChipDependencies(packageId, packageVersion)
                                    });
                                }
                                break;
                        }
                        // ReadLine returns null at end of stream, which ends the block just like a
                        // blank line.
                        line = outStreamServiceQiUri.ReadLine();
                    } while (!string.IsNullOrEmpty(line));
                    // Reset so the next block starts again at the package name.
                    index = 0;
                }
            }
            catch (Exception e)
            {
                // Any read failure stops parsing; packages collected so far are still returned.
                Trace.WriteLine(string.Format("ExtractPackagesListFromNuGetOutputStream.outStreamNuGet.ReadLine() failed. Error={0}", e.Message));
            }

            return localPackages;
        }

        static private void ListInstallPackagesOutputDataReceivedEventHandler(object sender, DataReceivedEventArgs e)
        {
            // Process raises this with null Data at end of output; null and empty lines are both
            // dropped.
            if (!string.IsNullOrEmpty(e.Data))
            {
                try
                {
                    // Retries every 5 ms while TryAdd reports false; adding after CompleteAdding
                    // throws and is only logged.
                    while (!outputPackageInstall.TryAdd(e.Data))
                    {
                        Thread.Sleep(5);
                    }
                }
                catch (Exception exec)
                {
                    Trace.WriteLine("Unexpected exception while processing package installation output. Error=" + exec.Message);
                }
            }
        }

        /// <summary>
        /// Builds the distinct chip ids referenced by an installed board package's extension file,
        /// in order of first appearance.
        /// </summary>
        static private List<string> GetPluginChipDependencies(string packageName, string version)
        {
            Dictionary<string, int> chipIdYesNo = new Dictionary<string, int>();
            List<string> chipIds = new List<string>();

            // Built by plain concatenation, as in IsVersionAvailable.
            string localPackageDirectory = OutputDirectory + packageName + "." + version;

            // Not a viable dirctice.
            if (!packageName.Contains("Board"))
            {
                return chipIds;
            }

            // Do not have the package.
            if (!Directory.Exists(localPackageDirectory))
            {
                return chipIds;
            }

            // The wildcard match finds files such as "Board.X.Extensions.xml" directly in the
            // package folder.
            string[] extensionFiles = Directory.GetFiles(localPackageDirectory, "*.Extensions.xml");
            foreach (string extenstionFile in extensionFiles)
            {
                // A malformed XML file throws out of this method.
                XElement extensionModel = XElement.Load(extenstionFile);
                XNamespace root = "DortaTor/Csa/Evaluation/Boards/BoardRepository.xsd";
                foreach (XElement element in extensionModel.Descendants(root + "ChipReference"))
                {
                    if (element.HasAttributes)
                    {
                        // Only the first attribute of each ChipReference element is looked at, and
                        // only values starting with "Chip." count.
                        if (element.FirstAttribute.Value.StartsWith("Chip."))
                        {
                            string[] parsedAttribute = element.FirstAttribute.Value.Split(".".ToCharArray());
                            // Keeps the first two dot-separated parts, e.g. "Chip.ABC.Rev2"
                            // becomes "Chip.ABC".
                            string chipId = string.Format("{0}.{1}", parsedAttribute[0], parsedAttribute[1]);

                            int isChipidAdded = 0;
                            // The dictionary removes duplicates while the list keeps first-seen
                            // order.
                            if (!chipIdYesNo.TryGetValue(chipId, out isChipidAdded))
                            {
                                chipIdYesNo.Add(chipId, 1);
                                chipIds.Add(string.Format("{0}.{1}", parsedAttribute[0], parsedAttribute[1]));
                            }
                        }
                    }
                }

                // Stops after the first file, so only the first extension file GetFiles returns is
                // read.
                break;
            }

            return chipIds;
        }

        /// <summary>
        /// Fills the given package from the directory's nuspec, unpacking one from the nupkg first
        /// when none is present.
        /// </summary>
        static private Package GetPackageAttributesFromNuspecFile(Package package, string packageDirectoryName)
        {
            string nuspecFilePath = string.Empty;

            // If local installation of plugin..
            if (Directory.GetFiles(packageDirectoryName, "*.nuspec").Length == 0)
            {
                string[] parsedDirectoryName = Path.GetFileName(packageDirectoryName).Split(".".ToCharArray());
                string packageId = parsedDirectoryName[0] + "." + parsedDirectoryName[1];
                // An empty path is returned when the package has no nuspec part, and XElement.Load
                // then throws.
                nuspecFilePath = UnpackNuspecFromNugetPackage(FindPluginNupkgPath(packageDirectoryName, packageId));
            }
            else
            {
                // With several nuspec files, the first GetFiles returns is used.
                nuspecFilePath = Directory.GetFiles(packageDirectoryName, "*.nuspec")[0];
            }

            XElement xmlModel = XElement.Load(nuspecFilePath);
            // Only metadata in this nuspec namespace is read; files using another namespace leave
            // the package fields as they were.
            XNamespace root = "http://schemas.microsoft.com/packaging/2011/08/nuspec.xsd";
            foreach (XElement element in xmlModel.Descendants(root + "metadata"))
            {
                // Descendants also visits nested elements, so children of dependencies pass
                // through the switch as well and reach the default case.
                foreach (XElement item in element.Descendants())
                {
                    switch (item.Name.LocalName)
                    {
                        case "id":
                            package.PackageName = item.Value;
                            break;

                        case "description":
                            package.Description = item.Value;
                            break;

                        // Each descendant with attributes adds its first attribute's value,
                        // typically the dependency id.
                        case "dependencies":
                            package.Dependencies = new List<string>();
                            foreach (XElement element1 in item.Descendants())
                            {
                                if (element1.HasAttributes)
                                {
                                    package.Dependencies.Add(element1.FirstAttribute.Value);
                                }
                            }
                            break;

                        case "tags":
                            package.Tags = item.Value;
                            break;

                        case "title":
                            package.Title = item.Value;
                            break;

                        case "version":
                            package.Version = item.Value;
                            break;

                        default:
                            // In a switch inside a loop, continue simply moves on to the next
                            // element.
                            continue;
                    }
                }
            }

            return package;
        }

        static private string FindPluginNupkgPath(string pluginDirectory, string pluginId)
        {
            // Matches any nupkg whose name starts with the id, e.g. "Board.X.1.2.0.nupkg", and
            // takes the first one.
            var pluginNupkgs = new List<string>(Directory.GetFiles(pluginDirectory, pluginId + "*.nupkg"));
            if (pluginNupkgs != null && pluginNupkgs.Count > 0)
            {
                return pluginNupkgs[0];
            }

            // With no nupkg, a path to "<id>.nuspec" inside the directory is returned instead.
            return Path.Combine(pluginDirectory, pluginId + ".nuspec");
        }

        static private string UnpackNuspecFromNugetPackage(string nupkgPath)
        {
            string nuspecPath = string.Empty;
            string nupkgEnclosingDirectory = Path.GetDirectoryName(nupkgPath);

            // Ensures a trailing backslash so file names can be appended directly.
            if (!nupkgEnclosingDirectory.EndsWith("\\", StringComparison.CurrentCultureIgnoreCase))
            { 
                nupkgEnclosingDirectory = nupkgEnclosingDirectory + @"\";
            }

            // A nupkg is a zip package in the format System.IO.Packaging reads, so its parts can
            // be listed without extracting everything.
            using (System.IO.Packaging.Package nugetMetadata = System.IO.Packaging.Package.Open(nupkgPath, FileMode.Open, FileAccess.Read))
            {

                foreach (System.IO.Packaging.PackagePart pack in nugetMetadata.GetParts())
                {
                    // The first part whose URI contains "nuspec" is copied out; later parts are
                    // not examined.
                    if (pack.Uri.ToString().Contains("nuspec"))
                    {
                        nuspecPath = pack.Uri.ToString();
                        using (Stream source = pack.GetStream())
                        {
                            // Part URIs begin with "/", so the target becomes
                            // "C:\p\Board.X.1.2.0\/Board.X.nuspec", which Windows resolves to the
                            // same folder.
                            using (FileStream target = new FileStream(nupkgEnclosingDirectory + pack.Uri.ToString(), FileMode.Create, FileAccess.Write))
                            {
                                CopyStream(source, target);
                            }
                        }

                        break;
                    }
                }

                nugetMetadata.Close();
            }

            if (!string.IsNullOrEmpty(nuspecPath))
            {
                // Rebuilt from the file name alone so the returned path uses backslashes only,
                // e.g. "C:\p\Board.X.1.2.0\Board.X.nuspec".
                nuspecPath = nupkgEnclosingDirectory + Path.GetFileName(nuspecPath);
            }

            return nuspecPath;
        }

        static private void CopyStream(Stream source, Stream target)
        {
            // Copies in 4096-byte chunks until Read returns 0.
            byte[] buffer = new byte[0x1000];
            int n = 0;
            while ((n = source.Read(buffer, 0, 0x1000)) > 0)
            {
                target.Write(buffer, 0, n);
            }
        }

        /// <summary>
        /// Install the package.
        /// </summary>
        /// <param name="packageName">Name of package.</param>
        /// <returns>NuGet standard arguments for installing plugins.</returns>
        static private string NuGetInstallArguments(string packageName)
        {
            // The package name and OutputDirectory are quoted so values with spaces stay one
            // argument each.
            return @"install """ + packageName + @"""" + ConfigFileArgument + OutputDirectoryArgument;
        }

        /// <summary>
        /// List packages from the package repository.
        /// </summary>
        /// <param name="verbose">flag that indicates verbose level of information.</param>
        /// <returns>NuGet standard arguments for listing available plugins.</returns>
        static private string NuGetListArguments(bool verbose = true)
        {
            // Verbose listing adds detailed verbosity; otherwise NuGet's default level applies.
            string verbosity = verbose ? " -Verbosity detailed" : string.Empty;
            // Example: "list  -ConfigFile "C:\cfg\NuGet.config" -Verbosity detailed", with two
            // spaces because ConfigFileArgument starts with one.
            return string.Format("list {0}{1}", ConfigFileArgument, verbosity);
        }

        static private void LogNuGetExecution(string arguments)
        {
            // Traces the full command line before NuGet.exe runs.
            Trace.WriteLine(string.Format("Run: {0} args: {1}", NuGetExePath, arguments));
        }
    }
}
