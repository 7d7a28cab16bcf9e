/*
 * Builds SPI command words for a device whose address word uses its top bit as a read-enable flag.
 * Read commands set that bit, and write commands put the masked address above the register data.
 * Read results become BigIntegers, masked to the payload width when duplex reads return command
 * and data in one word. The masks are derived from the address width already set by the base
 * constructor.
 */
using System;
using System.Numerics;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Hardware.Protocol;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
    /// <summary>
    ///     A Standard RALDAREN SPI register controller with a read enable bit in the address command
    /// </summary>
    public class RaldarenSpiRegisterController : SpiRegisterControllerBase
    {
        private int addressMask = 0xFFFF;

        private int readEnableBit = 0x8000;

        public RaldarenSpiRegisterController(int addressWidth, int regWidth)
            : base(false, addressWidth, addressWidth, regWidth)
        {
            SetupOrCheckMasks(addressWidth, regWidth);
        }

        public RaldarenSpiRegisterController(bool isWriteOnly, int addressWidth, int regWidth)
            : base(isWriteOnly, addressWidth, addressWidth, regWidth)
        {
            SetupOrCheckMasks(addressWidth, regWidth);
        }

        /// <summary>
        /// Keeps the field defaults 0x8000 and 0xFFFF, which match the 16-bit address width of the
        /// base default constructor.
        /// </summary>
        public RaldarenSpiRegisterController()
        {
        }

        protected int ReadEnableBit
        {
            get { return (readEnableBit); }
        }

        protected int AddressMask
        {
            get { return (addressMask); }
        }

        protected int AddressWidth
        {
            get { return WriteCommandWidth; }
        }

        protected int RegisterWidth
        {
            get { return PayloadWidth; }
        }

        /// <summary>
        /// The parameters are not used; the masks follow AddressWidth. An AddressWidth of 16 gives
        /// read-enable 0x8000 and mask 0xFFFF, and 12 gives 0x800 and 0xFFF.
        /// </summary>
        protected bool SetupOrCheckMasks(int addressWidth, int regWidth)
        {
            readEnableBit = 1 << (AddressWidth - 1);
            addressMask = (1 << AddressWidth) - 1;
            return (true);
        }

        protected override BigInteger ProcessRawReadData(IRegister reg, byte[] wordBytes)
        {
            if (DuplexReadRequired)
            {
                // The duplex word holds the command bits above the payload, so only the low
                // PayloadWidth bits are kept; a 12-bit payload uses mask 0xFFF.
                return ((new BigInteger(wordBytes) & ((BigInteger.One << PayloadWidth) - 1)));
            }

            return (new BigInteger(wordBytes));
        }

        protected override byte[] GetReadCommandBytes(IRegister reg)
        {
            // Duplex example with a 12-bit address and payload and address 0x12: 0x812 shifted by
            // 12 is 0x812000, which encodes as 00 20 81 plus a 00 sign byte that ReadRegisters
            // drops. Half-duplex example with a 16-bit address: 0x8012 encodes as 12 80 00 00, and
            // only the first two bytes are sent.
            return
                DuplexReadRequired
                    ? ((((BigInteger) (reg.Address & AddressMask) | ReadEnableBit) << PayloadWidth).ToByteArray()) // Little endian order: Reg addr byte last, placeholder bytes first
                    : BitConverter.GetBytes((UInt32) (reg.Address & AddressMask | ReadEnableBit));
        }

        protected override byte[] GetWriteCommandBytes(IRegister reg)
        {
            // The read-enable bit is not added here. For address 0x12, an 8-bit payload and data
            // 0x34, the value is 0x1234, encoded as bytes 34 12.
            return ((((BigInteger) ((reg.Address & AddressMask) << PayloadWidth)) | reg.Data).ToByteArray()); // Little endian order: Reg addr byte last, placeholder bytes first
        }
    }
}
