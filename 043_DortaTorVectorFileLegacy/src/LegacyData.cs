/*
 * Reads legacy sample files, one value per line, as either 16-bit hexadecimal words or decimal
 * text, and returns them as double arrays. Each file's constructor scans the file once, counts the
 * lines that parse and records the zero-based indexes of those that don't. Data and DataChunk then
 * reread the file, skip the recorded lines and convert the rest.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using DortaTor.Vector.Common;
using DortaTor.Csa.Numerics;

namespace DortaTor.VectorFile.Legacy
{
    public class LegacyFileFactory : IVectorFileFactory
    {
        public string FileExtensionFilter { get { return "Legacy IXNEBEX Formats|*.hex;*.txt"; } }

        public VectorGeneratorControl GenerateControl(string filePath, Vector.Common.IVectorGeneratorParent parent)
        {
            return new LegacyFileVectorGenerator(filePath, parent);
        }
    }

    #region Data Files
    public class LegacyHexFile : DataFile
    {
        /// <summary>
        /// Zero-based line numbers that failed the parse check; skipping them means output indexes
        /// count only valid lines.
        /// </summary>
        private IList<int> invalidLines = new List<int>();

        public LegacyHexFile(string filePath)
            : base(filePath)
        {
            // The parser follows UnsignedData at construction: "FFFF" passes either way and reads
            // as 65535 unsigned or -1 signed, while "10000" fails both.
            Func<string, bool> conversionCheck;
            if (UnsignedData)
            { conversionCheck = new Func<string, bool>(s => { ushort result; return ushort.TryParse(s, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out result); }); }
            else
            { conversionCheck = new Func<string, bool>(s => { short result; return short.TryParse(s, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out result); }); }

            int index = 0;
            // A read error ends the scan without raising; lines counted before it stay in count,
            // and later lines are neither counted nor marked invalid.
            try
            {
                foreach (var s in File.ReadLines(filePath))
                {
                    if (conversionCheck(s))
                    { this.count++; }
                    else
                    { this.invalidLines.Add(index); }
                    index++;
                }
            }
            catch { }
        }

        public override string DataFormat
        { get { return "Legacy IXNEBEX Hex Format"; } }

        public override double[] Data
        {
            get
            {
                // An empty or wholly invalid file returns an empty array without opening the file
                // again.
                if (this.count == 0)
                { return new double[0]; }

                Func<string, double> convert;
                if (base.UnsignedData)
                { convert = s => Convert.ToUInt16(s, 16); }
                else
                { convert = s => Convert.ToInt16(s, 16); }

                double[] data;
                try
                {
                    // This Where overload passes each line's original index, which matches the
                    // indexes stored in invalidLines; any exception, including one from
                    // post-processing, gives an empty array.
                    data = File.ReadLines(this.FilePath)
                                .Where((s, l) => !this.invalidLines.Contains(l))
                                .Select(s => convert(s))
                                .ToArray(count);

                    this.OnPostProcessData(data);
                }
                catch { data = new double[0]; }

                return data;
            }
        }

        public override double[] DataChunk(int start, int length)
        {
            if (length == 0 || this.count == 0)
            { return new double[0]; }

            // start and length count valid samples, not file lines: for the lines "A", "zz", "B"
            // the count is 2, and DataChunk(1, 5) clamps length to 1 and returns only B as 11.
            if (length > this.count - start)
            { length = this.count - start; }

            Func<string, double> convert;
            if (this.UnsignedData)
            { convert = s => Convert.ToUInt16(s, 16); }
            else
            { convert = s => Convert.ToInt16(s, 16); }

            try
            {
                return File.ReadLines(this.FilePath)
                    .Where((s, l) => !this.invalidLines.Contains(l)).Where((s, i) => i >= start && i < start + length)
                    .Select(h => convert(h.Trim()))
                    .ToArray(length);
            }
            catch
            { return new double[0]; }
        }
    }

    public class LegacyTxtFile : DataFile
    {
        private IList<int> invalidLines = new List<int>();

        public LegacyTxtFile(string filePath)
            : base(filePath)
        {
            Func<string, bool> conversionCheck = new Func<string, bool>(s => { double result; return double.TryParse(s, out result); });

            int index = 0;
            try
            {
                foreach (var s in File.ReadLines(filePath))
                {
                    if (conversionCheck(s))
                    { this.count++; }
                    else
                    { this.invalidLines.Add(index); }
                    index++;
                }
            }
            catch { }
        }

        public override string DataFormat
        { get { return "Legacy IXNEBEX Text Format"; } }

        public override double[] Data
        {
            get
            {
                if (this.count == 0)
                { return new double[0]; }

                // With zero digits, Math.Round rounds halves to even: 2.5 becomes 2 and 3.5
                // becomes 4.
                Func<string, double> convert = s => Math.Round(Convert.ToDouble(s), 0);

                double[] data;
                try
                {
                    data = File.ReadLines(this.FilePath)
                                .Where((s, l) => !this.invalidLines.Contains(l))
                                .Select(s => convert(s))
                                .ToArray(count);

                    this.OnPostProcessData(data);
                }
                catch { data = new double[0]; }

                return data;
            }
        }

        /// <summary>
        /// This uses the same valid-sample indexing and clamping as the hex reader, without
        /// trimming or post-processing.
        /// </summary>
        public override double[] DataChunk(int start, int length)
        {
            if (length == 0 || this.count == 0)
            { return new double[0]; }

            if (length > this.count - start)
            { length = this.count - start; }

            Func<string, double> convert = s => Math.Round(Convert.ToDouble(s), 0);

            try
            {
                return File.ReadLines(this.FilePath)
                    .Where((s, l) => !this.invalidLines.Contains(l)).Where((s, i) => i >= start && i < start + length)
                    .Select(s => convert(s))
                    .ToArray(length);
            }
            catch
            { return new double[0]; }
        }
    }
    #endregion Data Files
}
