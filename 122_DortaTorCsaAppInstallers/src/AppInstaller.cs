/*
 * Wires the application shell into a Castle Windsor container: shared stores and user settings,
 * settings providers, start views and their factory, session transactions, named UI commands,
 * download and status-bar parts, and package licensing. Install only registers, and Windsor builds
 * each component on first request, so every constructor dependency must have been registered by
 * this or another installer before then. Components given no lifestyle take Windsor's default,
 * which is singleton. The explicit names matter because Windsor throws when the same component
 * name is registered twice, and named views and commands can be looked up by those strings.
 */
using DortaTor.Csa.App.UI.Commands;
using DortaTor.Csa.App.UI.ViewModels;
using DortaTor.Csa.App.UI.ViewProviders;
using DortaTor.Csa.App.UI.Views;
using DortaTor.Csa.Evaluation.UI.Controls;
using DortaTor.Csa.Downloader;
using DortaTor.Csa.Evaluation.UI.MemoryMap;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Package;
using DortaTor.Csa.PackageManagement.Package;
using DortaTor.Csa.Preferences;
using DortaTor.Csa.Sessions.Transactions;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.ViewModels;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Views = DortaTor.Csa.App.UI.Views;
using ViewModels = DortaTor.Csa.App.UI.ViewModels;
using Commands = DortaTor.Csa.App.UI.Commands;

namespace DortaTor.Csa.App.Installers
{
    public class AppInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // ObjectStore and UserSettings are registered under their own concrete types.
            // Consumers must therefore ask for the class itself, and they share one instance for
            // the container's lifetime.
            container.Register(Component.For<ObjectStore>().LifestyleSingleton());
            container.Register(Component.For<UserSettings>().LifestyleSingleton());
            container.Register(Component.For<IFileStreamProvider>().ImplementedBy<FileStreamProvider>());
            // The ViewModels alias picks the App.UI type, because DortaTor.Csa.UI.ViewModels is
            // also imported. With no lifestyle given, this view model is a singleton, as are
            // FileStreamProvider above and StartViewFactory below.
            container.Register(Component.For<ViewModels.NavigationViewModel>());

            // Each configuration class is one component exposed both as ISettingsProvider and as
            // itself. Code that asks for the concrete class and code that collects every
            // ISettingsProvider get the same singleton. Resolving a single ISettingsProvider
            // returns the first one registered, UserPreferencesConfiguration.
            container.Register(Component.For<ISettingsProvider, UserPreferencesConfiguration>().ImplementedBy<UserPreferencesConfiguration>().LifeStyle.Singleton);
            container.Register(Component.For<ISettingsProvider, MemoryMapConfiguration>().ImplementedBy<MemoryMapConfiguration>().LifeStyle.Singleton);
            container.Register(Component.For<ISettingsProvider, DvdUserPreferencesConfiguration>().ImplementedBy<DvdUserPreferencesConfiguration>().LifeStyle.Singleton);
            container.Register(Component.For<ISettingsProvider, ExperimentalUserPreferencesConfiguration>().ImplementedBy<ExperimentalUserPreferencesConfiguration>().LifeStyle.Singleton);

            // Both start views implement IWorkView, so only their names tell them apart. Transient
            // lifestyle yields a fresh view on every resolve.
            container.Register(Component.For<IWorkView>().ImplementedBy<Views.StartView>().Named("workview.start").LifestyleTransient());
            container.Register(Component.For<IWorkView>().ImplementedBy<Views.SidebarStartView>().Named("workview.sidebarstart").LifestyleTransient());
            container.Register(Component.For<Views.StartSessionView>().LifestyleTransient());
            container.Register(Component.For<ViewModels.StartSessionViewModel>().LifestyleTransient());
            container.Register(Component.For<IContentViewFactory>().ImplementedBy<StartViewFactory>());

            // transactions
            container.Register(Component.For<CreateNewSessionTransaction>().Named(typeof(CreateNewSessionTransaction).AddStandard(Transactions.StandardTransactionId.CreateNewSession)),
                               Component.For<CloseSessionTransaction>().Named(typeof(CloseSessionTransaction).ComponentName()),
                               Component.For<OpenSessionTransaction>().Named(typeof(OpenSessionTransaction).ComponentName()),
                               Component.For<SaveSessionTransaction>().Named(typeof(SaveSessionTransaction).ComponentName()),
                               Component.For<SaveSessionAsTransaction>().Named(typeof(SaveSessionAsTransaction).ComponentName()),
                               Component.For<ReplaceSessionTransaction>().Named(typeof(ReplaceSessionTransaction).ComponentName()));

            // commands
            container.Register(Component.For<Commands.CloseSessionCommand>().Named("Sessions.CloseSessionCommand"));
            // Command names follow an "Area.CommandName" pattern. Each name must stay unique
            // across all installers sharing this container, or registration throws.
            container.Register(Component.For<Commands.NewSessionCommand>().Named("Sessions.NewSessionCommand"));
            container.Register(Component.For<Commands.OpenSessionCommand>().Named("Sessions.OpenSessionCommand"));
            container.Register(Component.For<Commands.SaveSessionAsCommand>().Named("Sessions.SaveSessionAsCommand"));
            container.Register(Component.For<Commands.SaveSessionCommand>().Named("Sessions.SaveSessionCommand"));
            container.Register(Component.For<Commands.SaveChangedSessionCommand>().Named("Sessions.SaveChangedSessionCommand"));
            container.Register(Component.For<Commands.SaveChangedSessionAsCommand>().Named("Sessions.SaveChangedSessionAsCommand"));
            container.Register(Component.For<Commands.RemoveRecentSessionCommand>().Named("Sessions.RemoveRecentSessionCommand"));

            container.Register(Component.For<Commands.CreateEvalSystemDumpCommand>().Named("Dump.CreateEvalSystemDumpCommand"));
            // These three commands come from imported namespaces without an alias. Only the
            // DortaTor.Csa.App.UI.Commands types carry the Commands prefix.
            container.Register(Component.For<OpenInShellCommand>().Named("Application.OpenInShellCommand"));
            container.Register(Component.For<ReportIssueCommand>().Named("Application.ReportIssueCommand"));
            container.Register(Component.For<LaunchConsoleClientCommand>().Named("Application.LaunchConsoleClientCommand"));

            // Transient lifestyle gives each consumer its own WebClientDownloader instead of one
            // shared instance.
            container.Register(Component.For<IWebDownloader>().ImplementedBy<WebClientDownloader>().LifestyleTransient());
            // The tray view model and the tray are both singletons, so every resolve returns the
            // same pair of instances.
            container.Register(Component.For<StatusBarIconTrayViewModel>().LifestyleSingleton());
            container.Register(Component.For<StatusBarIconTray>().LifestyleSingleton());

            // Windsor resolves dependencies when a component is requested, not when it is
            // registered. The order of these two singleton registrations therefore does not affect
            // whether the manager can receive the store.
            container.Register(Component.For<IPackageLicenseStore>().ImplementedBy<RegistryPackageLicenseStore>().LifestyleSingleton());
            container.Register(Component.For<IPackageLicenseManager>().ImplementedBy<PackageLicenseManager>().LifestyleSingleton());
        }
    }
}
