/*
 * Declares the board operations that a remote implementation provides. These cover downloading DAC
 * vectors, as double or ushort arrays, for one link or two at a byte start address, and turning
 * vectors into JESD204 byte streams for given link parameters. They also cover reading captured
 * 32-bit words and controlling transmit and play. Read-only properties report each link's
 * parameters and sync state and the FPGA image state, while the link count and subclass can also
 * be set.
 */
using DortaTor.HsxEvalPack.Jesd204Lib;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    /// <summary>
    /// This interface may lift certain Jesd204Control.IAd9986Jesd204Tx functions out so it can be implemented
    /// (via COM) by another process/service through Remoting.
    /// </summary>
    public interface IRemoteEvalApi
    {
        void DownloadVectors(uint byteStatAddress, double[][] vectors);
        void DownloadVectors(uint byteStartAddress, ushort[][] vectors);
        void DownloadVectors(uint byteStatAddress, double[][] vectors0, double[][] vectors1);
        void DownloadVectors(uint byteStartAddress, ushort[][] vectors0, ushort[][] vectors1);
        System.Collections.Generic.IEnumerable<byte[]> Transport(ushort[][] dacVectors, IJesd204LinkParams jesd204Params);
        byte[] GetJesd204VectorRawBytes(double[][] dacVectors, IJesd204LinkParams jesd204Params);
        uint[] CaptureRead(uint num32bitWords, bool startCapture);
        void TransmitStart();
        void TransmitStop();
        void Play();
        void Play2(bool useAltMethod);
        void Stop();

        IJesd204LinkParams LinkParams0 { get; }
        IJesd204LinkParams LinkParams1 { get; }
        Jesd204SyncState SyncState0 { get; }
        Jesd204SyncState SyncState1 { get; }
        uint NumLinks { get; set; }
        uint Subclass { get; set; }
        string FpgaImageName { get; }
        bool IsFpgaImageLoaded { get; }
    }
}
