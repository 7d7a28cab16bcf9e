/*
 * Drives the wireless vector generator screens and carrier classes end to end. Plugins are found
 * through the registry value and repository the constructor sets, screens are hosted on a shown
 * form, and generated I/Q data is checked in time and frequency. Other facts save carriers,
 * channels and whole screens to XML and read them back, often comparing the saved text before and
 * after. Private members are reached by reflection through Member, GenerateRx and Reloaded, so
 * renaming them breaks these tests at run time, not at build time.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using DortaTor.IXNEBEX.PluginFinder;
using System.Windows.Forms;
using DortaTor.Vector.AdvancedVectorGenerator.WIFR;
using DortaTor.Vector.AdvancedVectorGenerator.Point_to_Point;
using DortaTor.Vector.AdvancedVectorGenerator.WIFR.CDMA;
using DortaTor.Vector.AdvancedVectorGenerator.WIFR.GSM;
using DortaTor.Vector.AdvancedVectorGenerator.WIFR.LTE;
using DortaTor.Vector.AdvancedVectorGenerator.WIFR.TDSCDMA;
using Microsoft.Win32;
using NationalInstruments.UI.WindowsForms;
using DortaTor.Vector.Common;
using Xunit;

namespace DortaTor.Vector.AdvancedVectorGenerator.Tests
{
    /// <summary>
    /// The carrier-based generators as the vector loader finds them, with the FenviRa runtime
    /// stand-in (Debian's Python 3 and the RALDAREN_Comms wrappers' stand-in) in the FenviRa26
    /// folder below the test's folder, which the machine registry names as the installers do.
    /// </summary>
    public class AdvancedVectorGeneratorTests
    {
        /// <summary>
        /// Runs before every fact, since xUnit makes a new instance for each. It points the Common
        /// Path value and the plugin repositories at the test's output folder, so the loader and
        /// the plugin finder look there.
        /// </summary>
        public AdvancedVectorGeneratorTests()
        {
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\DortaTor\Common", "Path", AppDomain.CurrentDomain.BaseDirectory);
            PluginFinderBase.AddPluginRepositories(new[] { AppDomain.CurrentDomain.BaseDirectory });
        }

        /// <summary>
        /// Searches all descendants. Indexing with [0] throws when no control has that name, which
        /// fails the fact at the lookup.
        /// </summary>
        private static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true)[0];
        }

        [Fact]
        public void AWcdmaCarrierGroupBuildsItsVectorThroughThePythonWrappers()
        {
            // The screen is hosted in the loader's panel_parent, and the form is shown so the
            // controls get window handles.
            using (var form = new Form())
            using (var loader = new DataFileLoader { Dock = DockStyle.Fill })
            {
                form.Controls.Add(loader);
                form.Show();
                // Single fails unless exactly one factory has this menu text.
                var factory = new PluginFinder<IVectorGeneratorFactory>("DortaTor.Vector.Generator.", null).Plugins.Single(f => f.MenuItemString == "Wireless Infrastructure");
                var screen = factory.GenerateControl(loader);
                Find(loader, "panel_parent").Controls.Add(screen);
                int refreshes = 0;
                // Counts change notifications, so the fact can confirm that adding carriers
                // reached the loader.
                loader.LoadedFilesChanged += () => refreshes++;

                // The screen's own "Add" of two WCDMA carriers 20 MHz apart around 10 MHz, at a digital backoff of 6 dB.
                ((NumericEdit)Find(screen, "numericEdit_peakAmplitude")).Value = -6;
                ((NumericEdit)Find(screen, "numericEdit_addcarrier_centerfreq")).Value = 10e6;
                ((ComboBox)Find(screen, "comboBox_addcarrier_standard")).SelectedItem = "WCDMA";
                ((NumericEdit)Find(screen, "numericEdit_addcarrier_numberofcarriers")).Value = 2;
                ((NumericEdit)Find(screen, "numericEdit_addcarrier_carrierspacing")).Value = 20e6;
                ((Button)Find(screen, "button_addcarriers")).PerformClick();
                Assert.True(refreshes > 0);

                // One group of two carriers; the built I/Q vector is scaled to the digital backoff.
                Assert.Equal(2, ((TreeView)Find(screen, "treeView_carriers")).Nodes.Cast<TreeNode>().Single().Nodes.Count);
                var vectors = screen.Vectors;
                Assert.Equal(new[] { "I", "Q" }, vectors.Select(v => v.SubIndex));
                double[] i = vectors[0].Data, q = vectors[1].Data;
                Assert.Equal(Math.Pow(10, -6 / 20.0), Math.Max(Math.Max(i.Max(), q.Max()), -Math.Min(i.Min(), q.Min())), 6);

                // Its spectrum holds the two carriers, at 0 and 20 MHz, and little elsewhere.
                var spectrum = NationalInstruments.Analysis.Dsp.Transforms.Fft(NationalInstruments.ComplexDouble.ComposeArray(i, q), false);
                Func<double, double> power = f =>
                {
                    // Maps a frequency to an FFT bin at 122.88e6 samples per second. With N
                    // samples, 20 MHz lands near bin 0.163 N and -30 MHz at a negative bin.
                    int bin = (int)Math.Round(f / 122.88e6 * i.Length);
                    // Sums magnitudes over 400 bins around that bin. Adding N before the modulo
                    // wraps negative bins to the top of the spectrum, which works while bin - 200
                    // stays above -N.
                    return Enumerable.Range(bin - 200, 400).Select(b => spectrum[(b + i.Length) % i.Length].Magnitude).Sum();
                };
                // Each carrier must hold over a hundred times the power found in the empty band at
                // -30 MHz.
                Assert.True(power(0) > 100 * power(-30e6));
                Assert.True(power(20e6) > 100 * power(-30e6));
                // With zero decimal places the ratio only has to round to 1, so the two carriers'
                // powers agree within roughly a factor of 0.5 to 1.5.
                Assert.Equal(1.0, power(20e6) / power(0), 0);
            }
        }

        [Fact]
        public void ThePtPAndCifrScreensRefuseAnythingButPython26()
        {
            // Sorting makes the comparison independent of the order in which plugins are
            // discovered.
            var factories = new PluginFinder<IVectorGeneratorFactory>("DortaTor.Vector.Generator.", null).Plugins;
            Assert.Equal(new[] { "Cable Infrastructure", "Point to Point", "Wireless Infrastructure" },
                         factories.Select(f => f.MenuItemString).OrderBy(s => s));

            foreach (string type in new[] { "PtP", "CIFR" })
            {
                using (var loader = new DataFileLoader())
                {
                    // Loading a configuration of either type must fail, because the one
                    // interpreter present is not an acceptable version.
                    var error = Assert.ThrowsAny<Exception>(() => loader.LoadVectorConfig(
                        "<VectorConfigurationFile><RALDAREN_Comms Type=\"" + type + "\" /></VectorConfigurationFile>"));
                    var messages = string.Empty;
                    // The expected text can sit at any depth of inner exceptions, so all messages
                    // are joined before the check.
                    for (var e = error; e != null; e = e.InnerException)
                        messages += e.Message + " / ";
                    Assert.Contains("No acceptable FenviRa version found! (Found 1 interpreters total)", messages);
                    // A failed load must leave nothing in the loaded file list.
                    Assert.Empty(loader.LoadedFiles);
                }
            }
        }

        [Fact]
        public void AGsmCarrierInAGroupWritesItsGroupNameAndReadsBack()
        {
            // Priority 4 here and the group's last constructor argument 2 make up the expected
            // name G2-C4.
            var carrier = new GSMCarrier(100e6, 10e6, -3, 4, false, "8PSK") { Length = 1000 };
            // The group type is created by name through reflection. Adding the carrier as its
            // child node gives the carrier the parent that its name is built from.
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
            // The frequency is written in invariant culture with a *Hz unit suffix.
            Assert.Equal("10000000.0*Hz", ((XmlElement)element["Tx"]).GetAttribute("DesiredFreq"));

            // The screen hands each carrier element over as a subtree.
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                // ReadSubtree needs the reader on an element, so MoveToContent first moves to the
                // root element.
                reader.MoveToContent();
                var read = (GSMCarrier)GSMCarrier.CreateFromXML(reader.ReadSubtree(), 100e6, false, CultureInfo.InvariantCulture);
                Assert.Equal(4, read.Priority);
                Assert.Equal(10e6, read.CenterFrequency);
                Assert.Equal(-3, read.PowerLevel);
                Assert.Equal("8PSK", read.Modulation);
            }
        }

        [Fact]
        public void AVectorOnceGeneratedKeepsItsValuesWhenTheBackoffChanges()
        {
            using (var form = new Form())
            using (var loader = new DataFileLoader { Dock = DockStyle.Fill })
            {
                form.Controls.Add(loader);
                form.Show();
                // The screen is built directly instead of through the plugin finder. The backoff
                // is set only after the carrier is added.
                var screen = new VectorGeneratorUI_WIFR(loader);
                Find(loader, "panel_parent").Controls.Add(screen);
                ((NumericEdit)Find(screen, "numericEdit_addcarrier_centerfreq")).Value = 10e6;
                ((ComboBox)Find(screen, "comboBox_addcarrier_standard")).SelectedItem = "WCDMA";
                ((Button)Find(screen, "button_addcarriers")).PerformClick();

                ((NumericEdit)Find(screen, "numericEdit_peakAmplitude")).Value = -6;
                // Clone keeps a copy of the first result to compare against after the second
                // generation.
                double[] first = screen.Generate().I, kept = (double[])first.Clone();
                ((NumericEdit)Find(screen, "numericEdit_peakAmplitude")).Value = -12;
                screen.Generate();
                // Regenerating at -12 dB must not rescale the array that was already returned.
                Assert.Equal(kept, first);
            }
        }

        [Fact]
        public void AWimaxGroupSavedByTheScreenLoadsBackWithItsCarriers()
        {
            using (var form = new Form())
            using (var loader = new DataFileLoader { Dock = DockStyle.Fill })
            {
                form.Controls.Add(loader);
                form.Show();
                var screen = new VectorGeneratorUI_WIFR(loader);
                Find(loader, "panel_parent").Controls.Add(screen);
                ((NumericEdit)Find(screen, "numericEdit_addcarrier_centerfreq")).Value = 10e6;
                ((ComboBox)Find(screen, "comboBox_addcarrier_standard")).SelectedItem = "WiMAX - Mobile";
                ((NumericEdit)Find(screen, "numericEdit_addcarrier_numberofcarriers")).Value = 2;
                ((Button)Find(screen, "button_addcarriers")).PerformClick();
                var text = new StringBuilder();
                // SaveXML writes the whole carrier tree. The reader ignores whitespace, so LoadXML
                // sees only elements.
                using (var xml = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    screen.SaveXML(xml);

                var reloaded = new VectorGeneratorUI_WIFR(loader);
                using (var reader = XmlReader.Create(new StringReader(text.ToString()), new XmlReaderSettings { IgnoreWhitespace = true }))
                    reloaded.LoadXML(reader);
                var group = Assert.Single(((TreeView)Find(reloaded, "treeView_carriers")).Nodes.Cast<TreeNode>());
                Assert.Equal("WiMAXCarrierGroup", group.GetType().Name);
                Assert.Equal(new[] { "WiMAX Mobile", "WiMAX Mobile" }, group.Nodes.Cast<SingleCarrierBase>().Select(c => c.StandardName));
                // The second carrier of the original group and of the reloaded group must save to
                // identical XML.
                Assert.Equal(Saved((SingleCarrierBase)((TreeView)Find(screen, "treeView_carriers")).Nodes[0].Nodes[1]), Saved((SingleCarrierBase)group.Nodes[1]));
            }
        }

        [Fact]
        public void GsmAndCdmaCarriersSavedWithRxGenerationAndWindowingLoadBack()
        {
            var gsm = new GSMCarrier(100e6, 10e6, -3, 1, true) { Windowed = SingleCarrierBase.eWindowedMode.Yes };
            var cdma = new CDMACarrier(CDMAType.WCDMA, 100e6, 20e6, -3, 2, true) { Windowed = SingleCarrierBase.eWindowedMode.Yes };
            ((IList)Member(cdma, "users")).Clear();
            foreach (var carrier in new SingleCarrierBase[] { gsm, cdma })
            {
                // The private flag is set before saving, so the round trip covers carriers with Rx
                // generation on.
                GenerateRx(carrier);
                Assert.Equal(SingleCarrierBase.eWindowedMode.Yes, Reloaded(carrier).Windowed);
            }
        }

        [Fact]
        public void ATdscdmaCarrierWithRxGenerationAndAnEmptyTimeslotReadsBackAsSaved()
        {
            var carrier = new TDSCDMACarrier(100e6, 10e6, -3, 1, true) { Windowed = SingleCarrierBase.eWindowedMode.Yes };
            GenerateRx(carrier);
            // Timeslot 3 is emptied, so the round trip includes a timeslot with no users.
            var timeslot = ((Array)Member(carrier, "Timeslots")).GetValue(3);
            ((IList)Member(timeslot, "Users")).Clear();
            // Comparing the saved text before and after loading checks every written attribute at
            // once.
            Assert.Equal(Saved(carrier), Saved(Reloaded(carrier)));
        }

        [Fact]
        public void AnLteCarrierSavedWithRxGenerationLoadsBackWithItsTransmissionTime()
        {
            var carrier = new LTECarrier(100e6, 10e6, -3, 1, true, Direction.Downlink);
            GenerateRx(carrier);
            // TT is read by reflection from both carriers and must match after the round trip.
            Assert.Equal(Member(carrier, "TT"), Member(Reloaded(carrier), "TT"));
        }

        [Fact]
        public void APtPChannelKeepsItsSymbolCountAndSource()
        {
            // Nsym sits on the PtP element, not on the channel, so the channel's symbol count of
            // 4096 must come from its parent element.
            const string saved = "<PtP Name=\"C0\" Nsym=\"4096\" Baud=\"50000000.0*Hz\" Bandwidth=\"56000000.0*Hz\">"
                + "<Tx Freq=\"0\" L=\"4\" PL=\"-3\" Alpha=\"0.12\" /><Frame>"
                + "<Channel LO=\"10000000.000000*Hz\" MT=\"64QAM\" L=\"4\" Source=\"PRBS9\" PL=\"-3\" /></Frame></PtP>";
            using (var reader = XmlReader.Create(new StringReader(saved)))
            {
                reader.MoveToContent();
                // The subtree starts at PtP, so CreateFromXML sees the whole element, including Tx
                // and Frame.
                var channel = PtPChannel.CreateFromXML(reader.ReadSubtree(), 100e6, CultureInfo.InvariantCulture);
                Assert.Equal(4096, Member(channel, "nsym"));
                Assert.Equal("PRBS9", Member(channel, "source"));
            }
        }

        [Fact]
        public void APtPChannelSavedAsTheScreenSavesItLoadsBackAtItsFrequency()
        {
            var text = new StringBuilder();
            using (var xml = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                // Writes the surrounding PtP, Tx and Frame elements by hand. The channel writes
                // only its own element inside Frame.
                xml.WriteStartElement("PtP");
                xml.WriteAttributeString("Name", "C0");
                xml.WriteAttributeString("Nsym", "2048");
                xml.WriteAttributeString("Baud", "50000000.0*Hz");
                xml.WriteAttributeString("Bandwidth", "56000000.0*Hz");
                xml.WriteStartElement("Tx");
                xml.WriteAttributeString("Freq", "0");
                xml.WriteAttributeString("L", "4");
                xml.WriteAttributeString("PL", "-3");
                xml.WriteAttributeString("Alpha", "0.12");
                xml.WriteEndElement();
                xml.WriteStartElement("Frame");
                // The channel is built without a source, and the fact expects Rand to be saved and
                // read back for it.
                new PtPChannel(100e6, 10e6, -3, 0, 56e6, 50e6, 4, "16QAM", 0.12).GenerateXML(xml);
                xml.WriteEndElement();
                xml.WriteEndElement();
            }
            using (var reader = XmlReader.Create(new StringReader(text.ToString()), new XmlReaderSettings { IgnoreWhitespace = true }))
            {
                reader.MoveToContent();
                var channel = PtPChannel.CreateFromXML(reader.ReadSubtree(), 100e6, CultureInfo.InvariantCulture);
                Assert.Equal("16QAM", Member(channel, "mt"));
                Assert.Equal("Rand", Member(channel, "source"));
                // 10e6 is the channel's second constructor argument and must survive the round
                // trip.
                Assert.Equal(10e6, channel.CenterFrequency);
            }
        }

        private static object Member(object owner, string name)
        {
            // Non-public instance members are included because the tests read private state.
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var field = owner.GetType().GetField(name, flags);
            // A field with the name is preferred; otherwise the property is read. A name that
            // matches neither ends in a NullReferenceException.
            return field != null ? field.GetValue(owner) : owner.GetType().GetProperty(name, flags).GetValue(owner);
        }

        private static void GenerateRx(SingleCarrierBase carrier)
        {
            // The field is taken from SingleCarrierBase itself, so this works for every derived
            // carrier type.
            typeof(SingleCarrierBase).GetField("generateRx", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(carrier, true);
        }

        private static string Saved(SingleCarrierBase carrier)
        {
            var text = new StringBuilder();
            using (var xml = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                carrier.GenerateXML(xml, CultureInfo.InvariantCulture);
            // Invariant culture keeps the numbers in the saved text independent of the machine's
            // settings.
            return text.ToString();
        }

        /// <summary>The carrier as the screen loads it back from its saved element.</summary>
        private static SingleCarrierBase Reloaded(SingleCarrierBase carrier)
        {
            // Saves first and parses that text, so the result reflects only what GenerateXML
            // wrote.
            using (var reader = XmlReader.Create(new StringReader(Saved(carrier))))
            {
                reader.MoveToContent();
                // CreateFromXML is static on each carrier type, so it is looked up on the runtime
                // type and invoked with a null target.
                return (SingleCarrierBase)carrier.GetType().GetMethod("CreateFromXML").Invoke(null,
                    new object[] { reader.ReadSubtree(), 100e6, true, CultureInfo.InvariantCulture });
            }
        }

        private static XmlElement XElementOf(string xml)
        {
            var doc = new XmlDocument();
            // LoadXml throws on malformed text, which fails the calling fact.
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }
    }
}
