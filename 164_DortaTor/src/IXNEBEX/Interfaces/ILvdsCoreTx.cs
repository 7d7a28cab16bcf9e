using System.ComponentModel;
using DortaTor.IXNEBEX.Interfaces.Enumerations;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// LVDS Core interface controls that specifically apply to an link interface that is a Transmitter
    /// </summary>
    public interface ILvdsCoreTx 
    {
        /// <summary>
        /// Bit Width of the samples
        /// </summary>
        int DataWidth { get; set; }

        /// <summary>
        /// Indicates whether the Tx port is enabled or not
        /// </summary>
        bool Enable { get; set; }

        /// <summary>
        /// Enables the LVDS TX core to output a trigger out when the Play Length is completed
        /// </summary>
        /// <value><c>true</c> if [start of vector trigger output enable]; otherwise, <c>false</c>.</value>
        bool StartOfVectorTriggerOutputEnable { get; set; }
        
        /// <summary>
        /// Start address of the play vector
        /// </summary>
        ulong PlayStartAddress { get; set; }

        /// <summary>
        /// Length of the play vector
        /// </summary>
        ulong PlayLength { get; set; }

        /// <summary>
        /// Downloads the vector to memory.  PlayStartAddress
        /// is set to zero when a new vector is downloaded
        /// </summary>
        /// <param name="data">Data to be downloaded</param>
        /// <returns>true if successful, false otherwise</returns>
        bool DownloadDataVector<T>(T[,] data, BackgroundWorker bgw = null) where T : struct;

        /// <summary>
        /// Downloads an interleavd vector to memory.  PlayStartAddress
        /// is set to zero when a new vector is downloaded
        /// </summary>
        /// <param name="data">Data to be downloaded</param>
        /// <returns>true if successful, false otherwise</returns>
        bool DownloadInterleavedDataVector<T>(T[] data, BackgroundWorker bgw = null) where T : struct;

    }
}
