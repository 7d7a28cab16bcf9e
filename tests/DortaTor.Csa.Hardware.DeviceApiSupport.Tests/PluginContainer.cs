using System;
using System.IO;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;

namespace DortaTor.Csa.Tests
{
    /// <summary>
    /// The main program's plug-in host: the container as the application core sets it up for plug-ins, with the services
    /// that a test registers (installer lines it copies, or its stand-ins: each test says which), and a plug-in installed
    /// from its folder in bin/Plugins of the checkout.
    /// </summary>
    internal static class PluginContainer
    {
        public static WindsorContainer Install(string pluginId, params IRegistration[] services)
        {
            var container = new WindsorContainer();
            container.InitializeTypeFactory().InitializeInstanceTracking().InitializeSafeConfigurables();
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            container.Register(
                Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton(),
                Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>(),
                Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>(),
                Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>(),
                Component.For<IXElementInfo>().ImplementedBy<EvaluationXElementInfo>());
            container.Register(services);
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "DortaTor.slnx")))
            {
                folder = folder.Parent;
            }

            new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>())
                .LoadPlugin(new PluginFolderInfo(Path.Combine(folder.FullName, "bin", "Plugins", pluginId)));
            return container;
        }
    }
}
