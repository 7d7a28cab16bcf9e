/*
 * Writes each raw capture buffer it receives to a single file, opening the file under the lock
 * when the first buffer arrives. The file path is ExportPath with its extension changed, for
 * example "run.csv" becomes "run.bin", or "run.bin.gz" with compression. In Create mode an
 * existing file makes the write throw, and in Iterate mode the stem is renamed until no file with
 * that name exists. The stream is closed after processing completes unless streaming, and
 * otherwise when streaming stops, so that the next capture opens a fresh file.
 */
using System.IO;
using System.IO.Compression;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.IOSupport;

namespace DortaTor.Csa.Evaluation.Capture.Standard
{
    /// <summary>
    /// A byte processor, added to a capture controller's aggregate processor, that writes the raw capture
    /// bytes to ExportPath with its ending replaced by .bin (or .bin.gz with compression). The file is
    /// opened on the first buffer and closed after it, or, while streaming, when streaming stops.
    /// </summary>
    public class RawCaptureFileInterceptor : ByteProcessorBase, IByteProcessor<IDataCaptureDevice>
    {
        private readonly IFileStreamProvider provider;
        private readonly ExportMode exportMode;
        private readonly UniqueNamer uniqueNamer = new UniqueNamer();
        /// <summary>
        /// Null between captures; while a file is open it holds the file stream, or the GZip
        /// wrapper around it.
        /// </summary>
        private Stream stream;

        public RawCaptureFileInterceptor(IFileStreamProvider provider, ExportMode exportMode)
        {
            provider.AssertNotNull(nameof(provider));
            this.provider = provider;
            this.exportMode = exportMode;
        }

        public IDataCaptureDevice Parent
        {
            // Gives null if the base parent is not an IDataCaptureDevice.
            get { lock (LockObject) { return ((IByteProcessor<object>)this).Parent as IDataCaptureDevice; } }
            set { lock (LockObject) { ((IByteProcessor<object>)this).Parent = value; } }
        }

        public string ExportPath { get; set; } = string.Empty;

        public bool UseCompression { get; set; }

        public FileStreamParameters FileStreamParameters { get; set; } = FileStreamParameters.DefaultWrite;

        /// <summary>
        /// Gets the file the last capture was written to.
        /// </summary>
        public string FilePath { get; private set; }

        protected override void DoProcessData(byte[] data)
        {
            lock (LockObject)
            {
                if (stream == null)
                {
                    FilePath = Path.ChangeExtension(ExportPath, UseCompression ? ".bin.gz" : ".bin");
                    if (exportMode == ExportMode.Create && File.Exists(FilePath))
                    {
                        // The stream stays null, so the next buffer runs the same check again.
                        throw new IOException($"The file {FilePath} already exists!");
                    }

                    if (exportMode == ExportMode.Iterate)
                    {
                        var extension = UseCompression ? ".bin.gz" : ".bin";
                        var stem = FilePath.Substring(0, FilePath.Length - extension.Length);
                        while (File.Exists(stem + extension))
                        {
                            // The loop repeats until the renamed stem is free, and the extension
                            // is added back afterwards.
                            stem = uniqueNamer.CheckAndRename(stem);
                        }
                        FilePath = stem + extension;
                    }

                    var fileStream = provider.CreateStream(FilePath, FileStreamParameters);
                    // Disposing the GZip wrapper writes the gzip trailer and also disposes the
                    // file stream under it.
                    stream = UseCompression ? new GZipStream(fileStream, System.IO.Compression.CompressionMode.Compress) : fileStream;
                }

                // While the stream stays open, later buffers are appended to the same file.
                stream.Write(data, 0, data.Length);
            }
        }

        protected override void OnProcessDataCompleted()
        {
            base.OnProcessDataCompleted();
            if (!IsStreaming)
            {
                CloseFile();
            }
        }

        protected override void OnStreamingStopped()
        {
            base.OnStreamingStopped();
            CloseFile();
        }

        private void CloseFile()
        {
            lock (LockObject)
            {
                // The null check lets a second close, or a close with no file open, do nothing.
                stream?.Dispose();
                stream = null;
            }
        }
    }
}
