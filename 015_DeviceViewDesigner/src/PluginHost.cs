/*
 * Builds a Windsor container for each call to Load, registers the plug-in host services and the
 * evaluation extension points on it, and loads the given plug-in folders into a repository. The
 * returned delegate keeps the container and repository alive. As a result, every view model it
 * makes sees the same loaded plug-ins and the same singleton XML cache. Loading happens only in
 * Load; calling the delegate loads nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DeviceViewDesigner.ViewModels;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Device;
using DortaTor.Csa.Evaluation.UI.Extensions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;

namespace DeviceViewDesigner
{
    /// <summary>
    /// The designer's container: the plug-in host (which finds a plug-in's dependencies beside it) and the evaluation
    /// services that a board takes (the chip factory with its device block and register controller factories) and the
    /// extension point of the plug-ins' user-defined blocks; it loads the plug-in folders given and makes the designer's
    /// view models over their extensions.
    /// </summary>
    public static class PluginHost
    {
        public static Func<DeviceViewDesignerViewModel> Load(IEnumerable<string> pluginFolders)
        {
            var container = new WindsorContainer();
            container.InitializeTypeFactory().InitializeInstanceTracking().InitializeSafeConfigurables();
            // With true, a constructor that takes a collection of a service gets every registered
            // implementation of it, and an empty collection when none is registered.
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            // One singleton answers both as IXmlCache and as PluginXmlCache, so the repository
            // below shares the cache with the components that ask for IXmlCache.
            container.Register(Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton());
            container.Register(Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>());
            container.Register(Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>());
            container.Register(Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>());
            container.Register(Component.For<IXElementInfo>().ImplementedBy<EvaluationXElementInfo>());
            container.Register(Component.For<IDeviceBlockFactory>().ImplementedBy<DiagramDeviceBlockFactory>());
            container.Register(Component.For<ExtensionPoint, IChipFactory>().ImplementedBy<ChipExtensionPoint>());
            container.Register(Component.For<ExtensionPoint, IRegisterControllerFactory>().ImplementedBy<RegisterControllerExtensionPoint>());
            // Windsor's default lifestyle is singleton, so resolving
            // UserDefinedBlockExtensionPoint in the delegate gives the same instance that is
            // registered as an ExtensionPoint.
            container.Register(Component.For<ExtensionPoint, IUserDefinedBlockFactory, UserDefinedBlockExtensionPoint>().ImplementedBy<UserDefinedBlockExtensionPoint>());
            // The folder-info factory is created directly, while the other parts come from the
            // container.
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), new DortaTor.Csa.PackageManagement.Plugins.NugetPluginFolderInfoFactory(), container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
            foreach (var pluginFolder in pluginFolders)
            {
                // With no folders, no plug-ins load and the view model gets an empty extension
                // list.
                repository.LoadPlugin(new PluginFolderInfo(pluginFolder));
            }

            // The factories are resolved when the delegate runs, and the extensions are gathered
            // lazily from the repository's plug-ins.
            return () => new DeviceViewDesignerViewModel(
                repository.Plugins.SelectMany(p => p.Extensions), container.Resolve<IDeviceBlockFactory>(), container.Resolve<IGenericFactory>(),
                container.Resolve<UserDefinedBlockExtensionPoint>());
        }
    }
}
