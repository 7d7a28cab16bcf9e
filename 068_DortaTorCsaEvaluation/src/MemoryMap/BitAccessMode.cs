/*
 * Lists how bits may be accessed; ReadWrite is zero, the default.
 */
namespace DortaTor.Csa.Evaluation.MemoryMap
{
    public enum BitAccessMode
    {
        ReadWrite = 0,
        ReadOnly,
        WriteOnly,
        WriteOnce,
        ReadOnlyWriteOnce,
    }
}
