using System;
using System.ComponentModel;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;


namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Base class for physical tx lane operation with a LVDS interface
    /// </summary>
    public abstract class LvdsCoreTx
    {
        #region Constructor
        /// <summary>
        /// Intentionally allow for derived classes only.
        /// </summary>
        protected LvdsCoreTx()
        {
        }
        #endregion

        /// <summary>
        /// Gets or sets the DataWidth of the DAC (16 or 14).
        /// </summary>
        public abstract int DataWidth { get; set; }

        /// <summary>
        /// Gets or sets the LSB or MSB Aligned setting.
        /// </summary>
        public abstract DataAlignmentE DataAlignment { get; set; }

        /// <summary>
        /// Gets or sets the LVDS engine enable feature.
        /// </summary>
        public abstract bool Enable { get; set; }

        /// <summary>
        /// Gets or sets the LVDS engine Start of Vector Trigger Output enable feature.
        /// </summary>
        public abstract bool StartOfVectorTriggerOutputEnable { get; set; }

        /// <summary>
        /// Gets or sets the DDR LVDS Data Vector Play Length.
        /// </summary>
        public abstract UInt64 PlayLength { get; set; }

        /// <summary>
        /// Gets or sets the DDR LVDS Data Vector Play Start Address.
        /// </summary>
        public abstract UInt64 PlayStartAddress { get; set; }

        #region DownloadDataVector overloads

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadDataVector(double[] data);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR.</param>
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadDataVector(double[] data, bool showProgress);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// <param name="data">The vector to load into DDR.</param> 
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <param name="bgw">The background worker that is calling.</param>
        /// <returns>Returns true if successful.</returns>
        /// </summary>
        public abstract bool DownloadDataVector(double[] data, bool showProgress, BackgroundWorker bgw);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadDataVector(int[] data);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR.</param>
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadDataVector(int[] data, bool showProgress);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// <param name="data">The vector to load into DDR.</param> 
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <param name="bgw">The background worker that is calling.</param>
        /// <returns>Returns true if successful.</returns>
        /// </summary>
        public abstract bool DownloadDataVector(int[] data, bool showProgress, BackgroundWorker bgw);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadDataVector(double[,] data);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR.</param>
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadDataVector(double[,] data, bool showProgress);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// <param name="data">The vector to load into DDR.</param> 
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <param name="bgw">The background worker that is calling.</param>
        /// <returns>Returns true if successful.</returns>
        /// </summary>
        public abstract bool DownloadDataVector(double[,] data, bool showProgress, BackgroundWorker bgw);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadDataVector(int[,] data);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR.</param>
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadDataVector(int[,] data, bool showProgress);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// <param name="data">The vector to load into DDR.</param> 
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <param name="bgw">The background worker that is calling.</param>
        /// <returns>Returns true if successful.</returns>
        /// </summary>
        public abstract bool DownloadDataVector(int[,] data, bool showProgress, BackgroundWorker bgw);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR. Note that the data will
        /// be interleaved based on hardware specifications.</param>
        /// <param name="channels">The number of independent channels in the input
        /// signal. If this value is greater than 1, the samples in the vector
        /// will be interleaved appropriately for the hardware. This parameter
        /// is useful for vectors that combine real and imaginary, or I and Q,
        /// components, since the hardware can only process a single channel
        /// at a time.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadInterleavedDataVector(double[] data, int channels);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR. Note that the data will
        /// be interleaved based on hardware specifications.</param>
        /// <param name="channels">The number of independent channels in the input
        /// signal. If this value is greater than 1, the samples in the vector
        /// will be interleaved appropriately for the hardware. This parameter
        /// is useful for vectors that combine real and imaginary, or I and Q,
        /// components, since the hardware can only process a single channel
        /// at a time.</param>
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadInterleavedDataVector(double[] data, int channels, bool showProgress);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR. Note that the data will
        /// be interleaved based on hardware specifications.</param>
        /// <param name="channels">The number of independent channels in the input
        /// signal. If this value is greater than 1, the samples in the vector
        /// will be interleaved appropriately for the hardware. This parameter
        /// is useful for vectors that combine real and imaginary, or I and Q,
        /// components, since the hardware can only process a single channel
        /// at a time.</param> 
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <param name="bgw">The background worker that is calling.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadInterleavedDataVector(double[] data, int channels, bool showProgress, BackgroundWorker bgw);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR. Note that the data will
        /// be interleaved based on hardware specifications.</param>
        /// <param name="channels">The number of independent channels in the input
        /// signal. If this value is greater than 1, the samples in the vector
        /// will be interleaved appropriately for the hardware. This parameter
        /// is useful for vectors that combine real and imaginary, or I and Q,
        /// components, since the hardware can only process a single channel
        /// at a time.</param> 
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadInterleavedDataVector(int[] data, int channels);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR. Note that the data will
        /// be interleaved based on hardware specifications.</param>
        /// <param name="channels">The number of independent channels in the input
        /// signal. If this value is greater than 1, the samples in the vector
        /// will be interleaved appropriately for the hardware. This parameter
        /// is useful for vectors that combine real and imaginary, or I and Q,
        /// components, since the hardware can only process a single channel
        /// at a time.</param> 
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadInterleavedDataVector(int[] data, int channels, bool showProgress);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR. Note that the data will
        /// be interleaved based on hardware specifications.</param>
        /// <param name="channels">The number of independent channels in the input
        /// signal. If this value is greater than 1, the samples in the vector
        /// will be interleaved appropriately for the hardware. This parameter
        /// is useful for vectors that combine real and imaginary, or I and Q,
        /// components, since the hardware can only process a single channel
        /// at a time.</param> 
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <param name="bgw">The background worker that is calling.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadInterleavedDataVector(int[] data, int channels, bool showProgress, BackgroundWorker bgw);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR. Note that the data will
        /// be interleaved based on hardware specifications.</param>
        /// <param name="channels">The number of independent channels in the input
        /// signal. If this value is greater than 1, the samples in the vector
        /// will be interleaved appropriately for the hardware. This parameter
        /// is useful for vectors that combine real and imaginary, or I and Q,
        /// components, since the hardware can only process a single channel
        /// at a time.</param> 
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadInterleavedDataVector(double[,] data, int channels);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR. Note that the data will
        /// be interleaved based on hardware specifications.</param>
        /// <param name="channels">The number of independent channels in the input
        /// signal. If this value is greater than 1, the samples in the vector
        /// will be interleaved appropriately for the hardware. This parameter
        /// is useful for vectors that combine real and imaginary, or I and Q,
        /// components, since the hardware can only process a single channel
        /// at a time.</param> 
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadInterleavedDataVector(double[,] data, int channels, bool showProgress);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR. Note that the data will
        /// be interleaved based on hardware specifications.</param>
        /// <param name="channels">The number of independent channels in the input
        /// signal. If this value is greater than 1, the samples in the vector
        /// will be interleaved appropriately for the hardware. This parameter
        /// is useful for vectors that combine real and imaginary, or I and Q,
        /// components, since the hardware can only process a single channel
        /// at a time.</param> 
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <param name="bgw">The background worker that is calling.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadInterleavedDataVector(double[,] data, int channels, bool showProgress, BackgroundWorker bgw);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR. Note that the data will
        /// be interleaved based on hardware specifications.</param>
        /// <param name="channels">The number of independent channels in the input
        /// signal. If this value is greater than 1, the samples in the vector
        /// will be interleaved appropriately for the hardware. This parameter
        /// is useful for vectors that combine real and imaginary, or I and Q,
        /// components, since the hardware can only process a single channel
        /// at a time.</param> 
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadInterleavedDataVector(int[,] data, int channels);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR. Note that the data will
        /// be interleaved based on hardware specifications.</param>
        /// <param name="channels">The number of independent channels in the input
        /// signal. If this value is greater than 1, the samples in the vector
        /// will be interleaved appropriately for the hardware. This parameter
        /// is useful for vectors that combine real and imaginary, or I and Q,
        /// components, since the hardware can only process a single channel
        /// at a time.</param> 
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadInterleavedDataVector(int[,] data, int channels, bool showProgress);

        /// <summary>
        /// Downloads a data vector the DDR starting at address 0x0.
        /// </summary>
        /// <param name="data">The vector to load into DDR. Note that the data will
        /// be interleaved based on hardware specifications.</param>
        /// <param name="channels">The number of independent channels in the input
        /// signal. If this value is greater than 1, the samples in the vector
        /// will be interleaved appropriately for the hardware. This parameter
        /// is useful for vectors that combine real and imaginary, or I and Q,
        /// components, since the hardware can only process a single channel
        /// at a time.</param> 
        /// <param name="showProgress">Indicates whether or not to raise a progress bar during the load.</param>
        /// <param name="bgw">The background worker that is calling.</param>
        /// <returns>Returns true if successful.</returns>
        public abstract bool DownloadInterleavedDataVector(int[,] data, int channels, bool showProgress, BackgroundWorker bgw);
        #endregion

    }
}
