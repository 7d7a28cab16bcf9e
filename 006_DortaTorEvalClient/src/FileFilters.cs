/*
 * Bit flags naming file types, combinable with bitwise OR. FileManager uses a combination as the
 * set of extensions to skip.
 */
using System;
using DortaTor.Peitho;

namespace DortaTor.EvalClient
{
    [Flags]
    public enum FileFilters
    {
        None = 0x00,

        C = 0x01,
        H = 0x02,
        BIN = 0x04,
        TAR = 0x08,
        CSV = 0x10,
        HEX = 0x20,
        DLL = 0x40,
        MD = 0x80,
        JSON = 0x100,
        CPP = 0x200,
    }
}
