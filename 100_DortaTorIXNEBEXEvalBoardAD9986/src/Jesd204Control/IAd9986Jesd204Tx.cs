/*
 * Declares control of the JESD204 transmit path. This covers initialisation with L, M, F, S, N,
 * Np, link count, subclass, scrambling and protocol; starting and stopping pattern load, transmit
 * and play; and reading words from an internal capture FIFO. It also holds the per-link parameters
 * and sync state. A pattern is described by a byte address and byte length and is loaded from one
 * or two link sequences.
 */
using DortaTor.HsxEvalPack.Jesd204Lib;
namespace DortaTor.IXNEBEX.EvalBoard.AD9986.Jesd204Control
{
    public interface IAd9986Jesd204Tx
    {
        void Init();
        void Init(uint l, uint m, uint f, uint s, uint n, uint np, uint numLinks, uint subClass, bool scramblingOn, Jesd204ProtocolEnum dataProtocol);

        // Pattern load state machine
        void StartPatternLoad();
        void StopPatternLoad();
        bool IsPatternLoadRunning { get; set; }
        bool IsDataTransmitComplete { get; }
        bool IsTransmitterRunning { get; }
        bool IsSimultaneousCapTransmit { get; }
        void TransmitStart();
        void TransmitStop();
        bool IsRxSkipInit { get; set; }
        void PlayStart(bool forceTransmitStart);
        void PlayStart2(bool useAltMethod);
        void PlayStop();

        // Internal Capture FIFO
        void StartCapture();
        uint CaptureSize { get; set; }
        /// <summary>
        /// Returns the captured data as 32-bit words, as many as requested.
        /// </summary>
        uint[] ReadCapture(uint num32BitWords);

        // CS1 and skip data
        bool SkipData { get; set; }

        // Links
        uint NumLinks { get; set; }
        // Subclass
        uint Subclass { get; set; }
        // Protocol: JESD204A or JESD204B
        Jesd204ProtocolEnum DataProtocol { get; set; }
        // Pattern length in bytes
        uint PatternBitLenMultiple { get; }
        uint PatternByteAddress { get; set; }
        uint PatternByteLength { get; set; }
        IJesd204LinkParams LinkParams0 { get; set; }
        IJesd204LinkParams LinkParams1 { get; set; }
        Jesd204SyncState SyncState0 { get; set; }
        Jesd204SyncState SyncState1 { get; set; }

        void DownloadVectorInit(uint startByteAddress, uint patternByteLen);
        /// <summary>
        /// sampleConvert turns each element of type T into the 16-bit sample that is loaded, so
        /// double and ushort vectors can share one loader.
        /// </summary>
        void DownloadVector<T>(System.Collections.Generic.IEnumerable<T[]> link0, System.Func<T, ushort> sampleConvert);
        /// <summary>
        /// Takes link 0 and link 1 sample sequences separately for a two-link setup.
        /// </summary>
        void DownloadVector<T>(System.Collections.Generic.IEnumerable<T[]> link0, System.Collections.Generic.IEnumerable<T[]> link1, System.Func<T, ushort> sampleConvert);

        double LaneRate { get; set; }
    }
}
