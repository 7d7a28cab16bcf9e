/*
 * Exercises plug-in loading through a Windsor container wired the way the application core wires
 * it. PluginRepository loads one plug-in folder and reads its manifest, and
 * WindsorExtensionPointManager takes the manifest's extensions. Each extension then resolves
 * through the container's IGenericFactory under an id that carries the plug-in id as a prefix.
 * CreateContainer has to run before CreateRepository, because the repository gets its plug-in
 * factory, extension point manager and XML cache from that container. The tests cover an
 * implementation that lives only in the plug-in folder, loading after two same-named assemblies
 * are present, an unknown id, and a manifest whose include fails.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Remoting;
using Microsoft.CSharp;
using Xunit;

namespace DortaTor.Csa.CastleSupport.Tests
{
    public class WindsorExtensionPointManagerTests
    {
        /// <summary>
        /// Plug-in folders are looked up in a Plugins subfolder next to the test assembly, and each
        /// test names its folder by id and version, such as RemotingEcho.1.0.0.
        /// </summary>
        private static readonly string PluginsFolder = Path.Combine(Path.GetDirectoryName(typeof(WindsorExtensionPointManagerTests).Assembly.Location), "Plugins");

        [Fact]
        public void ExtensionOfPluginManifestResolvesByIdFromPluginAssembly()
        {
            var container = CreateContainer();
            var repository = CreateRepository(container);

            var plugin = repository.LoadPlugin(new PluginFolderInfo(Path.Combine(PluginsFolder, "RemotingEcho.1.0.0")));

            // The manifest's id gets the plug-in id in front of it.
            Assert.Equal(new[] { "RemotingEcho.Executor" }, plugin.Extensions.Select(e => e.ExtensionId));

            // The implementation lives only in the plug-in's lib folder: AssemblyLoader resolves it from there.
            var executor = container.Resolve<IGenericFactory>().GetById<IRequestExecutor>("RemotingEcho.Executor");
            // The full name fixes which type was built, and the next check confirms that its
            // assembly file sits in the lib folder under RemotingEcho.1.0.0.
            Assert.Equal("DortaTor.Csa.Remoting.Servers.TestRequestExecutor", executor.GetType().FullName);
            Assert.Equal(Path.Combine(PluginsFolder, "RemotingEcho.1.0.0", "lib"), Path.GetDirectoryName(executor.GetType().Assembly.Location));

            // Client 7 is registered before a request is sent for it, and the expected reply
            // echoes both the key and the request text.
            executor.RegisterClient(7);
            Assert.Equal("Request received! Client key = 7, request = GET CONTEXT", executor.ProcessRequest(7, "GET CONTEXT"));
        }

        [Fact]
        public void TwoVersionsOfAnAssemblyLoadedSideBySideLeaveThePluginHostWorking()
        {
            foreach (var version in new[] { "1.0.0.0", "2.0.0.0" })
            {
                // Each version gets its own new temp folder so that the two SideBySide.dll outputs
                // do not overwrite each other.
                string file = Path.Combine(Path.GetTempPath(), "side-by-side-" + Guid.NewGuid().ToString("N"), "SideBySide.dll");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (var compiler = new CSharpCodeProvider())
                {
                    // The source holds only an assembly version attribute and an empty class; the
                    // interpolated string doubles the braces so the compiler receives { } as the
                    // class body.
                    var results = compiler.CompileAssemblyFromSource(new CompilerParameters { OutputAssembly = file }, $"[assembly: System.Reflection.AssemblyVersion(\"{version}\")] public class SideBySide {{ }}");
                    // On failure, the assertion message lists the compiler errors one per line.
                    Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
                }
                // Assembly.LoadFile loads each file by its path, so the second version is added
                // beside the first instead of being answered with the one already loaded.
                Assembly.LoadFile(file);
            }
            Assert.Equal(2, AppDomain.CurrentDomain.GetAssemblies().Count(a => a.GetName().Name == "SideBySide"));

            var container = CreateContainer();
            var plugin = CreateRepository(container).LoadPlugin(new PluginFolderInfo(Path.Combine(PluginsFolder, "RemotingEcho.1.0.0")));

            // Loading still yields the single expected extension while two SideBySide assemblies
            // are present.
            Assert.Equal(new[] { "RemotingEcho.Executor" }, plugin.Extensions.Select(e => e.ExtensionId));
        }

        [Fact]
        public void UnknownExtensionIdFailsThroughFactory()
        {
            var container = CreateContainer();
            CreateRepository(container).LoadPlugin(new PluginFolderInfo(Path.Combine(PluginsFolder, "RemotingEcho.1.0.0")));
            var factory = container.Resolve<IGenericFactory>();

            // The factory interceptor reports the failure with the container's message.
            Assert.Throws<Exception<FactoryExceptionArgs>>(() => factory.GetById<IRequestExecutor>("RemotingEcho.Missing"));
        }

        [Fact]
        public void IncludeErrorInManifestLeavesPluginWithoutExtensions()
        {
            var container = CreateContainer();
            var repository = CreateRepository(container);

            // The BrokenInclude folder's manifest has an include that fails, and loading still
            // returns a plug-in, only with an empty extension list.
            var plugin = repository.LoadPlugin(new PluginFolderInfo(Path.Combine(PluginsFolder, "BrokenInclude.1.0.0")));

            Assert.Empty(plugin.Extensions);
        }

        /// <summary>
        /// The container as the application core sets it up, with the plug-in host components it registers; the element
        /// info, which the evaluation installer registers, is the test's.
        /// </summary>
        private static IWindsorContainer CreateContainer()
        {
            var container = new WindsorContainer();
            container.InitializeTypeFactory().InitializeInstanceTracking().InitializeSafeConfigurables();
            // Passing true to CollectionResolver lets collection-typed constructor parameters be
            // filled with the registered components of the item type, even when there are none.
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            // PluginXmlCache is a singleton registered under both IXmlCache and its own type, so
            // CreateRepository's Resolve<PluginXmlCache> gets the same instance that IXmlCache
            // consumers get.
            container.Register(Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton());
            container.Register(Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>());
            container.Register(Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>());
            // Registering CompositeExtensionLoader also as ILazyComponentLoader lets Windsor
            // consult it when a requested component has no registration.
            container.Register(Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>());
            // The test's IncludeElementInfo is the only IXElementInfo registered here, so it
            // decides which manifest elements count as includes.
            container.Register(Component.For<IXElementInfo>().ImplementedBy<IncludeElementInfo>());
            return container;
        }

        private static PluginRepository CreateRepository(IWindsorContainer container)
        {
            // Plug-ins are loaded one folder at a time here, so no folder-info factory is needed.
            return new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());
        }

        /// <summary>
        /// Recognises &lt;Include File="..."/&gt; elements, as the evaluation library's element info does.
        /// </summary>
        private sealed class IncludeElementInfo : IXElementInfo
        {
            /// <summary>
            /// The element matches on its local name alone, ignoring any namespace, and an Include
            /// element without a File attribute is not treated as an include.
            /// </summary>
            public bool IsIncludeFileElement(XElement element) => element.Name.LocalName == "Include" && element.Attribute("File") != null;
        }
    }
}
