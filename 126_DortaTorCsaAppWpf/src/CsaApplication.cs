/*
 * Starts and shuts down the WPF desktop application. The constructor makes shutdown explicit-only
 * and can swap the signing key list for an empty one. OnStartup then unpacks a bundled Python
 * archive if needed and builds the AceCore container with those keys. When signing issues are
 * reported, startup holds in a warning dialog while a background task revalidates installers,
 * until the issues clear or the dialog's callback decides. After that it restores settings, starts
 * plug-in loading on a worker, applies theme and palette, shows the sidebar shell, and logs launch
 * metrics once plug-ins finish or a 30 second wait ends.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using DortaTor.Csa.App.Installers.Ace;
using DortaTor.Csa.App.Profiling.Interfaces;
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.App.UI;
using DortaTor.Csa.App.UI.ViewModels;
using DortaTor.Csa.App.UI.Views;
using DortaTor.Csa.App.Wpf.Usage;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Metrics;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Preferences;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Dialogs;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Themes;
using DortaTor.Csa.Utilities;

namespace DortaTor.Csa.App.Wpf
{
    public partial class CsaApplication : Application
    {
        /// <summary>
        /// Shared across the whole run: startup adds its benchmarks here, the deferred startup task
        /// logs it once plug-ins are done, and OnExit and HandleStartupException wrap it in an exit
        /// metric.
        /// </summary>
        internal static ACEApplicationLaunchMetric LaunchMetric { get; } = new ACEApplicationLaunchMetric();

        /// <summary>
        /// Stays null until OnStartup builds it inside the registration benchmark, which is why
        /// OnExit and GetMessageBoxService reach it through the null-conditional operator.
        /// </summary>
        private AceCore core;

        /// <summary>
        /// Public keys accepted when validating signed assemblies.
        /// </summary>
        internal static string[] AllowablePublicKeys { get; private set; }
            = [
                "3082010a0282010100bb5228a8d75af571df84763d28c6f0c60c9f90c8f1574913bd1c4096543bbdbb5d51a73275720f16bda1fe3e023fcc7ceea231862abf76b778bc940a00c6c67b9c81b24edd00dad1bc2a0811f61ee7fea329dcd248f470e92705418a908133739200cb7f68abcb861daef0420a75f38b19c649f393e227d77ad3840ff8ba4e1014074d4e18ed2ca61d3e1d08a6877657da8da60034d6eaf2d89e9061e4aed7d2fbbca3849eed5739aa6b7fe6738aa7b91668a84a4389cb66d471d1861a0fa1fe1e0f66e9456e86efeb6668b0e45168f70317274321b127501bdf44d25b68c6634cc6eb3819c9a44683fdd10690f7d18f5530a5d8d2441312e5b62e342fdd2bf10203010001",
                "3082010A0282010100B08DDCFAAC51EB3CA0806F3FBF19D95A5C9124FBE2719BB90007155B0376BC627A8C001DACBEE3BC8B2BC5B6C2352CA517C07C7A658FC29E3D4746C7E4980502350C472989C5886BEDD79C54F38393172632D141B2CBF0205027F7FE6D781D78154D724D8E7881448B5DA977471167D9F6D8C0518CA0ED5AFBF7E1CB75451D2538958BD81B77CBFCC8309D2C780B42A61E8502927FE90362DEE128AA65C67E78DD725D9FB3F814B5311EDFD952BF3B49A84550A5C77A1A33FD25188C35DA1AD361244ED462C68BE963FE0405C7FE1D17D47583F87F9980BDA11142EA65F04F3D76EF37F74AE65EA97F1DFC38568EE71635E44BB6A1CE8F0D397AFA54FE13D7FF0203010001",
                "3082010A02820101009B27DCED88E18CD7C32E85C36AC87BB466734B3A409920BD9D5379E00C01720456FA17E844C9F027BF5E071A8D66A241BB85F1A9A8AB5A4B03B693C939351BB6CBA62874231F1A1FF5711555E6FED70D08AD03A2A8B0B3B2730B09D79D87049BC84B64E2109BEEC0F0E0F6CB7EE3674D086DB8D43294F27659C626CE88FF91C437BC1A99EEDB1B4EC2653051C1081EC6B6E21A72FE867D7CC4EF12B78969B6EB0C3E57EA847633085FFABFE6E0AF58F9DFA9BF27E89496E25AFAB1CBCE98DAACBB79C52C3C75120CB376372864994B0C8195E03B94E142CB627CCA8C0FC654C5C5CE80D9475CD8CCE1401C909FC469F44E485F93D16FA41DEA937C57276FBF0F0203010001",
                "3082010a0282010100bae5427928f39479d76fae3aa41fe301c44d880bd68bc5e352d786342a051f87644c2ce5f830a47661d5e081c905e9f554aa35c16226a42891c62872c1cde9131d722b81024c6455621831c8d96c170628427a69244b021a7e927441dd66d39ba5c54ead52e30c6e9e03f025454782975ed853cacc65ef2564b2d66aaf4fe29ad9f0d338468d76ab554b266cb5ba238e146b98ffa21851b804fc8418431ae93ea3be9fd9d05e56cba51a5224b6402022a7d26ae55b92ef02f7135c2a7534b2e0132a57fb39550adaa512385281bed16f8d95789b7be392d0c433f6973fa07cc60323580fd7c15915d7aed448acb30b78712d1e87ab0d55631dee3b23c0b45f0d0203010001",
                "3082018A0282018100D910755B307DB7D9DCBB99BC9437318BFD058C7344AAAEDDFE1BCEB109D000BC984BD6679D313045AC7220EC602941D568567E2E4AE83D9C28F60462888DE9C62A246663BBE35314A68A7527327C5D73968FEAEEF2343F6FFDF8F38EA68B4DCD32ABDE3CF038A14C5C5A59D8DDB19C551A39D1F3367211DAC97D1058343827852507ACC5958E2AFA0DECA4EA3F52DAB5FAFF1A7C65CC74E5EB8901A92878E48FEE36C1BCFB42B381BA22B0E518B8B65D64BFF41ABD61F585298675468D0CFC3925D6CE5982541EA51F9D70721E23BCAD99AD930F973F2992D2BE237EF8F97B3187A504B424652EFAA0005EC4752A82C20E0C316D4162E417504A2D75B3C35696678275F14667015A12F38568118CBEB1332A5F4700444B3A8ADB875FE67A767703446B1133B1B242D606652B58FD75A7AE322223536C2E3E817EB104F5CE349355B2C7B706E52B3593BE070DD0E19D96B3EA9B3DF93E7416F18C234F4C502BCB28C5EBDFD2CCDAA6F802B9584B9DE87C97C708A56C882AFBC2AEA5DA813947210203010001",
                "3082018a0282018100c8c876c9892c0b70820a349dc06b604d95892f88328d45ca38cb4067d935dcdede27815285a488fa4692ee32bb3421d829995d9a4c54a7e07dfa6552f90281892e4fc9af576e88bc17e87e36ca5404c0cbeec1efb4052da1a7efba81c38c66eeaf29f61c414f87a5a76f1ea31acf25038ce79ef82a5c8426e915ff8340e35fce19e9afa690f88a8b4250ed57ed3190cf57e5975094f83d19282a0c6e9e5e8fbd27c346269958f1f26c696771b9f04aebad10bba141d514d085c0a3f3e8681d901b1009a071c14f89ab768823502398459439ad707a10bc4233319960a7319b91d6b47865c5e667b8de3f8e53be5d39c407af72c80a861eec0fd57fca8291c3f054bdd1dca37bf95d23c1e374a66769454f1a51289ee20915cec23f0dc31807afe543ed8f19ec4e52b94a2c409a28c84e47b4eae987e6756ef4d4c1d2ca18d88ade17a66f46afe33d7c54cf0e20e678992d652364742fac338a87d207d5d22e83c1a353d8f7e44b71822549145df6a36e50ece88c054c0ef08d8b36c41d7976390203010001",
                "3082018a0282018100b4aac36b58f568744ab050ee4604b37659447750a419bf978a7c145ab393c18f9ba8e0e8c6f68e732f7214ba2e7e3bbcf896d4e49b8c4364f1e35e0735cad2dcbf4b866257669129357976e4b8698215a02de25836cc6029b8e598e05db9c1be7ee5748b75adf0371b40b74f88ddcce1e7b367686edc1fd5218b3472e5d3f4c771b0e18fc01f96d9de0a85cd11c52996d7aabb9230cb03f2b42e2a88d49c6d2127ae3fa81f249ca92ee6a41241d1d1a8d1fea9408935ebac3c87de48c73f27312526d01c0950fc74986f3013df00862beed70311e5673c12fbce44a564c5eb4de4e789c945c9c188563b3072882d3309c81b381c4bb954749151651e53a5f57f14ef03abfdd2dbde8868d58af9b4ea5f83d881cf012384efab0b45ae7b0a548e068a7aeb46212d9d17ee0b7944a68f6bb4c6d3973f44ff2c6ccf4f0638f5e52f6b680cc77b32b7e21732424ef2db5266e293367d5fdbed20d48d099e20eb37f4fe131b4d70c24f0d6636bd660ed9d4fd39fa3433e2455f11a15aa2a635554c950203010001"
                ];

        public CsaApplication()
        {
            InitializeComponent();
            // This protects against spurious exits to desktop while loading the app.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // Skip(1) drops the executable path. Each remaining argument has leading slashes and
            // dashes and surrounding blanks removed before a case-insensitive compare, so
            // /nosigncheck, -NoSignCheck and --nosigncheck all match. A match replaces the static
            // key list with an empty array before OnStartup passes it to AceCore.
            if (Environment.GetCommandLineArgs().Skip(1).Any(a => a.TrimStart('/', '-').Trim().EqualsOrdinal("nosigncheck", true)))
            {
                AllowablePublicKeys = [];
            }
        }

        /// <summary>
        /// Assigned once in OnStartup from the container entry named SidebarWindow; OnStartup then
        /// casts it to Window, so the registered implementation has to derive from Window.
        /// </summary>
        public IShell Shell { get; private set; }

        /// <summary>
        /// Builds the title from product name, application version and a build tag: a debug build
        /// in a 64-bit process gives "&lt;product&gt; &lt;version&gt; (debug build) (x64)", other
        /// configurations leave the tag empty, and 32-bit processes drop the (x64) suffix.
        /// </summary>
        internal static string GetBaseTitle()
        {
            string build = RuntimeEnvironment.Build switch
            {
                BuildConfiguration.Debug => "(debug build)",
                BuildConfiguration.Internal => "(internal build)",
                _ => string.Empty
            };
            if (!RuntimeEnvironment.IsRunning64bit)
            {
                return $"{AssemblyExtensions.EntryAssemblyProductName} {RuntimeEnvironment.CurrentApplicationVersion} {build}";
            }

            return $"{AssemblyExtensions.EntryAssemblyProductName} {RuntimeEnvironment.CurrentApplicationVersion} {build} (x64)";
        }

        protected override void OnStartup(StartupEventArgs args)
        {
            // Runs before any Telerik control is created, so glyphs use the replacement font from
            // the start.
            ReplaceFontForGlyphSupport();
            // Check to see if the Python installation is complete first
            if (!Directory.Exists(Path.GetFullPath(Environment.ExpandEnvironmentVariables(ApplicationDataPathSettings.PythonInstallFolder))))
            {
                // Runs only when the expanded Python install folder is missing: the bundled
                // python38.zip is unpacked into the expanded global app data folder. Any failure,
                // such as a missing archive or files that already exist, is only logged and
                // startup continues.
                string archivePath = Path.Combine(ApplicationDataPathSettings.PythonZipFolder, "python38.zip");

                try
                {
                    // Extract the python contents
                    string unzippedDestination = Path.GetFullPath(Environment.ExpandEnvironmentVariables(ApplicationDataPathSettings.RawGlobalAppDataFolder));
                    ZipFile.ExtractToDirectory(archivePath, unzippedDestination);
                }
                catch (Exception e)
                {
                    TraceLogger.WriteLine($"Failed to extract CPython with the following exception {e}");
                }
            }

            Splasher.ReceiveMessage("ACE is initializing the container...");
            // Set only by the signing-warning callback when it gets false while issues remain;
            // read once the benchmark returns, to abandon startup.
            bool exit = false;
            LaunchMetric.AddBenchmark("ComponentRegistrationTime", () =>
            {
                // Core construction is timed as ComponentRegistrationTime; when the core reports
                // signing issues, startup blocks inside this benchmark in a warning dialog until
                // the issues clear or the callback decides.
                core = new AceCore(AllowablePublicKeys, new CsaApplicationInstaller());
                if (core.HasSigningIssues)
                {
                    CancellationTokenSource tokenSource = new CancellationTokenSource();
                    Task retryTask = null;
                    // The callback acts only while issues remain: it cancels the retry loop if
                    // still running, then either registers the unverified components and lets
                    // startup go on (true) or flags exit (false). If the issues already cleared it
                    // does nothing.
                    SigningWarningViewModel vm = new SigningWarningViewModel(
                        c =>
                        {
                            if (core.HasSigningIssues)
                            {
                                if (!retryTask.IsFinished())
                                {
                                    tokenSource.Cancel();
                                }

                                if (c)
                                {
                                    core.RegisterUnverifiedComponents();
                                    return;
                                }

                                exit = true;
                            }
                        })
                    {
                        // The first countdown lasts one second; the retry loop lengthens it after
                        // each validation.
                        WaitTime = TimeSpan.FromMilliseconds(1000),
                    };
                    // Dispatcher.Invoke is synchronous, so OnStartup waits here until the dialog
                    // has closed and the retry task has ended.
                    Dispatcher.Invoke(
                        new Action(() =>
                    {
                        SigningWarningView view = new SigningWarningView(vm);

                        // Revalidation loop on a worker thread, cancellable through tokenSource.
                        // Each pass runs a countdown, calls ValidateInstallers and stretches the
                        // next countdown: waitTime goes 30, 25, … 0, so WaitTime runs 1 s, 5 s, 10
                        // s, 15 s, 20 s, 25 s, then stays at 30 s.
                        retryTask = new Task(
                            () =>
                        {
                            const int maxWaitTimeInSeconds = 30;
                            int waitTime = maxWaitTimeInSeconds;
                            do
                            {
                                try
                                {
                                    // Countdown: adds 100 ms to WaitProgress every 100 ms until it
                                    // reaches WaitTime. Cancellation ends the inner loop through
                                    // the empty catch, while the outer Wait on the same token
                                    // throws OperationCanceledException so the handler below can
                                    // break.
                                    Task.Run(() =>
                                                 {
                                        try
                                        {
                                            const int millisecondUpdateRate = 100;

                                            do
                                            {
                                                Task.Delay(millisecondUpdateRate).Wait(tokenSource.Token);
                                                vm.WaitProgress += millisecondUpdateRate;
                                            }
                                            while (vm.WaitProgress < vm.WaitTime.TotalMilliseconds);
                                        }
                                        catch
                                        {
                                        }
                                    }).Wait(tokenSource.Token);
                                    core.ValidateInstallers();

                                    // Increase the wait time before each check
                                    if (waitTime > 0)
                                    {
                                        waitTime -= 5;
                                        vm.WaitTime = TimeSpan.FromSeconds(maxWaitTimeInSeconds - waitTime);
                                    }

                                    vm.WaitProgress = 0;
                                }
                                catch (Exception ee) when (ee is AggregateException or OperationCanceledException)
                                {
                                    // Any other failure of a pass just starts another one; only a
                                    // cancelled token ends the loop early.
                                    if (tokenSource.Token.IsCancellationRequested)
                                    {
                                        break;
                                    }
                                }
                            }
                            while (core.HasSigningIssues);

                            // When the issues cleared during revalidation, the task closes the
                            // dialog through its dispatcher so ShowDialog returns; after a
                            // cancellation the view is not closed from here.
                            if (!tokenSource.Token.IsCancellationRequested)
                            {
                                view.Dispatcher?.Invoke(view.Close);
                            }
                        },
                            tokenSource.Token);
                        retryTask.Start();

                        view.ShowDialog();
                        // The retry task may still be running when ShowDialog returns after a
                        // cancellation; waiting here ensures it has ended before the exit flag is
                        // read.
                        retryTask.Wait();
                    }),
                        DispatcherPriority.Background,
                        null);
                }
            });

            // When the callback flagged exit, the app shuts down explicitly, which
            // ShutdownMode.OnExplicitShutdown still allows, and no settings, plug-ins or shell are
            // loaded.
            if (exit)
            {
                Splasher.ReceiveMessage("ACE is shutting down...");
                Shutdown();
                Splasher.CloseSplash();
                return;
            }

            // Only now, with the signing dialog gone, does closing the main window end the
            // application.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            // Unlike nosigncheck, this compares whole arguments, executable path included, without
            // trimming prefixes, so only a bare norestore in any letter case skips restoring
            // settings; /norestore does not.
            if (!Environment.GetCommandLineArgs().Any(a => a.Equals("norestore", StringComparison.OrdinalIgnoreCase)))
            {
                Splasher.ReceiveMessage("ACE is loading your settings...");
                core.Resolve<UserSettings>().RestoreConfigurationSettings();
            }

            // Started before the theme and shell are set up so plug-ins load on a worker while the
            // GUI is built.
            Task pluginLoaderTask = LoadPluginsAsync();

            // The core's container starts at its first Resolve (the settings, else the plug-in auto-loader just
            // above), and its installers load the UI assemblies; their theme dictionaries merge into the
            // application resources now, before the shell or any view looks a style up.
            ThemeSelector.ApplyPreferredTheme();

            Splasher.ReceiveMessage("ACE is initializing the GUI...");
            // The palette is set before the shell is resolved so its controls pick it up; the time
            // goes under the same ComponentRegistrationTime key as container construction.
            LaunchMetric.AppendBenchmark("ComponentRegistrationTime", () =>
            {
                UpdateFluentStyling();
                Shell = core.Resolve<IShell>("SidebarWindow");
            });
            MainWindow = (Window)Shell;
            // The handler marks the program as closing and then unhooks itself.
            MainWindow.Closed += OnMainWindowClosed;
            MainWindow.Show();
            MainWindow.Activate();
            // Deferred bookkeeping on a pool thread: waits up to 30 seconds for plug-ins, then
            // disposes the task. Wait surfaces a faulted load as AggregateException, and Dispose
            // throws InvalidOperationException if the load is still running after the timeout;
            // both are only logged, and the finally block still records the launch metric and user
            // preferences.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    pluginLoaderTask?.Wait(30000);
                    pluginLoaderTask?.Dispose();
                }
                catch (AggregateException ae)
                {
                    TraceLogger.WriteLine($"Error occurred while loading plug-ins: {ae}");
                }
                catch (InvalidOperationException ie)
                {
                    TraceLogger.WriteLine($"Error occurred while loading plug-ins: {ie}");
                }
                finally
                {
                    UsageLogger.LogUsage(LaunchMetric);
                    LogUserPreferences();
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);

            // The splash closes once the shell is shown, without waiting for plug-ins.
            Splasher.CloseSplash();
            base.OnStartup(args);
        }

        /// <summary>
        /// Marks the program as closing, records an exit metric built from the launch metric, and
        /// disposes the core if startup got far enough to create it.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            Program.IsClosing = true;
            UsageLogger.LogUsage(new ACEApplicationExitMetric(LaunchMetric));
            core?.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// Makes Telerik glyphs use the TelerikWebUI font bundled in DortaTor.Csa.UI.
        /// GetRegisteredFonts runs first so Telerik's own registrations exist before the private
        /// cache is cleared. If that field is not found, the clear is skipped and the font is
        /// registered alongside the existing ones.
        /// </summary>
        private static void ReplaceFontForGlyphSupport()
        {
            Telerik.Windows.Controls.RadGlyph.GetRegisteredFonts();
            if (typeof(Telerik.Windows.Controls.RadGlyph).GetField("registeredTypefaces", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null) is System.Collections.Generic.Dictionary<string, Typeface>
                    registeredTypefaces)
            {
                registeredTypefaces.Clear();
            }

            // The pack URI points at the Resources folder of the DortaTor.Csa.UI assembly, and
            // ./#TelerikWebUI picks the family of that name among the fonts found there.
            Telerik.Windows.Controls.RadGlyph.RegisterFont(new FontFamily(new Uri("pack://application:,,,/DortaTor.Csa.UI;component/Resources/", UriKind.RelativeOrAbsolute), "./#TelerikWebUI"), "TelerikWebUI");
        }

        /// <summary>
        /// PluginAutoLoader is resolved on the calling thread; only its Start runs on a
        /// long-running worker, timed as PluginLoadTime.
        /// </summary>
        private Task LoadPluginsAsync()
        {
            Splasher.ReceiveMessage("ACE is loading your plug-ins...");
            PluginAutoLoader pluginLoader = core.Resolve<PluginAutoLoader>();

            Action pluginLoad = () =>
            {
                LaunchMetric.AddBenchmark("PluginLoadTime", () =>
                {
                    pluginLoader.Start();
                });
            };

            return Task.Factory.StartNew(pluginLoad, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// Logs the exception, closes the splash, records an exit metric carrying the exception,
        /// shows its message in an error box titled by GetBaseTitle, and ends the process with exit
        /// code 1.
        /// </summary>
        private void HandleStartupException(Exception ex)
        {
            TraceLogger.WriteLine($"{ex}");
            Splasher.CloseSplash();
            UsageLogger.LogUsage(new ACEApplicationExitMetric(LaunchMetric, ex));
            string message = "ACE initialization error:\r\n" + ex.Message;
            GetMessageBoxService().Show(message, GetBaseTitle(), DortaTor.Csa.Dialogs.MessageBoxButton.OK, DortaTor.Csa.Dialogs.MessageBoxImage.Error);
            Environment.Exit(1);
        }

        private void OnMainWindowClosed(object sender, EventArgs e)
        {
            Program.IsClosing = true;
            if (MainWindow != null)
            {
                MainWindow.Closed -= OnMainWindowClosed;
            }
        }

        /// <summary>
        /// Prefers the container's message box service and falls back to WpfMessageBoxService when
        /// the core is null, resolving throws InvalidOperationException, or the result is null, so
        /// an error can still be shown before the container is usable.
        /// </summary>
        private IMessageBoxService GetMessageBoxService()
        {
            IMessageBoxService service = null;
            try
            {
                service = core?.Resolve<IMessageBoxService>();
            }
            catch (InvalidOperationException)
            {
            }
            return service ?? new WpfMessageBoxService();
        }

        private void UpdateFluentStyling()
        {
            // Sets the Fluent font size to 11, a light gray main colour and a darker gray for
            // hover and pressed states.
            Telerik.Windows.Controls.FluentPalette.Palette.FontSize = 11;
            Telerik.Windows.Controls.FluentPalette.Palette.MainColor = Color.FromArgb(255, 230, 230, 230);
            Telerik.Windows.Controls.FluentPalette.Palette.MouseOverColor = Color.FromArgb(255, 205, 205, 205);
            Telerik.Windows.Controls.FluentPalette.Palette.PressedColor = Color.FromArgb(255, 205, 205, 205);
        }

        private void LogUserPreferences()
        {
            // Needs the core's container, so it runs only from the deferred startup task after the
            // shell exists.
            UserPreferenceMetric.LogUserStartupPreference(core.Resolve<UserPreferencesConfiguration>().Settings.Items);
        }
    }
}
