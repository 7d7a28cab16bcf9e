using System;


namespace DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes
{
    #region Enumerations

    public delegate void DownloadDataVectorStatusUpdateEventHandler(int percentComplete);
    public delegate void DownloadDataVectorCompletedEventHandler();
    public delegate void DownloadDataVectorErrorEventHandler(Exception ex);

    /// <summary>
    /// Digital Clock Input / Frame Sync Mode to the LVDS receiver allows
    /// muxing the clock and setting it to the DCI frequency divisions or one-shot
    /// triggering to a single vector play. Used in conjunction with the Play mode
    /// trigger setting, this setting provides the blackfin processor with
    /// a mechanism to trigger playback of a vector from an IO trigger pin.
    /// A setting of Off puts the pin into generic clock input mode.
    /// </summary>
    public enum eFrameSyncMode
    {
        /// <summary>
        /// The order of these members sets their numeric values, so inserting or reordering entries
        /// shifts every value after the change.
        /// </summary>
        None,
        DCI_2,
        DCI_4,
        DCI_8,
        DCI_16,
        DCI_32,
        DCI_64,
        OneShot1,
        OneShot2,
        OneShot3,
        OneShot4,
        OneShot5,
        OneShot6,
        OneShot7,
        OneShot8,
        Off
    };

    /// <summary>
    /// Bus width parameter consumed by the LVDS / LVCMOS interface.
    /// </summary>
    public enum eLVDSPortWidth { DualPort, SinglePort };

    /// <summary>
    /// Data alignment option for the LVDS / LVCMOS interface.
    /// </summary>
    public enum DataAlignmentE { MSB_Aligned, LSB_Aligned }

    /// <summary>
    /// Loop repeats the vector; Count plays it a set number of times.
    /// </summary>
    public enum PlayModeE { Loop, Count };

    public enum PlayStatusE { Stopped, Playing }
    public delegate void PlayStatusEventHandler(PlayStatusE NewStatus);

    /// <summary>
    /// Single runs alone; Master and Slave are used when several units play together.
    /// </summary>
    public enum SynchronizationModeE { Single, Master, Slave }
    public delegate void SynchronizationModeEventHandler(SynchronizationModeE NewMode);

    public delegate void DownloadConfigurationStatusUpdateEventHandler(int percentComplete);
    public delegate void DownloadConfigurationCompletedEventHandler(Version ConfigVersion, DateTime ConfigBuildDate);
    public delegate void DownloadConfigurationErrorEventHandler(Exception ex);

    #endregion
} // end of namespace
