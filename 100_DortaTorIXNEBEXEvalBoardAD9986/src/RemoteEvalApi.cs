namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using HsxEvalPack.Jesd204Lib;
    using HsxEvalPack.Jesd204Lib.Tx;
    using Interfaces;
    using Jesd204Control;

    public class RemoteEvalApi : IRemoteEvalApi
	{
		// fields
        private IControllerDevice ixnebexDevice = null;
        private IAd9986Jesd204Tx ad9986Jesd204Tx = null;
        private IHardwareDeviceSupport deviceSupport = null;
        private IFpgaIoSupport fpgaIoSupport = null;
        private ITxFESimpleSpi txfeSpi = null;

		// construction
        public RemoteEvalApi(IControllerDevice ixnebexDevice)
		{
            this.ixnebexDevice = ixnebexDevice;
            Init(ixnebexDevice);
		}

		/// <summary>
		/// Used for unit testing only, to pass in a mock jesd204Tx interface.
		/// </summary>
		/// <param name="ad9986Jesd204Tx"></param>
		public RemoteEvalApi(IAd9986Jesd204Tx ad9986Jesd204Tx)
		{
			// This constructor skips Init, so deviceSupport stays null and IsFpgaImageLoaded,
			// HardwareDeviceSupport and TurnOnFmcSupplies fail on this instance.
			this.ad9986Jesd204Tx = ad9986Jesd204Tx;
		}

		// IRemoteEvalApi interface
        public IAd9986Jesd204Tx Ad9986Jesd204Tx
		{
            get { return ad9986Jesd204Tx; }
		}

        public void DownloadVectors(uint startAddress, double[][] vectors)
        {
            // The byte count below assumes two bytes per sample, which only holds for Np = 16.
            if (LinkParams0.Np != 16) throw new ArgumentException("Only Jesd204 param Np = 16 supported");
            // The size is announced before the data is sent; for example two vectors of 1000
            // samples give 4000 bytes.
            var numBytes = (uint)vectors.Sum(t => t.Length) * 2;
            ad9986Jesd204Tx.DownloadVectorInit(startAddress, numBytes);
            // Doubles are rounded to the nearest value before the 16-bit cast, so the same data
            // downloaded as ushort matches.
            ad9986Jesd204Tx.DownloadVector(vectors, t => (ushort)Math.Round(t));
        }

        public void DownloadVectors(uint startAddress, ushort[][] vectors)
        {
            if (LinkParams0.Np != 16) throw new ArgumentException("Only Jes204 param Np = 16 supported");
            var numBytes = (uint)vectors.Sum(t => t.Length) * 2;
            ad9986Jesd204Tx.DownloadVectorInit(startAddress, numBytes);
            ad9986Jesd204Tx.DownloadVector(vectors, t => t);
        }

		/// <summary>
		/// Download for two sets of vectors - for independent I/Q under the same lane mapping (FMC00x/FMCA/B/C),
		/// or for both links (Link 0 and Link 1 - FMC002).
		/// </summary>
		public void DownloadVectors(uint startAddress, double[][] vectors0, double[][] vectors1)
		{
			if (LinkParams0.Np != 16) throw new ArgumentException("Only Jesd204 param Np = 16 supported");

			// Both sets share one download region, so the total covers both; the sum is cast to
			// uint before doubling, so very large inputs overflow silently.
			var numBytes = (uint)(vectors0.Sum(t => t.Length) + vectors1.Sum(t => t.Length)) * 2;
			ad9986Jesd204Tx.DownloadVectorInit(startAddress, numBytes);
			ad9986Jesd204Tx.DownloadVector(vectors0, vectors1, t => (ushort)Math.Round(t));
		}

		/// <summary>
		/// Download for two sets of vectors - for independent I/Q under the same lane mapping (FMC00x/FMCA/B/C),
		/// or for both links (Link 0 and Link 1 - FMC002).
		/// </summary>
		public void DownloadVectors(uint startAddress, ushort[][] vectors0, ushort[][] vectors1)
		{
			if (LinkParams0.Np != 16) throw new ArgumentException("Only Jes204 param Np = 16 supported");
			var numBytes = (uint)(vectors0.Sum(t => t.Length) + vectors1.Sum(t => t.Length)) * 2;
			ad9986Jesd204Tx.DownloadVectorInit(startAddress, numBytes);
			ad9986Jesd204Tx.DownloadVector(vectors0, vectors1, t => t);
		}

		public IEnumerable<byte[]> Transport(ushort[][] dacVectors, IJesd204LinkParams jesd204Params)
        {
            var transpUtils = new Jesd204TransportUtils();
            return transpUtils.Transport(dacVectors, jesd204Params);
        }

        public byte[] GetJesd204VectorRawBytes(double[][] dacVectors, IJesd204LinkParams jesd204Params)
		{
            var transpUtils = new Jesd204TransportUtils();
            return transpUtils.GetJesd204VectorRawBytes(dacVectors, jesd204Params);
		}

        public uint[] CaptureRead(uint num32BitWords, bool startCapture)
		{
            // The size must be set before the capture starts so the capture length matches the
            // number of words requested.
            ad9986Jesd204Tx.CaptureSize = num32BitWords;
            // With startCapture false this reads whatever the last capture left behind.
            if (startCapture)
			{
                ad9986Jesd204Tx.StartCapture();
			}
            return ad9986Jesd204Tx.ReadCapture(num32BitWords);
		}

        public void TransmitStart()
		{
            ad9986Jesd204Tx.TransmitStart();
		}

        public void TransmitStop()
		{
            ad9986Jesd204Tx.TransmitStop();
		}

        public void Play(bool force)
        {
            ad9986Jesd204Tx.PlayStart(force);
        }

        public void Play()
        {
            Play(false);
        }

        public void Play2(bool useAltMethod)
        {
            // Uses the Tx object's second playback start, selected by useAltMethod, rather than
            // PlayStart.
            ad9986Jesd204Tx.PlayStart2(useAltMethod);
        }

        public void Stop()
        {
            ad9986Jesd204Tx.PlayStop();
        }


		/// <summary>
		/// If link 1 jesd204 params exist, the current link params association with the DAC pair is
        /// all that are stored.
		/// </summary>
        public IJesd204LinkParams LinkParams0
		{
            get
            {
                return ad9986Jesd204Tx.LinkParams0;
            }
		}

		/// <summary>
		/// If link 1 jesd204 params exist, the current link params association with the DAC pair is
        /// all that are stored.  If not specified, returns null.
		/// </summary>
        public IJesd204LinkParams LinkParams1
		{
            get
            {
                return ad9986Jesd204Tx.LinkParams1;
            }
		}

        public Jesd204SyncState SyncState0
		{
			get { return ad9986Jesd204Tx.SyncState0; }
		}
		public Jesd204SyncState SyncState1
		{
			get { return ad9986Jesd204Tx.SyncState1; }
		}

        public uint NumLinks
        {
            get
            {
                return ad9986Jesd204Tx.NumLinks;
            }
            set
            {
                ad9986Jesd204Tx.NumLinks = value;
            }
        }

        public uint Subclass
        {
            get
            {
                return ad9986Jesd204Tx.Subclass;
            }
            set
            {
                ad9986Jesd204Tx.Subclass = value;
            }
        }

        /// <summary>
        /// The eval board FPGA image file.
        /// </summary>
        /// <remarks>Used to determine if the correct eval board is connected
        /// to the PG.</remarks>
        public string FpgaImageName
        {
            // Always names the .bin image, while the factory returns an .gz file for the same FMC
            // boards.
            get { return "ad9986_ads9v2_fmc.bin"; }
        }

        /// <summary>
        /// Determines if the correct eval board FPGA image is loaded.
        /// </summary>
        public bool IsFpgaImageLoaded
        {
            get
            {
                return deviceSupport.IsFpgaImageLoaded;
            }
        }

        public IHardwareDeviceSupport HardwareDeviceSupport
        {
            get { return deviceSupport; }
        }

        public void TurnOnFmcSupplies()
        {
            deviceSupport.TurnOnFmcSupplies();
        }

		// methods
        void Init(IControllerDevice ixnebexDevice)
        {
            deviceSupport = ixnebexDevice as IHardwareDeviceSupport;
            fpgaIoSupport = ixnebexDevice as IFpgaIoSupport;
            if (deviceSupport == null)
            {
                throw new InvalidCastException("The IHardwareDevice object must implement IHardwareDeviceSupport.");
            }
            if (fpgaIoSupport == null)
            {
                throw new InvalidCastException("The IHardwareDevice object must implement IFpgaIoSupport.");
            }
            // The SPI helper is built from the stored device, so the field must be assigned before
            // Init runs, as the constructor does.
            var simpleTxSpi = new TxFESimpleSpi(this.ixnebexDevice);
            ad9986Jesd204Tx = new Jesd204Control.Ad9986Ads9v1204b(fpgaIoSupport.FpgaRegisterIo, fpgaIoSupport.FpgaMemoryIo, simpleTxSpi);
        }
	}
}
