/*
 * Installs the Rad UI assembly into a Windsor container without building any component, then
 * checks that IDockingAdapter and ISessionWorkspaceManager share one handler: a singleton
 * RadDockingAdapterView. Before installing, model building is cut down to the lifestyle inspector
 * and activation is replaced by NoActivator, so the registrations can be examined where WPF types
 * cannot be loaded.
 */
namespace DortaTor.Csa.UI.Rad.Tests
{
    using System;
    using System.Linq;
    using Castle.Core;
    using Castle.MicroKernel;
    using Castle.MicroKernel.ComponentActivator;
    using Castle.MicroKernel.Context;
    using Castle.MicroKernel.ModelBuilder.Inspectors;
    using Castle.Windsor;
    using Castle.Windsor.Installer;
    using DortaTor.Csa.Sessions;
    using DortaTor.Csa.UI.Management;
    using Xunit;

    public class RadInstallerTests
    {
        [Fact]
        public void InstallingTheRadAssemblyRegistersOneSingletonDockingAdapterForBothServices()
        {
            using (var container = new WindsorContainer())
            {
                // WPF does not load under Mono: the component model is not inspected (constructors,
                // properties of the UserControl) beyond its lifestyle and nothing is activated; the registration stays.
                var builder = container.Kernel.ComponentModelBuilder;
                // Removes every contributor except LifestyleModelInspector. ToList copies the
                // selection first, because removing contributors while enumerating Contributors
                // would change the collection being read. The lifestyle inspector stays so the
                // Singleton assertion below still holds.
                builder.Contributors.Where(c => !(c is LifestyleModelInspector)).ToList().ForEach(builder.RemoveContributor);
                // The handler is attached before Install, so every model created during
                // installation gets NoActivator, and any attempt to build a component throws
                // instead of constructing a view.
                container.Kernel.ComponentModelCreated += model => model.CustomComponentActivator = typeof(NoActivator);

                // As the application bootstrapper installs it.
                container.Install(FromAssembly.Named("DortaTor.Csa.UI.Rad"));

                var docking = container.Kernel.GetHandler(typeof(IDockingAdapter));
                var workspace = container.Kernel.GetHandler(typeof(ISessionWorkspaceManager));

                Assert.NotNull(docking);
                // The same handler means one component registered for both services, so both
                // services resolve to one singleton instance.
                Assert.Same(docking, workspace);
                Assert.Equal("DortaTor.Csa.UI.Rad.Management.RadDockingAdapterView", docking.ComponentModel.Implementation.FullName);
                Assert.Equal(LifestyleType.Singleton, docking.ComponentModel.LifestyleType);
            }
        }

        /// <summary>
        /// Windsor instantiates a custom activator type through this constructor signature; both
        /// creation and destruction throw.
        /// </summary>
        private sealed class NoActivator : AbstractComponentActivator
        {
            public NoActivator(ComponentModel model, IKernelInternal kernel, ComponentInstanceDelegate onCreation, ComponentInstanceDelegate onDestruction)
                : base(model, kernel, onCreation, onDestruction)
            {
            }

            protected override object InternalCreate(CreationContext context) => throw new NotSupportedException();

            protected override void InternalDestroy(object instance) => throw new NotSupportedException();
        }
    }
}
