/*
 * Three DataFile subclasses load sample values from files: decimal text, 16-bit hex text and the
 * MAT binary format. Each constructor stores the path and opens the file once; for the text
 * formats it also counts lines while checking that each one parses, and Data and DataChunk size
 * their arrays from that count. Data reopens the file, fills an array of count values and hands it
 * by reference to any PostProcessData handler before returning it. DataChunk skips start lines and
 * reads up to length values. Signedness follows the inherited unsignedData flag, which the decimal
 * reader clears on a negative value and the hex readers consult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace DortaTor.Vector.Common
{

    /// <summary>
    /// Reads a text file with one decimal number per line, each rounded to the nearest whole
    /// number.
    /// </summary>
    public class LegacyTxtFile : DataFile
    {
        /// <summary>
        /// Overrides the base event. It is raised only from Data and never from DataChunk, so
        /// chunked reads return values without post-processing.
        /// </summary>
        public override event PostProcessDelegate PostProcessData;



        /// <summary>
        /// Counts lines up front so later reads can size their arrays; any non-numeric line throws
        /// here.
        /// </summary>
        public LegacyTxtFile(string FilePath)
        {
            filePath = FilePath;
            count = 0;
            using (StreamReader sr = new StreamReader(FilePath))
            {
                String line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();
                    // Math.Round defaults to banker's rounding: 2.5 gives 2 and 3.5 gives 4.
                    double num = Math.Round(Convert.ToDouble(line), 0);
                    // Rounding happens before the sign test. -0.4 rounds to negative zero, which
                    // is not less than 0, so it leaves unsignedData alone; -0.6 becomes -1 and
                    // clears it.
                    if (num < 0)
                    {
                        // A single negative value marks the whole file as signed.
                        unsignedData = false;
                    }
                    count++;
                }
            }
        }

        public override string DataFormat { get { return "Legacy IXNEBEX Text Format"; } }
        /// <summary>
        /// Re-reads the whole file on every access and runs any PostProcessData handler on the
        /// result.
        /// </summary>
        public override double[] Data
        {
            get
            {
                // The length is the count taken at construction, so the file should have the same
                // lines now. An extra line makes the index throw, and that exception is wrapped
                // below with the line text.
                double[] _Data = new double[count];
                int i = 0;
                using (StreamReader sr = new StreamReader(FilePath))
                {
                    // line is declared outside the try so the catch can report the line being
                    // parsed when the error occurred.
                    String line = "";
                    try
                    {
                        while ((line = sr.ReadLine()) != null)
                        {
                            line = line.Trim();
                            double num = Math.Round(Convert.ToDouble(line), 0);
                            _Data[i++] = num;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Wraps the failure with the offending line text so the bad entry can be
                        // found.
                        throw new Exception("Could not read in \"" + line + "\". Error: " + ex.Message, ex);
                    }
                }
                // The handler gets _Data by ref, so it may edit it in place or assign a new array;
                // whichever array _Data then holds is returned.
                if (PostProcessData != null)
                {
                    PostProcessData(ref _Data);
                }
                return _Data;
            }
        }

        public override double[] DataChunk(int start, int length)
        {
            // Returns at most length values starting at line start; e.g. count 100, start 90,
            // length 20 gives 10 values.
            double[] _Data = new double[Math.Min((count - start), length)];
            // The size above goes negative when start is past count, and creating the array then
            // throws before the file is opened.
            using (StreamReader sr = new StreamReader(FilePath))
            {
                String line;
                // Lines before start are read and discarded without parsing, so a malformed line
                // there does not fail a chunk read.
                for (int i = 0; i < start; i++)
                {
                    line = sr.ReadLine();
                }
                for (int i = 0; i < _Data.Length; i++)
                {
                    // ReadLine returns null at end of file, so Trim throws if the file now has
                    // fewer lines than count.
                    line = sr.ReadLine().Trim();
                    double num = Math.Round(Convert.ToDouble(line), 0);
                    _Data[i] = num;
                }
            }
            return _Data;
        }

    }

    /// <summary>
    /// Reads a text file with one 16-bit hex value per line; signedness is chosen from unsignedData
    /// before reading.
    /// </summary>
    public class LegacyHexFile : DataFile
    {
        public override event PostProcessDelegate PostProcessData;
        /// <summary>
        /// Each parse in the loop only checks the line: its result is discarded and only count
        /// grows. Whether a line is checked as UInt16 or Int16 depends on unsignedData as it stands
        /// when the constructor runs.
        /// </summary>
        public LegacyHexFile(string FilePath)
        {
            filePath = FilePath;

            using (StreamReader sr = new StreamReader(filePath))
            {
                count = 0;
                String line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();
                    // Unsigned, values 0 to FFFF are accepted. Signed, Convert.ToInt16 reads the
                    // 16 bits as two's complement, so FFFF gives -1 and 8000 gives -32768. More
                    // than four significant hex digits overflow and throw.
                    if (unsignedData)
                    {
                        // Check to see that we can convert one
                        UInt16 num = Convert.ToUInt16(line, 16);
                        count++;
                    }
                    else
                    {
                        // Check to see that we can convert one
                        Int16 num = Convert.ToInt16(line, 16);
                        count++;
                    }
                }
            }
        }
        public override string DataFormat { get { return "Legacy IXNEBEX Hex Format"; } }
        public override double[] Data
        {
            get
            {
                // The array is sized from the constructor's count. Unlike the decimal reader, a
                // parse error here is not wrapped with the line text.
                double[] _Data = new double[count];
                int i = 0;
                using (StreamReader sr = new StreamReader(filePath))
                {
                    String line;

                    while ((line = sr.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (unsignedData)
                        {
                            UInt16 num = Convert.ToUInt16(line, 16);
                            _Data[i++] = (double)num;
                        }
                        else
                        {
                            Int16 num = Convert.ToInt16(line, 16);
                            _Data[i++] = (double)num;
                        }
                    }
                }
                if (PostProcessData != null)
                {
                    PostProcessData(ref _Data);
                }
                return _Data;
            }
        }

        public override double[] DataChunk(int start, int length)
        {
            // Same chunk arithmetic as the decimal reader: at most length values from line start,
            // each parsed with the signedness rule above.
            double[] _Data = new double[Math.Min((count - start), length)];
            using (StreamReader sr = new StreamReader(FilePath))
            {
                String line;
                for (int i = 0; i < start; i++)
                {
                    line = sr.ReadLine();
                }
                for (int i = 0; i < _Data.Length; i++)
                {
                    line = sr.ReadLine().Trim();
                    // num is a double, so the UInt16 or Int16 result is widened on assignment and
                    // the cast that follows leaves it unchanged.
                    double num = 0;
                    if (unsignedData)
                    {
                        num = Convert.ToUInt16(line, 16);
                        _Data[i] = (double)num;
                    }
                    else
                    {
                        num = Convert.ToInt16(line, 16);
                        _Data[i] = (double)num;
                    }
                }
            }
            return _Data;
        }
    }

    /// <summary>
    /// Reads in a MAT file
    /// </summary>
    public class MATFile : DataFile
    {
        public override event PostProcessDelegate PostProcessData;
        public MATFile(string FilePath)
        {
            filePath = FilePath;
            // Walks the MAT file header and its top-level data elements.
            System.IO.FileStream fs = new System.IO.FileStream(FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            // The reader and stream are closed in the finally block below rather than by using, so
            // both close even when a read throws.
            System.IO.BinaryReader reader = new System.IO.BinaryReader(fs);
            try
            {

            // Grab header 
            byte[] headerTextBytes = reader.ReadBytes(116);
            string headerText = System.Text.Encoding.ASCII.GetString(headerTextBytes, 0, headerTextBytes.Length);
            byte[] ignored;

            // The 128-byte header is taken in four reads: 116 bytes of text, 8 for the subsystem
            // offset, 2 for version and 2 for the endian indicator. This leaves the stream at the
            // first data element.
            ignored = reader.ReadBytes(8); // Subsysdatoffset
            ignored = reader.ReadBytes(2); // version
            // These two bytes, read as ASCII, decide how flip32bit assembles every later 32-bit
            // field.
            byte[] endianIndicatorBytes = reader.ReadBytes(2);
            string endianIndicator = System.Text.Encoding.ASCII.GetString(endianIndicatorBytes, 0, endianIndicatorBytes.Length);

            // Each pass reads an 8-byte tag, a 4-byte type and then a 4-byte size, and handles the
            // element by its type.
            while (fs.Position < fs.Length)
            {
                byte[] dataTypeData = reader.ReadBytes(4);
                // Stops when both of the first two bytes of a tag are non-zero.
                if (dataTypeData[0] != 0 && dataTypeData[1] != 0) 
                { 
                    break; 
                }
                byte[] numberOfBytesData = reader.ReadBytes(4);
                int dataType = 0;
                int numberOfBytes = 0;
                dataType = flip32bit(dataTypeData, endianIndicator);
                numberOfBytes = flip32bit(numberOfBytesData, endianIndicator);
                // Type 15 is a compressed element and type 14 a matrix element in the MAT element
                // format.
                if (dataType == 15)
                {
                    // The whole body of numberOfBytes bytes is read first, so the stream is
                    // positioned at the next tag whatever the decompression does.
                    byte[] compressedData = reader.ReadBytes(numberOfBytes);
                    byte[] HeaderdData = new byte[2 + compressedData.Length];
                    compressedData.CopyTo(HeaderdData, 2);
                    // Prefixes the two gzip magic bytes to the compressed payload; the payload,
                    // minus its two-byte zlib header, is handed to DeflateStream.
                    HeaderdData[0] = 0x1f;
                    HeaderdData[1] = 0x8b;
                    System.IO.MemoryStream decompressMS = new System.IO.MemoryStream(compressedData, 2, compressedData.Length - 2);
                    System.IO.Compression.DeflateStream dcGZ = new System.IO.Compression.DeflateStream(decompressMS, System.IO.Compression.CompressionMode.Decompress);
                    // Only the first 63 decompressed bytes are requested, into a fresh 1024-byte
                    // buffer, and Read may return fewer.
                    compressedData = new byte[1024];
                    dcGZ.Read(compressedData, 0, 63);
                }
                else if (dataType == 14)
                {
                    // Only the name length is decoded with flip32bit. The other fields are read as
                    // raw 4- or 8-byte blocks to move the stream forward.
                    byte[] arrayFlagsData = reader.ReadBytes(4);
                    byte[] dimensionsArrayTypeData = reader.ReadBytes(4);
                    byte[] reserved1 = reader.ReadBytes(8); // These should be zero
                    byte[] nzmaxData = reader.ReadBytes(4);
                    byte[] numberOfdimensionsData = reader.ReadBytes(4);
                    byte[] numberOfSignificantDimensionsData = reader.ReadBytes(4);
                    byte[] lengthOfEachDimensionData = reader.ReadBytes(4);
                    byte[] nameDataTypeData = reader.ReadBytes(4);
                    byte[] lengthOfNameData = reader.ReadBytes(4);
                    int nameLength = flip32bit(lengthOfNameData, endianIndicator);
                    // ReadBytes returns fewer bytes if the file ends first, and GetString decodes
                    // only the bytes actually read.
                    byte[] nameData = reader.ReadBytes(nameLength);
                    string name = System.Text.Encoding.ASCII.GetString(nameData, 0, nameData.Length);
                }
            }
            }
            finally
            {
                // The reader is closed before the stream it wraps; BinaryReader.Close also closes
                // fs, so the second Close has no further effect.
                reader.Close();
                fs.Close();
            }
        }

        public override string DataFormat { get { return "MAT-File"; } }
        public override double[] Data
        {
            get
            {
                // Reads the file as lines of hex text with the same parsing as LegacyHexFile's
                // Data, into an array sized from count.
                double[] _Data = new double[count];
                int i = 0;
                using (StreamReader sr = new StreamReader(filePath))
                {
                    String line;

                    while ((line = sr.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (unsignedData)
                        {
                            UInt16 num = Convert.ToUInt16(line, 16);
                            _Data[i++] = (double)num;
                        }
                        else
                        {
                            Int16 num = Convert.ToInt16(line, 16);
                            _Data[i++] = (double)num;
                        }
                    }
                }
                if (PostProcessData != null)
                {
                    PostProcessData(ref _Data);
                }
                return _Data;
            }
        }

        public override double[] DataChunk(int start, int length)
        {
            // Chunk reads follow the LegacyHexFile rule: start lines are skipped unparsed, then up
            // to length hex lines are read.
            double[] _Data = new double[Math.Min((count - start), length)];
            using (StreamReader sr = new StreamReader(FilePath))
            {
                String line;
                for (int i = 0; i < start; i++)
                {
                    line = sr.ReadLine();
                }
                for (int i = 0; i < _Data.Length; i++)
                {
                    line = sr.ReadLine().Trim();
                    double num = 0;
                    if (unsignedData)
                    {
                        num = Convert.ToUInt16(line, 16);
                        _Data[i] = (double)num;
                    }
                    else
                    {
                        num = Convert.ToInt16(line, 16);
                        _Data[i] = (double)num;
                    }
                }
            }
            return _Data;
        }

        /// <summary>
        /// Builds a 32-bit integer from four bytes: "MI" as read means the file's byte order is
        /// big-endian, otherwise little-endian. Example: bytes 00 00 00 0E give 14 under "MI".
        /// </summary>
        private int flip32bit(byte[] data, string endianIndicator)
        {
            if (endianIndicator == "MI")
            {
                // Under "MI" the first byte is the most significant. Otherwise the last one is, so
                // bytes 0E 00 00 00 give 14. A top byte of 0x80 or more gives a negative int.
                return (data[0] << 24 | data[1] << 16 | data[2] << 8 | data[3]);
            }
            return (data[3] << 24 | data[2] << 16 | data[1] << 8 | data[0]);
        }
    }
}
