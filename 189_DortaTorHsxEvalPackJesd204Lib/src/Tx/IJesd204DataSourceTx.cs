/*
 * Describes a transmit data source that reports its link, lane and block layout and copies records
 * of lane octets into a caller's buffer through Read.
 */
namespace DortaTor.HsxEvalPack.Jesd204Lib.Tx
{
    /// <summary>
    /// Jesd204 transmit data source
    /// </summary>
    public interface IJesd204DataSourceTx
    {
        int NumLinks { get; set; }
        int NumLanesPerLink { get; set; }
        int LaneBlkSize { get; set; }
        int RecordByteLen { get; }
        uint TotalOctets { get; }
        int Read(byte[] buffer, int offset, int count);
    }
}
