/*
 * Loads the built Support.BlockGallery plug-in through a Windsor container wired for plug-in
 * loading, then checks its assembly's WPF resources. PluginsFolder walks up from the test's base
 * directory to the folder holding DortaTor.slnx and uses bin/Plugins under it. The test loads the
 * plug-in folder through PluginRepository, then lists the keys of the
 * Support.BlockGallery.g.resources stream.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using Xunit;

namespace Support.BlockGallery.Tests
{
    /// <summary>
    /// WPF does not load under Mono, so DefaultTemplateSelector and PropertyEditor cannot run here: the test
    /// installs the plug-in as the program does and checks that it carries the compiled xaml at the paths their
    /// pack URIs name.
    /// </summary>
    public class BlockGalleryTests
    {
        /// <summary>
        /// The plug-ins come from the build output, found relative to the solution folder instead
        /// of the test's own output folder.
        /// </summary>
        private static string PluginsFolder
        {
            get
            {
                var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(folder.FullName, "DortaTor.slnx")))
                {
                    folder = folder.Parent;
                }

                return Path.Combine(folder.FullName, "bin", "Plugins");
            }
        }

        [Fact]
        public void ThePluginLoadsWithTheTemplatesAndEditorThatTheSelectorAndEditorLookUp()
        {
            var container = new WindsorContainer();
            container.InitializeTypeFactory();
            // With true, CollectionResolver also resolves empty collections, so components that
            // take lists still resolve when nothing of that kind is registered.
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            // One singleton serves both the interface and the class, and the repository below
            // receives that same instance through the class.
            container.Register(Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton());
            container.Register(Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>());
            container.Register(Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>());
            container.Register(Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>());
            // NoIncludes reports no element as an include-file element, so plug-in XML is read as
            // it stands.
            container.Register(Component.For<IXElementInfo>().ImplementedBy<NoIncludes>());
            var repository = new PluginRepository(container.Resolve<PluginFactoryBase>(), null, container.Resolve<ExtensionPointManager>(), container.Resolve<PluginXmlCache>());

            var plugin = repository.LoadPlugin(new PluginFolderInfo(Path.Combine(PluginsFolder, "Support.BlockGallery")));

            Assert.Equal("Support.BlockGallery", plugin.PluginId);
            // The plug-in's first assembly reference is expected to be its own assembly.
            var assembly = plugin.AssemblyReferences.First().Assembly;
            Assert.Equal("Support.BlockGallery", assembly.GetName().Name);
            // A WPF build stores compiled xaml in the assembly's AssemblyName.g.resources, under
            // lower-cased paths and with .baml in place of .xaml.
            using (var resources = new ResourceReader(assembly.GetManifestResourceStream("Support.BlockGallery.g.resources")))
            {
                var names = resources.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
                Assert.Contains("resourcedictionaries/templates.baml", names);
                Assert.Contains("propertyeditors/propertyeditor.baml", names);
            }
        }

        /// <summary>
        /// Stands in for the include handling, answering false for every element.
        /// </summary>
        private sealed class NoIncludes : IXElementInfo
        {
            public bool IsIncludeFileElement(XElement element) => false;
        }
    }
}
