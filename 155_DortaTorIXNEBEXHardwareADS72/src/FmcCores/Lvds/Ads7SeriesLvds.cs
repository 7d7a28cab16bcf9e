using DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Lvds
{
    /// <summary>
    /// LVDS core clocks
    /// </summary>
    public class Ads7SeriesLvdsCoreClocks : ILvdsCoreClocks
    {
        /// <summary>
        /// Clock Controller
        /// </summary>
        private Ads7SeriesCommon.Lvds.ILvdsClockController clockController;

        /// <summary>
        /// Constructor of LVDS core clocks
        /// </summary>
        public Ads7SeriesLvdsCoreClocks(Ads7SeriesCommon.Lvds.Ads7SeriesLvdsFmc lvdsFmc)
        {
            this.clockController = lvdsFmc.ClockController;
        }

        /// <inheritdoc />
        public double DataClockFrequency => this.clockController.FmcClockFreq;

        /// <inheritdoc />
        public bool DataClockDetected => this.clockController.FmcClockFreq > 1000;
    }

    /// <summary>
    /// LVDS core Tx
    /// </summary>
    public class Ads7SeriesLvdsCoreTx : ILvdsCoreTx
    {
        /// <summary>
        /// LVDS Fmc
        /// </summary>
        Ads7SeriesCommon.Lvds.Ads7SeriesLvdsFmc lvdsFmc;

        /// <summary>
        /// Constructor of LVDS core channel
        /// </summary>
        public Ads7SeriesLvdsCoreTx(Ads7SeriesCommon.Lvds.Ads7SeriesLvdsFmc lvdsFmc)
        {
            this.lvdsFmc = lvdsFmc;
            // By default, 16 bits per sample are used until a caller changes it.
            this.DataWidth = 16;
        }

        /// <summary>
        /// Data width specifies number of bits that are sent per sample.
        /// This update throughput rate and playback timing, and affect how user data is split into 256 bit LVDS frames.
        /// </summary>
        public int DataWidth { get; set; }

        /// <summary>
        /// Gets or sets the enable tx flag.  Used as an alternative to DacPlayTrigger
        /// </summary>
        public bool Enable
        {
            get
            {
                return this.lvdsFmc.TxController.EnableTx;
            }
            set
            {
                this.lvdsFmc.TxController.EnableTx = value;
            }
        }

        /// <summary>
        /// Enable SDR for start of vector triggering.
        /// This registers generates a single-cycle pulse at the start of each vector at the correct point to satisfy TMSTMP timing.
        /// </summary>
        public bool StartOfVectorTriggerOutputEnable
        {
            get
            {
                return this.lvdsFmc.TxController.StartOfVectorTriggerOutputEnable;
            }
            set
            {
                this.lvdsFmc.TxController.StartOfVectorTriggerOutputEnable = value;
            }
        }

        /// <summary>
        /// Playback length register for playback only, in beats.
        /// {playback_length_x, playback_length_dif}
        /// </summary>
        public ulong PlayLength
        {
            get
            {
                return this.lvdsFmc.TxController.PlayLength;
            }
            set
            {
                this.lvdsFmc.TxController.PlayLength = value;
            }
        }

        /// <summary>
        /// First memory location to read for playback.
        /// </summary>
        public ulong PlayStartAddress
        {
            get
            {
                return this.lvdsFmc.TxController.PlayStartAddress;
            }
            set
            {
                this.lvdsFmc.TxController.PlayStartAddress = value;
            }
        }

        /// <summary>
        /// Download a vector
        /// </summary>
        public bool DownloadDataVector(double[] data, bool showProgress = false, System.ComponentModel.BackgroundWorker bgw = null)
        {
            // The overloads below only forward to the FMC and add DataWidth; they return its
            // success flag.
            return this.lvdsFmc.DownloadDataVector(data, showProgress, this.DataWidth, bgw);
        }

        /// <summary>
        /// Download a vector
        /// </summary>
        public bool DownloadDataVector(int[] data, bool showProgress = false, System.ComponentModel.BackgroundWorker bgw = null)
        {
            return this.lvdsFmc.DownloadDataVector(data, showProgress, this.DataWidth, bgw);
        }

        /// <summary>
        /// Download a vector
        /// </summary>
        public bool DownloadDataVector(double[,] data, bool showProgress = false, System.ComponentModel.BackgroundWorker bgw = null)
        {
            return this.lvdsFmc.DownloadDataVector(data, showProgress, this.DataWidth, bgw);
        }

        /// <summary>
        /// Download a vector
        /// </summary>
        public bool DownloadDataVector(int[,] data, bool showProgress = false, System.ComponentModel.BackgroundWorker bgw = null)
        {
            return this.lvdsFmc.DownloadDataVector(data, showProgress, this.DataWidth, bgw);
        }

        /// <summary>
        /// Download an interleaved vector
        /// </summary>
        public bool DownloadInterleavedDataVector(double[] data, int channels, bool showProgress = false, System.ComponentModel.BackgroundWorker bgw = null)
        {
            return this.lvdsFmc.DownloadInterleavedDataVector(data, channels, showProgress, this.DataWidth, bgw);
        }

        /// <summary>
        /// Download an interleaved vector
        /// </summary>
        public bool DownloadInterleavedDataVector(int[] data, int channels, bool showProgress = false, System.ComponentModel.BackgroundWorker bgw = null)
        {
            return this.lvdsFmc.DownloadInterleavedDataVector(data, channels, showProgress, this.DataWidth, bgw);
        }

        /// <summary>
        /// Download an interleaved vector
        /// </summary>
        public bool DownloadInterleavedDataVector(double[,] data, int channels, bool showProgress = false, System.ComponentModel.BackgroundWorker bgw = null)
        {
            return this.lvdsFmc.DownloadInterleavedDataVector(data, channels, showProgress, this.DataWidth, bgw);
        }

        /// <summary>
        /// Download an interleaved vector
        /// </summary>
        public bool DownloadInterleavedDataVector(int[,] data, int channels, bool showProgress = false, System.ComponentModel.BackgroundWorker bgw = null)
        {
            return this.lvdsFmc.DownloadInterleavedDataVector(data, channels, showProgress, this.DataWidth, bgw);
        }
    }

}
