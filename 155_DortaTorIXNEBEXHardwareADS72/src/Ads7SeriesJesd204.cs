/*
 * Adapts a transmit JESD204 core and an FMC's transmit subsystem controller to the generic JESD204
 * interface. Most settings, status and clock-sync calls go straight to the core's Tx side. Framer
 * and lane wrappers are rebuilt from the subsystem controller on every read. Downloads from one or
 * two link arrays are merged into one array and passed, with parameters read back from framer 0,
 * to a downloader created for that call. The constructor sets the core's framer count to one
 * before anything else runs.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon;
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using DortaTor.IXNEBEX.Interfaces;
using System;
using System.Collections.Generic;
namespace DortaTor.IXNEBEX.Hardware.ADS72
{
    public class Ads7SeriesJesd204 : JESD204Interface, IDownloadDataToAllFramers
    {

        /// <summary>
        /// Supplies the transmit subsystem controller that framers, lanes, PRBS mode and the
        /// downloader all work against.
        /// </summary>
        Ads7SeriesJesd204Fmc jesd204Fmc;
        /// <summary>
        /// Its Tx side holds framer count, lane count, enable, status and clock sync; only
        /// EnableSyncSourcing goes to its Rx side.
        /// </summary>
        JESD204Core jesd204Core;
        List<JESD204Lane> lanes = new List<JESD204Lane>();


        /// <summary>
        /// Writing FramerCount goes through the setter to the core, so the core's Tx framer count
        /// is already 1 when construction ends.
        /// </summary>
        public Ads7SeriesJesd204(Ads7SeriesJesd204Fmc jesd204Fmc, JESD204Core jesd204Core)
        {
            this.jesd204Fmc = jesd204Fmc;
            this.jesd204Core = jesd204Core;

            FramerCount = 1; // ads7 only has 1 Framer
        }
        public int FramerCount
        {
            get
            {
                return jesd204Core.Tx.FramerCount;
            }

            set
            {
                jesd204Core.Tx.FramerCount = value;
            }
        }

        /// <summary>
        /// Returns a new array on each read, sized by the core's framer count; the core's framer
        /// list is enumerated only to count positions. The wrapper at position i binds to Links[i]
        /// and gets this object as its download target, so a download on any framer ends in
        /// DownloadDataToAllFramers here.
        /// </summary>
        public JESD204Framer[] Framers
        {
            get
            {
                JESD204Framer[] framers = new JESD204Framer[jesd204Core.Tx.FramerCount];
                int index = 0;
                foreach (JESD204CoreFramer framer in jesd204Core.Tx.Framers)
                {
                    framers[index] = new Ads7SeriesJesd204Framer(this, jesd204Fmc.TxSubSystemController, index);
                    index++;
                }
                return framers;
            }
        }
        public int LaneCount
        {
            get
            {
                return jesd204Core.Tx.LaneCount;
            }

            // Always throws; the lane count can only be read from the core.
            set
            {
                throw new NotImplementedException("Lane count is read-only");
            }
        }
        /// <summary>
        /// Only active lanes are wrapped, numbered in link order across all links: two links with
        /// two active lanes each give indexes 0 and 1 to the first link and 2 and 3 to the second.
        /// The array length comes from the core's lane count, so slots past the last active lane
        /// stay null.
        /// </summary>
        public JESD204Lane[] Lanes
        {
            get
            {
                ITxSubSystemController txSubSystemController = jesd204Fmc.TxSubSystemController;
                List<IJesd204LinkController> links = txSubSystemController.Links;
                JESD204Lane[] Lanes = new JESD204Lane[jesd204Core.Tx.LaneCount];
                int index = 0;
                int count = 0;
                foreach (IJesd204LinkController link in links)
                {
                    foreach (IJesd204LaneController lane in link.GetActiveLanes())
                    {
                        Lanes[count] = new Ads7SeriesJesd204Lane(lane, index);
                        index++;
                        count++;
                    }
                }
                return Lanes;
            }
        }

        public void SetSignalLAPort(string signal, int location)
        {
            jesd204Core.Tx.SetSignalLAPort(signal, location);
        }
        public int GetSignalLAPort(string signal)
        {
            return jesd204Core.Tx.GetSignalLAPort(signal);
        }

        public bool SyncClocks(bool forceReset)
        {
            return jesd204Core.Tx.SyncClocks(forceReset);
        }

        /// <summary>
        /// Same sync without a forced reset.
        /// </summary>
        public bool SyncClocks()
        {
            return SyncClocks(false);
        }

        public string GetStatus()
        {
            return jesd204Core.Tx.GetStatus();
        }


        public bool EnableTx
        {
            get
            {
                return jesd204Core.Tx.Enable;
            }

            set
            {
                jesd204Core.Tx.Enable = value;
            }
        }

        public void SoftReset()
        {

        }






        /// <summary>
        /// Data for a single link is written at address 0.
        /// </summary>
        public void DownloadData(ushort[][] dataVectorsLink1)
        {

            this.DownloadDataToAllFramers(0, dataVectorsLink1);


        }

        /// <summary>
        /// Link 1 vectors come first, then link 2, and the inner arrays are placed by reference,
        /// not copied. For example, two vectors per link give four entries: 0 and 1 from link 1, 2
        /// and 3 from link 2. On a jagged array GetLength(0) equals Length.
        /// </summary>
        public void DownloadData(ushort[][] dataVectorsLink1, ushort[][] dataVectorsLink2)
        {


            int count = dataVectorsLink1.GetLength(0) + dataVectorsLink2.GetLength(0);
            ushort[][] dataDownload = new ushort[count][];
            int index = 0;
            foreach (ushort[] data in dataVectorsLink1)
            {
                dataDownload[index] = data;
                index++;
            }
            foreach (ushort[] data in dataVectorsLink2)
            {
                dataDownload[index] = data;
                index++;
            }
            DownloadDataToAllFramers(0, dataDownload);

        }

        /// <summary>
        /// Framer getters return the stored value minus one, so adding one restores what the
        /// parameter controller holds: stored L 4 reads as framer.L 3 and becomes 4 again here.
        /// </summary>
        public void DownloadDataToAllFramers(uint address, ushort[][] dataVectors)
        {
            JESD204Framer framer = this.Framers[0];
            Jesd204Params jesd204Params = new Jesd204Params()
            {
                M = (byte)(framer.M + 1),
                L = (byte)(framer.L + 1),
                S = (byte)(framer.S + 1),
                F = (byte)(framer.F + 1),
                K = (byte)(framer.K + 1),
                N = (byte)(framer.N + 1),
                Np = (byte)(framer.Np + 1),
                HD = framer.HD,
                SubClass = (byte)framer.Subclass,
                Scrambling = framer.Scrambling,
            };

            Ads7SeriesJesd204VectorDownloader downloader = new Ads7SeriesJesd204VectorDownloader(this.jesd204Fmc.TxSubSystemController);

            downloader.DownloadDataToAllFramers(address, dataVectors, 16, jesd204Params);



        }

        public bool EnableSysRefSourcing
        {
            get
            {
                return jesd204Core.Tx.EnableSysRefSourcing;
            }

            set
            {
                jesd204Core.Tx.EnableSysRefSourcing = value;
            }
        }

        /// <summary>
        /// Unlike the other enable flags in this class, this one reads and writes the core's Rx
        /// side.
        /// </summary>
        public bool EnableSyncSourcing
        {
            get
            {
                return jesd204Core.Rx.EnableSyncSourcing;
            }

            set
            {
                jesd204Core.Rx.EnableSyncSourcing = value;
            }
        }

        /// <summary>
        /// Stored on the FMC's subsystem controller rather than on the core.
        /// </summary>
        public PRBSMode PRBSMode
        {
            get
            {
                return jesd204Fmc.TxSubSystemController.PRBSMode;
            }

            set
            {
                jesd204Fmc.TxSubSystemController.PRBSMode = value;
            }
        }
    }
}
