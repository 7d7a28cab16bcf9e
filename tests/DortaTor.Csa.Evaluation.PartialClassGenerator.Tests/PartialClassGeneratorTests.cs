/*
 * Tests the partial-class generator in two ways. The first test writes a NuGet-style plug-in
 * folder holding a nuspec, an extensions manifest and a chip space file, sets up a Windsor
 * container with the plug-in services the generator resolves, and checks the generated
 * StandardMemoryChip partial class for one typed property per bit field. The second runs the
 * generator executable under mono with an unknown type and checks its usage text and exit code.
 * Each test instance gets its own temporary folder, created in the constructor and deleted with
 * all its contents on Dispose, which xUnit calls after each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Resolvers;
using Castle.MicroKernel.Resolvers.SpecializedResolvers;
using Castle.Windsor;
using DortaTor.Csa.CastleSupport;
using DortaTor.Csa.CastleSupport.Plugins.Extensions;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Plugins.Extensions;
using Xunit;

namespace DortaTor.Csa.Evaluation.PartialClassGenerator.Tests
{
    public sealed class PartialClassGeneratorTests : IDisposable
    {
        // A chip plug-in: register CTRL with the bit fields "enable" (a flag) and "gain" (3 bits).
        private const string SpaceFile = @"<?xml version=""1.0""?>
<Module>
  <Properties><Name>TESTCHIP</Name></Properties>
  <MemoryMap>
    <BitFields>
      <BitField><Name>ENABLE</Name><UID>bf-enable</UID><SWName>enable</SWName><SWDescription>Enables the chip</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Bool</UIUIType><Width>1</Width></BitField>
      <BitField><Name>GAIN</Name><UID>bf-gain</UID><SWName>gain</SWName><SWDescription>Gain step</SWDescription><Access>RW</Access><DefaultValue>0</DefaultValue><UIUIType>Default</UIUIType><Width>3</Width></BitField>
    </BitFields>
    <RegisterMaps>
      <RegisterMap><Name>MAIN</Name><UID>rm-main</UID><SWName>main</SWName><Address>0x0</Address>
        <Registers>
          <Register><Name>CTRL</Name><UID>reg-ctrl</UID><SWName>ctrl</SWName><Address>0x10</Address><Width>8</Width><ResetValue>0x00</ResetValue>
            <BitFieldRefs>
              <BitFieldRef><BF-UID>bf-enable</BF-UID><BitOffset>0</BitOffset><RegOffset>0</RegOffset><SliceWidth>1</SliceWidth><UID>s1</UID></BitFieldRef>
              <BitFieldRef><BF-UID>bf-gain</BF-UID><BitOffset>0</BitOffset><RegOffset>1</RegOffset><SliceWidth>3</SliceWidth><UID>s2</UID></BitFieldRef>
            </BitFieldRefs>
          </Register>
        </Registers>
      </RegisterMap>
    </RegisterMaps>
  </MemoryMap>
</Module>";

        /// <summary>
        /// Declares extension TESTCHIP as a ChipBase implemented by StandardMemoryChip, with its
        /// configuration naming testchip.space, which the test writes into the same plug-in folder;
        /// the generated class takes the implementation's name and namespace.
        /// </summary>
        private const string Manifest = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Plugin xmlns=""DortaTor/Csa/Plugins/Extensions/Extensions.xsd"">
  <Extensions>
    <Extension Id=""TESTCHIP"" Service=""DortaTor.Csa.Evaluation.Chips.ChipBase, DortaTor.Csa.Evaluation.Chips"" Implementation=""DortaTor.Csa.Evaluation.Chips.Standard.StandardMemoryChip, DortaTor.Csa.Evaluation.Chips"">
      <Configuration>
        <Chip xmlns=""DortaTor/Csa/Evaluation/Chips/Standard/StandardMemoryChip.xsd"" SpaceFile=""testchip.space"">
          <Info ComponentId=""TESTCHIP""><Name>Test Chip</Name></Info>
        </Chip>
      </Configuration>
    </Extension>
  </Extensions>
</Plugin>";

        /// <summary>
        /// Unique for each test instance; xUnit creates a new instance for every test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "pcg-" + Guid.NewGuid().ToString("N"));

        public PartialClassGeneratorTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose() => Directory.Delete(this.folder, true);

        [Fact]
        public void TheChipOfAPluginGetsAPartialClassWithAPropertyPerParameter()
        {
            // The folder name matches the id and version in the nuspec written below.
            var pluginFolder = Path.Combine(this.folder, "Chip.Test.1.0.0");
            Directory.CreateDirectory(pluginFolder);
            File.WriteAllText(Path.Combine(pluginFolder, "Chip.Test.nuspec"), @"<?xml version=""1.0""?>
<package xmlns=""http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd""><metadata><id>Chip.Test</id><version>1.0.0</version><authors>DortaTor</authors><description>Test chip</description></metadata></package>");
            // The manifest file name starts with the package id Chip.Test, like the nuspec.
            File.WriteAllText(Path.Combine(pluginFolder, "Chip.Test.extensions.xml"), Manifest);
            File.WriteAllText(Path.Combine(pluginFolder, "testchip.space"), SpaceFile);

            // The plug-in host as the generator's registrar and the evaluation installer set it up, with no device blocks in
            // place of the installer's diagram block factory (WPF).
            var container = new WindsorContainer();
            container.InitializeTypeFactory();
            // The true argument allows empty collections, so components that take lists of
            // services can still resolve when none are registered.
            container.Kernel.Resolver.AddSubResolver(new CollectionResolver(container.Kernel, true));
            // One singleton serves both the IXmlCache and the PluginXmlCache service.
            container.Register(Component.For<IXmlCache, PluginXmlCache>().ImplementedBy<PluginXmlCache>().LifestyleSingleton());
            container.Register(Component.For<PluginFactoryBase>().ImplementedBy<NugetPackagePluginFactory>());
            container.Register(Component.For<INugetPluginFolderInfoFactory>().ImplementedBy<PackageManagement.Plugins.NugetPluginFolderInfoFactory>());
            container.Register(Component.For<ExtensionPointManager>().ImplementedBy<WindsorExtensionPointManager>());
            container.Register(Component.For<CompositeExtensionLoader, ILazyComponentLoader>().ImplementedBy<CompositeExtensionLoader>());
            container.Register(Component.For<IXElementInfo>().ImplementedBy<EvaluationXElementInfo>());
            // NoDeviceBlocks returns null for every device model, so no device blocks are built.
            container.Register(Component.For<IDeviceBlockFactory>().ImplementedBy<NoDeviceBlocks>());
            // ChipExtensionPoint is registered both as an extension point and as the IChipFactory
            // the generator is given.
            container.Register(Component.For<ExtensionPoint, IChipFactory>().ImplementedBy<ChipExtensionPoint>());
            container.Register(Component.For<ExtensionPoint, IRegisterControllerFactory>().ImplementedBy<RegisterControllerExtensionPoint>());
            container.Register(Component.For<PluginRepository>().LifestyleSingleton());
            // Disposing the container at the end releases the components it resolved.
            using (container)
            {
                var output = Path.Combine(this.folder, "code");
                // Returns the paths of the files it wrote into output for the chip in
                // pluginFolder.
                var written = new DeviceInfoProvider(container.Resolve<PluginRepository>(), container.Resolve<IChipFactory>())
                    .GeneratePartialChipClass(pluginFolder, output);

                var file = Assert.Single(written);
                // The file name is the implementation type name followed by .Properties.cs.
                Assert.Equal(Path.Combine(output, "StandardMemoryChip.Properties.cs"), file);
                var code = File.ReadAllText(file);
                Assert.Contains("namespace DortaTor.Csa.Evaluation.Chips.Standard", code);
                Assert.Contains("partial class StandardMemoryChip", code);
                // The property name is the bit field UID with its hyphen turned into an
                // underscore, and the getter finds the parameter by that UID among the chip's
                // Parameters.
                Assert.Contains("public IDeviceParameter<global::System.Boolean> bf_enable => this.Parameters.OfType<IDeviceParameter<global::System.Boolean>>().First(o => o.UniqueId == \"bf-enable\");", code);
                // The 3-bit field is typed BigInteger rather than Boolean.
                Assert.Contains("IDeviceParameter<global::System.Numerics.BigInteger> bf_gain => ", code);
            }
        }

        [Fact]
        public void AWrongTypePrintsTheUsage()
        {
            // The generator executable is expected beside the test assembly.
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DortaTor.Csa.Evaluation.PartialClassGenerator.exe");
            // Runs under mono, so mono must be on the path; chipclass is not a known type, as the
            // usage lists only chipproperties.
            using (var process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" chipclass plugins code") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Reads all output before waiting for exit, so a full output pipe cannot stall the
                // child.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                // A wrong type ends the process with exit code 1.
                Assert.Equal(1, process.ExitCode);
                Assert.Contains("Syntax: DortaTor.Csa.Evaluation.PartialClassGenerator TYPE PLUGINFOLDER OUTPUTFOLDER", output);
                Assert.Contains("TYPE: chipproperties", output);
            }
        }

        /// <summary>
        /// Device block factory that builds nothing: CreateDeviceBlock returns null for any
        /// element.
        /// </summary>
        private sealed class NoDeviceBlocks : IDeviceBlockFactory
        {
            public IDeviceBlock CreateDeviceBlock(XElement deviceModelElement) => null;
        }
    }
}
