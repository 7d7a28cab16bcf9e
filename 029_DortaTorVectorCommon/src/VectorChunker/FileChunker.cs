/*
 * A chunker that reads one number per text line of a file through a StreamReader. The one-argument
 * constructor counts all the lines first and uses that count as the length. The three-argument
 * form skips start lines and takes the given length. sampleTypeConverter ignores its index and
 * reads the next line, so samples must be requested strictly in order, as GetChunk does.
 */
using System;
using System.IO;

namespace DortaTor.Vector.Common.VectorChunker
{
    public class FileChunker : VectorChunker, IVectorChunker
    {
        #region Implementation
        private StreamReader streamReader;
        private string filePath;
        #endregion

        public FileChunker(string filePath)
        {
            // Counting opens the file separately, so the file is read through once before the
            // first chunk.
            int length = ReadLines(filePath);
            this.ClassInit(filePath, 0, length);
            sampleTypeConverter = (i) => Convert.ToDouble(((StreamReader)sourceData).ReadLine());
        }

        public FileChunker(string filePath, int start, int length)
        {
            this.ClassInit(filePath, start, length);
            sampleTypeConverter = (i) => Convert.ToDouble(((StreamReader)sourceData).ReadLine());
        }
        
        protected void ClassInit(string filePath, int start, int length)
        {
            this.filePath = filePath;
            streamReader = new StreamReader(filePath);
            for (int i = 0; i < start; i++)
                streamReader.ReadLine();
            base.ClassInit(streamReader, length);
            SampleResolution = 0;
        }

        #region IVectorChunker
        public override void Close()
        {
            base.Close();
            // This releases the reader that ClassInit opened; the base Close only resets counters.
            if (streamReader != null)
            {
                streamReader.Close();
                streamReader.Dispose();
            }
        }
        #endregion

        #region IBaseVector
        public int SampleResolution { get; set; }
        #endregion

        #region Private Methods

        private int ReadLines(string filePath)
        {
            int retValue = 0;
            using (var reader = File.OpenText(filePath))
            while (reader.ReadLine() != null)
                retValue++;
            return retValue;
        }

        #endregion
    }
}
