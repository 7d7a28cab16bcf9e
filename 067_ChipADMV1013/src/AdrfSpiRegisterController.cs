/*
 * Builds and decodes SPI frames for the chip. Each frame places the register address, with bit 64
 * set for reads, above the payload and keeps bit 0 for parity. Writes are sent one at a time as
 * 24-bit half-duplex transfers. A write to register 0x0A is wrapped between two fixed frames.
 */
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Standard;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Transactions;
using System;
using System.Numerics;

namespace Chip.ADMV1013
{
	public class AdrfSpiRegisterController : SpiRegisterControllerBase
	{
		private int readEnableBit, registerLength;

		byte[] bitsToWrite;
		public AdrfSpiRegisterController() : base(false, 8, 8, 16)
		{
			this.readEnableBit = 64;
		}
		protected int ReadEnableBit
		{
			get { return this.readEnableBit; }
		}
		protected override BigInteger ProcessRawReadData(IRegister reg, byte[] wordBytes)
		{
			// Keeps the payload and the parity bit below it from the received word.
			BigInteger bytes = (new BigInteger(wordBytes) & ((1 << (this.PayloadWidth + 1)) - 1));

			// The read-request frame is rebuilt around the received bits. If its odd-parity check
			// returns 0, bit 16 is set before the shift, so bit 15 of the result marks that case.
			if (0 == ((bytes | (((reg.Address | this.ReadEnableBit) << (PayloadWidth + 1)))).ToByteArray().GetOddParity()))
			{
				bytes |= 0x10000;
			}
			// Drops the parity bit so the payload starts at bit 0.
			return bytes >> 1;
		}
		protected override byte[] GetReadCommandBytes(IRegister reg)
		{
			if (this.DuplexReadRequired)
			{
				return ((BigInteger)((reg.Address | this.ReadEnableBit) << (PayloadWidth + 1))).ToByteArray();
			}
			// Without duplex, only the address and read bit are sent, shifted past the parity
			// position.
			return BitConverter.GetBytes(((reg.Address | this.ReadEnableBit) << 1));
		}

		protected override byte[] GetWriteCommandBytes(IRegister reg)
		{
			// The payload is shifted left by one to leave bit 0 free for parity.
			// BigInteger.ToByteArray is little-endian, so bytes[0] holds that bit.
			BigInteger regData = ((reg.Address << (PayloadWidth + 1)) | (reg.Data << 1));

			byte[] bytes = regData.ToByteArray();
			if (0 == bytes.GetOddParity())
			{
				bytes[0] |= (1);
			}
			
			return bytes;
		}
		public override void WriteRegisters(params IRegister[] registers)
		{
			this.CheckHandler();
			foreach (Register reg in registers)
			{
				
				registerLength = 24;
				
				// Register 0x0A gets one fixed frame before its own write and another after it.
				if (reg.Address == 0x0A)
				{
					bitsToWrite = BitConverter.GetBytes(0x0148);
					this.SpiWriteThisData(bitsToWrite, registerLength);
					this.SpiWriteThisData(this.GetWriteCommandBytes(reg), registerLength);
					bitsToWrite = BitConverter.GetBytes(0x010209);
					this.SpiWriteThisData(bitsToWrite, registerLength);
				}
				else
				{
					this.SpiWriteThisData(this.GetWriteCommandBytes(reg), registerLength);
				}
			}
		}

		private void SpiWriteThisData(byte[] bitsToWrite, int writeLength)
		{
			this.SpiWriter.TryConfigure<ISpiWriteReadHandler>(spi =>
			{
				spi.HalfDuplex = true;
			},
								spi =>
								{
									spi.BitsPerWriteWord = writeLength;
								},
								spi =>
								{
									spi.BitsPerTransfer = writeLength;
								},
								spi =>
								{
									spi.WriteBytes = bitsToWrite;
								},
										spi =>
										{
											spi.WriteWordCount = 1;
										}
, spi =>
{
	spi.ReadWordCount = 0;
}
								);

			// The half-duplex setup, 24-bit length, single write word and zero read words are all
			// configured on SpiWriter before each execution.
			TransactionManager.ExecuteTransaction(this.SpiWriter);
		}


	}
}
