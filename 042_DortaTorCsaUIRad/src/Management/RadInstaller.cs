/*
 * Registers RadDockingAdapterView with a Castle Windsor container as one singleton.
 */
namespace DortaTor.Csa.UI.Rad.Management
{
    using DortaTor.Csa.Sessions;
    using DortaTor.Csa.UI.Management;
    using Castle.MicroKernel.Registration;
    using Castle.MicroKernel.SubSystems.Configuration;
    using Castle.Windsor;

    /// <summary>
    /// WPF <see cref="IWindsorInstaller"/>
    /// </summary>
    public sealed class RadInstaller : IWindsorInstaller
    {
        void IWindsorInstaller.Install(IWindsorContainer container, IConfigurationStore store)
        {
            // Both services belong to one component with a Singleton lifestyle, so resolving
            // either one returns the same adapter instance.
            container.Register(Component.For<IDockingAdapter, ISessionWorkspaceManager>()
                .ImplementedBy<RadDockingAdapterView>()
                .LifeStyle.Singleton);
        }
    }
}
