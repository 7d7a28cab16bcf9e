/*
 * Writes small legacy text and hex vector files into a temporary folder of its own and reads them
 * back in two ways: through the loader's private file-loading method, as drag and drop does, and
 * through the file classes directly. The constructor creates the folder and Dispose removes it.
 * xUnit creates a new instance for each test, so tests do not share files. Plug-in repositories
 * are registered from the test's base directory before a loader opens any file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DortaTor.IXNEBEX.PluginFinder;
using DortaTor.Vector.Common;
using Xunit;

namespace DortaTor.VectorFile.Legacy.Tests
{
    /// <summary>
    /// Legacy text and hex vector files that the test writes, opened as the vector loader opens a
    /// dropped or chosen file: through the plug-in found by its file name prefix.
    /// </summary>
    public class LegacyFileTests : IDisposable
    {
        /// <summary>
        /// The GUID in the folder name keeps the folders of separate instances and runs apart.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "legacy-" + Guid.NewGuid().ToString("N"));

        public LegacyFileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // An IO or access error during deletion is swallowed, so a file that is still open
            // leaves the folder behind instead of failing a test.
            try { Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        private string Write(string name, params string[] lines)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void DataFileLoaderLoadsTextAndHexFilesThroughThePlugin()
        {
            // The sample 1.6 is expected back as 2, and 65535 stays as written.
            string txt = Write("tone.txt", "0", "1.6", "-3", "65535");
            // Hex words are expected as unsigned 16-bit values: 7FFF is 32767 and FFFF is 65535.
            string hex = Write("tone.hex", "0000", "7FFF", "FFFF");
            PluginFinderBase.AddPluginRepositories(new[] { AppDomain.CurrentDomain.BaseDirectory });

            using (var form = new Form())
            using (var loader = new DataFileLoader { Dock = DockStyle.Fill })
            {
                form.Controls.Add(loader);
                form.Show();
                int changes = 0;
                loader.VectorsChanged += (s, e) => changes++;
                // The handler behind drag and drop and the open-file button.
                typeof(DataFileLoader).GetMethod("LoadVectorFileControls", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(loader, new object[] { new[] { txt, hex } });
                Application.DoEvents();

                var vectors = loader.LoadedFiles;
                // Vectors are numbered from 1 in the order of the path array passed to the loader.
                Assert.Equal(new[] { "1: tone.txt", "2: tone.hex" }, vectors.Select(v => v.ToString()));
                Assert.Equal(new double[] { 0, 2, -3, 65535 }, vectors[0].Data);
                Assert.Equal(new double[] { 0, 32767, 65535 }, vectors[1].Data);
                Assert.Equal("Legacy IXNEBEX Hex Format", vectors[1].DataFormat);
                // DataCount is 3, so the panel shown is that of the hex file, the last one loaded.
                Assert.Equal(3, ((DataFileLoader_File)loader.Controls.Find("panel_parent", true)[0].Controls[0]).DataCount);
            }
        }

        [Fact]
        public void DataFileLoaderLoadsAFileWhoseExtensionIsUpperCase()
        {
            // An upper-case name checks that the .txt extension is matched regardless of case.
            string txt = Write("TONE.TXT", "1", "2");
            PluginFinderBase.AddPluginRepositories(new[] { AppDomain.CurrentDomain.BaseDirectory });

            using (var loader = new DataFileLoader())
            {
                typeof(DataFileLoader).GetMethod("LoadVectorFileControls", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(loader, new object[] { new[] { txt } });

                Assert.Equal(new double[] { 1, 2 }, Assert.Single(loader.LoadedFiles).Data);
            }
        }

        [Fact]
        public void LinesThatAreNotSamplesAreSkipped()
        {
            // Lines that do not parse, here abc and the empty line, are dropped, so 5 lines give 3
            // samples. DataChunk(1, 5) starts at the second sample and returns the 2 that remain,
            // although 5 were asked for.
            var txt = new LegacyTxtFile(Write("a.txt", "1", "abc", "2", "", "3"));
            Assert.Equal(3, txt.Count());
            Assert.Equal(new double[] { 1, 2, 3 }, txt.Data);
            Assert.Equal(new double[] { 2, 3 }, txt.DataChunk(1, 5));

            var hex = new LegacyHexFile(Write("a.hex", "0001", "zz", "FFFF"));
            Assert.Equal(2, hex.Count());
            Assert.Equal(new double[] { 1, 65535 }, hex.Data);
            // With UnsignedData off, FFFF is read as a signed 16-bit word, which is -1.
            hex.UnsignedData = false;
            Assert.Equal(new double[] { 1, -1 }, hex.Data);
        }
    }
}
