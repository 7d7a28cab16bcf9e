using System;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.IXNEBEX.UI;
using DortaTor.Vector.Common;
using System.Collections.Generic;
using DortaTor.IXNEBEX.HardwareControl;

namespace DortaTor.IXNEBEX.Interfaces
{
    #region Delegates

    ///<summary>
    ///	Occurs when an asynchronous download completes.
    ///</summary>
    public delegate void DownloadConfigurationCompletedEventHandler(Version configVersion, DateTime configBuildDate);

    ///<summary>
    ///	Occurs when an error is encountered while downloading the FPGA configuration.
    ///</summary>
    public delegate void DownloadConfigurationErrorEventHandler(Exception ex);

    ///<summary>
    ///	Occurs when there is a status update to the FPGA configuration download.
    ///</summary>
    public delegate void DownloadConfigurationStatusUpdateEventHandler(int percentComplete);

    #endregion Delegates

    ///<summary>
    ///	A common interface through which all IXNEBEX devices should be accessed.
    ///</summary>
    public interface IHardwareDevice : IDisposable
    {
        #region Initialization and configuration

        ///<summary>
        ///	The friendly name for this device.
        ///</summary>
        string FriendlyName { get; }

        ///<summary>
        ///	The index to use when configuring the device.
        ///</summary>
        int DeviceIndex { get; set; }

        ///<summary>
        ///	The width of the data port in bits.
        ///</summary>
        int DataWidth { get; set; }

        ///<summary>
        ///	<c>True</c> if the firmware has been loaded, or <c>false</c> if the firmware has not been loaded.
        ///</summary>
        bool IsFpgaImageLoaded { get; }

        ///<summary>
        /// The application note associated with the current configuration of this device.
        ///</summary>
        string CurrentConfiguration { get; }

        ///<summary>
        /// The major, minor and patch version of the current configuration.
        ///</summary>
        Version ConfigurationVersion { get; }


        /// <summary>
        /// The date that the current configuration was built.
        /// </summary>
        DateTime ConfigurationBuildDate { get; }

        ///<summary>
        ///	Initialize the hardware device by loading the supplied FPGA configuration image.
        ///</summary>
        ///<param name="fpgaImageFilePath">The path to the FPGA image to load.</param>
        ///<returns><c>true</c> if the firmware is successfully loaded, or <c>false</c> if the firmware failed to load.</returns>
        bool LoadFpgaImage(string fpgaImageFilePath);

        #endregion Initialization and configuration

        #region File download operations

        #region Downloading
        ///<summary>
        /// Download the data in an Int32 2D array as an IQ TxDMA data vector.
        ///</summary>
        ///<param name="data">The Int32 2D array to download.</param>
        ///<param name="showProgress"><c>True</c> to show a progress indication during the download, or <c>false</c> to download without a progress indication.</param>
        ///<returns><c>true</c> if the data is successfully downloaded, otherwise <c>false</c>.</returns>
        bool DownloadDataVectorInt2D(Int32[,] data, bool showProgress);

        ///<summary>
        /// Download the data in an double (floating point) 2D array as an IQ TxDMA data vector.
        ///</summary>
        ///<param name="data">The double 2D array to download.</param>
        ///<param name="showProgress"><c>True</c> to show a progress indication during the download, or <c>false</c> to download without a progress indication.</param>
        ///<returns><c>true</c> if the data is successfully downloaded, otherwise <c>false</c></returns>

        bool DownloadDataVectorDouble2D(double[,] data, bool showProgress);

        ///<summary>
        /// Download the data in an Int32 array as an IQ TxDMA data vector.
        ///</summary>
        ///<param name="data">The Int32 array to download.</param>
        ///<param name="showProgress"><c>True</c> to show a progress indication during the download, or <c>false</c> to download without a progress indication.</param>
        ///<returns><c>true</c> if the data is successfully downloaded, otherwise <c>false</c></returns>
        bool DownloadDataVectorInt1D(Int32[] data, bool showProgress);

        ///<summary>
        /// Download the data in a double (floating point) array as an IQ TxDMA data vector.
        ///</summary>
        ///<param name="data">The double array to download.</param>
        ///<param name="showProgress"><c>True</c> to show a progress indication during the download, or <c>false</c> to download without a progress indication.</param>
        ///<returns><c>true</c> if the data is successfully downloaded, otherwise <c>false</c></returns>
        bool DownloadDataVectorDouble1D(double[] data, bool showProgress);

        #endregion Downloading

        #region Async Downloading

        /// <summary>
        /// Asynchronously download the data in an Int32 2D array as an IQ TxDMA data vector.
        /// </summary>
        /// <param name="data">The Int32 2D array to download.</param>
        /// <param name="showProgress"><c>True</c> to show a progress indication during the download, or <c>false</c> to download without a progress indication.</param>
        void DownloadDataVectorAsyncInt2D(Int32[,] data, bool showProgress);

        /// <summary>
        /// Asynchronously download the data in an double (floating point) 2D array as an IQ TxDMA data vector.
        /// </summary>
        /// <param name="data">The double 2D array to download.</param>
        /// <param name="showProgress"><c>True</c> to show a progress indication during the download, or <c>false</c> to download without a progress indication.</param>
        void DownloadDataVectorAsyncDouble2D(double[,] data, bool showProgress);

        /// <summary>
        /// Asynchronously download the data in an Int32 array as an IQ TxDMA data vector.
        /// </summary>
        /// <param name="data">The Int32 array to download.</param>
        /// <param name="showProgress"><c>True</c> to show a progress indication during the download, or <c>false</c> to download without a progress indication.</param>
        void DownloadDataVectorAsyncInt1D(Int32[] data, bool showProgress);

        /// <summary>
        /// Asynchronously download the data in a double (floating point) array as an IQ TxDMA data vector.
        /// </summary>
        /// <param name="data">The double array to download.</param>
        /// <param name="showProgress"><c>True</c> to show a progress indication during the download, or <c>false</c> to download without a progress indication.</param>
        void DownloadDataVectorAsyncDouble1D(double[] data, bool showProgress);

        /// <summary>
        /// Asynchronously download the data in Vector and transmit using the method specified by the DAC.
        /// </summary>
        /// <param name="vectorI">The Data Vector I to download.</param>
        /// <param name="vectorQ">The Data Vector Q to download.</param>
        void DownloadDataVectorAsync(IDataVector vectorI, IDataVector vectorQ);
        #endregion Async Downloading

        #region Interleaved Downloading
        ///<summary>
        /// Download the interleaved data in an Int32 array as multiple IQ TxDMA IDataVectors.
        ///</summary>
        ///<param name="data">The interleaved Int32 array to download, its length must be a multiple of the number of channels</param>
        ///<param name="channels">Number of interleaved channels, the length of data must be a multiple of this value.</param>
        ///<param name="showProgress"><c>True</c> to show a progress indication during the download, or <c>false</c> to download without a progress indication.</param>
        bool DownloadInterleavedVectorInt1D(Int32[] data, Int32 channels, bool showProgress);

        ///<summary>
        /// Download the interleaved data in an Int32 2D array as multiple IQ TxDMA IDataVectors.
        ///</summary>
        ///<param name="data">The interleaved Int32 2D array to download, its length must be a multiple of the number of channels</param>
        ///<param name="channels">Number of interleaved channels, the length of data must be a multiple of this value.</param>
        ///<param name="showProgress"><c>True</c> to show a progress indication during the download, or <c>false</c> to download without a progress indication.</param>
        bool DownloadInterleavedVectorInt2D(Int32[,] data, Int32 channels, bool showProgress);

        /// <summary>
        /// Like the Int32 forms, the data length must be a whole multiple of channels; for example
        /// 12 samples over 3 channels gives 4 samples per channel, while 13 samples over 3 channels
        /// cannot be split evenly.
        /// </summary>
        bool DownloadInterleavedVectorDouble1D(double[] data, Int32 channels, bool showProgress);
        /// <summary>
        /// For the 2D form the same multiple-of-channels rule applies to the array's length, and
        /// the return value reports whether the download succeeded, matching the other synchronous
        /// download methods.
        /// </summary>
        bool DownloadInterleavedVectorDouble2D(double[,] data, Int32 channels, bool showProgress);

        #region Interleaved Async Downloading

        ///<summary>
        ///Asynchronously downloads the interleaved array of Int32 values and places them in the DDR for each channel;
        ///Data array length must be a multiple of "channels"
        ///</summary>
        ///<param name="data">array of Int32 values to download.  Length must be a multiple of "channels"</param>
        ///<param name="channels">Number of interleaved channels in data.</param>
        ///<param name="showProgress">Progress bar updates will be synced with the GUI thread if this is true</param>
        void DownloadInterleavedVectorAsyncInt1D(Int32[] data, Int32 channels, bool showProgress);

        ///<summary>
        ///Asynchronously downloads the interleaved 2D array of Int32 values and places them in the DDR for each channel;
        ///Data array length must be a multiple of "channels"
        ///</summary>
        ///<param name="data">array of Int32 values to download.  Length must be a multiple of "channels"</param>
        ///<param name="channels">Number of interleaved channels in data.</param>
        ///<param name="showProgress">Progress bar updates will be synced with the GUI thread if this is true</param>
        void DownloadInterleavedVectorAsyncInt2D(Int32[,] data, Int32 channels, bool showProgress);

        ///<summary>
        ///Asynchronously downloads the interleaved array of double values and places them in the DDR for each channel;
        ///Data array length must be a multiple of "channels"</summary>
        ///<param name="data">array of double values to download.  Length must be a multiple of "channels"</param>
        ///<param name="channels">Number of interleaved channels in data.</param>
        ///<param name="showProgress">Progress bar updates will be synced with the GUI thread if this is true</param>
        void DownloadInterleavedVectorAsyncDouble1D(double[] data, Int32 channels, bool showProgress);

        ///<summary>
        ///Asynchronously downloads the interleaved double values 2D array and places them in the DDR for each channel;
        ///Data array length must be a multiple of "channels"
        ///</summary>
        ///<param name="data">array of double values to download.  Length must be a multiple of "channels"</param>
        ///<param name="channels">Number of interleaved channels in data.</param>
        ///<param name="showProgress">Progress bar updates will be synced with the GUI thread if this is true</param>
        void DownloadInterleavedVectorAsyncDouble2D(double[,] data, Int32 channels, bool showProgress);

        #endregion Interleaved Async Downloading

        #endregion Interleaved Downloading

        #endregion File download operations

        #region Async Downloading

        ///<summary>
        ///	Represents the percentage of the asynchronous data vector download that has completed.
        ///</summary>
        double DownloadAsyncProgress { get; }

        ///<summary>
        ///	<c>True</c> if the asynchronous data vector download has completed; otherwise <c>false</c>.
        ///</summary>
        bool DownloadAsyncComplete { get; }

        ///<summary>
        ///	Raised when the asynchronous download operation completes.
        ///</summary>
        event DownloadDataVectorCompletedEventHandler DownloadDataVectorAsyncCompleted;

        ///<summary>
        ///	Raised when the status is updated for the data vector download.
        ///</summary>
        event DownloadDataVectorStatusUpdateEventHandler DownloadDataVectorStatusUpdate;

        ///<summary>
        ///	Raised when a download error occurs.
        ///</summary>
        event DownloadDataVectorErrorEventHandler DownloadDataVectorError;

        ///<summary>
        ///	Cancel the active asynchronous download operation.
        ///</summary>
        void DownloadDataVectorAsyncCancel();

        #endregion Async Downloading

        #region Synchronization Mode Operations

        /// <summary>
        /// Gets or sets the synchronization mode.
        /// </summary>
        /// <value>The synchronization mode.</value>
        SynchronizationMode SynchronizationMode
        {
            // Reading this value tells callers which synchronization mode is in effect before
            // starting playback or downloads that depend on it.
            get;
            // Implementations are expected to raise SynchronizationModeChanged when a set actually
            // changes the mode, so listeners can stay in step with the hardware.
            set;
        }

        /// <summary>
        /// Occurs when <see cref="SynchronizationMode"/> changes.
        /// </summary>
        event SynchronizationModeEventHandler SynchronizationModeChanged;

        #endregion Synchronization Mode Operations

        #region File playback operations

        /// <summary>
        /// Gets or sets the mode of the playback after DAC has dequeued the last samples of the file.
        /// </summary>
        /// <value>
        /// The play mode.
        /// </value>
        PlayMode PlayMode { get; set; }

        /// <summary>
        /// Gets or sets the play count for playback.
        /// </summary>
        /// <value>
        /// The play count.
        /// </value>
        ulong PlayCount { get; set; }

        /// <summary>
        /// Gets or sets the play start address for playback.
        /// </summary>
        /// <value>
        /// The play start address.
        /// </value>
        ulong PlayStartAddress { get; set; }

        /// <summary>
        /// Gets or sets the length of the play.
        /// </summary>
        /// <value>
        /// The length of the play.
        /// </value>
        ulong PlayLength { get; set; }

        /// <summary>
        /// Gets the status of the playback.
        /// </summary>
        /// <value>
        /// The status of the play.
        /// </value>
        PlayStatus PlayStatus { get; }

        /// <summary>
        /// Occurs when playback <see cref="PlayStatus"/> changes.
        /// </summary>
        event PlayStatusEventHandler PlayStatusChanged;

        /// <summary>
        /// Play whatever has been downloaded on the RAM
        /// Start playback out of the unipolar tri-state output signal.
        /// </summary>
        void StartPlayback();

        /// <summary>
        /// Pause playback output.
        /// </summary>
        void PausePlayback();

        /// <summary>
        /// Stop playback out the unipolar tri-state digital signal.
        /// </summary>
        void StopPlayback();
        #endregion File playback operations

        #region Register operations

        /// <summary>
        /// Read the value of an FPGA register.
        /// </summary>
        /// <param name="address">Address of FPGA register to read.</param>
        /// <returns>The value of the FPGA register.</returns>
        uint ReadRegister(uint address);

        /// <summary>
        /// Write a value to an FPGA register.
        /// </summary>
        /// <param name="address">Address of FPGA register to write.</param>
        /// <param name="value">Value to write to FPGA register.</param>
        void WriteRegister(uint address, uint value);

        #endregion Register operations

        #region Properties

        /// <summary>
        /// The idle pattern control of the hardware.
        /// </summary>
        IHardwareIdlePattern IdlePattern
        {
            // The idle pattern has no setter: callers change idle behaviour through the returned
            // object rather than by replacing it, so the device keeps ownership of that object.
            get;
        }

        /// <summary>
        /// Gets whether the data clock is currently detected as running.
        /// </summary>
        /// <value>The data clock detected status.</value>
        bool DataClockDetected { get; }

        /// <summary>
        /// Gets the measured data clock frequency.
        /// </summary>
        /// <value>The data clock frequency in MHz.</value>
        double DataClockFrequency { get; }

        /// <summary>
        /// Gets a reference to the firmware abstraction object for this hardware device.
        /// </summary>
        /// <value>The firmware.</value>
        IHardwareFirmware Firmware { get; }

        /// <summary>
        /// Gets a reference to the JESD204B core being used for this hardware device.
        /// </summary>
        /// <value>The JESD204B core.</value>
        IJESD204Core Jesd204Core
        {
            // This is get-only, so the device owns the core instance; callers reconfigure the link
            // through the returned object and should not expect to swap in a different core.
            get;
        }

        /// <summary>
        /// Frame sync mode
        /// </summary>
        FrameSyncMode FrameSyncMode
        {
            // Frame sync mode can be set at any time through this property; callers that depend on
            // it should set it before starting playback so output uses the intended framing.
            get; set;
        }

        /// <summary>
        /// Dictionary of all possible Tx eval board configuration objects
        /// </summary>
        Dictionary<string, EvalBoardInfo> EvalBoardInfos
        {
            // The key is a string naming each board configuration; a lookup with a name that is
            // not present throws from Dictionary, so callers should test with ContainsKey or
            // TryGetValue first.
            get;
        }


        /// <summary>
        /// Gets or sets the width of the LVDS.
        /// </summary>
        /// <value>
        /// The width of the LVDS.
        /// </value>
        LVDSPortWidth LVDSPortWidth { get; set; }

        /// <summary>
        /// Gets a value indicating whether a reset a pending.
        /// </summary>
        /// <value>
        /// <c>true</c> if reset pending; otherwise, <c>false</c>.
        /// </value>
        bool ResetPending { get; }
        #endregion Properties

        #region UI
        /// <summary>
        /// Gets the UI for controlling an instance of the hardware device.
        /// </summary>
        /// <returns>The UI for controlling the hardware device.</returns>
        IndividualUnitControl UnitControl();
        #endregion UI
    }
}
