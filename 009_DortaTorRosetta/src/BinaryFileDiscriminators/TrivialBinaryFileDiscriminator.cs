/*
 * Binary-file discriminator that classifies no value as a binary file, whatever its type or
 * content.
 */
using DortaTor.Rosetta.Core;
using DortaTor.Rosetta.Grafoi;
using System;

namespace DortaTor.Rosetta.BinaryFileDiscriminators {
    public class TrivialBinaryFileDiscriminator : IBinaryFileDiscriminator {
        public bool IsBinaryFile(GrafeasBase grafeas, Type type, object obj) => false;
    }
}
