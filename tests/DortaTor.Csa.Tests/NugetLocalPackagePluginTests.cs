/*
 * Writes a minimal nuspec with an empty dependencies element into a per-test temp folder and
 * checks that its dependency list comes back empty, and Dispose then removes the folder.
 */
using System;
using System.IO;
using DortaTor.Csa.Plugins;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class NugetLocalPackagePluginTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "csa-nuspec-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void ManifestWithAnEmptyDependenciesElementListsNoDependencies()
        {
            var nuspec = Path.Combine(this.folder, "Board.Test.nuspec");
            File.WriteAllText(nuspec,
                "<package xmlns=\"http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd\"><metadata>" +
                "<id>Board.Test</id><version>1.0.0</version><authors>DortaTor</authors>" +
                "<description>A board for the tests</description><dependencies /></metadata></package>");

            // The program makes its plug-in factory at start, which gives the manifest loader its cache.
            new NugetPackagePluginFactory(new PluginXmlCache());

            // Called only after the factory exists; the empty element yields no dependency
            // entries.
            Assert.Empty(NugetLocalPackagePlugin.GetPluginDependencyList(nuspec));
        }
    }
}
