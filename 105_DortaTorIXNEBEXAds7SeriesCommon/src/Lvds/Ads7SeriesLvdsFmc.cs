/*
 * Builds the LVDS controllers for one FMC slot from a shared Ads7SeriesLvdsIo and forwards sample
 * vectors to the transmit side. The constructor stores the slot number and I/O, then
 * CreateEntities creates ClockController and TxController before any download can run. Each
 * download overload makes a new Ads7SeriesLvdsVectorDownloader over TxController with the caller's
 * dataWidth and returns its result.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon.Lvds;
using DortaTor.IXNEBEX.Ads7SeriesCommon.PllConfiguration;
using DortaTor.IXNEBEX.Interfaces;
using System.ComponentModel;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Lvds
{
    public class Ads7SeriesLvdsFmc
    {
        private Ads7SeriesLvdsIo ads7SeriesIo;

        private IAds7FpgaRegIo lvdsRegs;
        private IAds7FpgaMemIo memIoDdr1;
        private IAds7FpgaMemIo memIoDdr2;

        public ILvdsClockController ClockController { get; private set; }
        public ILvdsTxController TxController { get; private set; }
        public int FmcNum { get; private set; }


        public Ads7SeriesLvdsFmc(int fmcNum, Ads7SeriesLvdsIo ads7SeriesIo)
        {
            this.FmcNum = fmcNum;
            this.ads7SeriesIo = ads7SeriesIo;

            this.CreateEntities();
        }


        // Overloads to permit proper calling of Ads7SeriesLvdsVectorDownloader without complicating proper syntax desired.
        public bool DownloadDataVector(double[] data, bool showProgress, int dataWidth, BackgroundWorker bgw = null)
        {
            // The downloader clears EnableTx, sets PlayLength, then writes 16-bit little-endian
            // samples from address 0 in 16384-byte chunks, zero-padding the last one. A dataWidth
            // of 8 or less, or 17 through 32, throws NotSupportedException. Doubles are rounded
            // and only their low 16 bits are sent, so they must already be DAC codes.
            Ads7SeriesLvdsVectorDownloader vdl = new Ads7SeriesLvdsVectorDownloader(this.TxController, dataWidth);
            // Passing false rather than showProgress avoids the NotSupportedException the
            // downloader throws whenever that flag is true. Progress reaches the caller only
            // through bgw, when it is non-null.
            return vdl.DownloadDataVector(data, false, bgw);
        }
        public bool DownloadDataVector(int[] data, bool showProgress, int dataWidth, BackgroundWorker bgw = null)
        {
            Ads7SeriesLvdsVectorDownloader vdl = new Ads7SeriesLvdsVectorDownloader(this.TxController, dataWidth);
            return vdl.DownloadDataVector(data, false, bgw);
        }
        /// <summary>
        /// Sample count is twice the array's longer side. With more rows than columns and at least
        /// two columns, channels come from columns 0 and 1, otherwise from rows 0 and 1. For
        /// example, int[2,1000] gives PlayLength 2000.
        /// </summary>
        public bool DownloadDataVector(double[,] data, bool showProgress, int dataWidth, BackgroundWorker bgw = null)
        {
            Ads7SeriesLvdsVectorDownloader vdl = new Ads7SeriesLvdsVectorDownloader(this.TxController, dataWidth);
            return vdl.DownloadDataVector(data, false, bgw);
        }
        public bool DownloadDataVector(int[,] data, bool showProgress, int dataWidth, BackgroundWorker bgw = null)
        {
            Ads7SeriesLvdsVectorDownloader vdl = new Ads7SeriesLvdsVectorDownloader(this.TxController, dataWidth);
            return vdl.DownloadDataVector(data, false, bgw);
        }
        /// <summary>
        /// channels only shapes the interleaving buffer; only rows 0 and 1 of it are packed, so
        /// {a,b,c,d} with two channels sends a,b then c,d.
        /// </summary>
        public bool DownloadInterleavedDataVector(double[] data, int channels, bool showProgress, int dataWidth, BackgroundWorker bgw = null)
        {
            Ads7SeriesLvdsVectorDownloader vdl = new Ads7SeriesLvdsVectorDownloader(this.TxController, dataWidth);
            return vdl.DownloadInterleavedDataVector(data, channels, false, bgw);
        }
        public bool DownloadInterleavedDataVector(int[] data, int channels, bool showProgress, int dataWidth, BackgroundWorker bgw = null)
        {
            Ads7SeriesLvdsVectorDownloader vdl = new Ads7SeriesLvdsVectorDownloader(this.TxController, dataWidth);
            return vdl.DownloadInterleavedDataVector(data, channels, false, bgw);
        }
        public bool DownloadInterleavedDataVector(double[,] data, int channels, bool showProgress, int dataWidth, BackgroundWorker bgw = null)
        {
            Ads7SeriesLvdsVectorDownloader vdl = new Ads7SeriesLvdsVectorDownloader(this.TxController, dataWidth);
            return vdl.DownloadInterleavedDataVector(data, channels, false, bgw);
        }
        public bool DownloadInterleavedDataVector(int[,] data, int channels, bool showProgress, int dataWidth, BackgroundWorker bgw = null)
        {
            Ads7SeriesLvdsVectorDownloader vdl = new Ads7SeriesLvdsVectorDownloader(this.TxController, dataWidth);
            return vdl.DownloadInterleavedDataVector(data, channels, false, bgw);
        }




        private void CreateEntities()
        {
            //==================================================================================
            // Figure out the proper LVDS register object name based on whether this is
            // LVDS1 or LVDS2 ("fmcNum" in the constructor).
            //==================================================================================
            lvdsRegs = FmcNum == 0 ? ads7SeriesIo.Lvds1Regs : ads7SeriesIo.Lvds2Regs;

            memIoDdr1 = ads7SeriesIo.Memory1Io;
            memIoDdr2 = ads7SeriesIo.Memory2Io;

            ClockController = new LvdsClockController(lvdsRegs);
            TxController = new LvdsTxController(lvdsRegs, memIoDdr1, memIoDdr2);
        }
    }
}
