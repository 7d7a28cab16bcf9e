using System.Linq;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using DortaTor.Csa;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.PartialClassGenerator;
using DortaTor.Csa.Evaluation.UI.Models;
using DortaTor.Csa.Events;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Extensions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.VirtualSupport;
using DortaTor.Csa.Hardware.UI.Transactions;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Navigation;
using DortaTor.Csa.UI.Navigation.Interfaces;
using DortaTor.Csa.UI.Transactions;

namespace Boards.Tests
{
    /// <summary>
    /// The program's sessions on a board host's container: SessionInstaller, with what its session elements and its
    /// required action (the controller restore facilitator) take from installers that name WPF types, whose lines
    /// are copied here.
    /// </summary>
    internal static class SessionHost
    {
        /// <summary>
        /// Installs the sessions and opens a new session, as the program's new-session transaction does.
        /// </summary>
        public static ISessionManager OpenNewSession(IWindsorContainer container)
        {
            container.Install(new SessionInstaller());
            if (!container.Kernel.HasComponent(typeof(ControllerManager)))
            {
                RegisterHardware(container);
            }

            // Copied from AppInstaller (it names WPF types).
            container.Register(Component.For<ObjectStore>().LifestyleSingleton());

            // Copied from UIInstaller (it names WPF types): the macro manager and the navigation that the facilitator
            // takes. The subsystems' mediator that it registers, UISafeEventMediator, raises on the WPF dispatcher, which
            // Mono lacks: its base class stands here.
            container.Register(
                Component.For<MacroManager>()
                    .LifestyleSingleton());
            container.Register(
                Component.For<NavigateToPathTransaction>().Named("navigate.topath"),
                Component.For<NavigationService>()
                    .LifestyleSingleton(),
                Component.For<EventMediator>().LifestyleTransient());

            // The program's docking adapter is a WPF view (RadInstaller): the windowless one that the partial class
            // generator's Registrar registers, with no work view open. UIInstaller's navigation resolver, ViewStore,
            // follows the object store on the WPF dispatcher: here no object has a work view.
            container.Register(Component.For<IDockingAdapter, ISessionWorkspaceManager>().ImplementedBy<DummyDockingAdapter>().LifeStyle.Singleton);
            container.Resolve<ISessionWorkspaceManager>().WorkspaceElements = new string[0];
            container.Register(Component.For<INavigationResolver>().ImplementedBy<NoWorkViews>());

            var sessions = container.Resolve<ISessionManager>();
            sessions.OpenSession();
            return sessions;
        }

        /// <summary>
        /// What the finders take, registered before the plug-ins load (as in the program) where a plug-in's manifest
        /// registers a finder, since the aggregate finder is the extension point that takes it.
        /// </summary>
        public static void RegisterHardware(IWindsorContainer container)
        {
            // Copied from HardwareInstaller (it names WPF types): the controller manager over the registered finders, and the transactions
            // that add found hardware and acquire a controller.
            container.Register(
                Component.For<ControllerManager>().LifestyleSingleton()
                );
            container.Register(
                Component.For<ExtensionPoint, AggregateFinder>().LifestyleSingleton()
                );
            container.Register(
                Component.For<AcquireControllerTransaction>()
                    .Named(typeof(AcquireControllerTransaction).ComponentName()),
                Component.For<AddAttachedHardwareTransaction>()
                    .Named(typeof(AddAttachedHardwareTransaction).ComponentName()));

            // The broker of the host's transaction manager (TransactionsInstaller registers the program's).
            container.Register(Component.For<ITransactionBroker>().UsingFactoryMethod(() => TransactionManager.TransactionBroker));
        }

        /// <summary>
        /// Opens a new session and adds the one controller that the registered finders report through AddAttachedHardware,
        /// as the attached-hardware view adds it; returns the subsystem that the transaction made.
        /// </summary>
        public static EvalSubsystem AddFoundController(IWindsorContainer container)
        {
            OpenNewSession(container);
            var manager = container.Resolve<ControllerManager>();
            manager.RefreshControllerList();
            var add = TransactionManager.TransactionBroker.Create<AddAttachedHardwareTransaction>();
            add.Controller = manager.ControllerList.Single();
            TransactionManager.ExecuteTransaction(add);
            add.TryThrow();
            return add.Result;
        }

        /// <summary>
        /// Copied from HardwareInstaller (it names WPF types): the virtual boards' finder.
        /// </summary>
        public static void RegisterVirtualFinder(IWindsorContainer container)
        {
            container.Register(
                Component.For<ExtensionPoint, VirtualizerExtensionPoint>().LifestyleSingleton()
                );
            container.Register(
                Component.For<IControllerFinder>().ImplementedBy<VirtualFinder>().LifestyleSingleton()
                );
        }

        private sealed class NoWorkViews : INavigationResolver
        {
            public bool IsViewable(string path) => false;

            public IWorkView Resolve(string path) => null;

            public IObjectNode Resolve(IWorkView workView) => null;
        }
    }
}
