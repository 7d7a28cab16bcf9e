/*
 * Drives an FPGA-based JESD204 pattern transmitter through register bit fields, and through bulk
 * memory I/O for pattern and capture data. Init writes the same lane and frame settings to both
 * link-parameter objects and sets the pattern base address. DownloadVectorInit programs the
 * pattern address and length and starts a load. DownloadVector turns samples into per-lane octets,
 * lays them out with MemoryFormat and hands them to a MemoryWriter along with a callback that
 * reads IsPatternLoadRunning. PlayStart and PlayStart2 reset and start the transmitter and retry
 * until sync is seen. Most properties read or write hardware on each access, and PCM sync status
 * comes over an optional SPI interface.
 */
using System;
using System.Linq;

using DortaTor.Csa.Numerics;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Interfaces.IoExtensions;
using DortaTor.HsxEvalPack.Jesd204HwCtrl;
using DortaTor.HsxEvalPack.Jesd204Lib.Tx;
using DortaTor.Vector.Common;
using Jesd204Lib = DortaTor.HsxEvalPack.Jesd204Lib;
namespace DortaTor.IXNEBEX.EvalBoard.AD9986.Jesd204Control
{
	////////////////////////////////////////////////////////////////////////////////
	public class Ad9986Ads9v1204b : IAd9986Jesd204Tx
	{
		/// <summary>
		/// Register I/O is wrapped with FpgaStdRegisterOffset before the link-parameter objects for
		/// links 0 and 1 are built, so all of them share that one wrapped accessor.
		/// </summary>
		public Ad9986Ads9v1204b(IFpgaRegisterIo fpgaRegIo, IFpgaMemoryIo fpgaMemIo)
		{
			this.fpgaRegIo = new FpgaRegisterIoOffset(fpgaRegIo, FpgaStdRegisterOffset);
			this.fpgaMemIo = fpgaMemIo;

			linkParams0 = new Ad9986Jesd204LinkParams(this.fpgaRegIo, 0);
			linkParams1 = new Ad9986Jesd204LinkParams(this.fpgaRegIo, 1);
		}

		/// <summary>
		/// Without this SPI interface, SyncState0 and SyncState1 return InvalidConfig whenever the
		/// protocol is PCM.
		/// </summary>
		public Ad9986Ads9v1204b(IFpgaRegisterIo fpgaRegIo, IFpgaMemoryIo fpgaMemIo, ITxFESimpleSpi txfeSpi)
			: this(fpgaRegIo, fpgaMemIo)
		{
			this.txfeSpi = txfeSpi;
		}

		public void Init()
		{
			// Defaults are L=4, M=8, F=4, S=1, N=N'=16, one link, subclass 0, scrambling on and
			// the Octets protocol.
			Init(4, 8, 4, 1, 16, 16, 1, 0, true, Jesd204Lib.Jesd204ProtocolEnum.Octets);
		}


		public void Init(uint l, uint m, uint f, uint s, uint n, uint np, uint numLinks, uint subClass, bool scramblingOn, Jesd204Lib.Jesd204ProtocolEnum dataProtocol)
		{
			// Lane and frame settings go to both links even when numLinks is 1, so link 1 already
			// holds values if two links are selected later.
			LinkParams0.L = LinkParams1.L = l;
			LinkParams0.M = LinkParams1.M = m;
			LinkParams0.F = LinkParams1.F = f;
			linkParams0.S = linkParams1.S = s;
			linkParams0.N = linkParams1.N = n;
			linkParams0.Np = linkParams1.Np = np;

			NumLinks = numLinks;
			Subclass = subClass;
			// Only link 0 receives the scrambling flag, and link 1 keeps whatever it had.
			linkParams0.Scrambling = scramblingOn;
			DataProtocol = dataProtocol;

			// The address 0xC0000000 is 256-byte aligned and below MaxPatternLen, so the setter
			// accepts it.
			PatternByteAddress = 0xC0000000;
			// Eight consecutive registers starting at 0x550 all get the same value.
			fpgaRegIo.WriteRegisters(0x550, new uint[] { 
                0x4041C, 0x4041C, 0x4041C, 0x4041C, 0x4041C, 0x4041C, 0x4041C, 0x4041C});

			StopPatternLoad();
		}


		public Jesd204Lib.IJesd204LinkParams LinkParams0
		{
			get { return linkParams0; }
			set { linkParams0 = value; }
		}


		public Jesd204Lib.IJesd204LinkParams LinkParams1
		{
			get { return linkParams1; }
			set { linkParams1 = value; }
		}


		public uint NumLinks
		{
			get
			{
				// In this two-bit field, 2 means one link and any other value reads as two links.
				// The setter writes 2 for a value of 1 and 0 for anything else, so 3 also selects
				// two links.
				return fpgaRegIo.ReadBitField(0x51F, 0, 2) == 2 ? 1u : 2u;
			}

			set
			{
				fpgaRegIo.ChangeBitField(0x51F, value == 1 ? 2u : 0u, 0, 2);
			}
		}


		public uint Subclass
		{
			get
			{
				return fpgaRegIo.ReadBitField(0x51D, 0, 1);
			}

			set
			{
				fpgaRegIo.ChangeBitField(0x51D, value, 0, 1);
			}
		}


		public Jesd204Lib.Jesd204ProtocolEnum DataProtocol
		{
			get
			{
				// Any nonzero value in the 16-bit field reads as PCM, and the setter writes 1 for
				// PCM and 0 for Octets.
				return fpgaRegIo.ReadBitField(0x943, 0, 16) != 0
				  ? Jesd204Lib.Jesd204ProtocolEnum.PCM
				  : Jesd204Lib.Jesd204ProtocolEnum.Octets;
			}

			set
			{
				fpgaRegIo.ChangeBitField(0x943, (value == Jesd204Lib.Jesd204ProtocolEnum.Octets) ? 0 : 1u, 0, 16);
			}
		}


		public bool SkipData
		{
			get { return fpgaRegIo.ReadBitField(0x560, 0, 1) == 0x1; }
			set { fpgaRegIo.ChangeBitField(0x560, (UInt32)(value ? 1 : 0), 0, 1); }
		}


		public UInt32 PatternByteAddress
		{
			get
			{
				return fpgaRegIo.ReadBitField(0x53b, 0, 32);
			}
			set
			{
				// The address must be at most MaxPatternLen and a multiple of 256. For example,
				// 0x100 passes, while 0x180 throws ArgumentException.
				if (value > MaxPatternLen)
				{
					throw new ArgumentOutOfRangeException("Pattern address must be 0 - 4G-256");
				}

				if ((value % MinPatternLen) != 0)
				{
					throw new ArgumentException("Pattern address must be a multiple of 256");
				}

				fpgaRegIo.ChangeBitField(0x53b, value, 0, 32);
			}
		}


		public UInt32 PatternByteLength
		{
			get
			{
				return fpgaRegIo.ReadBitField(0x53d, 0, 32);
			}
			set
			{
				if (value < MinPatternLen)
				{
					throw new ArgumentOutOfRangeException("Pattern length must be > " + MinPatternLen + " bytes.");
				}

				if (value > MaxPatternLen)
				{
					throw new ArgumentOutOfRangeException("Pattern length must be < " + MaxPatternLen + " bytes.");
				}

				// The length is rounded up to a multiple of 256 bytes times the lane count across
				// active links, with NumLinks read from hardware. With L=4 and one link the
				// multiple is 1024, so 1500 becomes ceil(1500/1024)*1024 = 2048.
				uint multipleInBytes = MinPatternLen * (linkParams0.L + (NumLinks > 1 ? linkParams1.L : 0));

				if ((value % multipleInBytes) != 0)
				{
					value = (UInt32)Math.Ceiling(value / (double)multipleInBytes) * multipleInBytes;
				}

				fpgaRegIo.ChangeBitField(0x53d, value, 0, 32);
			}
		}


		public void StartPatternLoad()
		{
			// Bit 0 of 0x53A starts a load, bit 2 (StopPatternLoad) stops it, and bit 3 reports
			// IsPatternLoadRunning.
			fpgaRegIo.ChangeBitField(0x53A, 1u, 0, 1);
		}


		public bool IsPatternLoadRunning
		{
			get
			{
				return fpgaRegIo.ReadBitField(0x53A, 3, 1) != 0;
			}
			set
			{
				fpgaRegIo.ChangeBitField(0x53A, (UInt32)(value ? 1 : 0), 3, 1);
			}
		}


		public bool IsDataTransmitComplete
		{
			// TransmitStart polls this same bit 0 of 0x1041 after each trigger.
			get { return fpgaRegIo.ReadBitField(0x1041, 0, 1) != 0; }
		}


		public bool IsTransmitterRunning
		{
			get { return fpgaRegIo.ReadBitField(0x1041, 1, 1) != 0; }
		}


		public bool IsSimultaneousCapTransmit
		{
			get { return fpgaRegIo.ReadBitField(0x1042, 1, 1) != 0; }
		}


		public Jesd204Lib.Jesd204SyncState SyncState0
		{
			get
			{
				// The low two bits of SPI register 0x1D are replaced with 1 (SyncState1 uses 2),
				// 0x55E is read, and 0x1D is then restored. Bits 6:4 equal to 6 mean nominal: 0x60
				// gives NominalOperation, while 0x50 gives InvalidConfig.
				if (DataProtocol == Jesd204Lib.Jesd204ProtocolEnum.PCM)
				{
					if (txfeSpi == null)
					{
						return Jesd204Lib.Jesd204SyncState.InvalidConfig;
					}

					UInt32 origSpiOut = txfeSpi.ReadSpiReg(0x1D);
					txfeSpi.WriteSpiReg(0x1D, (origSpiOut & 0xFC) + 1);
					UInt32 statReg0 = txfeSpi.ReadSpiReg(0x55E);
					txfeSpi.WriteSpiReg(0x1D, origSpiOut);

					return ((statReg0 >> 4) & 0x7) == 6 ? Jesd204Lib.Jesd204SyncState.NominalOperation : Jesd204Lib.Jesd204SyncState.InvalidConfig;
				}
				else
				{
					// After bit 1 of 0x546 is set, the whole register is read. A nonzero upper
					// half together with bit 0 set returns CgsPhase. Otherwise a fresh read of bit
					// 0 chooses between nominal and waiting.
					fpgaRegIo.ChangeBitField(0x546, 1u, 1, 1);  // disable the checker along with group/frame offset logic 
					UInt32 groupDetect0 = fpgaRegIo.ReadRegister(0x546); // latch detect status
					if (((groupDetect0 >> 16) != 0) && ((groupDetect0 & 0x1) != 0))
					{
						return Jesd204Lib.Jesd204SyncState.CgsPhase; // we're in group sync, but one or more frame phase missing
					}
					return (fpgaRegIo.ReadBitField(0x546, 0, 1) != 0) ? Jesd204Lib.Jesd204SyncState.NominalOperation : Jesd204Lib.Jesd204SyncState.WaitingForCgsInput;
				}
			}
			set { throw new NotImplementedException(); }
		}


		public Jesd204Lib.Jesd204SyncState SyncState1
		{
			get
			{
				if (DataProtocol == Jesd204Lib.Jesd204ProtocolEnum.PCM)
				{
					if (txfeSpi == null)
					{
						return Jesd204Lib.Jesd204SyncState.InvalidConfig;
					}

					UInt32 origSpiOut = txfeSpi.ReadSpiReg(0x1D);
					txfeSpi.WriteSpiReg(0x1D, (origSpiOut & 0xFC) + 2);
					UInt32 statReg0 = txfeSpi.ReadSpiReg(0x55E);
					txfeSpi.WriteSpiReg(0x1D, origSpiOut);

					return ((statReg0 >> 4) & 0x7) == 6 ? Jesd204Lib.Jesd204SyncState.NominalOperation : Jesd204Lib.Jesd204SyncState.InvalidConfig;
				}
				// For link 1 in Octets mode, only bit 0 of 0x547 is read, with no write first and
				// no CgsPhase case.
				return (fpgaRegIo.ReadBitField(0x547, 0, 1) != 0) ? Jesd204Lib.Jesd204SyncState.NominalOperation : Jesd204Lib.Jesd204SyncState.WaitingForCgsInput;
			}
			set { throw new NotImplementedException(); }
		}


		public bool IsRxSkipInit
		{
			get { return fpgaRegIo.ReadBitField(0x106, 10, 1) != 0; }
			set { fpgaRegIo.ChangeBitField(0x106, (uint)(value ? 1 : 0), 10, 1); }
		}


		public void PlayStart(bool forceTransmitStart)
		{
			// TransmitStart runs its full retry loop before bit 0 of 0x537 is set.
			TransmitStart(forceTransmitStart);
			fpgaRegIo.ChangeBitField(0x537, 1u, 0, 1);
		}


		public void PlayStart2(bool useAltMethod)
		{
			// check transmitter ready
			if (fpgaRegIo.ReadRegister(0x143) == 0)
			{
				// A zero in 0x143, the CaptureSize register, is raised to 1, as in TransmitStart.
				fpgaRegIo.WriteRegister(0x143, 1);
			}

			const int tryLimit = 30;
			// Bit 10 of 0x106 is the IsRxSkipInit bit. It is cleared before the reset sequence and
			// set again only after RetryStart returns.
			fpgaRegIo.ChangeBitField(0x106, 0u, 10, 1);  // transmitter must be in skip mode, ie was start called?

			fpgaRegIo.WriteRegister(0x947, 0x08);		// kill transmitter & clear jesd204 controls
			fpgaRegIo.WriteRegister(0x947, 0x02);		// enable tranmitter s&c functions
			fpgaRegIo.WriteRegister(0x537, 0x04);		// soft reset tx sample & frame counters
			fpgaRegIo.WriteRegister(0x537, 0x01);		// start transmitting from memory, counters on

			RetryStart(tryLimit);

			fpgaRegIo.ChangeBitField(0x106, 1u, 10, 1);  // take transmitter out of skip mode
		}


		/// <summary>
		/// SyncState0 is checked before every retry. tryCount reaches maxTries+1 before the loop
		/// gives up, so a limit of 30 means 31 reset sequences, 32 checks and about 31 ms of sleep.
		/// Failure returns silently.
		/// </summary>
		private void RetryStart(int maxTries)
		{
			int tryCount = 0;
			bool haveJesd204CgsFrameSync = false;

			while (!haveJesd204CgsFrameSync)
			{
				haveJesd204CgsFrameSync = (Jesd204Lib.Jesd204SyncState.NominalOperation == SyncState0);

				if (haveJesd204CgsFrameSync || (tryCount > maxTries))
				{
					break;
				}

				fpgaRegIo.WriteRegister(0x947, 0x08);		// kill transmitter & clear jesd204 controls
				fpgaRegIo.WriteRegister(0x947, 0x02);		// enable tranmitter s&c functions
				fpgaRegIo.WriteRegister(0x537, 0x04);		// soft reset tx sample & frame counters
				fpgaRegIo.WriteRegister(0x537, 0x01);		// start transmitting from memory, counters on
				tryCount++;
				System.Threading.Thread.Sleep(1);
			}
		}


		public void PlayStop()
		{
			// This sets bit 2 of 0x537, the same bit that PlayStart2 writes as 0x04 for the soft
			// counter reset.
			fpgaRegIo.ChangeBitField(0x537, 1u, 2, 1);
		}


		public void StopPatternLoad()
		{
			fpgaRegIo.ChangeBitField(0x53A, 1u, 2, 1);
		}


		public void TransmitStart()
		{
			TransmitStart(true);
		}


		public void TransmitStop()
		{
			// This sets bit 3 of 0x560, the register whose bit 0 is SkipData.
			fpgaRegIo.ChangeBitField(0x560, 1u, 3, 1);
		}


		public void DownloadVectorInit(UInt32 startByteAddress, UInt32 patternByteLen)
		{
			// The sum is formed in 64 bits so it cannot wrap, which means a pattern ending exactly
			// at 2^32 is allowed. The setters below still apply their own checks and rounding
			// before the load starts.
			if ((UInt64)startByteAddress + patternByteLen > 0x100000000)
				throw new Exception("Vector download exceeds 4G memory limit.");

			PatternByteAddress = startByteAddress;
			PatternByteLength = patternByteLen;
			StartPatternLoad();
		}
		
		public double LaneRate
		{
			get
			{
				// Bit 1 of 0x1006 is pulsed high then low before the status and rate fields are
				// read.
				fpgaRegIo.ChangeBitField(0x1006, 1, 1, 1);
				fpgaRegIo.ChangeBitField(0x1006, 0, 1, 1);
				if (fpgaRegIo.ReadBitField(0x1007, 1, 1) == 1)
					Console.WriteLine("ref clk ready");

				// The rate is the divider from bits 1:0 of 0x50C times the 20-bit field times
				// 10000. For example, in Octets mode a register value of 1 gives 10, and a field
				// of 1000 gives 10*1000*10000 = 1e8.
				uint serDesRateReg = fpgaRegIo.ReadBitField(0x1009, 0, 20);
				uint recdClkDiv = linkDivRegToVal(fpgaRegIo.ReadBitField(0x50C, 0, 2));
				uint serdesClkDiv = linkDivRegToVal(fpgaRegIo.ReadBitField(0x50C, 8, 2));
				return recdClkDiv * serDesRateReg * 10000d;
			}
			set { throw new NotImplementedException(); }
		}

		public UInt32 PatternBitLenMultiple
		{
			// This works out to 8 bytes per lane of link 0, so L=4 gives 32.
			get { return LinkParams0.L * 64 / 8; }
		}

		public uint CaptureSize
		{
			get { return fpgaRegIo.ReadRegister(0x143); }
			// The size is stored in 64K units of value*4 bytes, rounded up, and the getter returns
			// those units. Setting 20000 gives ceil(80000/65536) = 2, so the getter then returns
			// 2.
			set { fpgaRegIo.WriteRegister(0x143, (uint)Math.Ceiling((value * 4) / 65536.0)); }
		}

		public void DownloadVector<T>(System.Collections.Generic.IEnumerable<T[]> link0, Func<T, ushort> sampleConvert)
		{
			// For a single link, samples become 16-bit words, are split into lanes with link 0's
			// parameters, and are laid out with numLinks = 1.
			var link0InBytes = Jesd204Lib.VectorExtensions.To16Bit(link0, sampleConvert).Transport(linkParams0);
			var data = link0InBytes.MemoryFormat(1, linkParams0);
			var downloader = new MemoryWriter(fpgaMemIo, () => IsPatternLoadRunning);
			downloader.Process(data.ToArray(data.Count()));
		}


		public void DownloadVector<T>(System.Collections.Generic.IEnumerable<T[]> link0, System.Collections.Generic.IEnumerable<T[]> link1, Func<T, ushort> sampleConvert)
		{
			var link0InBytes = Jesd204Lib.VectorExtensions.To16Bit(link0, sampleConvert).Transport(linkParams0);
			var link1InBytes = Jesd204Lib.VectorExtensions.To16Bit(link1, sampleConvert).Transport(linkParams1);
			// Link 1's lanes are appended after link 0's, giving the link-major order MemoryFormat
			// indexes by. MemoryFormat then expects exactly 2*L of link 0 lanes.
			var data = link0InBytes.Concat(link1InBytes).MemoryFormat(0x2, linkParams0);
			var downloader = new MemoryWriter(fpgaMemIo, () => IsPatternLoadRunning);
			downloader.Process(data.ToArray(data.Count()));
		}


		private void ValidateVector(ushort[][] linkData)
		{
			// The byte length must be a multiple of 256*L. With Np=16 and L=4, 512 samples make
			// 1024 bytes and pass, while 256 samples make 512 bytes and throw.
			if ((CalcPatternLenBytes(linkData) % (MinPatternLen * linkParams0.L)) != 0)
			{
				throw new ArgumentException("Pattern length must be a multiple of 256 * #lanes");
			}
		}

		private UInt32 CalcPatternLenBytes(ushort[][] linkData)
		{
			uint numSamples = 0;

			for (int linkIdx = 0; linkIdx < linkData.GetLength(0); linkIdx++)
			{
				numSamples += (uint)linkData[linkIdx].Length;
			}

			// Samples across all links are multiplied by Np before dividing by 8. For example, 100
			// samples at Np=12 give 150 bytes.
			return numSamples * linkParams0.Np / 8;
		}


		private uint linkDivRegToVal(UInt32 divRegVal)
		{
			UInt32[] divRegToValMap;
			// The two-bit register selects the entry. In Octets mode, 0 to 3 map to 20, 10, 5 and
			// 40. In PCM mode they map to 66, 33, 1 and 1.
			if (DataProtocol == Jesd204Lib.Jesd204ProtocolEnum.Octets)
			{
				divRegToValMap = new UInt32[] { 20, 10, 5, 40 };
			}
			else
			{
				divRegToValMap = new UInt32[] { 66, 33, 1, 1 };
			}
			return divRegToValMap[divRegVal];
		}


		/// <summary>
		/// On the first pass, force sets bit 1 of 0x947. Each pass sets bit 1 of 0x546 and reads it
		/// back. On failure it sleeps 1 ms, sets bit 1 of 0x947 again and polls bit 0 of 0x1041 up
		/// to 30 times with no delay. It stops silently after 31 passes.
		/// </summary>
		private void TransmitStart(bool force)
		{
			// check transmitter ready
			if (fpgaRegIo.ReadRegister(0x143) == 0)
			{
				fpgaRegIo.WriteRegister(0x143, 1);
			}

			const int tryLimit = 30;
			int tryCount = 0;
			bool isTransmitComplete = false;

			while (!isTransmitComplete)
			{
				if ((tryCount == 0) && force)
				{
					fpgaRegIo.ChangeBitField(0x947, 1u, 1, 1);
				}

				// send scpu_event_capt_start
				fpgaRegIo.ChangeBitField(0x546, 1u, 1, 1);
				var response = fpgaRegIo.ReadRegister(0x546);

				tryCount++;

				// Success requires the register to equal exactly 1, so any set upper bits, such as
				// the group-detect bits SyncState0 inspects, count as not complete.
				isTransmitComplete = (response == 1);

				if (isTransmitComplete || (tryCount > tryLimit))
				{
					break;
				}

				System.Threading.Thread.Sleep(1);

				// send transmitter_at_zero (SCPU_EVENT_TRIGGER)
				fpgaRegIo.ChangeBitField(0x947, 1u, 1, 1);

				for (int i = 0; i < 30; i++)
				{
					if ((fpgaRegIo.ReadRegister(0x1041) & 0x1) == 1)
						break;
				}
			}
		}


		/// <summary>
		/// Raw access goes through the same offset wrapper that every property uses.
		/// </summary>
		public uint _FpgaReadRegister(uint reg)
		{
			return fpgaRegIo.ReadRegister(reg);
		}


		public void _FpgaWriteRegister(uint reg, uint val)
		{
			fpgaRegIo.WriteRegister(reg, val);
		}


		public void StartCapture()
		{
			// This polls bit 0 of 0x1040 every 10 ms, up to 500 times (about 5 s). Success on the
			// last check leaves timeout at 0. A miss there drives it to -1 and throws.
			fpgaRegIo.ChangeBitField(0x140, 1u, 1, 1);
			int timeout = 500;
			while (timeout-- > 0)
			{
				if (fpgaRegIo.ReadBitField(0x1040, 0, 1) != 0)
					break;
				System.Threading.Thread.Sleep(10);
			}

			if (timeout < 0)
			{
				throw new Exception("Capture timeout");
			}
		}


		public uint[] ReadCapture(uint num32BitWords)
		{
			// A new MemoryReader over the shared memory I/O is created for each call.
			MemoryReader memReader = new MemoryReader(fpgaMemIo);
			return memReader.Process(num32BitWords);
		}


		private IFpgaMemoryIo fpgaMemIo;
		private IFpgaRegisterIo fpgaRegIo;
		private ITxFESimpleSpi txfeSpi;

		private const UInt32 MinPatternLen = 256;       // bytes
		/// <summary>
		/// This is 2^32 - 256, the largest 256-aligned value that fits in 32 bits.
		/// </summary>
		private const UInt32 MaxPatternLen = 4294967040; // 4G bytes - 256 bytes;  // addr & len must be multiples of 256

		private Jesd204Lib.IJesd204LinkParams linkParams0;
		private Jesd204Lib.IJesd204LinkParams linkParams1;
		/// <summary>
		/// This offset is applied to every register access made through fpgaRegIo.
		/// </summary>
		private static UInt32 FpgaStdRegisterOffset = 0x08000000;
	}


	////////////////////////////////////////////////////////////////////////////////
	public class Ad9986ChunkableVectorLoader : IJesd204ChunkableVectorLoader
	{
		/// <summary>
		/// Every member forwards to the wrapped transmitter, so link settings and downloads act on
		/// its hardware state directly.
		/// </summary>
		public Ad9986ChunkableVectorLoader(IAd9986Jesd204Tx ad9986)
		{
			this.ad9986 = ad9986;
		}


		public Jesd204Lib.IJesd204LinkParams LinkParams0
		{
			get { return ad9986.LinkParams0; }
			set { ad9986.LinkParams0 = value; }
		}


		public Jesd204Lib.IJesd204LinkParams LinkParams1
		{
			get { return ad9986.LinkParams1; }
			set { ad9986.LinkParams1 = value; }
		}


		public UInt32 NumLinks
		{
			get { return ad9986.NumLinks; }
			set { ad9986.NumLinks = value; }
		}


		public UInt32 PatternBitLenMultiple
		{
			get { return ad9986.PatternBitLenMultiple; }
			// The value comes from link 0's lane count via the transmitter, so setting it throws.
			set { throw new NotImplementedException(); }  // this is read-only for now, set as part of link config
		}


		public void DownloadVector<T>(System.Collections.Generic.IEnumerable<T[]> link0, System.Func<T, ushort> sampleConvert)
		{
			ad9986.DownloadVector<T>(link0, sampleConvert);
		}


		public void DownloadVector<T>(System.Collections.Generic.IEnumerable<T[]> link0, System.Collections.Generic.IEnumerable<T[]> link1, System.Func<T, ushort> sampleConvert)
		{
			ad9986.DownloadVector(link0, link1, sampleConvert);
		}


		public void DownloadVectorInit(UInt32 startByteAddress, UInt32 patternByteLen)
		{
			ad9986.DownloadVectorInit(startByteAddress, patternByteLen);
		}


		private IAd9986Jesd204Tx ad9986;
	}


	////////////////////////////////////////////////////////////////////////////////
	public static class Jesd204TxExtensions
	{
		/// <summary>
		/// Lanes are interleaved in 256-byte blocks, and each lane is sized to the first lane's
		/// length rounded up to 256. Shorter lanes are zero-padded, and longer ones are cut off.
		/// For example, two 300-byte lanes become 1024 bytes: lane0[0..255], lane1[0..255], then
		/// each lane's bytes 256..299 padded with 212 zeros. An empty input that passes the count
		/// check makes First throw.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<Byte> MemoryFormat(this System.Collections.Generic.IEnumerable<Byte[]> laneOctets, Int32 numLinks, Jesd204Lib.IJesd204LinkParams jesd204LinkParams)
		{
			uint numLanesPerLink = jesd204LinkParams.L;

			int totalNumLanes = laneOctets.Count();

			if (totalNumLanes != (numLinks * numLanesPerLink))
			{
				throw new ArgumentException("Num lanes doesn't match link/lane configuration.");
			}

			if ((totalNumLanes % (numLanesPerLink * numLinks)) != 0)
			{
				throw new ArgumentException("Equal number of lanes per link required.");
			}

			int numBytesPerLane = ((int)Math.Ceiling(laneOctets.First().Length / (256d))) * 256;
			byte[][] laneData = laneOctets.ToArray();
			Byte[] formattedData = new Byte[totalNumLanes * numBytesPerLane];
			int dataIdx = 0;

			for (int laneDataIdx = 0; laneDataIdx < numBytesPerLane; laneDataIdx += 256)
			{
				for (int linkIdx = 0; linkIdx < numLinks; linkIdx++)
				{
					for (int laneIdx = 0; laneIdx < numLanesPerLink; laneIdx++)
					{
						for (int byteIdx = 0; byteIdx < 256; byteIdx++)
						{
							if (((laneDataIdx + byteIdx) < numBytesPerLane) &&
								((laneDataIdx + byteIdx) < laneData[(linkIdx * numLanesPerLink) + laneIdx].Length))
							{
								formattedData[dataIdx] = laneData[(linkIdx * numLanesPerLink) + laneIdx][laneDataIdx + byteIdx];
							}
							else
							{
								formattedData[dataIdx] = 0x00;
							}

							dataIdx++;
						}
					}
				}
			}

			return formattedData;
		}


	}


}
