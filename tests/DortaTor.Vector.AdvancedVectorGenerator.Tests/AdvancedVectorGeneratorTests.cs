using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.Vector.AdvancedVectorGenerator.WIFR.GSM;
using DortaTor.Vector.Common;
using Xunit;

namespace DortaTor.Vector.AdvancedVectorGenerator.Tests
{
    /// <summary>
    /// The carrier-based generators: the plug-ins as the vector loader finds them, and the carrier
    /// XML that their screens hand to the Python wrappers. The FenviRa Python runtime that builds
    /// the vectors is not on this machine.
    /// </summary>
    public class AdvancedVectorGeneratorTests
    {
        [Fact]
        public void TheLoaderFindsEachPluginByItsTypeAndReportsTheMissingPythonRuntime()
        {
            PluginFinderBase.AddPluginRepositories(new[] { AppDomain.CurrentDomain.BaseDirectory });
            var factories = new PluginFinder<IVectorGeneratorFactory>("DortaTor.Vector.Generator.", null).Plugins;
            Assert.Equal(new[] { "Cable Infrastructure", "Point to Point", "Wireless Infrastructure" },
                         factories.Select(f => f.MenuItemString).OrderBy(s => s));

            foreach (string type in new[] { "PtP", "WIFR", "CIFR" })
            {
                using (var loader = new DataFileLoader())
                {
                    var error = Assert.ThrowsAny<Exception>(() => loader.LoadVectorConfig(
                        "<VectorConfigurationFile><RALDAREN_Comms Type=\"" + type + "\" /></VectorConfigurationFile>"));
                    var messages = string.Empty;
                    for (var e = error; e != null; e = e.InnerException)
                        messages += e.Message + " / ";
                    Assert.Contains("No acceptable FenviRa version found! (Found 0 interpreters total)", messages);
                    Assert.Empty(loader.LoadedFiles);
                }
            }
        }

        [Fact]
        public void AGsmCarrierInAGroupWritesItsGroupNameAndReadsBack()
        {
            var carrier = new GSMCarrier(100e6, 10e6, -3, 4, false, "8PSK") { Length = 1000 };
            var group = (System.Windows.Forms.TreeNode)Activator.CreateInstance(typeof(GSMCarrier).Assembly.GetType("DortaTor.Vector.AdvancedVectorGenerator.WIFR.GSM.GSMCarrierGroup"),
                                                                   new object[] { 10e6, -3.0, 2 });
            group.Nodes.Add(carrier);

            var text = new StringBuilder();
            using (var xml = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                carrier.GenerateXML(xml, CultureInfo.InvariantCulture);
            var element = XElementOf(text.ToString());
            Assert.Equal("G2-C4", element.GetAttribute("Name"));
            // A carrier left on automatic windowing windows only when windowing is recommended.
            Assert.Equal("False", element.GetAttribute("W"));
            Assert.Equal("10000000.0*Hz", ((XmlElement)element["Tx"]).GetAttribute("DesiredFreq"));

            // The screen hands each carrier element over as a subtree.
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                reader.MoveToContent();
                var read = (GSMCarrier)GSMCarrier.CreateFromXML(reader.ReadSubtree(), 100e6, false, CultureInfo.InvariantCulture);
                Assert.Equal(4, read.Priority);
                Assert.Equal(10e6, read.CenterFrequency);
                Assert.Equal(-3, read.PowerLevel);
                Assert.Equal("8PSK", read.Modulation);
            }
        }

        private static XmlElement XElementOf(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }
    }
}
