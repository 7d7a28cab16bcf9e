/*
 * Contract for an object that produces its formatted data as one byte array.
 */
namespace DortaTor.HsxEvalPack.Jesd204Lib.Tx
{
    public interface IJesd204MemFormatterTx
    {
        byte[] FormatData();
    }
}
