using System.ComponentModel;
using DortaTor.Vector.Common.VectorChunker;

namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Each DownloadVector form takes vectors for one link or two; the forms with an address write
    /// from that address, and the forms with a worker report progress starting at startPct, scaled
    /// by overallProcessPct.
    /// </summary>
    public abstract class JESD204CoreInterfaceTx : JESD204CoreInterface
    {
        public abstract JESD204CoreInterface.MemoryPriority MemoryPriority { get; set; }

        public abstract void DownloadVector(IVectorChunker[] dataVectorsLink1);
        public abstract void DownloadVector(IVectorChunker[] dataVectorsLink1, IVectorChunker[] dataVectorsLink2);
        public abstract void DownloadVector(IVectorChunker[] dataVectorsLink1, BackgroundWorker bgw, int startPct, double overallProcessPct);
        public abstract void DownloadVector(IVectorChunker[] dataVectorsLink1, IVectorChunker[] dataVectorsLink2, BackgroundWorker bgw, int startPct, double overallProcessPct);

        public abstract void DownloadVector(uint address, IVectorChunker[] dataVectorsLink1);
        public abstract void DownloadVector(uint address, IVectorChunker[] dataVectorsLink1, IVectorChunker[] dataVectorsLink2);
        public abstract void DownloadVector(uint address, IVectorChunker[] dataVectorsLink1, BackgroundWorker bgw, int startPct, double overallProcessPct);
        public abstract void DownloadVector(uint address, IVectorChunker[] dataVectorsLink1, IVectorChunker[] dataVectorsLink2, BackgroundWorker bgw, int startPct, double overallProcessPct);

        public abstract void DownloadVector(ushort[][] dataVectorsLink1);
        public abstract void DownloadVector(ushort[][] dataVectorsLink1, ushort[][] dataVectorsLink2);
        public abstract void DownloadVector(ushort[][] dataVectorsLink1, BackgroundWorker bgw, int startPct, double overallProcessPct);
        public abstract void DownloadVector(ushort[][] dataVectorsLink1, ushort[][] dataVectorsLink2, BackgroundWorker bgw, int startPct, double overallProcessPct);

        public abstract void DownloadVector(uint address, ushort[][] dataVectorsLink1);
        public abstract void DownloadVector(uint address, ushort[][] dataVectorsLink1, ushort[][] dataVectorsLink2);
        public abstract void DownloadVector(uint address, ushort[][] dataVectorsLink1, BackgroundWorker bgw, int startPct, double overallProcessPct);
        public abstract void DownloadVector(uint address, ushort[][] dataVectorsLink1, ushort[][] dataVectorsLink2, BackgroundWorker bgw, int startPct, double overallProcessPct);

        public abstract void DownloadVector(double[][] dataVectorsLink1);
        public abstract void DownloadVector(double[][] dataVectorsLink1, double[][] dataVectorsLink2);
        public abstract void DownloadVector(double[][] dataVectorsLink1, BackgroundWorker bgw, int startPct, double overallProcessPct);
        public abstract void DownloadVector(double[][] dataVectorsLink1, double[][] dataVectorsLink2, BackgroundWorker bgw, int startPct, double overallProcessPct);

        public abstract void DownloadVector(uint address, double[][] dataVectorsLink1);
        public abstract void DownloadVector(uint address, double[][] dataVectorsLink1, double[][] dataVectorsLink2);
        public abstract void DownloadVector(uint address, double[][] dataVectorsLink1, BackgroundWorker bgw, int startPct, double overallProcessPct);
        public abstract void DownloadVector(uint address, double[][] dataVectorsLink1, double[][] dataVectorsLink2, BackgroundWorker bgw, int startPct, double overallProcessPct);

        /// <summary>
        /// Gets or sets the Sample Resolution in Bytes of the download vector.
        /// </summary>
        public abstract int VectorSampleResolution { get; set; }

        /// <summary>
        /// Sets or gets the number of multiframes per Vector sample transfer. (DDR rows) 
        /// </summary>
        public abstract int MFRAMES { get; set; }

        /// <summary>
        /// Causes the stream to run DMA on download
        /// </summary>
        public abstract bool SetupDmaOnDownloadVector { get; set; }

        /// <summary>
        /// Sets up the Tx transmitter to play the downloaded vector
        /// </summary>
        /// <param name="address">The address to start playing from</param>
        /// <param name="numBytes">The number of bytes per frame to play</param>
        public abstract void SetupVectorToPlay(uint address, uint numBytes);

        /// <summary>
        /// Verifies the vector to be valid from hardware perspective.
        /// </summary>
        /// <typeparam name="T">The type of the vector to check for validity.</typeparam>
        /// <param name="vector">The vector to test.</param>
        /// <param name="msg">An output message that will describe any issue that occurs.</param>
        /// <returns>True if the vector is valid, else false.</returns>
        public abstract bool VectorIsValid<T>(T[][] vector, out string msg);

        /// <summary>
        /// Same check as the form above, but against the given m, l, s, f and np rather than the
        /// interface's current settings.
        /// </summary>
        public abstract bool VectorIsValid<T>(int m, int l, int s, int f, int np, T[][] vector, out string msg);

        /// <summary>
        /// Gets the validation constants to make clocking corrections when calling member downloadVector
        /// methods in this class.
        /// <param name="sampleMultiple">The sample set multiple (in bytes) (how big the vector can be resized).</param>
        /// <param name="minSamples">The minimum number of samples in the vector for correct operation.</param>
        /// </summary>
        public abstract void GetVectorSamplesPerDac(out int sampleMultiple, out int minSamples);

        /// <summary>
        /// Same as the form above, but the constants are worked out for the given m, l, s, f and np
        /// rather than the current settings.
        /// </summary>
        public abstract void GetVectorSamplesPerDac(int m, int l, int s, int f, int np, out int sampleMultiple, out int minSamples);

        /// <summary>
        /// Configures the output Trigger output mode.
        /// </summary>
        public abstract JESD204CoreInterface.TriggerOutMode TriggerOutMode { get; set; }

        /// <summary>
        /// Configures the input Trigger mode.
        /// </summary>
        public abstract JESD204CoreInterface.TriggerInMode TriggerInMode { get; set; }

        /// <summary>
        /// Configures the input Trigger polarity.
        /// </summary>
        public abstract JESD204CoreInterface.TriggerInPolarity TriggerInPolarity { get; set; }

        /// <summary>
        /// Gets the current trigger input status
        /// </summary>
        public abstract JESD204CoreInterface.TriggerInStatus TriggerInStatus { get; }

        /// <summary>
        /// Gets whether or not the DAC is currently triggered to play waveforms.
        /// </summary>
        public abstract bool TriggerInIsTriggered { get; }
    }
}
