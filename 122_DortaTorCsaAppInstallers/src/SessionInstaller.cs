/*
 * Registers the session model with the container: a root element, the evaluation system manager,
 * four ISessionElement implementations, a restore action and the session manager, all as
 * singletons. Each session element is given a fixed string and int through Dependency.OnValue, and
 * the container keeps one instance of each.
 */
using System;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Sessions;
using DortaTor.Csa.Evaluation.UI;
using DortaTor.Csa.Evaluation.UI.Models.Sessions;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.UI.Sessions;

namespace DortaTor.Csa.App.Installers
{
    /// <summary>
    /// Installs session elements.
    /// </summary>
    public class SessionInstaller : IWindsorInstaller
    {
        #region IWindsorInstaller Members

        /// <summary>
        /// Registers components and subsystems in the <paramref name="container" />.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="store">Configuration information.</param>
        /// <exception cref="ArgumentNullException">container</exception>
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(
                Component.For<SessionRootElement>().LifeStyle.Singleton
                );

            // One instance serves both the concrete manager type and IEvalSystemManager.
            container.Register(
                Component.For<EvalSystemManager, IEvalSystemManager>().ImplementedBy<EvalSystemManager>()
                    .LifeStyle.Singleton
                );

            // OnValue<T> supplies its value to a constructor parameter of type T, matched by type
            // rather than by name. The string and int here therefore fill whatever string and int
            // parameters the element's constructor has, and each of the four elements gets its own
            // string and a distinct int from 0 to 3.
            container.Register(
                Component.For<ISessionElement>().ImplementedBy<EvalSystemSessionElement>()
                    .LifeStyle.Singleton
                        .DependsOn(Dependency.OnValue<string>("EvalSystem"))
                        .DependsOn(Dependency.OnValue<int>(0))
                );

            // Also forwarded to its concrete type, so ControllerSessionElement can be injected
            // directly and is the same instance found among the ISessionElement components.
            container.Register(
                Component.For<ISessionElement, ControllerSessionElement>().ImplementedBy<ControllerSessionElement>()
                    .LifeStyle.Singleton
                        .DependsOn(Dependency.OnValue<string>("Controllers"))
                        .DependsOn(Dependency.OnValue<int>(1))
                );

            container.Register(
                Component.For<ISessionElement>().ImplementedBy<MacroManagerSessionElement>()
                    .LifeStyle.Singleton
                        .DependsOn(Dependency.OnValue<string>("Macros"))
                        .DependsOn(Dependency.OnValue<int>(2))
                );

            container.Register(
                Component.For<ISessionElement>().ImplementedBy<ViewSessionElement>()
                    .LifeStyle.Singleton
                        .DependsOn(Dependency.OnValue<string>("Views"))
                        .DependsOn(Dependency.OnValue<int>(3))
                );

            // This restore facilitator is reachable only through ISessionRequiredAction, not by
            // its concrete type.
            container.Register(
                Component.For<ISessionRequiredAction>().ImplementedBy<ControllerRestoreFacilitator>()
                    .LifeStyle.Singleton
                );

            container.Register(
                Component.For<ISessionManager>().ImplementedBy<SessionManager>()
                    .LifeStyle.Singleton
                );
        }

        #endregion
    }
}
