using System;
using System.Numerics;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.Chips.Custom
{
	/// <summary>
	/// The base is given 8-bit address and data widths in a 16-bit word.
	/// </summary>
	public class AdrfSpiRegisterController : SpiRegisterControllerBase
	{
		private readonly int readEnableBit;

		public AdrfSpiRegisterController()
			: base(false, 8, 8, 16)
		{
			// Bit 6 of the address marks a read.
			this.readEnableBit = (0x1 <<6) ; //bit 6 enable read
		}

		protected int ReadEnableBit => this.readEnableBit;

		/// <summary>
		/// The word carries a trailing parity bit, so the data is shifted right by one after
		/// masking to the payload width plus the parity bit.
		/// </summary>
		protected override BigInteger ProcessRawReadData(IRegister reg, byte[] wordBytes)
		{
			var resultBigInt = new BigInteger(wordBytes) & ((1 << (this.PayloadWidth + 1)) - 1);
			// When the masked word has even parity, bit 16 is set before the shift.
			if (resultBigInt.ToByteArray().GetOddParity() == 0)
				resultBigInt |= (0x1 << 16);
			return resultBigInt >> 1;
		}

		protected override byte[] GetReadCommandBytes(IRegister reg)
		{
			if (this.DuplexReadRequired)
				return ((BigInteger)((reg.Address | this.ReadEnableBit) << (this.PayloadWidth + 1))).ToByteArray();
			return BitConverter.GetBytes((uint)((reg.Address | this.ReadEnableBit) << 1));
		}

		protected override byte[] GetWriteCommandBytes(IRegister reg)
		{
			// Layout is address, data, then parity in bit 0; the data is shifted by one to leave
			// room for the parity bit.
			var bigWord = (BigInteger)(reg.Address << (this.PayloadWidth + 1)) | (reg.Data << 1);
			var byteRep = bigWord.ToByteArray();
			// Bit 0 is set when the ones count is even, so the word always has odd parity.
			if (byteRep.GetOddParity() == 0) byteRep[0] |= 0x1;
			return byteRep;
		}
	}
}
