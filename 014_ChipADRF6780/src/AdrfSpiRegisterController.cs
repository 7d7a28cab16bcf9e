using System;
using System.Linq;
using System.Numerics;
using System.Text;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Numerics;

namespace Chip.ADRF6780
{
    /// <summary>
    /// Class AdrfSpiRegisterController.
    /// </summary>
    public class AdrfSpiRegisterController : SpiRegisterControllerBase
    {
        /// <summary>
        /// The read enable bit location
        /// </summary>
        private int readEnableBit;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdrfSpiRegisterController"/> class.
        /// </summary>
        public AdrfSpiRegisterController() : base(false, 8, 8, 16)
        {
            // 64 sets bit 6 of the address, which marks a frame as a read.
            readEnableBit = 64;
        }

        /// <summary>
        /// Gets the read enable bit.
        /// </summary>
        /// <value>The read enable bit.</value>
        protected int ReadEnableBit
        {
            get { return readEnableBit; }
        }

        /// <summary>
        /// Processes the raw read data.
        /// </summary>
        /// <param name="reg">The register.</param>
        /// <param name="wordBytes">Data read from the device, translated into bytes.</param>
        /// <returns>System.Numerics.BigInteger.</returns>
        protected override BigInteger ProcessRawReadData(IRegister reg, byte[] wordBytes)
        {
            // The mask keeps the payload and the parity bit below it; with wordBytes of 0xFF 0xFF
            // 0x01 and a width of 16 it gives 0x1FFFF.
            BigInteger wordPayload = new BigInteger(wordBytes) & (BigInteger)((1 << (PayloadWidth + 1)) - 1);
            // Parity is checked over the payload together with the read address placed above bit
            // PayloadWidth, as the frame was sent.
            if (ArrayExtensions.GetOddParity((wordPayload | (BigInteger)((reg.Address | ReadEnableBit) << (PayloadWidth + 1))).ToByteArray()) == 0)
            {
                // Sets bit 16, which becomes bit 15 after the shift that drops the parity bit.
                wordPayload |= (BigInteger)(1 << 16);
            }
            // Bit 0 holds the parity bit, so the shift leaves the register data.
            return wordPayload >> 1;
        }

        /// <summary>
        /// Gets the read command bytes.
        /// </summary>
        /// <param name="reg">The register.</param>
        /// <returns>System.Byte[].</returns>
        protected override byte[] GetReadCommandBytes(IRegister reg)
        {
            if (DuplexReadRequired == true)
            {
                return ((BigInteger)((reg.Address | ReadEnableBit) << (PayloadWidth + 1))).ToByteArray();
            }
            else
            {
                // The uint gives four command bytes, with bit 0 left clear.
                return BitConverter.GetBytes((uint)((reg.Address | ReadEnableBit) << 1));
            }
        }

        /// <summary>
        /// Gets the write command bytes.
        /// </summary>
        /// <param name="reg">The register.</param>
        /// <returns>System.Byte[].</returns>
        protected override byte[] GetWriteCommandBytes(IRegister reg)
        {
            // The frame layout is the address above bit PayloadWidth, the data shifted left by
            // one, and bit 0 kept free for parity.
            var writeBuffer = (BigInteger)(reg.Address << (PayloadWidth + 1)) | (((IBitElement)reg).Data << 1);
            var result = writeBuffer.ToByteArray();
            if (ArrayExtensions.GetOddParity(result) == 0)
            {
                // If the frame has an even number of ones, setting bit 0 makes the count odd.
                result[0] |= 1;
            }
            return result;
        }
    }
}
