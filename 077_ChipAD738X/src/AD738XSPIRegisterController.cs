using System;
using System.Linq;
using System.Threading;
using Chip.AD738X.SdpSupport;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using sdpApi1.Peripherals;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Objects;
using System.Numerics;
using DortaTor.Csa;

namespace Chip.AD738X
{
	/// <summary>
	/// SPI controller for the  RSPI firmware
	/// </summary>
	public class AD738XSPIRegisterController : RegisterControllerBase
	{
		#region Private Members
			/// <summary>
			/// Set by CheckHandler and cleared again in the finally blocks of WriteRegisters and
			/// ReadRegisters, so every register access must call CheckHandler first.
			/// </summary>
			private IFpga fpga;
			private IMemoryMapDevice chip;
			private IController ctrl;
			private IBitField crc_w;
			private IBitField crc_r;
			#endregion

		#region Accessors
		/// <summary>
		/// The WRT bit used to distinguish a write from a read. If set, this is a write
		/// </summary>
		protected int WriteEnableBit
		{
			get { return writeEnableBit; }
		}
		/// <summary>
		/// Command word layout: bit 25 sets the write type, bit 23 marks a write, bits 22..20 carry
		/// the register address, bits 19..16 and 7..0 carry data.
		/// </summary>
		private int writeEnableBit = 1 << 23;
		private int addressMask = 7;
		private int writetype = 1 << 25;
		#endregion
		/// <summary>
		/// Initializes a new instance of the <see cref="AD738XSPIRegisterController"/> class.
		/// </summary>
		public AD738XSPIRegisterController(IMemoryMapDevice chip)
		{
			this.chip = chip;
			crc_w = chip.MemoryMap.BitFields.First(b => b.UniqueId.Equals("CRC_W"));
			crc_r = chip.MemoryMap.BitFields.First(b => b.UniqueId.Equals("CRC_R"));
		}

		#region RegisterControllerBase implementations

		/// <summary>
		/// Gets the read command bytes for a register
		/// </summary>
		/// <param name="reg">The reg.</param>
		/// <returns></returns>
		protected override byte[] GetReadCommandBytes(IRegister reg)
		{
			// Bit 31 is set and bit 23 is clear, so this is a read; the 3-bit address lands at
			// bits 22..20, for example address 2 gives 0x82200000.
			byte[] opCodeCached = BitConverter.GetBytes((writetype | ((reg.Address & addressMask) << 20) | unchecked((int)0x80000000)));
			// The same 4-byte command is repeated three times because ReadRegisters clocks out
			// three words and keeps the reply to the last one.
			byte[] opCodeBytes = new byte[12];

			System.Array.Copy(opCodeCached, opCodeBytes, opCodeCached.Length);
			System.Array.Copy(opCodeCached, 0, opCodeBytes, opCodeCached.Length, opCodeCached.Length);
			System.Array.Copy(opCodeCached, 0, opCodeBytes, opCodeCached.Length * 2, opCodeCached.Length);

			return opCodeBytes;
		}

		/// <summary>
		/// Gets the write command bytes for a register
		/// </summary>
		/// <param name="reg">The reg.</param>
		/// <returns></returns>
		protected override byte[] GetWriteCommandBytes(IRegister reg)
		{
			int dataToWrite = (int)reg.Data;
			// Data above bit 7 is shifted to bits 16 and up, and bits 15..8 stay clear for the CRC
			// byte that CalculateCRC ORs in.
			int n1 = dataToWrite >> 8;                  // Get upper bits
			int n2 = dataToWrite & 0b11111111;            // Get last 8-bits


			// For example address 1 with data 0x0123 gives 0x02000000 | 0x800000 | 0x100000 |
			// 0x10000 | 0x23 = 0x02910023.
			return BitConverter.GetBytes(writetype | writeEnableBit | ((reg.Address & addressMask) << 20) | (n1 << 16) | (n2));
		}

		/// <summary>
		/// Processes the read back data from a single register
		/// </summary>
		/// <param name="reg">The register.</param>
		/// <param name="wordBytes">The data read backed, including any padding.</param>
		/// <returns></returns>
		protected override System.Numerics.BigInteger ProcessRawReadData(IRegister reg, byte[] wordBytes)
		{
			// Data read back from AD738X is 12 bits, on the first 12 active bits in the register
			return new BigInteger(BitConverter.ToInt32(wordBytes, 8) & 0b111111111111);
		}

        #endregion

		/// <summary>
		/// Register Controller's WRITE Method
		/// </summary>
		/// <param name="registers"></param>
		public override void WriteRegisters(params IRegister[] registers)
        {
			uint[] fpgaWriteBools = null;
            CheckHandler();
            ctrl.Lock(1000);
            try
            {
                foreach (IRegister t in registers)
                {
					uint regData = BitConverter.ToUInt32(this.GetWriteCommandBytes(t), 0);
					// The four branches pair the stored CRC_W value with its dirty flag. A write
					// that changes CRC_W uses the new setting, so CRC is applied when the value is
					// off but dirty, or on and not dirty.
					if (crc_w.Data == 0 && crc_w.IsDirty == false)
					{
						// The first and last words bracket the SPI word (they differ only in the
						// lowest bit), so CSn stays asserted for the whole command.
						fpga.fpgaControl(new uint[] { 19922944, regData, 19922945 }, 0, ref fpgaWriteBools);
					}
					else if (crc_w.Data == 0 && crc_w.IsDirty == true)
					{
						regData = CalculateCRC(regData);
						// The CRC write sends two extra control words around the command; the
						// order matches the sequence in the other CRC branch.
						fpga.fpgaControl(new uint[] { 19922944, 1200008, regData, 18874370, 19922945 }, 0, ref fpgaWriteBools);
					}
					else if (crc_w.Data != 0 && crc_w.IsDirty == false)
					{
						regData = CalculateCRC(regData);
						fpga.fpgaControl(new uint[] { 19922944, 1200008, regData, 18874370, 19922945 }, 0, ref fpgaWriteBools);
					}
					else if (crc_w.Data != 0 && crc_w.IsDirty == true)
					{
						fpga.fpgaControl(new uint[] { 19922944, regData, 19922945 }, 0, ref fpgaWriteBools);
					}
				}
            }
            finally
            {
                ctrl.Unlock();
                // Dropping the handles makes the next call go through CheckHandler, which resolves
                // the controller again.
                ctrl = null;
                fpga = null;
            }
        }

		//CRC Calculate
		private uint CalculateCRC(uint dataIn)
		{
			uint dataOut;
			// 0b100000111 is the polynomial x^8 + x^2 + x + 1, giving an 8-bit CRC.
			int GENERATOR = 0b100000111;
			// Packs the upper data bits and the low byte into bits 15..0, dropping the command
			// bits above bit 23.
			byte[] regbytearr = BitConverter.GetBytes((((dataIn & 0xFF0000) >> 8) | (dataIn & 0xFF)));
			regbytearr[3] = 0xFF; //Adding 32 clk pulses worth of 1's where the writeCRC bits would go
			int crc = 0;

			// Bytes are fed from the highest index down, so the 0xFF byte goes first, followed by
			// the packed data from its most significant byte.
			for (int i = regbytearr.Length - 1; i >= 0; i--)

			{
				crc = crc ^ regbytearr[i];
				crc = crc << 8;

				for (int j = 8; j > 0; j--)
				{
					if ((crc & (0x100 << (j - 1))) != 0)
					{
						// Bitwise long division: each set bit above bit 7 is cleared by the
						// generator shifted to line up with it, leaving an 8-bit remainder.
						crc = crc ^ (GENERATOR << (j - 1));
					}
				}
			}

			// The 8-bit remainder fills bits 15..8, which GetWriteCommandBytes leaves at zero.
			dataOut = dataIn | (uint)(crc << 8);

			return dataOut;

		}

        /// <summary>
        /// Register values are read from the FPGA
        /// </summary>
        /// <param name="registers"></param>
        /// <returns></returns>
        public override BigInteger[] ReadRegisters(params IRegister[] registers)
        {
	        uint[] dummy = null;
	        byte[] response = null;
	        int i = 0;
	        BigInteger[] vals = new BigInteger[registers.Length];

	        CheckHandler();

	        ctrl.Lock(1000);

	        try
	        {
		        //Cycle CSn to reset the shift register, reset the SPI FSM if this FPGA firmware has one.
		        fpga.fpgaControl(new uint[] { 18874370, 19922945 }, 0, ref dummy);

		        foreach (IRegister reg in registers)
		        {
			        //Assert CSn low
			        fpga.fpgaControl(new uint[] { 19922944 }, 0, ref dummy);
			        // Only the low 32 bits of the 12-byte command are used; the same word is then
			        // sent three times.
			        uint spiReadBytes = BitConverter.ToUInt32(this.GetReadCommandBytes(reg), 0);
			        //Clock out 3 bytes while CSn is asserted low and get the response
			        fpga.fpgaControl(Enumerable.Repeat(spiReadBytes, 3).ToArray(), 3, ref dummy);
			        //Convert the response to a byte array
			        response = dummy.SelectMany(d => BitConverter.GetBytes(d)).ToArray();
			        //Now extract the relevant bytes based on the endianness of the incoming data fromthe CPU
			        vals[i] = ProcessRawReadData(reg, response);
			        i++;
			        //Reset CSn
			        fpga.fpgaControl(new uint[] { 19922945 }, 0, ref dummy);
		        }
		        return vals;
	        }finally
	        {
		        ctrl.Unlock();
                ctrl = null;
                fpga = null;
	        }

        }
		/// <summary>
		/// Field eval board connection and frame information from Handler
		/// </summary>
		protected void CheckHandler()
		{
			// Access stays None unless the FPGA interface resolves, so a missing FPGA leaves the
			// controller without IO access.
			DeviceControllerAccess previousState =
				DeviceControllerAccess.None;

			try
			{
				IEvalConnector c = null;
				ctrl = Parent.ResolveController(null, out c);
				ctrl.Lock(1000);

				try
				{
					if (ctrl.TryGetInterface(out fpga))
					{
						// The SPI clock is set again on every resolve because these handles are
						// cleared after each operation.
						fpga.fpgaControlSClk = 2500000;
						previousState = DeviceControllerAccess.ReadWrite;
					}
				}
				finally
				{
					ctrl.Unlock();
				}
			}
			finally
			{
				Access = previousState;
			}
		}
	}
}
