/*
 * Contract deciding, for a grafeas, a type and an object, whether the object counts as a binary
 * file.
 */
using System;
using DortaTor.Rosetta.Grafoi;

namespace DortaTor.Rosetta.Core
{
    public interface IBinaryFileDiscriminator
    {

        bool IsBinaryFile(GrafeasBase grafeas, Type type, object obj);

    }

}
