using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using sdpApi1.Peripherals;
using System;
using System.Numerics;
using System.Text;
using System.Threading;
using System.Linq;
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.MemoryMap;

namespace Chip.AD738X.SdpSupport
{
	/// <summary>
    /// Data Capture Controller written for the RSPI firmware.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.Capture.DataCaptureControllerBase" />
	public class AD738XDataCaptureController :DataCaptureControllerBase
	{
		#region Private Members
			public IFpga fpga;
			public IController ctrl;
			/// <summary>
			/// These arrays are indexed together with spiMhz: index 2 for 40 MHz, 1 for 60 MHz, and
			/// 0 for any other value.
			/// </summary>
			private uint[] spi_freq_register = { 0x1060001, 0x1060002, 0x1060004 };
			private int[] fpga_freq_multiplier = { 0x27100, 0x1D4C0, 0x13880 };
			protected int totalReadByteCount;
			protected int spiMhz;
			protected int sdomode;
			protected int osmode;
			protected uint spifreq;
			protected uint sampleRegData;
			protected uint divider;
			protected uint enbits;
			protected IBitField alertEn;
			protected AD738XChip parentDevice;
			protected string board;
			protected int resBoost;		
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="AD738XDataCaptureController"/> class
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="rawStreamProcessor">The raw stream processor.</param>
		public AD738XDataCaptureController(IDataCaptureDevice parent, IByteProcessor rawStreamProcessor)
			: base(parent, rawStreamProcessor)
		{
			CanStream = false;
			IMemoryMapDevice chip = (IMemoryMapDevice)parent;
			alertEn = chip.MemoryMap.BitFields.First(b => b.UniqueId.Equals("ALERT_EN"));
		}

		#region DataCaptureControllerBase implementation

		/// <summary>
		/// Subclasses should sent the following properties of the DataCaptureBase.GlobalCaptureSettings
		/// 
		///   -Resolution
		///   -Encoding
		///   -SampleCount
		///   -SampleFrequencyHz
		///   -SampleRepsonseFrequencyHz
		///   -NumberOutOfRangeSamples
		///   -SettlingSampleCount
		///   
		/// This routine is called at the beginning of a capture
		/// </summary>
		protected override void DoApplyCaptureSettings()
		{
			StandardCaptureChip captureDevice = (StandardCaptureChip)Parent;
			// Must run before GetParameterAccess and before the channel count is read, because it
			// rebuilds ChannelSequence.
			DoConfigureChannels();
			GetParameterAccess(captureDevice);
			int activeChans = captureDevice.ChannelConfiguration.ChannelSequence.Count();

            
            int freqTarget = spiMhz == 40 ? fpga_freq_multiplier[2] : spiMhz == 60 ? fpga_freq_multiplier[1] : fpga_freq_multiplier[0];
            GetSampleCount(parentDevice.validatedSampleCount.Data, out sampleRegData);

            if (board.Contains("-4"))
			{
				// Bit 0 of enbits enables resolution boost, except on the AD7381-4.
				if (((int)parentDevice.Parameters["RES"].Data == 1) && board != "AD7381-4")
				{
					enbits = 0b001;
				}
				else
				{
					enbits = 0b000;
				}
			// For the 4-channel boards, SDO mode 0 adds bit 1, mode 2 adds nothing, and any other
			// mode adds bit 2.
			if(sdomode == 0)
				{
					enbits += 0b010;
				}
			else if(sdomode ==2)
				{
					enbits +=0b000;
				}
			else
				{
					enbits +=0b100;
				}

			}
            else
            {
				if (((int)parentDevice.Parameters["RES"].Data == 1) && board != "AD7381" && board != "AD7388")
				{
					enbits = 0b001;
				}
				else
				{
					enbits = 0b000;
				}

				if(sdomode == 1)
				{
					enbits +=0b100;
				}
			};
			
            // Integer division, so the divider rounds down. For example 0x13880 (80000) divided by
            // a MaxFs of 4000 gives 20. MaxFs must not be zero.
            divider = (uint)(freqTarget / parentDevice.MaxFs.Data);
			divider |= 0x1100000; // SAMPLERATEDIV
			enbits |= 0x1010000; // SCLK Edge: rising

			spifreq = spiMhz == 40 ? spi_freq_register[2] : spiMhz == 60 ? spi_freq_register[1] : spi_freq_register[0];


			captureDevice.GlobalCaptureSettings.BytesPerSample = 2;
				if (parentDevice.RES_Boost.Data && board != "AD7381" && board != "AD7388")
				{
					captureDevice.GlobalCaptureSettings.BytesPerSample = 4;
				}
			captureDevice.GlobalCaptureSettings.SampleCount = parentDevice.validatedSampleCount.Data;
			// MaxFs is multiplied by 1000 here, so it is held in kHz.
			captureDevice.GlobalCaptureSettings.SampleFrequencyHz = (parentDevice.MaxFs.Data*1000);
			captureDevice.GlobalCaptureSettings.DisplayScale = (double)parentDevice.Refvoltage.Data /
				System.Math.Pow(2, captureDevice.GlobalCaptureSettings.Resolution - 1);
			captureDevice.GlobalCaptureSettings.Encoding = board == "AD7386" || board == "AD7388"|| board == "AD7386-4" ? BinaryNumberFormat.TwosComplement : BinaryNumberFormat.Unsigned;
			captureDevice.GlobalCaptureSettings.DisplayUnits = Units.Volts;

			// The product is cast to int, so a large sample count times 8 channels times 4 bytes
			// can overflow.
			totalReadByteCount = (int)(captureDevice.GlobalCaptureSettings.SampleCount * activeChans *
										captureDevice.GlobalCaptureSettings.BytesPerSample);
			if (board == "AD7386" || board == "AD7388")
			{
				if((int)captureDevice.Parameters["SEQ"].Data == 1)
				{
					// With SEQ set, the sample-count exponent goes up by one, which doubles the
					// count; fpgaRegistryWriter then adds one more.
					sampleRegData += 1;
				}
			}



		}

		/// <summary>
		/// Gets handle to the device parameter access.
		/// </summary>
		/// <param name="captureDevice">The capture device.</param>
		protected void GetParameterAccess(StandardCaptureChip captureDevice)
		{
			parentDevice = (AD738XChip)captureDevice;
			spiMhz = parentDevice.spifreq.Data;
			sdomode = parentDevice.SDO_mode.Data;
			osmode = parentDevice.Os_mode.Data;
			board = parentDevice.connectedBoard;
			// The alert flag is reset at the start of each capture; DoRunCapture sets it again if
			// an alert appears in the data.
			parentDevice.alertIndicator.Data = false;
			resBoost = parentDevice.RES.Data;

		}

        //Based on the board attached, channel configuration sequence sent to ADC during data capture.
        private void DoConfigureChannels()
		{
			if (!Parent.Sequences.TryGetSequence(DeviceSequenceId.ConfigureChannels, out DeviceSequenceTransaction pConfigSeq))
			{
				throw new Exception<ResolveExceptionArgs>(new ResolveExceptionArgs(), "Could not resolve the configure channels sequence!");
			}

			pConfigSeq.IsSilent = true;

			TransactionManager.ExecuteTransaction(pConfigSeq);
			pConfigSeq.TryThrow();
		}

		/// <summary>
		/// Subclasses should execute the specific instructions necessary to kick off the data capture. Write to the instrument memory
		/// map, run acquisition threads, read back data, etc.
		/// </summary>
		/// <param name="token">The cancellation Token</param>
		/// <returns></returns>
		protected override byte[] DoRunCapture(CancellationToken token)
		{
			int timeoutLock = 200;
			uint[] dummy = null;
            byte[] outByte= null;
            ushort[] outShort = null;
			CheckHandler();
            ctrl.Lock(timeoutLock);
			try
            {
				//Writes relevant registers based on settings chosen by user.
				fpgaRegistryWriter(); 

				//Start Capture
				do
				{	
					//Sleep to ensure capture doesn't immediately end prematurely.
					Thread.Sleep(100); 
					// Polls the status word until bit 2 is set. There is no timeout, and the
					// cancellation token is not checked here.
					fpga.fpgaControl(new uint[] { 0x814A0000 }, 1, ref dummy);
				}while ((dummy[0] & 0x00000004) == 0);

				//if capture is done, read values in data register.
				fpga.fpgaReadU16(totalReadByteCount,out outShort,0);
				outByte = new byte[totalReadByteCount];
				
				//Data processing depending on resolution and channel applied.
				byte temp, temp2;
				byte[] dummyByte = null;
				Array.Resize(ref dummyByte, totalReadByteCount);
				// Only odd 16-bit words are shifted right, to drop unused low bits before the
				// samples are reordered.
				if (board.Contains("AD7381") && resBoost == 0)
				{
					int shiftNum = 2;
					for(int i=1;i<outShort.Length;i+=2)
					{
						outShort[i] >>= shiftNum;
					}
				}
				if(board.Contains("AD7388"))
				{
					int shiftNum = resBoost == 0 ? 4 : 2;
					for(int i=1;i<outShort.Length;i+=2)
					{
						outShort[i] >>= shiftNum;
					}
				} 
				// The copy starts at byte offset totalReadByteCount / 2 into outShort, not at
				// offset zero.
				Buffer.BlockCopy(outShort, totalReadByteCount / 2, dummyByte, 0, totalReadByteCount);
				// Each 4-byte group is reordered. Bit 7 of byte 0 is the alert flag: a clear bit
				// raises the alert when ALERT_EN is 1, and the bit is then masked off.
				for (int i = 0; i < totalReadByteCount; i += 4)
				{
					temp = dummyByte[i + 3];
					dummyByte[i + 3] = dummyByte[i + 1];
					temp2 = dummyByte[i];
					if (((temp2 & 0x80) == 0) && (int)alertEn.Data == 1)
					{
							((AD738XChip)Parent).alertIndicator.Data = true;
					}
					temp2 = (byte)(temp2 & 0b01111111);
					dummyByte[i] = dummyByte[i + 2];
					dummyByte[i + 1] = temp;
					dummyByte[i + 2] = temp2;
				}

				Buffer.BlockCopy(dummyByte, 0, outByte, 0, totalReadByteCount);

				return outByte;
			}
			finally
			{
				ctrl.Unlock();
				ctrl = null;
				fpga = null;
			}
		}

		/// <summary>
		/// Writes relevant registers based on settings chosen by user.
		/// </summary>
		protected void fpgaRegistryWriter()
		{
			uint[] dummy =null;
			fpga.fpgaControl(new uint[] { spifreq }, 0, ref dummy);
			fpga.fpgaControl(new uint[] { divider }, 0, ref dummy);
			// The sample-count word is written plus one, on top of any SEQ increment made in
			// DoApplyCaptureSettings.
			fpga.fpgaControl(new uint[] { sampleRegData + 1 }, 0, ref dummy);
			fpga.fpgaControl(new uint[] { enbits }, 0, ref dummy);
			fpga.fpgaControl(new uint[] { 0x1400002 }, 0, ref dummy);
		}

		/// <summary>
		/// Field eval board connection and frame information from Handler
		/// </summary>
		protected void CheckHandler()
		{
			IEvalConnector c = null;
			IObjectNode x = Parent;
			//Handler stuff
			ctrl = x.ResolveController(null, out c);
			ctrl.Lock(1000);

				try
				{
					if (ctrl.TryGetInterface(out fpga))
					{
						fpga.fpgaControlSClk = 2500000;
						// Configures the external bus timing used by fpgaReadU16 in DoRunCapture.
						fpga.ebiuAMBCTL0 =0x14541454;
					}
				}
				finally
				{
					ctrl.Unlock();
				}
		}
		#endregion

		/// <summary>
		/// Computes the register value for the given sample count.
		/// </summary>
		/// <param name="inputSampleCount">The input sample count.</param>
		/// <param name="sampleRegData">The sample reg data.</param>
		protected void GetSampleCount(int inputSampleCount, out uint sampleRegData)
		{
			// Each step of the low nibble doubles the count, from 4 for 4096 up to 0xB for 524288.
			// Any count not in the table falls back to 65536.
			switch (inputSampleCount)
			{
				case 4096:
					sampleRegData = 0x1410004;
					break;
				case 8192:
					sampleRegData = 0x1410005;
					break;
				case 16384:
					sampleRegData = 0x1410006;
					break;
				case 32768:
					sampleRegData = 0x1410007;
					break;
				case 65536:
					sampleRegData = 0x1410008;
					break;
				case 131072:
					sampleRegData = 0x1410009;
					break;
				case 262144:
					sampleRegData = 0x141000A;
					break;
				case 524288:
					sampleRegData = 0x141000B;
					break;
				default:
					sampleRegData = 0x1410008;
					break;

			}

		}
	}

}
