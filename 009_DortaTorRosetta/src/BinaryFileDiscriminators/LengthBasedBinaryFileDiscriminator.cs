/*
 * Classifies a value as a binary file only when it is a one-dimensional byte array whose length is
 * at least Threshold.
 */
using System;
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.Grafoi;

namespace DortaTor.Rosetta.BinaryFileDiscriminators {
    public class LengthBasedBinaryFileDiscriminator : IBinaryFileDiscriminator {
        public long Threshold { get; }

        public LengthBasedBinaryFileDiscriminator(long threshold) {
            Threshold = threshold;
        }

        public bool IsBinaryFile(GrafeasBase grafeas, Type type, object obj) {
            if (!type.IsArray)
                return false;

            if (!(obj is Array))
                return false;

            var arr = obj as Array;

            // For example, with Threshold 1024 a 1024-byte array qualifies and a 1023-byte array
            // does not. A byte[,] fails the rank test whatever its size.
            return arr != null && 1 == arr.Rank && type.GetElementType().Equals(typeof(byte)) && !((obj as Array).Length < Threshold);
        }
    }
}
