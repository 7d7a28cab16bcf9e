/*
 * Registers the application's own components in the Windsor container that CsaApplication resolves
 * from. It adds the sidebar shell under the name SidebarWindow, the plug-in loader with its folder
 * settings, and package management with a startable PackageProvider. It then picks between
 * alternative registrations: full application updating or an EmptyCommand under the same command
 * name, a remoting configuration bound to a port from /RemoteControlPort or the default one, and
 * real or Empty usage-logging services. These choices read RuntimeEnvironment and the command line
 * while Install runs, so they are fixed for the life of the container.
 */
using System;
using System.Diagnostics;
using System.Linq;
using DortaTor.Csa.ApplicationUpdates;
using DortaTor.Csa.App.Profiling.Interfaces;
using DortaTor.Csa.App.Profiling.Providers;
using DortaTor.Csa.App.Profiling.Settings;
using DortaTor.Csa.App.UI.Commands;
using DortaTor.Csa.App.UI.Models;
using DortaTor.Csa.App.UI.ViewModels;
using DortaTor.Csa.App.Wpf.Usage;
using DortaTor.Csa.App.Wpf.ViewModels;
using DortaTor.Csa.Downloader.Updater;
using DortaTor.Csa.App.UI.Views;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.PackageManagement.Package;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.PluginManagement.ViewModels;
using DortaTor.Csa.PluginManagement.Views;
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Remoting.Servers;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.ViewModels;
using DortaTor.Csa.UI.Views;
using Castle.Core;
using Castle.Facilities.Startable;
using Castle.Facilities.TypedFactory;
using Castle.MicroKernel;
using Castle.MicroKernel.Context;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;

namespace DortaTor.Csa.App.Wpf
{
    public class CsaApplicationInstaller : IWindsorInstaller
    {
        /// <summary>
        /// Prefix of the command-line argument read below; the port follows an equals sign.
        /// </summary>
        private const string RemoteControlPortSwitch = "/RemoteControlPort";

        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // The name must match the one OnStartup resolves; the view model gets no explicit
            // lifestyle, so Windsor's default singleton applies.
            container.Register(
                 Component.For<IShell>().ImplementedBy<MainWindowSidebar>().Named("SidebarWindow"),
                  Component.For<MainWindowSidebarViewModel>());

            // Registered as a singleton, so the loader that OnStartup resolves is the only
            // instance in the container.
            // With the plug-in folder settings registered, Windsor builds the loader with them, so it loads the
            // first configured folder, and their page is among the settings.
            container.Register(
                Component.For<ISettingsProvider, PluginFolderConfiguration>().ImplementedBy<PluginFolderConfiguration>().LifestyleSingleton(),
                Component.For<PluginAutoLoader>().LifestyleSingleton());

            // Package Management
            container.Register(
                Component.For<ISettingsProvider, PackageProviderConfiguration>().ImplementedBy<PackageProviderConfiguration>().LifestyleSingleton(),
                Component.For<PluginUpdateNotificationViewModel>().LifestyleSingleton(),
                Component.For<IStatusBarIcon>().ImplementedBy<PluginUpdateNotificationView>().LifestyleSingleton()
                );

            // Start() marks the singleton as startable, so the container creates and starts it
            // once its dependencies can be met instead of waiting for a request.
            container.Register(
                Component.For<PackageProvider>().LifestyleSingleton().Start()
                );

            // Application Updating
            // We could have application updating available, but a user that doesn't have permissions
            // to do the fun stuff, so we check if that is disabled before we continue.
            if (RuntimeEnvironment.IsApplicationUpdatingAvailable)
            {
                // One singleton instance serves three contracts: the settings page,
                // IUpdaterSettings and the concrete type.
                container.Register(
                    Component.For<ISettingsProvider, IUpdaterSettings, UpdaterSettingsConfiguration>()
                        .ImplementedBy<UpdaterSettingsConfiguration>()
                        .LifeStyle.Singleton
                    );

                // The check-for-updates command is named
                // Application.CheckForApplicationUpdatesCommand, the same name as the EmptyCommand
                // in the else branch, so a lookup by that name succeeds whether or not updating is
                // available.
                container.Register(
                    Component.For<IApplicationUpdater>()
                        .ImplementedBy<ApplicationUpdater>(),
                    Component.For<ApplicationUpdaterViewModel>(),
                    Component.For<IStatusBarIcon>().ImplementedBy<ApplicationUpdateIcon>(),
                    Component.For<ApplicationUpdaterActionsView>(),
                    Component.For<CheckForApplicationUpdatesCommand>().Named("Application.CheckForApplicationUpdatesCommand")
                    );
            }
            else
            {
                container.Register(
                    Component.For<EmptyCommand>().Named("Application.CheckForApplicationUpdatesCommand")
                );
            }

            // Remoting
            // Get Remoting Server Info from the system
            // If /RemoteControlPort is specified in the start-up arguments, this information will override the default data contained in the server config.
            const char equalsChar = '=';
            // Only the first argument starting with the switch is used. For
            // /RemoteControlPort=9000 the split gives "/RemoteControlPort" and "9000" and the port
            // is 9000; a missing value, or one that does not parse as an integer, falls back to
            // the default configuration.
            string[] parameters = Environment.GetCommandLineArgs().FirstOrDefault(a => a.StartsWithOrdinal(RemoteControlPortSwitch, true))?.Split(equalsChar);
            if (parameters != null && parameters.Length >= 2 && Int32.TryParse(parameters[1].Trim(), out int newRemotePort))
            {
                // The port reaches SinglePortRemotingServerConfiguration as a typed constructor
                // argument. RemotingServerConfiguration stays registered only as a settings
                // provider, so its settings page remains while the override serves
                // IRemotingServerConfiguration.
                container.Register(Component.For<IRemotingServerConfiguration>().ImplementedBy<SinglePortRemotingServerConfiguration>().DependsOn(new Arguments().AddTyped(newRemotePort)).LifestyleSingleton());
                container.Register(Component.For<ISettingsProvider>().ImplementedBy<RemotingServerConfiguration>().LifestyleSingleton());
            }
            else
            {
                container.Register(Component.For<ISettingsProvider, IRemotingServerConfiguration>().ImplementedBy<RemotingServerConfiguration>().LifestyleSingleton());
            }

            // Startable like PackageProvider, and registered after the remoting configuration of
            // either branch.
            container.Register(Component.For<RemotingServerManager>().Start());

            // The enabled branch adds a startable UsageLogger plus the
            // Application.UsageLoggingOptions and Application.ShowLogCommand commands; the other
            // registers Empty provider and settings and an EmptyCommand under the options name
            // only.
            if (EnableUsageLogging())
            {
                // Usage Logging
                container.Register(
                Component.For<UsageLogger>().Start().ImplementedBy<UsageLogger>().LifestyleSingleton(),
                Component.For<IUsageLoggingProvider>().ImplementedBy<ACEUsageLoggingProvider>().LifestyleSingleton(),
                Component.For<IUsageLoggingSettings>().ImplementedBy<UsageLoggingSettings>().LifestyleSingleton(),
                Component.For<UsageLoggingSettingsViewModel>().LifestyleSingleton(),
                Component.For<UsageLoggingSettingsView>().LifestyleTransient(),
                Component.For<UsageLoggingOptionsCommand>().Named("Application.UsageLoggingOptions").LifestyleSingleton(),
                Component.For<ShowLogCommand>().Named("Application.ShowLogCommand").LifestyleSingleton()
                );
            }
            else
            {
                container.Register(
                Component.For<IUsageLoggingProvider>().ImplementedBy<EmptyUsageLogger>().LifestyleSingleton(),
                Component.For<IUsageLoggingSettings>().ImplementedBy<EmptyUsageLoggingSettings>().LifestyleSingleton(),
                Component.For<EmptyCommand>().Named("Application.UsageLoggingOptions").LifestyleSingleton()
                );
            }
        }

        /// <summary>
        /// Determines if Usage Logging should be enabled based off the enviornment.
        /// </summary>
        /// <returns>True is logging is to be enabled.</returns>
        private bool EnableUsageLogging()
        {
            // The checks run in order and the first one that holds returns true.
            if (RuntimeEnvironment.IsTestMode)
            {
                return true;
            }

            if (Debugger.IsAttached)
            {
                return true;
            }

            if (!RuntimeEnvironment.IsComputerInternal)
            {
                return true;
            }

            if (RuntimeEnvironment.IsComputerInternal)
            {
                return true;
            }

            return false;
        }
    }
}
