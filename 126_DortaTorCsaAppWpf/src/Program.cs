/*
 * Starts the desktop application: it hooks a process-wide handler for unhandled exceptions, sets
 * the thread culture and configuration overrides, then times two startup phases before running the
 * application object. Initialize shows the splash screen, sets the accepted plug-in signing keys
 * and starts the trace logger. InstallPlugins then runs, so it can rely on the splash screen and
 * logger. Failures at any stage go to ReportUnhandledException, which logs and records usage and
 * may offer a crash report. Every dialog is shown through ShowMessageBox, which runs the box on
 * the dispatcher and waits for the answer.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Threading;

using DortaTor.Csa.App.Wpf.Usage;
using DortaTor.Csa.App.Wpf.Utility;
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.App.UI;
using DortaTor.Csa.App.UI.Services;

using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.UI.Dialogs;
using DortaTor.Csa.PackageManagement.Package;
using DortaTor.Csa.PackageManagement;
using DortaTor.Csa.PluginManagement;
using DortaTor.Csa.Security;

using DortaTor.Csa.Utilities;

using DortaTor.Csa.App.Wpf.Properties;

namespace DortaTor.Csa.App.Wpf;

public static class Program
{
    private static readonly string ProductName = "ACE";

    private static readonly string ProductTitle = "Analysis | Control | Evaluation";
    /// <summary>
    /// Computed once, when the type is first initialized.
    /// </summary>
    private static readonly string ProductVersion = RuntimeEnvironment.CurrentApplicationVersion.ToString();

    private static readonly string ProductCopyright = string.Format("{0} 2012-{1} DortaTor, Inc.", CopyrightSymbol, DateTime.Now.Year);
    private const string CopyrightSymbol = "Copyright © ";

    /// <summary>
    /// In non-Debug builds, a true value makes ReportUnhandledException return without showing any
    /// dialog.
    /// </summary>
    public static bool IsClosing { get; set; } = false;
    
    [STAThread]
    public static void Main()
    {
        // Registered before the try block so that exceptions escaping on other threads also reach
        // ReportUnhandledException.
        AppDomain.CurrentDomain.UnhandledException += ApplicationUnhandledExceptionHandler;

        // Handle all top level exceptions here.
        try
        {
            EnvironmentUtility.SetDefaultThreadCurrentCulture();

            // Apply application configuration overrides
            ApplicationConfigurationOverride.ApplyConfigurationOverrides();

            // Initialization can be done serially to track the time those tasks take.
            CsaApplication.LaunchMetric.AddBenchmark("InitializationTime", Initialize);
            // Runs after Initialize because plug-in installation writes to the splash screen and
            // the trace logger.
            CsaApplication.LaunchMetric.AddBenchmark("PluginInstallationTime", InstallPlugins);

            // Instantiate and run the application.
            var application = new CsaApplication();
            application.Run();
        }
        catch (Exception err)
        {
            ReportUnhandledException(err);
            // Exit code -1 marks a startup or run failure.
            Environment.Exit(-1);
        }
    }

    /// <summary>
    /// If any reporting step throws, the outer catch throws the original exception again rather
    /// than the reporting failure.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Catching all exceptions inside an error handler is by design.")]
    internal static void ReportUnhandledException(Exception unhandledException)
    {
        // Attempt to echo exception into log, log critical error info, and emit metrics before rethrowing
        try
        {
            // Log the unhandled exception and stop logging
            TraceLogger.WriteLine(string.Format("Unhandled application exception:\r\n{0}", unhandledException));
            TraceLogger.SnapshotToErrorLog();
            TraceLogger.WriteLine(string.Format("Logging Stopped - {0}", DateTime.Now));

            // Log usage for unhandled exception
            UsageLogger.LogUsage(new ACEApplicationExitMetric(CsaApplication.LaunchMetric, unhandledException));

            // Close the splash screen
            Splasher.CloseSplash();

            // Close the application before dialogs if in release mode and user initiated close is in process
            if (RuntimeEnvironment.Build != BuildConfiguration.Debug && IsClosing == true) return;

            // ShowMessageBox returns Cancel when no answer is set, so only an explicit Yes sends a
            // report.
            if (ShowMessageBox("ACE has crashed, would you like to report the issue?", "Unhandled Application Exception", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
            {
                try
                {
                    // Once the error is reported, allow the user to close the application
                    MailFeedbackService.ReportFatalCrash(unhandledException);
                }
                catch (InvalidOperationException ioe)
                {
                    // Only InvalidOperationException is handled here; any other failure reaches
                    // the outer catch and the original exception is thrown again.
                    TraceLogger.WriteLine(string.Format("Error sending crash report:\r\n{0}", ioe));
                    ShowMessageBox(ioe.Message, "Error Reporting Issue", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        catch
        {
            throw unhandledException;
        }
    }

    private static void Initialize()
    {
        // Show the splash screen
        Splasher.ReceiveApplicationTitle(ProductTitle);
        Splasher.ShowProgressBar(true);
#pragma warning disable CA1062 // Validate arguments of public methods
        // Produces a line such as "<name> - v<version>" for the splash screen.
        Splasher.ReceiveApplicationDetails(ProductName + " - v" + ProductVersion, ProductCopyright ?? "");
#pragma warning restore CA1062 // Validate arguments of public methods
        Splasher.ReceiveApplicationImageUrl("pack://application:,,,/DortaTor.Csa.UI;component/Resources/Images/ACE-Splash-01.png");
        Splasher.ReceiveMessage("ACE is Loading...");
        Splasher.ShowSplash();

        // Configure the public keys accepted for plug-in signatures
        PluginSignatureValidator.SetAllowablePublicKeys(CsaApplication.AllowablePublicKeys);

        // The logger must be initialized before the WriteLine calls below; if that fails, the
        // process ends.
        try
        {
            // Initialize singleton TraceLogger instance for entire application and HardwareManagers
            TraceLogger.Initialize();
        }
        catch (Exception err)
        {
            // Nothing is written to the log here because the logger itself failed to start.
            ReportApplicationLoggerException(err);
            Environment.Exit(-1);
        }

        // Capture and log session information.
        TraceLogger.WriteLine(string.Format("Logging Started - {0}", DateTime.Now));
        TraceLogger.WriteLine(string.Format("{0} {1}", AssemblyExtensions.EntryAssemblyProductName, RuntimeEnvironment.CurrentApplicationVersion));
        TraceLogger.WriteLine("Using " + System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription);
        TraceLogger.WriteLine("Loading from path " + System.Reflection.Assembly.GetEntryAssembly().Location);
    }

    /// <summary>
    /// Same offer-to-report flow as ReportUnhandledException, without logging or usage metrics,
    /// since neither can be relied on yet.
    /// </summary>
    private static void ReportApplicationLoggerException(Exception err)
    {
        if (ShowMessageBox("ACE has crashed attempting to create an application logger!" + Environment.NewLine + " Would you like to report the issue?", "Application Exception", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
        {
            try
            {
                MailFeedbackService.ReportFatalCrash(err);
            }
            catch (InvalidOperationException ioe)
            {
                ShowMessageBox(ioe.Message, "Error Reporting Issue", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    private static void InstallPlugins()
    {
        // Zipped packages named on the command line are installed first, and staged packages are
        // committed after. An InvalidOperationException escaping either step is shown to the user,
        // but startup continues.
        try
        {
            Splasher.ReceiveMessage("ACE is checking for zipped plug-ins...");
            InstallZippedPlugins();

            // Install plugins from staged updates, if any.
            Splasher.ReceiveMessage("ACE is checking for newly installed plug-ins...");
            PluginUpdater.CommitPackages();
        }
        catch (InvalidOperationException ioe)
        {
            TraceLogger.WriteLine("Error updating plug-ins:\r\n{0}", ioe.ToString());
            ShowMessageBox("Error updating plug-ins:\r\n\r\n" + ioe.Message, "ACE Plug-in Installation Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private static void ApplicationUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
    {
        // ExceptionObject is typed as object, so it is cast to Exception for the shared reporting
        // path.
        ReportUnhandledException((Exception)args.ExceptionObject);
    }

    private static void InstallZippedPlugins()
    {
        // Strips the quoted or unquoted executable path from the raw command line and treats the remainder as
        // one path. For example, "ACE.exe" "pkg.acezip" leaves pkg.acezip. With no arguments the
        // result is empty and nothing is installed.
        string executablePath = Environment.GetCommandLineArgs()[0];
        string pluginFilePath = Environment.CommandLine.Replace("\"" + executablePath + "\"", string.Empty).Trim();
        // Handles an unquoted executable path, e.g. app.exe pkg.acezip, which the quoted Replace
        // above did not remove.
        if (pluginFilePath.StartsWith(executablePath, StringComparison.Ordinal))
            pluginFilePath = pluginFilePath.Substring(executablePath.Length);
        pluginFilePath = pluginFilePath.Trim().UnQuote('"');

        // Any argument not ending in .acezip is ignored, and nothing is installed.
        if (pluginFilePath.EndsWithOrdinal(".acezip", true))
        {
            try
            {
                Splasher.ReceiveMessage("ACE is installing zipped plug-in...");
                TraceLogger.WriteLine("Installing zipped plug-ins from " + pluginFilePath.Quote('"'));

                // The using declarations dispose of the installer first and the license manager
                // second, in reverse order of declaration.
                using var _packageLicenseManager = new PackageLicenseManager(new RegistryPackageLicenseStore());

                using var installer = new AcezipInstaller(pluginFilePath, _packageLicenseManager);
                installer.Install();
            }
            catch (InvalidOperationException ex)
            {
                TraceLogger.WriteLine(ex.ToString());

                UsageLogger.LogUsage(new ACEApplicationExitMetric(CsaApplication.LaunchMetric, ex));

                ShowMessageBox(ex.Message, "ACE Plug-in Installation Error", MessageBoxButton.OK, MessageBoxImage.Error);

                // A failed explicit install ends the process, unlike a failure while committing
                // staged packages.
                Environment.Exit(-1);
            }
        }
    }

    private static MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image)
    {
        // Stays Cancel unless the dispatched delegate assigns a result.
        var mr = MessageBoxResult.Cancel;
        // Runs the box on the dispatcher at Background priority, and Wait blocks the caller until
        // it closes, so the result is set before it is returned.
        DispatcherUtility.BeginInvoke(new Action(() => mr = new WpfMessageBoxService().Show(message, title, buttons, image)), DispatcherPriority.Background, null).Wait();
        return mr;
    }
}
