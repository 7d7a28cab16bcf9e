using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.VectorGenerator.Interfaces;
using Vector.Tests;
using Xunit;

namespace Vector.File.Tests
{
    public sealed class FileVectorTests : IDisposable
    {
        private static readonly double[] Values = { 0, 256, -512, 32767, -32768 };

        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vectorfile-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(this.folder, true);

        private static IDeviceParameter<string> FilePath(IVectorBuilder vector) =>
            (IDeviceParameter<string>)vector.Parameters.Single(p => p.Name == "File Path");

        private static double[] Samples(IVectorBuilder vector)
        {
            var data = (ISampleData)vector.VectorData;
            var samples = new double[data.SampleCount];
            data.CopyTo(0, samples, 0, samples.Length);
            return samples;
        }

        [Fact]
        public void SampleFileVectorOfThePluginReadsItsFileAndKeepsItThroughASavedSession()
        {
            // The data file formats of the evaluation installer's capture services (installed); each request gets its own
            // formatter, which the formatter factory initializes once.
            var host = new VectorHost("Vector.File", EvaluationInstaller.InstallCapture);
            Assert.Contains("File.SampleData", host.Repository.VectorInfoCollection.Select(i => i.ComponentId));

            // A capture saved as the program saves sample data: a CSV text file with its meta data.
            var exporter = (IAggregateFileExporter<ISampleData>)host.Container.Resolve<FileFormatterFactory>().GetExporter<ISampleData>("ace-sampledata-csv");
            exporter.ExportSettings.Path = this.folder;
            exporter.ExportSettings.FileNameOverride = "capture";
            exporter.ProcessMultiple(new ISampleData[] { new SampleData(new DataMetaInformation { SourcePath = "Dev.ChA" }, Values, 1000000M) });
            var file = Path.Combine(this.folder, "capture.csv");

            var vector = host.Add("File.SampleData", "Capture");
            FilePath(vector).Data = file;
            Assert.False(vector.HasBuildError);
            Assert.Equal(Values, Samples(vector));

            // The path's validator refuses a file that does not exist: the vector keeps its file.
            FilePath(vector).Data = Path.Combine(this.folder, "missing.csv");
            Assert.Equal(file, FilePath(vector).Data);

            var session = new XElement("Session");
            host.Session.Save(session);
            host.Session.Close();
            host.Session.Open(session);
            var restored = host.Manager.VectorGenerator.VectorBuilders.Single();
            Assert.Equal(file, FilePath(restored).Data);
            Assert.Equal(Values, Samples(restored));

            // A file of a format that no importer reads gives a build error.
            var notes = Path.Combine(this.folder, "notes.dat");
            System.IO.File.WriteAllText(notes, "1 2 3");
            var other = host.Add("File.SampleData", "Notes");
            Assert.Throws<InvalidOperationException>(() => FilePath(other).Data = notes);
            Assert.True(other.HasBuildError);
            Assert.StartsWith("An error occurred building ACE File Vector!", other.BuildErrorMessage);
        }
    }
}
