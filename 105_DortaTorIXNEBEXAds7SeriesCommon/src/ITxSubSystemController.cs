/*
 * Declares the transmit side of the JESD204 subsystem: link and lane setup, PLL and SerDes clock
 * selection, DDR memory access and playback of a stored vector. In the shown implementation,
 * Configure checks the link count against the parameters, rebuilds the links over eight lanes,
 * then writes the parameters.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon
{
    public interface ITxSubSystemController : IController
    {
        void Configure(int numLinks, Jesd204Params jesdParams);
        void ConfigureClocks(int refClockNum, SerDesController.PllSelect pllType);
        void AutoSelectPll(bool forceReset);

        List<IJesd204LinkController> Links { get; }
        List<IJesd204LaneController> Lanes { get; }

        void SetJesd204Params(Jesd204Params jesd204Params);
        Jesd204Params GetJesd204Params();
        /// <summary>
        /// Enables disables all links.
        /// </summary>
        /// <param name="enable"></param>
        void Enable(bool enable);

        double LineRate { get; }
        int RefClockNum { get; }
        void DownloadData(uint address, byte[] data);
        void WriteMemory(uint address, byte[] data);
        void WriteMemory(uint address, byte[] data, BackgroundWorker bgWorker, int startPct, double overallProcessPct);
        byte[] ReadMemory(uint address, uint numBytes);
        MemoryPriority MemoryPriority { get; set; }
        /// <summary>
        /// Stores the start address and byte count in PlayStartAddress and PlayLength, which are
        /// kept in 32-bit registers.
        /// </summary>
        void SetupVectorToPlay(uint address, uint numBytes);
        // Tx specific properties
        PllController ActivePll { get; }
        IPllSubSystemController PllSubSystem { get; }
        TxSerDesController TxSerDesController { get; }
        TxSignalLocationMapController SignalLocationMapController { get; }
        TxJesd204ModeController TxJesd204ModeController { get; }
        Jesd204ParamsController Jesd204ParamsController { get; }

        /// <summary>
        /// 0 selects the first DDR bank and any other value selects the second; memory reads and
        /// writes go to the selected bank.
        /// </summary>
        int DdrSelect { get; set; }
        ulong PlayStartAddress { get; set; }
        ulong PlayLength { get; set; }

        /// <summary>
        /// True is all links are enabled.
        /// </summary>
        bool EnableTx { get; set; }
        PRBSMode PRBSMode { get; set; }
    }
}
