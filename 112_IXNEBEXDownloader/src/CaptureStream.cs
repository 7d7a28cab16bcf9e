/*
 * Captures samples from the JESD204 core's receive side on construction, serializes the jagged
 * array with BinaryFormatter into an in-memory buffer, and exposes that buffer as a read-only,
 * forward-only stream. Reads, length and position delegate to the buffer, while writing, seeking,
 * flushing and resizing throw.
 */
using DortaTor.IXNEBEX.Interfaces;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;

namespace IXNEBEXDownloader
{
   public class CaptureStream: Stream
    {
        MemoryStream memStream1 = new System.IO.MemoryStream();
        /// <summary>
        /// Filled by ReadCapture through its out parameter; readers only see its serialized bytes.
        /// </summary>
        ushort[][] dacData;
        public CaptureStream(IJESD204Core jesd204Core, UInt32 numSamples, UInt32 msTimeout)
        {
            // capture
            bool isTimedOut = jesd204Core.Rx.ReadCapture(0, numSamples, msTimeout, out dacData);
            // A timeout surfaces as a WCF FaultException, so construction fails and the caller
            // gets no stream.
            if (isTimedOut)
                throw new FaultException("Capture read time out occurred.");

            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(memStream1, dacData);

            // Serialization leaves the position at the end, so without this rewind the first Read
            // would return 0 bytes.
            memStream1.Position = 0;
            // Create Serializer and transport memstearm to client
        }

        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        public override bool CanSeek
        {
            get
            {
                // Seeking is reported as unsupported and Seek throws, yet the Position setter
                // still moves the buffer.
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        public override long Length
        {
            get
            {
                return memStream1.Length;
            }
        }

        public override long Position
        {
            get
            {
                return memStream1.Position;
            }
            set
            {
                memStream1.Position = value;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Returns 0 once the buffer is exhausted, which marks end of stream for the consumer.
            if (memStream1 != null)
                return memStream1.Read(buffer, offset, count);
            else
                return 0;
        }

        public override void Flush()
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override void Close()
        {
            memStream1.Close();
            base.Close();
        }
        protected override void Dispose(bool disposing)
        {
            memStream1.Dispose();
            base.Dispose(disposing);
        }


        private UInt16[][] CaptureDataFromADS7(uint numDacs, uint numSamples)
        {
            // Builds numDacs rows that each count up from zero, so numDacs 2 and numSamples 3 give
            // {0,1,2} twice; counts past 65535 wrap in the cast.
            UInt16[][] d = new UInt16[numDacs][];
            for (int i = 0; i < d.Length; i++)
            {
                d[i] = new UInt16[numSamples];
                for (int j = 0; j < numSamples; j++)
                {
                    d[i][j] = (UInt16)j; // just a count
                }
            }

            return d;
        }



    }
}
