using DortaTor.IXNEBEX.Interfaces.Enumerations;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// This interface provides the methods and properties to allow an application
    /// to interact with the JESD204 Framer in order to download JESD204 Framed data to
    /// a JESD204 DAC or ADC.
    /// </summary>
    public interface IJESD204Interface : IConverterInterface
    {
        /// <summary>
        /// Indicates that the DownloadDataVectorAsync method has completed
        /// </summary>
        event DownloadDataVectorCompletedEventHandler DownloadDataVectorAsyncCompleted;

        /// <summary>
        /// Indicates a percent complete for process once it has begun chunking
        /// </summary>
        event DownloadDataVectorStatusUpdateEventHandler DownloadDataVectorStatusUpdate;

        /// <summary>
        /// Indicates that an error occurred during the download
        /// </summary>
        event DownloadDataVectorErrorEventHandler DownloadDataVectorError;
        
        /// <summary>
        /// Downloads a two dimensional (implicit array) vector of data going into N framer interfaces in JESD204 mode
        /// </summary>
        /// <param name="data">Data that makes up the complex baseband waveform</param>
        bool DownloadDataVectorDouble2D(double[,] data);


        /// <summary>
        /// Downloads a two dimensional (implicit array) vector of data going into N framer interfaces in JESD204 mode
        /// asynchronously
        /// </summary>
        /// <param name="data">Data that makes up the complex baseband waveform</param>
        void DownloadDataVectorAsync<T>(T[,] data) where T : struct;

        /// <summary>
        /// Number of framers for a LVDS JESD204 Signal
        /// </summary>
        int FramerCount { get; set; }

        /// <summary>
        /// Use FramerCount to read the instances in the Framers array that contain configuration
        /// information for a JESD204 core.  Not all properties will be valid (i.e. values could
        /// be imbalenaced)
        /// </summary>
        IJESD204Framer[] Framers { get; }

        /// <summary>
        /// Collection of all LVDS lanes in this interface
        /// </summary>
        IJESD204CoreLane[] Lanes { get; }
    }
}
