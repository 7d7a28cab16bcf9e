using System;


namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Describes the common interface needed for a JESD204 Ip on a DAC.
    /// </summary>
    public interface JESD204Interface
    {
        #region Properties

        /// <summary>
        /// Gets or sets the number of Framers in the interface.
        /// </summary>
        int FramerCount { get; set;}

        /// <summary>
        /// Gets the collection of objects that represent the Framers.
        /// </summary>
        JESD204Framer[] Framers { get; }
        
        /// <summary>
        /// Gets or sets the number of Lanes in the interface.
        /// </summary>
        int LaneCount { get; set; }

        /// <summary>
        /// Gets the collection of objects that represent the lanes.
        /// </summary>
        JESD204Lane[] Lanes { get; }

        #endregion   // Properties

        #region Methods

        /// <summary>
        /// Sets the Logic Analyzer signal input to a RxCoreInterface signal using the
        /// location index. Calls into the parent interface to do the actual operation.
        /// </summary>
        /// <param name="signal">The signal to set the input for.</param>
        /// <param name="location">The location of the signal to map the logic analyzer.</param>
        void SetSignalLAPort(string signal, int location);

        /// <summary>
        /// Gets the Logic Analyzer signal location from a RxCoreInterface signal input
        /// </summary>
        /// <param name="signal">The signal to set the input for.</param>
        int GetSignalLAPort(string signal);

        /// <summary>
        /// Gets or sets the member that controls configuration of the interface for
        /// using the SysReset signal (Subclass 1), or using the Sync signal (Subclass 2).
        /// </summary>
        bool EnableSysRefSourcing { get; set; }

        /// <summary>
        /// Gets or set the boolean to put the interface into subclass 2 mode
        /// and source sync from the controlling framer.
        /// </summary>
        bool EnableSyncSourcing { get; set; }

        /// <summary>
        /// Synchronizes both direction clock domains (Tx and Rx).
        /// </summary>
        /// <returns>Returns True if the clock domains synchronize, else False.</returns>
        bool SyncClocks();

        /// <summary>
        /// Synchronizes both direction clock domains (Tx and Rx).
        /// </summary>
        /// <param name="forceReset">Synchronizes the clock domains with a Reset. Causes an interface hard reset.</param>
        /// <returns>Returns True if the clock domains synchronize, else False.</returns>
        bool SyncClocks(bool forceReset);
        
        /// <summary>
        /// Determines the interface status.
        /// </summary>
        /// <returns>String describing interface status</returns>
        string GetStatus();

        /// <summary>
        /// Gets or sets the Tx enable member. Enables the transmitter.
        /// </summary>
        bool EnableTx { get; set; }

        /// <summary>
        /// Gets or sets the PRBS Mode member. Allows setting the
        /// PRBS mode.
        /// </summary>
        PRBSMode PRBSMode { get; set; }

        /// <summary>
        /// Downloads a data vector to the hardware that will be sent out the framer.
        /// </summary>
        /// <param name="dataVectorsLink1">Two-dimensional array of shorts to be sent on the first link.</param>
        void DownloadData(ushort[][] dataVectorsLink1);

        /// <summary>
        /// Downloads a data vector to the hardware that will be sent out the framer.
        /// </summary>
        /// <param name="dataVectorsLink1">Two-dimensional array of shorts to be sent on the first link.</param>
        /// <param name="dataVectorsLink2">Two-dimensional array of shorts to be sent on the second link.</param>
        void DownloadData(ushort[][] dataVectorsLink1, ushort[][] dataVectorsLink2);

        #endregion   // Methods
    }
}
