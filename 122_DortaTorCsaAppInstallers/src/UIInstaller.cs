/*
 * Registers the application's user-interface components with a Castle Windsor container. These
 * include dialog services, tool views, script tools, navigation and UI transactions, commands,
 * settings, eventing, feedback, progress and busy indicators. Tool views and commands each share
 * one service type, so component names tell them apart, and three typed factories are registered
 * with a named-component selector. Several registrations expose two services on one component, so
 * a singleton instance serves both. Where a service is registered more than once, the first
 * registration is Windsor's default for a plain resolve.
 */
using Castle.Facilities.Startable;
using Castle.Facilities.TypedFactory;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.UI.Graphing;
using DortaTor.Csa.Evaluation.Data.UI.Views;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using DortaTor.Csa.Evaluation.UI.Services;
using DortaTor.Csa.Evaluation.UI.Settings.Views;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.Evaluation.UI.Views;
using DortaTor.Csa.UI.Dialogs;
using DortaTor.Csa.UI.Interfaces;
using DortaTor.Csa.App.UI.ViewModels;
using DortaTor.Csa.App.UI.Views;
using DortaTor.Csa.App.UI.Services;
using DortaTor.Csa.CastleSupport.Factories;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.UI.Models;
using DortaTor.Csa.Evaluation.UI.Controls.Busy;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.PluginManagement.Commands;
using DortaTor.Csa.PluginManagement.ViewModels;
using DortaTor.Csa.PluginManagement.Views;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Navigation;
using DortaTor.Csa.UI.Navigation.Interfaces;
using DortaTor.Csa.UI.Services;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.UI.Views;
using DortaTor.Csa.Events;
using DortaTor.Csa.UI.ViewModels;

using System.Diagnostics.CodeAnalysis;

namespace DortaTor.Csa.App.Installers
{
    /// <summary>
    /// Installer with no state of its own. All of its work is the single Install call that Windsor
    /// makes when the installer is passed to the container.
    /// </summary>
    public sealed class UIInstaller : IWindsorInstaller
    {
        /// <summary>
        /// Only adds registrations, so calling it twice on one container would fail wherever a
        /// component name is reused. The suppression covers the code-analysis warning raised by the
        /// many types referenced here. Registration order matters only where a service is
        /// registered more than once, as with IToolView, IScriptRecorder and IFeedbackService.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Required")]
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            #region Dialogs

            // No lifestyle is set on the three dialog services. Each therefore gets Windsor's
            // default, which is singleton unless the implementing class declares its own lifestyle
            // attribute; the same holds for every later registration without a lifestyle.
            container.Register
            (
                Component.For<IMessageBoxService>().ImplementedBy<WpfMessageBoxService>()
            );

            container.Register
            (
                Component.For<IFileDialogService>().ImplementedBy<WpfFileDialogService>()
            );

            container.Register
            (
                Component.For<IPromptService>().ImplementedBy<WpfPromptService>()
            );

            #endregion Dialogs

            #region Typed Factories

            // AsFactory builds the ITypeFactory implementation at runtime, so no class for it
            // exists. It needs the typed factory facility already added to the container before
            // this line runs. Component choice is delegated to the named selector, and the
            // IToolView components below differ only by their names.
            container.Register
            (
                Component.For<ITypeFactory<IToolView>>()
                    .AsFactory(c => c.SelectedWith<TypedFactoryNamedComponentSelector>())
            );

            #endregion Typed Factories

            #region Generic Tools

            #region Register Tool Manager Store

            // One component serves both ExtensionPoint and ToolViewStore. Being a singleton,
            // resolving either service returns the same store instance.
            container.Register
            (
                Component.For<ExtensionPoint, ToolViewStore>()
                    .ImplementedBy<ToolViewStore>()
                    .LifestyleSingleton()
            );

            #endregion Register Tool Manager Store

            #region RegisterDebugViewModel

            // This is the first IToolView registered, so it becomes the default when IToolView is
            // resolved without a name. Registering another IToolView above it would change that
            // default.
            container.Register
            (
                Component.For<IToolView>()
                    .ImplementedBy<RegisterDebugView>()
                    .Named("tool.registerdebugger")
                    .LifestyleSingleton()
            );

            #endregion RegisterDebugViewModel

            #region FpgaProgrammerToolViewModel

            // Two tool views registered in one call, each under its own name and as its own
            // singleton.
            container.Register
            (
                Component.For<IToolView>()
                    .ImplementedBy<FpgaProgrammerToolView>()
                    .Named("tool.fpgaprogrammertool")
                    .LifestyleSingleton()
                    ,
                Component.For<IToolView>()
                    .ImplementedBy<FirmwareProgrammerToolView>()
                    .Named("tool.firmwareprogrammertool")
                    .LifestyleSingleton()
            );

            #endregion FpgaProgrammerToolViewModel

            #region ScriptManagerToolViewModel

            // Named tool view for scripts. Its name must stay unique among IToolView components
            // because Windsor rejects duplicate component names.
            container.Register
            (
                Component.For<IToolView>()
                    .ImplementedBy<ScriptManagerToolView>()
                    .Named("tool.scriptmanagertool")
                    .LifestyleSingleton()
            );

            #endregion ScriptManagerToolViewModel

            #region HelpToolViewModel

            // The view model is registered by its concrete type as a singleton, so the help view
            // and anything else that depends on it share one instance.
            container.Register
            (
                Component.For<HelpToolViewModel>()
                    .LifestyleSingleton()
                ,
                Component.For<IToolView>()
                    .ImplementedBy<HelpToolView>()
                    .Named("tool.acehelp")
                    .LifestyleSingleton()
            );

            #endregion HelpToolViewModel

            #region PluginManagementViewModel

            // The command is transient, so each resolve of "Csa.ManagePlugins" creates a new
            // command, while the plugin view model and view stay single shared instances.
            container.Register
            (
                Component.For<PluginManagementViewModel>()
                    .LifestyleSingleton()
                    ,
                Component.For<ManagePluginsCommand>()
                    .Named("Csa.ManagePlugins")
                    .LifestyleTransient()
                    ,
                Component.For<IToolView>()
                    .ImplementedBy<PluginManagementView>()
                    .Named("tool.pluginmanager")
                    .LifestyleSingleton()
            );

            #endregion PluginManagementViewModel

            #region MacroRecorderViewModel

            // LifeStyle.Singleton is the property form of LifestyleSingleton() and has the same
            // effect. All five macro components here are single shared instances.
            container.Register
            (
                Component.For<MacroManager>()
                    .LifestyleSingleton(),
                Component.For<MacroViewModel>()
                    .LifestyleSingleton(),
                Component.For<IToolView>()
                    .ImplementedBy<MacroToolView>()
                    .Named("tool.macrorecorder")
                    .LifeStyle.Singleton,
                Component.For<ISourceCodeExporterService>()
                    .ImplementedBy<SourceCodeExporterService>()
                    .LifestyleSingleton(),
                Component.For<LanguageExportViewModel>()
                    .LifestyleSingleton()
            );

            #endregion MacroRecorderViewModel

            #region Tree View
            // Tree view tool named "ace.treeview". The show and hide commands below pass this
            // exact string, so renaming it here means changing those values too.
            container.Register
            (
                Component.For<IToolView>()
                    .ImplementedBy<SystemExplorerToolView>()
                    .Named("ace.treeview")
                    .LifestyleSingleton()
            );

            // Both commands are registered for the CommandBase service and differ only by name.
            // DependsOn supplies the constructor arguments of type string and TabDockPosition as
            // fixed values, so the show command always targets "ace.treeview" and docks it on the
            // right.
            container.Register
                (
                    Component.For<CommandBase>()
                        .ImplementedBy<ShowToolViewCommand>()
                        .DependsOn(Dependency.OnValue<string>("ace.treeview"))
                        .DependsOn(Dependency.OnValue<TabDockPosition>(TabDockPosition.Right))
                        .Named("ACE.ShowTreeView"),

                    Component.For<CommandBase>()
                        .ImplementedBy<HideToolViewCommand>()
                        .DependsOn(Dependency.OnValue<string>("ace.treeview"))
                        .Named("ACE.HideTreeView")
                );


            #endregion Tree View

            #region DataStore Management

            // Seven singletons for data set comparison. The results view, graph view and wizard
            // view are registered by concrete type, so each resolves to one shared instance.
            container.Register
                (
                    Component.For<ComparisonManager>().LifestyleSingleton(), 
                    Component.For<DataSetComparisonToolViewModel>().LifestyleSingleton(), 
                    Component.For<IToolView>().ImplementedBy<DataSetComparisonToolView>().Named("tool.datasetcomparison").LifestyleSingleton(), 
                    Component.For<ComparisonResultsViewModel>().LifestyleSingleton(), 
                    Component.For<ComparisonResultsView>().LifestyleSingleton(), 
                    Component.For<ComparisonGraphView>().LifestyleSingleton(), 
                    Component.For<AddDataWizardView>().LifestyleSingleton()
                );

            // The analysis work view of a data-analysis node, which AnalysisViewFactory resolves by this name.
            container.Register(
                Component.For<DortaTor.Csa.UI.Management.IObjectNodeView>().ImplementedBy<AnalysisMainView>().Named("workview.analysis").LifestyleTransient(),
                Component.For<DortaTor.Csa.UI.Management.IContentViewFactory>().ImplementedBy<DortaTor.Csa.Evaluation.UI.Data.ViewProviders.AnalysisViewFactory>());

            // Graph rendering settings; the label provider factory keeps the providers for the
            // graphs in static fields, so it is started with the container.
            container.Register(
                Component.For<ISettingsProvider, GraphPreferencesConfiguration>().ImplementedBy<GraphPreferencesConfiguration>().LifestyleSingleton(),
                Component.For<LabelProviderFactory>().LifestyleSingleton().Start());
            #endregion

            #region AceMacroScriptRunner

            // Single script runner for IScriptRunner. No other runner is registered here, so it is
            // the default.
            container.Register
            (
                Component.For<IScriptRunner>()
                    .ImplementedBy<AceMacroScriptRunner>()
                    .LifestyleSingleton()
            );

            #endregion AceMacroScriptRunner


            #region AceMacroScriptRecorder

            // First IScriptRecorder registration, so a plain resolve of IScriptRecorder returns
            // this macro recorder.
            container.Register
            (
                Component.For<IScriptRecorder>()
                    .ImplementedBy<AceMacroScriptRecorder>()
                    .LifestyleSingleton()
            );

            #endregion AceMacroScriptRecorder


            #region AceRegisterScriptRecorder

            // Second IScriptRecorder. A plain resolve never returns it, so it is reachable only
            // through a lookup that asks for all recorders or for this component's own name.
            container.Register
            (
                Component.For<IScriptRecorder>()
                    .ImplementedBy<AceRegisterScriptRecorder>()
                    .LifestyleSingleton()
            );

            #endregion AceRegisterScriptRecorder

            #region AceMacroScriptGenerator

            // Only IScriptGenerator registration here, held as one shared instance.
            container.Register
            (
                Component.For<IScriptGenerator>()
                    .ImplementedBy<AceMacroScriptGenerator>()
                    .LifestyleSingleton()
            );

            #endregion AceMacroScriptGenerator

            #endregion Generic Tools

            #region Typed Factories

            // Second typed factory, for IWorkView, with the same named selector and the same need
            // for the typed factory facility.
            container.Register
            (
                Component.For<ITypeFactory<IWorkView>>()
                    .AsFactory(c => c.SelectedWith<TypedFactoryNamedComponentSelector>())
            );

            #endregion Typed Factories

            #region Navigation

            #region Register WorkView Store

            // ViewStore is exposed as both INavigationResolver and itself, so navigation lookups
            // and direct users share one store. WorkViewProvider gets the default lifestyle
            // described above.
            container.Register
            (
                Component.For<INavigationResolver, ViewStore>()
                    .ImplementedBy<ViewStore>()
                    .LifestyleSingleton()
                ,
                Component.For<ViewProviderBase>()
                    .ImplementedBy<WorkViewProvider>()
            );

            #endregion Register WorkView Store

            #region Register Navigation Transactions

            // The first three transaction types are registered twice, under a short name and under
            // their ComponentName() value. Each name is a separate component, so with the default
            // singleton lifestyle, resolving "navigate.topath" and the ComponentName name yields
            // two distinct instances. The two plugin commands are transient and named by string
            // rather than by ComponentName().
            container.Register
                (
                    Component.For<NavigateToPathTransaction>().Named("navigate.topath"),
                    Component.For<NavigateForwardTransaction>().Named("navigate.forward"),
                    Component.For<NavigateBackwardTransaction>().Named("navigate.backward"),
                    // Scripts and remote commands ask for them by their component names.
                    Component.For<NavigateToPathTransaction>().Named(typeof(NavigateToPathTransaction).ComponentName()),
                    Component.For<NavigateForwardTransaction>().Named(typeof(NavigateForwardTransaction).ComponentName()),
                    Component.For<NavigateBackwardTransaction>().Named(typeof(NavigateBackwardTransaction).ComponentName()),
                    Component.For<NavigateToRelativePathTransaction>().Named(typeof(NavigateToRelativePathTransaction).ComponentName()),
                    Component.For<PauseTransaction>().Named(typeof(PauseTransaction).ComponentName()),
                    Component.For<ShowToolTabTransaction>().Named(typeof(ShowToolTabTransaction).ComponentName()),
                    Component.For<OpenPluginManagerTransaction>().Named(typeof(OpenPluginManagerTransaction).ComponentName()),
                    Component.For<OpenCorePluginUpdatesTransaction>().Named(typeof(OpenCorePluginUpdatesTransaction).ComponentName()),
                    Component.For<AutoInstallPluginIfAvailableTransaction>().Named(typeof(AutoInstallPluginIfAvailableTransaction).ComponentName()),
                    Component.For<CorePluginUpdatesCommand>().Named("Csa.CorePluginUpdates").LifestyleTransient(),
                    Component.For<AutoInstallHardwareMatchedPluginCommand>().Named("PluginManagement.AutoInstallMatchedIds").LifestyleTransient(),
                    Component.For<ClosePluginManagerTransaction>().Named(typeof(ClosePluginManagerTransaction).ComponentName()),
                    Component.For<HideToolTabTransaction>().Named(typeof(HideToolTabTransaction).ComponentName()),
                    Component.For<CloseTabTransaction>().Named(typeof(CloseTabTransaction).ComponentName()),
                    Component.For<SelectTabTransaction>().Named(typeof(SelectTabTransaction).ComponentName()),
                    Component.For<CloseContextTabsTransaction>().Named(typeof(CloseContextTabsTransaction).ComponentName())
                );

            #endregion Register Navigation Transactions

            #region Register UI Transactions

            // Transaction that returns the UI context, named by its ComponentName() value like the
            // navigation transactions.
            container.Register
            (
                Component.For<GetUIContextTransaction>().Named(typeof(GetUIContextTransaction).ComponentName())
            );

            #endregion Register UI Transactions

            #region Register Navigation Service

            // Navigation service, toolbar view model and toolbar view are all singletons, so the
            // toolbar stays one instance across the application.
            container.Register
            (
                Component.For<NavigationService>()
                    .LifestyleSingleton(),
                Component.For<NavigationToolbarViewModel>()
                    .LifestyleSingleton(),
                Component.For<NavigationToolbarView>()
                    .LifestyleSingleton()
            );

            #endregion Register Navigation Service

            #region Register Context Manager

            // StartUsingMethod needs the startable facility. Start is called once all of
            // ContextManager's dependencies can be satisfied, which may happen during a later
            // registration rather than at this line.
            container.Register
            (
                Component.For<ContextManager>()
                    .LifestyleSingleton()
                    .StartUsingMethod(x => x.Start)
            );

            #endregion Register Context Manager

            #endregion Navigation

            #region Commands

            // Third typed factory, for CommandBase. Named commands registered for that service,
            // such as "ACE.ShowTreeView" and "ACE.HideTreeView", are the ones it can select from.
            // CommandManager gets the default lifestyle.
            container.Register
            (
                Component.For<ITypeFactory<CommandBase>>()
                    .AsFactory(c => c.SelectedWith<TypedFactoryNamedComponentSelector>()),
                Component.For<CommandManager>()
            );
            #endregion

            #region Editable Settings

            // Settings manager exposed as ExtensionPoint and as itself, one shared instance for
            // both.
            container.Register
                (
                    Component.For<ExtensionPoint, ConfigurationSettingsManager>().LifestyleSingleton()
                );

            // Transient, so each resolve of "UI.EditSettingsCommand" gives a new command.
            container.Register
                (
                    Component.For<EditSettingsCommand>().Named("UI.EditSettingsCommand").LifestyleTransient()
                );

            #endregion Editable Settings

            #region Event Management

            // EventMediator is transient, so each component that depends on it gets its own
            // UISafeEventMediator instead of a shared one.
            // The settings window that EditSettingsCommand creates through the factory.
            container.Register(
                Component.For<ISettingsView>().ImplementedBy<FluentSettingsView>().LifestyleTransient());

            // Any component asking for EventMediator receives a UISafeEventMediator. Because it is
            // transient, the instance is not shared between dependents.
            container.Register
                (
                    Component.For<EventMediator>().ImplementedBy<UISafeEventMediator>().LifestyleTransient()
                );

            #endregion Event Management

            #region Polling

            // One shared polling manager for the whole application.
            container.Register
                (
                    Component.For<IPollingManager>().ImplementedBy<SimplePollingManager>().LifestyleSingleton()
                );
            #endregion

            #region Feedback and Files
            // First IFeedbackService, so a plain resolve of IFeedbackService returns the
            // mail-based service.
            container.Register
                (
                    Component.For<IFeedbackService>().ImplementedBy<MailFeedbackService>()
                );

            // Second IFeedbackService. It is never the default and is reached only by its name or
            // a lookup of all feedback services; moving it above the mail service would make it
            // the default.
            container.Register
                (
                    Component.For<IFeedbackService>().ImplementedBy<ZipFeedbackService>()
                );

            // File viewer factory kept as one shared instance.
            container.Register
                (
                    Component.For<IFileViewerFactory>().ImplementedBy<FileViewerFactory>().LifestyleSingleton()
                );

            #endregion Feedback

            #region ProgressIndicator

            // Progress service and its view model are separate singletons, so views binding the
            // view model and code calling the service each reach a single instance.
            container.Register
            (
                Component.For<IProgressIndicatorService>().ImplementedBy<ProgressIndicatorService>().LifestyleSingleton()
                ,
                Component.For<ProgressIndicatorViewModel>().LifestyleSingleton()
            );

            #endregion

            #region UI Blocking
            // One shared UI blocking service.
            container.Register
            (
                Component.For<IUiBlockService>().ImplementedBy<UiBlockService>().LifestyleSingleton()
            );
            #endregion UI Blocking

            #region Busy Indicator
            // Both the busy indicator factory and the default IBusyIndicator are singletons. Every
            // direct resolve of IBusyIndicator therefore returns the same AceFluentBusyIndicator.
            container.Register
                (
                    Component.For<IBusyIndicatorFactory>().ImplementedBy<BusyIndicatorFactory>().LifestyleSingleton()
                    ,
                    Component.For<IBusyIndicator>().ImplementedBy<AceFluentBusyIndicator>().LifestyleSingleton()
                );
            #endregion Busy Indicator
        }
    }
}
