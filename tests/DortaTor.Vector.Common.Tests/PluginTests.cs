/*
 * Compiles a small vector generator plug-in at run time into a temporary folder and checks how the
 * program's plug-in lookup uses it. The constructor writes the assembly, each test reads it, and
 * Dispose deletes the folder. One test has DataFileLoader rebuild a generator from a saved XML
 * configuration and write that configuration back. The other has VectorGeneratorPluginFinder pick
 * out the type built on the older IVectorGeneratorInterface.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using DortaTor.IXNEBEX.PluginFinder;
using Microsoft.CSharp;
using Xunit;

namespace DortaTor.Vector.Common.Tests
{
    /// <summary>
    /// Builds a vector generator plug-in into a fresh folder, as an installed plug-in would stand,
    /// and lets the program's finders pick it up by its file name prefix.
    /// </summary>
    public class PluginTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, and each instance gets its own
        /// GUID-named folder. This keeps every test's compiled plug-in apart from the others and
        /// from earlier runs.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "vg-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The source holds a factory that accepts XML elements named Ramp and builds a control
        /// whose one vector counts 0, 1, 2 up to Length minus one. It also holds an old-style
        /// generator that accepts no configuration and builds no control.
        /// </summary>
        private const string Generator = @"
            using System.Globalization;
            using System.Linq;
            using System.Xml;
            using System.Windows.Forms;
            using DortaTor.Vector.Common;
            namespace Ramp {
                public class RampFactory : IVectorGeneratorFactory {
                    public string FriendlyName { get { return ""Ramp""; } }
                    public string MenuItemString { get { return ""Add Ramp""; } }
                    public bool ValidXMLConfigFile(XmlReader xml) { return xml.Name == ""Ramp""; }
                    public VectorGeneratorControl GenerateControl(IVectorGeneratorParent parent) { return new RampControl(); }
                }
                public class RampControl : VectorGeneratorControl {
                    private int length;
                    private readonly DataGenerated vector = new DataGenerated();
                    public RampControl() { vector.DataNeeded += () => Enumerable.Range(0, length).Select(i => (double)i).ToArray(); }
                    public override IDataVector[] Vectors { get { return new IDataVector[] { vector }; } }
                    public override void LoadXMLConfig(XmlReader xml) { xml.MoveToContent(); length = int.Parse(xml.GetAttribute(""Length""), CultureInfo.InvariantCulture); }
                    public override void SaveXMLConfig(XmlWriter xml) { xml.WriteStartElement(""Ramp""); xml.WriteAttributeString(""Length"", length.ToString(CultureInfo.InvariantCulture)); xml.WriteEndElement(); }
                }
                public class OldGenerator : IVectorGeneratorInterface {
                    public string FriendlyName { get { return ""Old""; } }
                    public string MenuItemString { get { return ""Add Old""; } }
                    public bool ValidXMLConfigFile(XmlReader xml) { return false; }
                    public VectorGeneratorControl GenerateControl(VectorGeneratorParent parent) { return null; }
                }
            }";

        public PluginTests()
        {
            Directory.CreateDirectory(folder);
            // The library that defines IDataVector is referenced by its loaded assembly's path, so
            // the plug-in compiles against the same types the test uses.
            var parameters = new CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.Xml.dll", "System.Windows.Forms.dll", typeof(IDataVector).Assembly.Location },
                                                    Path.Combine(folder, "DortaTor.Vector.Generator.Ramp.dll"));
            using (var compiler = new CSharpCodeProvider())
            {
                var results = compiler.CompileAssemblyFromSource(parameters, Generator);
                // Any compile error fails the test here, and every error message goes into the
                // failure text.
                Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            }
        }

        public void Dispose()
        {
            // Deleting can fail while the compiled assembly is loaded or locked. Those two
            // exceptions are swallowed so that a failed cleanup does not fail the test.
            try { Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        [Fact]
        public void DataFileLoaderRestoresAndSavesAGeneratorConfiguration()
        {
            // The loader can only find the Ramp factory once the temporary folder is registered as
            // a place to look for plug-ins.
            PluginFinderBase.AddPluginRepositories(new[] { folder });
            using (var loader = new DataFileLoader())
            {
                int changes = 0;
                loader.VectorsChanged += (s, e) => changes++;

                // The Ramp element builds a four-sample vector. No factory accepts the Unknown
                // element, so it is skipped.
                loader.LoadVectorConfig("<?xml version=\"1.0\"?><VectorConfigurationFile><Ramp Length=\"4\" /><Unknown /></VectorConfigurationFile>");

                var vector = Assert.Single(loader.LoadedFiles);
                Assert.Equal(new double[] { 0, 1, 2, 3 }, vector.Data);
                // Loading the whole file raises VectorsChanged once, not once per element.
                Assert.Equal(1, changes);
                // Saving writes back only the generator that was built, so Unknown does not appear
                // in the output.
                Assert.Contains("<VectorConfigurationFile><Ramp Length=\"4\" /></VectorConfigurationFile>", loader.SaveVectorConfig());
            }
        }

        [Fact]
        public void VectorGeneratorPluginFinderCreatesTheOldGeneratorInterface()
        {
            // Of the compiled types, only OldGenerator implements the old interface, so the finder
            // returns exactly one plug-in.
            var plugin = Assert.Single(new VectorGeneratorPluginFinder().FindPlugins(folder));

            Assert.Equal("Old", plugin.FriendlyName);
        }
    }
}
