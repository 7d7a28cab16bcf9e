/*
 * Registers a remoting server configuration as a shared settings source and a NetMQ server manager
 * that the container starts on its own.
 */
using DortaTor.Csa.Remoting;
using DortaTor.Csa.Remoting.Servers;
using DortaTor.Csa.Settings;

using Castle.Facilities.Startable;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;

namespace DortaTor.Csa.App.Wpf
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules",
        "SA1650:ElementDocumentationMustBeSpelledCorrectly",
        Justification = "Reviewed. Suppression is OK here. We want to call it remoting.")]
    public class RemotingInstaller : IWindsorInstaller
    {
        #region Public Methods and Operators

        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // Both service types map to one singleton, so resolving ISettingsProvider or
            // RemotingServerConfiguration yields the same instance.
            container.Register(Component.For<ISettingsProvider, RemotingServerConfiguration>()
                .ImplementedBy<RemotingServerConfiguration>()
                .LifeStyle.Singleton);
            // Start() only marks the component; Castle's Startable facility must be added to the
            // container for it to be started automatically.
            container.Register(
                Component.For<NetMQServerManager>().Start() );
        }

        #endregion
    }
}
