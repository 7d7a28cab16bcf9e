using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// This interface provides the methods and properties to allow an application
    /// to interact with the LVDS Framer in order to download Serial JESD204B Framed data to
    /// an AD9371 device.
    /// </summary>
    public interface ILvds : IConverterInterface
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
        /// Gets or sets wdith of JESD204 port (Currently only supporting 12-bit mode)
        /// </summary>
        int DataWidth { get; set; }

        /// <summary>
        /// Gets or sets the style of frame sync signaling used on the JESD204B Port
        /// </summary>
        FrameSyncMode FrameSyncMode { get; set; }

        /// <summary>
        /// Gets or sets LVDS Port Width
        /// </summary>
        LVDSPortWidth LVDSPortWidth { get; set; }

        /// <summary>
        /// Downloads a two dimensional (implicit array) vector of data going into N framer interfaces in JESD204 mode
        /// asynchronously
        /// </summary>
        /// <param name="data">Data that makes up the complex baseband waveform</param>
        void DownloadDataVectorAsync<T>(T[,] data) where T : struct;

        /// <summary>
        /// Asynchronously downloads the vectors.
        /// </summary>
        /// <param name="vectorI">Vector containing I data</param>
        /// <param name="vectorQ">Vector containing Q data</param>
        void DownloadDataVectorAsync(IDataVector vectorI, IDataVector vectorQ);

        /// <summary>
        /// Asynchronously downloads an interleaved vector to the ADC.
        /// </summary>
        /// <param name="data">Interleved vector containing data samples</param>
        void DownloadInterleavedVectorAsync<T>(T[] data) where T : struct;
    }
}
