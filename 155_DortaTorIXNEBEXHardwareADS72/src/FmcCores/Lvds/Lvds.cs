/*
 * Drives an LVDS transmit core: the constructor builds the register and DDR memory windows, then
 * hands the first LVDS register window to a clock controller and a transmit controller. Clock
 * detection and frequency come from the clock controller. Data width, play address, play length,
 * enable and vector downloads all go to the transmit controller. Downloads run on a
 * BackgroundWorker and report progress, failure or completion through the three public events.
 */
using System;
using System.ComponentModel;
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Lvds;
using DortaTor.IXNEBEX.Hardware.ADS72.Devices.Device_ADS7;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.Enumerations;
using DortaTor.Vector.Common;

namespace DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.Lvds
{
    public class Lvds : ILvds
    {
        private const int FMCPORTINDEX = 0;

        private Ads7SeriesDeviceAds7V2 deviceController;

        private ILvdsCoreClocks clockController;

        private ILvdsCoreTx txController;

        /// <summary>
        /// Each register window is created at its own base offset; Memory1Io and Memory2Io are
        /// built over the first and second DDR register windows with indices 0 and 1.
        /// </summary>
        public Lvds(Ads7SeriesDeviceAds7V2 controller)
        {
            deviceController = controller;
            var ioInterface = new Ads7SeriesLvdsIo
            {
                BaseRegs = deviceController.Ads7SeriesIoFactory.CreateRegIo(0x000),
                Ddr1Regs = deviceController.Ads7SeriesIoFactory.CreateRegIo(0x100),
                Ddr2Regs = deviceController.Ads7SeriesIoFactory.CreateRegIo(0x200),
                Lvds1Regs = deviceController.Ads7SeriesIoFactory.CreateRegIo(0x300),
                Lvds2Regs = deviceController.Ads7SeriesIoFactory.CreateRegIo(0x400),
            };
            ioInterface.Memory1Io = deviceController.Ads7SeriesIoFactory.CreateMemIo(ioInterface.Ddr1Regs, 0);
            ioInterface.Memory2Io = deviceController.Ads7SeriesIoFactory.CreateMemIo(ioInterface.Ddr2Regs, 1);

            var regIo = ioInterface.Lvds1Regs;
            var dataIo = ioInterface.Memory1Io;
            var dataIo2 = ioInterface.Memory2Io;
            // Both controllers share the first LVDS register window; the transmit controller also
            // gets both memory windows.
            clockController = new LvdsClockController(regIo);
            txController = new LvdsTxController(regIo, dataIo, dataIo2);
            // Goes through the DataWidth setter, so the default passes the same 9 to 16 range
            // check as any caller value.
            DataWidth = 16;
        }

        public event DownloadDataVectorCompletedEventHandler DownloadDataVectorAsyncCompleted;
        public event DownloadDataVectorErrorEventHandler DownloadDataVectorError;
        public event DownloadDataVectorStatusUpdateEventHandler DownloadDataVectorStatusUpdate;

        public bool DataClockDetected => clockController.DataClockFrequency > 0;
        public double DataClockFrequency => clockController.DataClockFrequency;

        public int DataWidth
        {
            get { return txController.DataWidth; }
            set
            {
                // Accepted widths are 9 through 16: for example 8 throws, and 16 is passed on to
                // the transmit controller.
                if (value <= 8 || value > 16)
                {
                    throw new ArgumentOutOfRangeException(
                        "Only values between 9 and 16 included are supported");
                }

                txController.DataWidth = value;
            }
        }

        public FrameSyncMode FrameSyncMode { get; set; }

        /// <summary>
        /// The getter always reports Dual; setting Dual is accepted and stores nothing, and any
        /// other value throws.
        /// </summary>
        public LVDSPortWidth LVDSPortWidth
        {
            get { return LVDSPortWidth.Dual; }
            set
            {
                if (value != LVDSPortWidth.Dual)
                {
                    throw new ArgumentOutOfRangeException("Only DualPort is valid for this controller.");
                }
            }
        }

        public ulong PlayStartAddress
        {
            get { return txController.PlayStartAddress; }
            // The transmit controller takes a 32-bit address, so the ulong value is cast to uint.
            set { txController.PlayStartAddress = (uint)value; }
        }

        /// <summary>
        /// Starts playing back from the loaded data vector.
        /// </summary>
        public void StartPlayback()
        {
            txController.Enable = true;
        }

        /// <summary>
        /// Stops playing back data from the loaded data vector.
        /// </summary>
        public void StopPlayback()
        {
            txController.Enable = false;
        }

        /// <summary>
        /// Returns as soon as the worker starts; the download itself runs on a thread-pool thread,
        /// and its outcome arrives only through the events.
        /// </summary>
        public void DownloadDataVectorAsync<T>(T[,] data) where T : struct
        {
            var bgw = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = false
            };

            bgw.DoWork += delegate(object sender, DoWorkEventArgs e)
            {
                txController.DownloadDataVector(data, bgw);
            };

            // BackgroundWorker raises ProgressChanged and RunWorkerCompleted on the
            // synchronization context captured when RunWorkerAsync was called, if one exists.
            bgw.ProgressChanged += delegate(object sender, ProgressChangedEventArgs e)
            {
                DownloadDataVectorStatusUpdate?.Invoke(e.ProgressPercentage);
            };

            // A download that throws raises the error event in place of the completed event.
            bgw.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                if (e.Error != null)
                {
                    DownloadDataVectorError?.Invoke(e.Error);
                    return;
                }
                DownloadDataVectorAsyncCompleted?.Invoke();
            };

            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Same flow as the two-dimensional overload, but passes a flat array to the transmit
        /// controller's interleaved download.
        /// </summary>
        public void DownloadInterleavedVectorAsync<T>(T[] data) where T : struct
        {
            var bgw = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = false
            };

            bgw.DoWork += delegate(object sender, DoWorkEventArgs e)
            {
                txController.DownloadInterleavedDataVector(data, bgw);
            };

            bgw.ProgressChanged += delegate(object sender, ProgressChangedEventArgs e)
            {
                DownloadDataVectorStatusUpdate?.Invoke(e.ProgressPercentage);
            };

            bgw.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                if (e.Error != null)
                {
                    DownloadDataVectorError?.Invoke(e.Error);
                    return;
                }
                DownloadDataVectorAsyncCompleted?.Invoke();
            };

            bgw.RunWorkerAsync();
        }

        public void DownloadDataVectorAsync(IDataVector vectorI, IDataVector vectorQ)
        {
            var i = vectorI.Data;
            var q = vectorQ.Data;
            var l = Math.Max(i.Length, q.Length);
            var data = new double[2, l];
            for (var x = 0; x < l; x++)
            {
                if (i.Length > x)
                {
                    data[0, x] = i[x];
                }
                else
                {
                    data[0, x] = 0.0;
                }

                if (q.Length > x)
                {
                    data[1, x] = q[x];
                }
                else
                {
                    data[1, x] = 0;
                }
            }

            DownloadDataVectorAsync(data);
        }

        /// <summary>
        /// The length is passed straight to the transmit controller with no range check here.
        /// </summary>
        public void SetPlayLength(ulong length)
        {
            txController.PlayLength = length;
        }
    }
}
