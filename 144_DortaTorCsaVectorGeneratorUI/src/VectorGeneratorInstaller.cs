/*
 * Registers the Vector Generator's components with a Castle Windsor container in two Register
 * calls: the session element first, then the repository, manager, view factory, view, view model,
 * vector builder factories, subsystem and the transaction types. Singletons such as the repository
 * and manager are shared by every component that resolves them, while the view and view model are
 * built anew on each resolve. Components registered without a lifestyle, such as the view factory,
 * the subsystem and each transaction, get Windsor's default lifestyle, which is singleton.
 */
using DortaTor.Csa.CastleSupport.Factories;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.VectorGenerator.Interfaces;
using DortaTor.Csa.VectorGenerator.Sessions;
using DortaTor.Csa.VectorGenerator.Transactions;
using DortaTor.Csa.VectorGenerator.UI.ViewModels;
using DortaTor.Csa.VectorGenerator.UI.ViewProviders;
using DortaTor.Csa.VectorGenerator.UI.Views;
using Castle.Facilities.TypedFactory;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;

namespace DortaTor.Csa.VectorGenerator.UI
{
    /// <summary>
    /// Installs the component registrations for the Vector Generator User Interface
    /// </summary>
    public class VectorGeneratorInstaller : IWindsorInstaller
    {
        /// <summary>
        /// Registers components with a Castle Windsor container.
        /// </summary>
        /// <param name="container">The Castle Windsor container to which to register the components.</param>
        /// <param name="store">The configuration store.</param>
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // The session element is one shared instance whose constructor receives the literal
            // "VectorGenerator" for its string dependency and 4 for its int dependency;
            // Dependency.OnValue supplies these by type, not by parameter name.
            container.Register(Component.For<ISessionElement>()
                .ImplementedBy<VectorGeneratorSessionElement>()
                .LifestyleSingleton()
                .DependsOn(Dependency.OnValue<string>("VectorGenerator"))
                .DependsOn(Dependency.OnValue<int>(4)));

            // The repository, manager and subsystem are each exposed under two services, so
            // resolving either one returns the same component: IVectorRepository and
            // ExtensionPoint give the same repository instance. The view is named
            // "workview.vectorgenerator", the same string as VectorGeneratorView.ViewId.
            // ITypeFactory<IVectorBuilder> has no implementation class; Windsor generates it, and
            // TypedFactoryNamedComponentSelector lets a factory method such as GetX pick the
            // component named X. Each transaction is registered under the name ComponentName()
            // returns for its own type, so it can be resolved by that name.
            container.Register(
                Component
                    .For<IVectorRepository, ExtensionPoint>()
                    .ImplementedBy<VectorRepository>()
                    .LifestyleSingleton(),
                Component
                    .For<VectorGeneratorManager, IVectorGeneratorManager>()
                    .ImplementedBy<VectorGeneratorManager>()
                    .LifestyleSingleton(),
                Component
                    .For<IContentViewFactory>()
                    .ImplementedBy<VectorGeneratorViewFactory>(),
                Component
                    .For<IObjectNodeView>()
                    .ImplementedBy<VectorGeneratorView>()
                    .Named("workview.vectorgenerator").LifeStyle.Transient,
              Component
                    .For<VectorGeneratorViewModel>()
                    .LifeStyle.Transient,
                Component
                    .For<ITypeFactory<IVectorBuilder>>()
                    .AsFactory(x => x
                        .SelectedWith<TypedFactoryNamedComponentSelector>()),
                Component
                    .For<IVectorBuilderFactory>()
                    .ImplementedBy<VectorBuilderFactory>()
                    .LifestyleSingleton(),
                Component
                    .For<VectorGeneratorSubSystem, IVectorGeneratorSystem>()
                    .ImplementedBy<VectorGeneratorSubSystem>(),
                Component
                    .For<ListVectorExtensionIdsTransaction>()
                    .Named(typeof(ListVectorExtensionIdsTransaction).ComponentName()),
                Component
                    .For<ListGeneratedVectorsTransaction>()
                    .Named(typeof(ListGeneratedVectorsTransaction).ComponentName()),
                Component
                    .For<AddVectorTransaction>()
                    .Named(typeof(AddVectorTransaction).ComponentName()),
                Component
                    .For<AddOverrideVectorTransaction>()
                    .Named(typeof(AddOverrideVectorTransaction).ComponentName()),
                Component
                    .For<RemoveVectorTransaction>()
                    .Named(typeof(RemoveVectorTransaction).ComponentName()),
                Component
                    .For<ClearAllVectorsTransaction>()
                    .Named(typeof(ClearAllVectorsTransaction).ComponentName()),
                Component
                    .For<AddVectorParameterOverrideTransaction>()
                    .Named(typeof(AddVectorParameterOverrideTransaction).ComponentName()),
                Component
                    .For<ApplyVectorParameterOverridesTransaction>()
                    .Named(typeof(ApplyVectorParameterOverridesTransaction).ComponentName()),
                Component
                    .For<CopyVectorTransaction>()
                    .Named(typeof(CopyVectorTransaction).ComponentName()));
        }
    }
}
