/*
 * Adds a block read to the RALDAREN SPI controller: one read command, built for the first
 * register, is followed by a single read word wide enough for every requested register, and the
 * result is split back into per-register values. It relies on the base class's CheckHandler to
 * create SpiReader and temporarily widens that reader's word settings. Afterwards it restores the
 * read word width. Block writes are refused, and block reads are refused whenever the widths force
 * duplex reads.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Transactions;
using Math = System.Math;

namespace DortaTor.Csa.Evaluation.Chips.Standard
{
    public class RaldarenSpiExtendedRegisterController : RaldarenSpiRegisterController, IExtendedRegisterController
    {
        private readonly bool canRead = true;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Reviewed, potentially used for dependency injection.")]
        private readonly bool canWrite = true;
        private readonly int maxBlockByteCount = int.MaxValue;

        /// <summary>
        /// maxBlockByteCount is stored and exposed through MaxBlockByteCount. The shorter
        /// constructors keep the int.MaxValue default and leave extended reads allowed.
        /// </summary>
        public RaldarenSpiExtendedRegisterController(int addressWidth, int regWidth, bool allowExtendedRead, bool allowExtendedWrite, int maxBlockByteCount)
            : base(addressWidth, regWidth)
        {
            canRead = allowExtendedRead;
            canWrite = allowExtendedWrite;
            this.maxBlockByteCount = maxBlockByteCount;
        }

        public RaldarenSpiExtendedRegisterController(int addressWidth, int regWidth)
            : base(addressWidth, regWidth)
        {
        }

        /// <summary>
        /// Goes through the parameterless constructor chain to the base defaults: 16-bit address
        /// and command widths with 8-bit registers.
        /// </summary>
        public RaldarenSpiExtendedRegisterController()
        {
        }
        public bool CanReadExtended
        {
            // For example, a 12-bit address with 12-bit registers makes DuplexReadRequired true,
            // so this returns false even when extended reads were allowed.
            get { return canRead && !DuplexReadRequired; }
        }

        public virtual bool CanWriteExtended
        {
            get { return false; }
        }

        public int MaxBlockByteCount
        {
            get { return maxBlockByteCount; }
        }

        public virtual BigInteger[] ReadExtended(params IRegister[] registers)
        {
            var data = default(byte[]);
            var values = default(BigInteger[]);
            // First used as the byte length of the address word. With a 16-bit address,
            // GetReadCommandBytes returns the four little-endian bytes of a UInt32, and the resize
            // below keeps the low two, which hold the address and its read-enable bit.
            var packedRegisterDataBytes = AddressWidth/8;
            if (!CanReadExtended)
            {
                throw new InvalidOperationException("Extended read mode is not supported!");
            }

            if (registers == null || registers.Length == 0)
            {
                return new BigInteger[0];
            }

            CheckHandler();

            var addressBytes = GetReadCommandBytes(registers[0]);
            Array.Resize(ref addressBytes, packedRegisterDataBytes);

            // SPI reads are ALWAYS in full Bytes
            try
            {
                // The block is one write word of AddressWidth bits and one read word of
                // registers.Length × RegisterWidth bits, so three 8-bit registers are read as one
                // 24-bit word.
                SpiReader.TryConfigure<ISpiWriteReadHandler>(
                    s => s.WriteBytes = addressBytes,
                    s => s.HalfDuplex = true,
                    s => s.BitsPerWriteWord = AddressWidth,
                    s => s.BitsPerReadWord = registers.Length*RegisterWidth,
                    s => s.ReadWordCount = 1,
                    s => s.WriteWordCount = 1);
                TransactionManager.ExecuteTransaction(SpiReader);
                SpiReader.TryThrow();
                if (!SpiReader.TryGetResult(out data))
                {
                    throw new Exceptions.Exception<RegisterOperationExceptionArgs>(new RegisterOperationExceptionArgs(RegisterOperationError.ReadDataMissingOrInvalid), "Register Read failed, result not available");
                }

                // After the whole buffer is reversed, register i takes bytes i*n to i*n+n-1.
                // Register 0 therefore comes from the end of the received bytes.
                Array.Reverse(data);
                values = new BigInteger[registers.Length];
                // Now reused as the bytes per register, for example 2 for a 12-bit register.
                packedRegisterDataBytes = (int) Math.Ceiling(RegisterWidth/8d);
                // rawBytes is reused for every register and only its first packedRegisterDataBytes
                // bytes are overwritten. Its last byte therefore stays zero, and BigInteger
                // decodes each value as non-negative.
                var rawBytes = new byte[packedRegisterDataBytes + 1];
                for (var i = 0; i < registers.Length; i++)
                {
                    Array.Copy(data, i*packedRegisterDataBytes, rawBytes, 0, packedRegisterDataBytes);
                    if (packedRegisterDataBytes > 1)
                    {
                        // Multi-byte registers are flipped back to little-endian, leaving the sign
                        // byte at the end.
                        Array.Reverse(rawBytes, 0, packedRegisterDataBytes);
                    }

                    values[i] = ProcessRawReadData(registers[i], rawBytes);
                }
            }
            finally
            {
                //restore the transfer words to single word mode
                SpiReader.TryConfigure<ISpiWriteReadHandler>(
                    s => s.BitsPerReadWord = RegisterWidth);
            }

            return values;
        }

        /// <summary>
        /// Always throws, in line with CanWriteExtended returning false.
        /// </summary>
        public virtual void WriteExtended(params IRegister[] registers)
        {
            throw new InvalidOperationException("Extended write mode is not supported!");
        }
    }
}
