namespace DortaTor.Csa
{
    using System;
    using System.Configuration;
    using System.DirectoryServices.ActiveDirectory;
    using System.Linq;
    using System.Reflection;
    using Microsoft.Win32;

    /// <summary>
    /// Describes the execution environment of the application.
    /// </summary>
    public static class RuntimeEnvironment
    {
        /// <summary>
        /// An array may not exceed 2,146,435,071 elements.
        /// </summary>
        public const int MaxArrayDimensionSize = 0x7FEFFFFF;

        /// <summary>
        /// Suffix that designates a development folder.
        /// </summary>
        public const string DevelopmentFolderNameSuffix = " (development)";

        /// <summary>
        /// Suffix that designates an internal folder.
        /// </summary>
        public const string InternalFolderNameSuffix = " (internal)";

        /// <summary>
        /// The ACE registry root folder.
        /// </summary>
        private const string AceRegistryKeyBase = @"Software\Example Vendor\ACE";

        /// <summary>
        /// An array of corp domains we use to verify first party systems.
        /// </summary>
        private static readonly string[] CorpDomainNames = "ad.examplevendor.example,winroot.examplevendor.example".Split(',');

        /// <summary>
        /// Lock object guarding the lazily initialized values.
        /// </summary>
        private static readonly object LockObj = new object();

        /// <summary>
        /// Backing field for <see cref="IsApplicationUpdatingAvailable"/>.
        /// </summary>
        private static bool? allowApplicationUpdating;

        /// <summary>
        /// Backing field for <see cref="CurrentApplicationVersion"/>.
        /// </summary>
        private static Version currentApplicationVersion;

        /// <summary>
        /// Initializes static members of the <see cref="RuntimeEnvironment"/> class.
        /// </summary>
        static RuntimeEnvironment()
        {
            // IntPtr is 8 bytes only in a 64-bit process, so this also decides
            // LargeObjectByteSizeLimit on the next line: -1 in 64-bit, 0x2000000 (32 MiB) in
            // 32-bit.
            IsRunning64bit = IntPtr.Size == 8;
            LargeObjectByteSizeLimit = IsRunning64bit ? -1 : 0x2000000;
            // The support address is computed once here and cached in a get-only property, so a
            // later change to the build or domain is not seen until the process restarts.
            SupportEmailAddress = new Func<string>(() =>
            {
                var publicSupportEmail = "ace.support@examplevendor.example";
                var internalSuppportEmail = "ace.portal@examplevendor.example";

                // The domain lookup in IsComputerInternal can throw; any failure falls back to the
                // public address rather than breaking type initialization.
                try
                {
                    // An internal release build always gets the internal address, without querying
                    // the domain.
                    if (Build == BuildConfiguration.ReleaseInternal)
                    {
                        return internalSuppportEmail;
                    }

                    return IsComputerInternal ? internalSuppportEmail : publicSupportEmail;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine($"Failed attempt to identify users active domain:\r\n\t{e}");
                    return publicSupportEmail;
                }
            })();
        }

        /// <summary>
        /// Gets a value indicating the mode in which the application was built. If this project was loaded
        /// into a Visual Studio project file then all build types are treated as "Release" since the only
        /// difference between Debug and various Release builds are the constants and optimization flags.
        /// This is done so the value of the build type doesn't affect our ability to run the project in
        /// the IDE with the correct settings.
        /// </summary>
        public static BuildConfiguration Build => BuildConfiguration.ReleaseExternal;

        /// <summary>
        /// Gets a value indicating whether the current computer is on the corporate network.
        /// </summary>
        public static bool IsComputerInternal => GetIsComputerInternal();

        /// <summary>
        /// Gets a value indicating whether the current runtime was started in Test Mode using the
        /// "mode=test" command line argument.
        /// </summary>
        public static bool IsTestMode => $"{Environment.CommandLine} ".Contains("/mode=test ", true);

        /// <summary>
        /// Gets a value indicating whether the runtime environment is running with an installation directory that has the
        /// (development) suffix.
        /// </summary>
        public static bool RunningDevelopmentInstall => ApplicationDataPathSettings.ExecutableFolderPath.EndsWithOrdinal(DevelopmentFolderNameSuffix, true);

        /// <summary>
        /// Gets a value indicating whether the runtime environment is running with an installation directory that has the
        /// (internal) suffix.
        /// </summary>
        public static bool RunningInternalInstall => ApplicationDataPathSettings.ExecutableFolderPath.EndsWithOrdinal(InternalFolderNameSuffix, true);

        /// <summary>
        /// Gets the executable's directory path.
        /// </summary>
        [Obsolete("Use ApplicationDataPathSettings.ExecutableFolderPath instead")]
        public static string ExecutableFolderPath => ApplicationDataPathSettings.ExecutableFolderPath;

        /// <summary>
        /// Gets a value indicating whether windows XP is the runtime OS.
        /// </summary>
        public static bool IsRunningXp => Environment.OSVersion.Version.Major == 5;

        /// <summary>
        /// Gets a value indicating whether the environment is running a 32 or 64 bit process.
        /// </summary>
        public static bool IsRunning64bit { get; }

        /// <summary>
        /// Gets the byte size limit of large object type collections.
        /// </summary>
        public static long LargeObjectByteSizeLimit { get; }

        /// <summary>
        /// Gets the current application's version number.
        /// </summary>
        public static Version CurrentApplicationVersion
        {
            get
            {
                // The version is computed once under the lock and cached, so every later read
                // returns the same value even if settings or the registry change.
                lock (LockObj)
                {
                    if (currentApplicationVersion != null)
                    {
                        return currentApplicationVersion;
                    }

                    // user supplied override version
                    Version overrideVersion;
                    // A parseable ForceApplicationVersion app setting takes priority over every
                    // other source; a missing or invalid value falls through to the assembly
                    // version.
                    if (Version.TryParse(ConfigurationManager.AppSettings["ForceApplicationVersion"].SafeCast(string.Empty), out overrideVersion))
                    {
                        return currentApplicationVersion = overrideVersion;
                    }

                    // Read from the assembly that contains this class, not from the entry
                    // assembly.
                    var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;

                    // all zero means an internal build, so use big numbers
                    if (assemblyVersion.CompareTo(new Version(0, 0, 0, 0)) == 0)
                    {
                        // 65535 is the largest value each Version part can hold, so this version
                        // compares greater than any released version.
                        return currentApplicationVersion = new Version(65535, 65535, 65535, 65535);
                    }

                    // final version number comes from the installer
                    Version installerVersion;
                    if (assemblyVersion.Revision == 0 &&
                        IsApplicationUpdatingAvailable &&
                        TryGetInstallerVersion(AceRegistryKey, out installerVersion) &&
                        installerVersion.Major == assemblyVersion.Major &&
                        installerVersion.Minor == assemblyVersion.Minor &&
                        installerVersion.Build == assemblyVersion.Build)
                    {
                        return currentApplicationVersion = installerVersion;
                    }

                    // fall back to the assembly version number
                    return currentApplicationVersion = assemblyVersion;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user for the current application is allowed to perform
        /// application updates based on configuration values in app.config and other circumstances.
        /// </summary>
        public static bool IsApplicationUpdatingAvailable
        {
            get
            {
                lock (LockObj)
                {
                    // Computed at most once; later calls return the cached answer even if the
                    // config or registry change.
                    if (!allowApplicationUpdating.HasValue)
                    {
                        // user forced setting
                        if (ConfigurationManager.AppSettings["ForceAllowApplicationUpdating"].SafeCast(false))
                        {
                            return (allowApplicationUpdating = true).Value;
                        }

                        // Comparing against the entry assembly path means updates are allowed only
                        // when the process was started from the installed ACE.exe itself.
                        var entryAssemblyPath = Assembly.GetEntryAssembly().Location;
                        string installedExecutablePath;

                        // A 32-bit process asks for the updater path, which in a 64-bit process
                        // selects the PathX86 registry value.
                        if (!TryGetInstalledAceExecutablePath(!Environment.Is64BitProcess, out installedExecutablePath))
                        {
                            System.Diagnostics.Trace.WriteLine("Disallowing application updates because installed ACE executable cannot be resolved");
                            allowApplicationUpdating = false;
                        }
                        else if (installedExecutablePath.EqualsIgnoreCase(entryAssemblyPath))
                        {
                            System.Diagnostics.Trace.WriteLine("Allowing application updates because user is running installed ACE executable");
                            allowApplicationUpdating = true;
                        }
                        else
                        {
                            System.Diagnostics.Trace.WriteLine($"Disallowing application updates because {entryAssemblyPath} != {installedExecutablePath}");
                            allowApplicationUpdating = false;
                        }
                    }

                    return allowApplicationUpdating.Value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance of the application is a user of the RC repo.
        /// </summary>
        public static bool IsRcApplicationUpdatingAvailable => IsComputerInternal && !RunningDevelopmentInstall && Build != BuildConfiguration.Debug;

        /// <summary>
        /// Gets the name of the product.
        /// </summary>
        public static string ApplicationProductName => ApplicationDataPathSettings.BaseName;

        /// <summary>
        /// Gets a value indicating whether the active application instance is DVD.
        /// </summary>
        public static bool IsDvdRunning => ApplicationProductName.StartsWithOrdinal("DeviceViewDesigner", true);

        /// <summary>
        /// Gets a value indicating whether the active application instance is ACE.
        /// </summary>
        public static bool IsAceRunning => ApplicationProductName.StartsWithOrdinal("ACE", true);

        /// <summary>
        /// Gets the public download server.
        /// </summary>
        /// <remarks>The appSetting "ApplicationUpdatePublicSource" points it elsewhere (a mirror, or a server on this machine).</remarks>
        public static string ApplicationUpdatePublicSource =>
            ConfigurationManager.AppSettings["ApplicationUpdatePublicSource"].SafeCast("http://swdownloads.examplevendor.example/ACE");

        /// <summary>
        /// Gets the cloudsmith artifact repository host.
        /// </summary>
        public static string ApplicationUpdateInternalSource => "https://dl.cloudsmith.io/basic/examplevendor/spx-ace-installers/raw/files";

        /// <summary>
        /// Gets the cloudsmith release-candidate artifacts repository host.
        /// </summary>
        public static string ApplicationUpdateRcSource => "https://dl.cloudsmith.io/basic/examplevendor/spx-ace-installers/raw/files";

        /// <summary>
        /// Gets the registry key of the current installation.
        /// </summary>
        public static string AceRegistryKey
        {
            get
            {
                // Debug builds and development folders share the development key, so they never
                // read or write the normal install's registry values.
                if (Build == BuildConfiguration.Debug || RunningDevelopmentInstall)
                {
                    return AceRegistryKeyBase + DevelopmentFolderNameSuffix;
                }

                if (RunningInternalInstall)
                {
                    return AceRegistryKeyBase + InternalFolderNameSuffix;
                }

                return AceRegistryKeyBase;
            }
        }

        /// <summary>
        /// Gets the email address the current user should use to communicate problems, concerns or questions about ACE.
        /// </summary>
        public static string SupportEmailAddress { get; }

        /// <summary>
        /// Gets the installed ACE executable path.
        /// </summary>
        /// <param name="forUpdater">Whether the path should be to the updater in order to install an ACE x64 bit application.</param>
        /// <param name="path">The path to the executable.</param>
        /// <returns>True if the path could be determined, false otherwise.</returns>
        public static bool TryGetInstalledAceExecutablePath(bool forUpdater, out string path)
        {
            // check registry to see what the original installation path was
            var pathRegValue = forUpdater && IsRunning64bit ? "PathX86" : "Path";
            // A missing key, a missing value or an access failure all return false here, so
            // callers treat them the same way.
            if (!TryGetRegistryValue(AceRegistryKey, pathRegValue, true, out path))
            {
                return false;
            }

            // full path to executable is fixed value appended
            path = System.IO.Path.Combine(path, "ACE.exe");
            return true;
        }

        /// <summary>
        /// Attempts to retrive a <see cref="Version"/> from the registery.
        /// </summary>
        /// <param name="keyPath">The subkey to retrieve from.</param>
        /// <param name="version">The value of subkey in <see cref="Version"/> format.</param>
        /// <returns>True if the version was read and was valid, false otherwise.</returns>
        private static bool TryGetInstallerVersion(string keyPath, out Version version)
        {
            version = null;

            // keys are always written by the installer in the format of x.y.z (not x.y.z.w) so don't use Version.Revision
            string versionString;
            // A value that is present but unparseable is traced and reported as false; a missing
            // value is traced by TryGetRegistryValue instead.
            if (TryGetRegistryValue(keyPath, "Version", true, out versionString) && !Version.TryParse(versionString, out version))
            {
                System.Diagnostics.Trace.WriteLine($"Invalid registry value \"{versionString}\" in {keyPath}\\Version");
            }

            return version != null;
        }

        /// <summary>
        /// Attempts to return a registry key's value.
        /// </summary>
        /// <param name="keyPath">The key to read (relative to the local machine registry hive).</param>
        /// <param name="valueName">The name of the value to read.</param>
        /// <param name="required">Whether the value is required to be readable.</param>
        /// <param name="value">The value of the key.</param>
        /// <returns>True if the key was read, false otherwise.</returns>
        private static bool TryGetRegistryValue(string keyPath, string valueName, bool required, out string value)
        {
            value = null;

            try
            {
                // The key is opened read-only under HKLM and disposed on every path.
                using (var key = Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (key == null)
                    {
                        System.Diagnostics.Trace.WriteLine($"Registry key {keyPath} was not found");
                    }
                    else
                    {
                        // Only string values count; a value stored with another registry type
                        // becomes null.
                        value = key.GetValue(valueName) as string;

                        if (string.IsNullOrEmpty(value))
                        {
                            System.Diagnostics.Trace.WriteLine($"{valueName} value for registry key {keyPath} was not found");
                        }
                    }
                }
            }
            catch (System.Security.SecurityException e)
            {
                System.Diagnostics.Trace.WriteLine($"Registry access is required to access {keyPath}:\r\n{e}");
            }
            catch (UnauthorizedAccessException e)
            {
                System.Diagnostics.Trace.WriteLine($"User is not authorized to read registry value {keyPath}\\{valueName}:\r\n{e}");
            }

            // An empty string value is traced but still returns true; only null counts as failure.
            return value != null;
        }

        /// <summary>
        /// Gets a value indicating whether the system this API is running on is on the corporate network, judged by
        /// its computer domain or the user's domain name.
        /// </summary>
        /// <returns>True if the computer is internal, False otherwise.</returns>
        private static bool GetIsComputerInternal()
        {
            // user forced setting
            if (ConfigurationManager.AppSettings["ForceExternalComputer"].SafeCast(false))
            {
                return false;
            }

            var result = false;

            // GetComputerDomain throws on a computer that is not in a domain; TryExecute covers
            // that case and the result stays false.
            ExceptionExtensions.TryExecute(() =>
            {
                var domainName = Domain.GetComputerDomain().Name;
                // Either check is enough: the computer domain must match a corporate name exactly,
                // ignoring case, while the user domain only needs to contain the text.
                result = CorpDomainNames.Contains(domainName, StringComparer.OrdinalIgnoreCase) ||
                    Environment.UserDomainName.Contains("ExampleVendor", true);
            });

            return result;
        }
    }
}
