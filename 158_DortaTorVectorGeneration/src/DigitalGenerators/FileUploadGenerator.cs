/*
 * Supplies fixed integer samples, loaded from a text file when FileName is set, and repeats them
 * cyclically to fill each request. A two-line file is read as a line of real parts and a line of
 * imaginary parts, interleaved as I,Q pairs. Any other line count is flattened in order. Until a
 * file loads, the pattern is 1024 zeros.
 */
using System;
using System.Linq;

namespace DortaTor.VectorGeneration.DigitalGenerators
{
    public class FileUploadGenerator : IDigitalSignalGenerator
    {
        /// <summary>
        /// After a two-line file loads, this holds interleaved I,Q values; otherwise it is a flat
        /// sequence. Setting a path that does not exist keeps the previous contents.
        /// </summary>
        private int[] _samples = new int[1024];

        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                if (System.IO.File.Exists(value))
                {
                    var lines = System.IO.File.ReadAllLines(value);
                    if (2 == lines.Length)
                    {
                        var realSamples = lineSplitParse(lines[0]);
                        var imaginarySamples = lineSplitParse(lines[1]);
                        // Zip stops at the shorter line, so unmatched trailing values are dropped:
                        // lines "1 2 3" and "4 5" yield 1,4,2,5.
                        _samples = realSamples
                            .Zip(imaginarySamples, (a, b) => new[] {a, b})
                            .SelectMany(a => a)
                            .ToArray();
                    }
                    else
                    {
                        _samples = lines.SelectMany(lineSplitParse).ToArray();
                    }
                }
            }
        }

        private int[] lineSplitParse(string line)
        {
            // Tokens are split on tab, comma or space. Tokens that are not integers, such as "1.5"
            // or "x", are skipped without error.
            return line.Split(new[] { "\t", ",", " " }, StringSplitOptions.RemoveEmptyEntries).Where(a =>
            {
                int v;
                return int.TryParse(a, out v);
            }).Select(int.Parse).ToArray();
        }

        public int[] GetSamples(ISignalBuilder builder, uint numberOfSamples)
        {
            var arrayLength = builder.IsComplex ? numberOfSamples * 2 : numberOfSamples;
            var generatedSamples = new int[arrayLength];

            for (var index = 0; index < arrayLength; index++)
            {
                // Wraps around the stored pattern: with 3 stored values and 8 requested, the
                // output is v0 v1 v2 v0 v1 v2 v0 v1. In complex mode the positions count
                // interleaved values, not pairs.
                generatedSamples[index] = _samples.Length == 0 ? 0 : _samples[index % _samples.Length];
            }

            return generatedSamples;
        }

        public int[] GetSamples()
        {
            // Returns the field array itself, so changes made by a caller alter later output.
            return _samples;
        }
    }
}
