/*
 * Presents one transmit link as a JESD204 framer. Link parameters are read and written through the
 * subsystem controller's parameter controller, sync state comes from the link picked by the index,
 * and the line rate comes from the subsystem. M, L, S, F, K, N and Np are stored one higher than
 * the values shown here, so getters subtract one and setters add one. Each download overload turns
 * its input into a jagged ushort array and hands it to the IDownloadDataToAllFramers given at
 * construction, which loads all framers in one call.
 */
using DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204;
using DortaTor.IXNEBEX.Interfaces;
using System;


namespace DortaTor.IXNEBEX.Hardware.ADS72
{
    public class Ads7SeriesJesd204Framer : JESD204Framer
    {
        /// <summary>
        /// Source of the link, the parameter controller and the line rate.
        /// </summary>
        ITxSubSystemController txSubsystemContoller;
        /// <summary>
        /// Link chosen by the constructor index; used only for SyncState.
        /// </summary>
        IJesd204LinkController jesd204LinkController;
        /// <summary>
        /// Holds the link parameters that every property below except the revision reads and
        /// writes.
        /// </summary>
        Jesd204ParamsController jesd204ParamsController;

        /// <summary>
        /// Target of every download overload; Ads7SeriesJesd204 passes itself here.
        /// </summary>
        IDownloadDataToAllFramers downloadDataToAllFormatters;



        /// <summary>
        /// The index must be a valid position in the subsystem's Links list, or the lookup throws
        /// during construction.
        /// </summary>
        public Ads7SeriesJesd204Framer(IDownloadDataToAllFramers downloadDataToAllFramers, ITxSubSystemController txSubsystemContoller, int index) : base(index)
        {
            this.downloadDataToAllFormatters = downloadDataToAllFramers;
            this.txSubsystemContoller = txSubsystemContoller;
            this.jesd204LinkController = txSubsystemContoller.Links[index];
            this.jesd204ParamsController = txSubsystemContoller.Jesd204ParamsController;
        }

        /// <summary>
        /// Always reports JESD204B; the setter stores nothing and throws for any other revision.
        /// </summary>
        public override eJESD204Revision JESD204Revision
        {
            get
            {
                return eJESD204Revision.JESD204B;
            }

            set
            {
                if (value != eJESD204Revision.JESD204B)
                    throw new ArgumentOutOfRangeException("Only JESD204B is supported on ADS7");
            }
        }


        /// <summary>
        /// The subclass is cast between byte and enum with no range check.
        /// </summary>
        public override eSubclass Subclass
        {
            get
            {
                return (eSubclass)jesd204ParamsController.SubClass;
            }

            set
            {
                jesd204ParamsController.SubClass = (byte)value;
            }
        }


        /// <summary>
        /// Setting L to 3 stores 4, and a stored 4 reads back as 3. The byte cast wraps, so setting
        /// 255 stores 0, which then reads back as -1.
        /// </summary>
        public override int L
        {
            get
            {
                return jesd204ParamsController.L - 1; // HDL is off by 1 compared to the definition
            }

            set
            {
                jesd204ParamsController.L = (byte)(value + 1);
            }
        }
        
        public override int F
        {
            get
            {
                return jesd204ParamsController.F - 1; // HDL is off by 1 compared to the definition
            }

            set
            {
                jesd204ParamsController.F = (byte)(value + 1);
            }
        }

        public override int K
        {
            get
            {
                return jesd204ParamsController.K - 1; // HDL is off by 1 compared to the definition
            }

            set
            {
                jesd204ParamsController.K = (byte)(value + 1);
            }
        }

        public override int N
        {
            get
            {
                return jesd204ParamsController.N - 1; // HDL is off by 1 compared to the definition
            }

            set
            {
                jesd204ParamsController.N = (byte)(value + 1);
            }
        }
        public override int Np
        {
            get
            {
                return jesd204ParamsController.Np - 1; // HDL is off by 1 compared to the definition
            }

            set
            {
                jesd204ParamsController.Np = (byte)(value + 1);
            }
        }
      
        /// <summary>
        /// Ads7SeriesJesd204.DownloadDataToAllFramers adds one back to M and to the other offset
        /// values before downloading.
        /// </summary>
        public override int M
        {
            get
            {
                return jesd204ParamsController.M - 1; // HDL is off by 1 compared to the definition
            }

            set
            {
                jesd204ParamsController.M = (byte)(value + 1);
            }
        }

        public override int S
        {
            get
            {
                return jesd204ParamsController.S - 1; // HDL is off by 1 compared to the definition
            }

            set
            {
                jesd204ParamsController.S = (byte)(value + 1);
            }
        }


        /// <summary>
        /// HD and Scrambling are stored as they are, with no offset.
        /// </summary>
        public override bool HD
        {
            get
            {
                return jesd204ParamsController.HD;
            }

            set
            {
                jesd204ParamsController.HD = value;
            }
        }

        public override bool Scrambling
        {
            get
            {
                return jesd204ParamsController.Scrambling;
            }

            set
            {
                jesd204ParamsController.Scrambling = value;
            }
        }

        /// <summary>
        /// Goes down the same private path as DownloadData, with the async flag set.
        /// </summary>
        public override void DownloadDataAsync(ushort[][] DataVectors, bool ShowProgress)
        {
            this.DownloadData(DataVectors, ShowProgress, true);
        }
        public override void DownloadData(ushort[][] DataVectors, bool ShowProgress)
        {
            this.DownloadData(DataVectors, ShowProgress, false);
        }
        public override void DownloadData(uint address, ushort[][] DataVectors, bool ShowProgress)
        {
            this.DownloadData(address, DataVectors, ShowProgress, false);
        }
        /// <summary>
        /// Each row of the first dimension becomes one vector. Casting to ushort drops the
        /// fraction, so 1023.7 becomes 1023.
        /// </summary>
        public override void DownloadData(double[,] DataVectors, bool ShowProgress)
        {
            ushort[][] convertTo2DUshort = new ushort[DataVectors.GetLength(0)][];

            for (int loop = 0; loop < convertTo2DUshort.Length; loop++)
            {
                convertTo2DUshort[loop] = new ushort[DataVectors.GetLength(1)];
                for (int j = 0; j < convertTo2DUshort[loop].Length; j++)
                {
                    convertTo2DUshort[loop][j] = (ushort)DataVectors[loop, j];
                }
            }

            this.DownloadData(convertTo2DUshort, ShowProgress, false);
        }

        /// <summary>
        /// Copies each row of the rectangular array into its own array.
        /// </summary>
        public override void DownloadData(ushort[,] DataVectors, bool ShowProgress)
        {
            ushort[][] convertTo2DUshort = new ushort[DataVectors.GetLength(0)][];

            for (int loop = 0; loop < convertTo2DUshort.Length; loop++)
            {
                convertTo2DUshort[loop] = new ushort[DataVectors.GetLength(1)];
                for (int j = 0; j < convertTo2DUshort[loop].Length; j++)
                {
                    convertTo2DUshort[loop][j] = DataVectors[loop, j];
                }
            }

            this.DownloadData(convertTo2DUshort, ShowProgress, false);
        }



        /// <summary>
        /// Data without an address is written at address 0.
        /// </summary>
        private void DownloadData(ushort[][] toDownload, bool ShowProgress, bool isAsync)
        {
            DownloadData(0, toDownload, ShowProgress, isAsync);
        }
        /// <summary>
        /// The downloader loads all framers at once, not only this one, and neither flag is used on
        /// the way.
        /// </summary>
        private void DownloadData(uint address, ushort[][] toDownload, bool ShowProgress, bool isAsync)
        {
            downloadDataToAllFormatters.DownloadDataToAllFramers(address, toDownload);
        }

        /// <summary>
        /// Line rate of the whole subsystem, read-only.
        /// </summary>
        public override double LineRate
        {
            get
            {
                return txSubsystemContoller.LineRate;
            }


        }

        public override eSyncState SyncState
        {
            get
            {
                return jesd204LinkController.SyncState;
            }

        }



    }
}
