using System;
using System.IO;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Protocol;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Transactions;

namespace Chip.GenericFpga.HadFpgaSupport
{
    /// <summary>
    /// Provides an abstracted way to interface with the HadFpga read fifo.
    /// </summary>
    public class HadFpgaReadFifo
    {
        private const uint Fx3MemoryAddress = 0x40000000;       // 1 GB offset from space address
        private const uint Fx3FifoAddress = 0x0C018000;
        
        private const uint Fx3MemoryReadCommand = 0x10600000;   
        private const uint Fx3FifoReadCommand = 0x18600000;     
        private const uint Fx3ReadCommand = 0x30000000;         // 3h: control, 0: read

        private const uint Fx3FpgaMapOffset = 0x08000000;

        /// <summary>
        /// 2^21 four-byte words, so 8 MB. This is the largest length one data-path command is set
        /// up for in the chunked ReadTo path.
        /// </summary>
        private static readonly int MaxChunk = (int)Math.Pow(2, 21) * 4;
        
        private static readonly long MaxBytesToRead = 17179869179;
        
        private readonly bool isBidirectional;
        private readonly bool? isMemoryReadOverride;
        private readonly FifoAddress fifoAddress;
        private readonly RawWriteRegisterTransaction writer;
        private readonly RawReadRegisterTransaction reader;
        private IObjectNode fpgaChip;

        #region Public Constructors
        public HadFpgaReadFifo(IObjectNode fpgaChip)
            : this(fpgaChip, false)
        {

        }

        public HadFpgaReadFifo()
            : this(new FifoAddress())
        { }

        public HadFpgaReadFifo(FifoAddress fifoAddress)
        {
            // This constructor leaves FpgaChip unset, so register access and reads fail until
            // FpgaChip is assigned.
            this.fifoAddress = fifoAddress;
            writer = TransactionManager.TransactionBroker.Create<RawWriteRegisterTransaction>();
            reader = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();
        }

        public HadFpgaReadFifo(IObjectNode fpgaChip, bool isBidirectional)
            : this(fpgaChip, isBidirectional, null, new FifoAddress())
        {

        }

        public HadFpgaReadFifo(IObjectNode fpgaChip, bool isBidirectional, bool? isMemoryReadOverride, FifoAddress fifoAddress)
        {
            this.isBidirectional = isBidirectional;
            this.isMemoryReadOverride = isMemoryReadOverride;

            fpgaChip.AssertNotNull(nameof(fpgaChip));
            this.fifoAddress = fifoAddress;
            writer = TransactionManager.TransactionBroker.Create<RawWriteRegisterTransaction>();
            reader = TransactionManager.TransactionBroker.Create<RawReadRegisterTransaction>();

            FpgaChip = fpgaChip;
        }

        #endregion

        /// <summary>
        /// Returns <see langword="true"/> whether or not fifo is ready for read.
        /// </summary>
        public bool IsReadyForRead
        {
            get { return GetIsReadyForRead(); }
        }

        /// <summary>
        /// Gets a boolean indicating if an error has occurred captured on the JESD204B interface. The
        /// particular error detected could be checked by reading the JESD status register.
        /// </summary>
        /// <value>
        /// Returns <see langword="true"/> if the FIFO contains one or more errors.
        /// </value>
        public bool HasJesd204BError
        {
            get { return GetHasJesd204BError(); }
        }

        /// <summary>
        /// Gets or sets the fpga chip device object. This is the node that serves
        /// as the declared owner of the subordinate <see cref="ProtocolHandler"/>.
        /// </summary>
        /// <value>
        /// Returns the <see cref="IObjectNode"/> which serves as owner of all subordinate,
        /// declared chip nodes.
        /// </value>
        public IObjectNode FpgaChip
        {
            get { return fpgaChip; }
            set
            {
                // The reader and writer transactions take their context from the chip. Changing
                // the chip here retargets all later register access.
                fpgaChip = value;
                writer.Context = fpgaChip;
                reader.Context = fpgaChip;
            }
        }

        #region Public Virtual Methods
        /// <summary>
        /// For bidirection, will start the fill on Fifo_0.  For unidirection, this will start the fill of the matching fifo.
        /// </summary>
        /// <param name="fillLength">total length of data to be filled</param>
        public virtual void StartFill(int fillLength)
        {
            // fillLength counts 2-byte words. The multiply is done in long so a large int count
            // cannot overflow.
            StartFillBytes(fillLength * 2L);
        }

        /// <summary>
        ///  For bidirection, will start the fill on Fifo_0.  For unidirection, this will start the fill of the matching fifo.
        /// </summary>
        /// <param name="fillByteLength">Total length of data, in bytes, to be filled</param>
        public void StartFillBytes(int fillByteLength)
        {
            StartFillBytes((long)fillByteLength);
        }

        /// <summary>
        /// For bidirection, will start the fill on Fifo_0.  For unidirection, this will start the fill of the matching fifo.
        /// </summary>
        /// <param name="fillByteLength">Total length of data, in bytes, to be filled</param>
        public virtual void StartFillBytes(long fillByteLength)
        {
            // Converts bytes to 2-byte words, rounding up, so an odd byte count still captures its
            // last byte. For example, 7 bytes becomes 4 words.
            var roundedFillLength = fillByteLength % 2 == 0 ? (fillByteLength / 2) : (fillByteLength / 2) + 1;
            WriteFillLength(roundedFillLength);

            // The capture length must be written before the start flag, because the start command
            // uses whatever size register value is current.
            var resetAddress = isBidirectional ? fifoAddress.BidirectionalResets : fifoAddress.Resets;
            WriteRegister(resetAddress, fifoAddress.Flags.StartDataCaptureValue);
        }

        /// <summary>
        /// Reads the FIFO contents at the specified address.
        /// </summary>
        /// <param name="address">
        /// Address (usually 0 or 1) to read data from.
        /// </param>
        /// <param name="readLength">
        /// The number of words to read. Note, each word is 2 bytes and this parameter denotes the count of words, NOT bytes.
        /// </param>
        /// <returns>
        /// Returns an array of ushorts representing the FIFO contents at specified address.
        /// </returns>
        [Obsolete("Use ReadBytes instead as it is more efficient")]
        public virtual ushort[] Read(int address, int readLength)
        {
            // readLength counts words, so the byte count is twice that. The multiply is done in
            // int and overflows above int.MaxValue / 2 words.
            var rawData = ReadBytes(address, readLength * 2);
            var result = new ushort[readLength];
            Buffer.BlockCopy(rawData, 0, result, 0, rawData.Length);
            return result;
        }

        /// <summary>
        /// Reads the FIFO contents at the specified address.
        /// </summary>
        /// <param name="address">
        /// Address (usually 0 or 1) to read data from.
        /// </param>
        /// <param name="readByteLength">
        /// The number of bytes to read.
        /// </param>
        /// <returns>
        /// Returns an array of bytes representing the FIFO contents at specified address.
        /// </returns>
        public byte[] ReadBytes(int address, int readByteLength)
        {
            return ReadBytes(address, readByteLength, 1500);
        }

        /// <summary>
        /// Reads the FIFO contents at the specified address.
        /// </summary>
        /// <param name="address">
        /// Address (usually 0 or 1) to read data from.
        /// </param>
        /// <param name="readByteLength">
        /// The number of bytes to read.
        /// </param>
        /// <returns>
        /// Returns an array of bytes representing the FIFO contents at specified address.
        /// </returns>
        public virtual byte[] ReadBytes(int address, int readByteLength, int milliTimeout)
        {
            readByteLength.AssertInRange(0, int.MaxValue, nameof(readByteLength));

            // Readiness is checked before taking the controller lock. If the FIFO is not ready,
            // the method throws and no transfer is attempted.
            if (GetIsReadyForRead())
            {
                byte[] rawData = null;
                var fpgaController = fpgaChip.ResolveController(null, out IEvalConnector targetConnector);
                if(fpgaController == null)
                {
                    throw new InvalidOperationException("Could not resolve a controller!");
                }

                // The controller is held for the whole setup-and-read sequence, so other register
                // traffic cannot come between the data-path command and the transfer.
                fpgaController.Lock(1000);
                try
                {
                    fpgaController.TryGetInterface<ITransportSettings>(out var hadTransportSettings);

                    // The data-path length must be set before the read transaction runs, because
                    // the device streams exactly the configured number of words.
                    ConfigureFx3DataPath(readByteLength, fpgaController);

                    var protocolHandler = FpgaChip.LookupHandler("CsaFpgaWriteRead", null);
                    protocolHandler.IsSilent = true;
                    protocolHandler.TryConfigure("ReadAddress", address);
                    protocolHandler.TryConfigure<IGenericWriteReadHandler>(h => h.ReadCount = readByteLength, h => h.WriteCount = -1);
                    // The timeout scope covers only the transfer. If the controller has no
                    // ITransportSettings, the using block gets null and the default timeout
                    // applies.
                    using (hadTransportSettings?.WithTimeout(milliTimeout))
                    {
                        TransactionManager.ExecuteTransaction(protocolHandler);
                        protocolHandler.TryThrow();
                    }

                    if(!protocolHandler.TryGetResult(out rawData))
                    {
                        throw new InvalidOperationException("Could not get Read Data!");
                    }
                }
                finally
                {
                    fpgaController.Unlock();
                }
                return rawData;
            }
            else
            {
                throw new InvalidOperationException("Read cannot be performed because FIFO is not ready for readback.");
            }
        }

        /// <summary>
        /// Reads the FIFO contents at the specified address to the target <see cref="Stream"/>.
        /// </summary>
        /// <param name="address">
        /// Address (usually 0 or 1) to read data from.
        /// </param>
        /// <param name="readByteLength">
        /// The number of bytes to read.
        /// </param>
        /// <param name="target">
        /// The writeable stream that receives the FIFO contents.
        /// </param>
        public void ReadTo(int address, int readByteLength, Stream target)
        {
            readByteLength.AssertInRange(0, int.MaxValue, nameof(readByteLength));
            ReadTo(address, (long)readByteLength, target);
        }

        public virtual void ReadTo(int address, long readByteLength, Stream target)
        {
            target.AssertNotNull(nameof(target));
            if (!target.CanWrite)
            {
                throw new ArgumentException("The stream must be writeable!", nameof(target));
            }

            readByteLength.AssertInRange(0, MaxBytesToRead, nameof(readByteLength));
            var remainder = readByteLength % MaxChunk;
            // The tail that is left after removing whole 8 MB chunks must be zero or a power of
            // two. With 9 MB, the 1 MB remainder passes; with 9.5 MB, the 1.5 MB remainder is
            // rejected.
            if (remainder != 0 && !Common.IsPowerOfTwo(remainder))
            {
                throw new ArgumentOutOfRangeException("The remainder when dividing readByteLength by 8MB (2**23) must be a power of 2!");
            }

            if (GetIsReadyForRead())
            {
                var fpgaController = fpgaChip.ResolveController(null, out IEvalConnector targetConnector);
                if(fpgaController == null)
                {
                    throw new InvalidOperationException("Could not resolve a controller!");
                }
                fpgaController.Lock(1000);
                try
                {
                    if (!fpgaController.TryGetInterface<sdpApi1.Peripherals.IFpga>(out var fpga))
                    {
                        throw new InvalidOperationException("Could not resolve FPGA interface!");
                    }

                    if (fpgaController.ControllerComponentInfo.ComponentId.Contains("ADS8") ||
                        fpgaController.ControllerComponentInfo.ComponentId.Contains("ADS9"))
                    {
                        // ADS9 requies a multiple of 512 samples
                        if (fpgaController.ControllerComponentInfo.ComponentId.Contains("ADS9") && (readByteLength % 2048 != 0))
                        {
                            throw new ArgumentException("readByteLength must be a multiple of 2048 for ADS9.");
                        }
                        // Readings larger than one chunk are split, and each chunk gets its own
                        // data-path setup before it is streamed. For example, 20 MB gives two 8 MB
                        // reads, then a 4 MB tail.
                        while (readByteLength > MaxChunk)
                        {
                            ConfigureFx3DataPath(MaxChunk, fpgaController);
                            fpga.fpgaReadTo(MaxChunk, target, address);
                            readByteLength -= MaxChunk;
                        }
                        if (readByteLength != 0)
                        {
                            // The tail read configures the data path for the remaining length,
                            // matching the count used by the fpgaReadTo call.
                            ConfigureFx3DataPath(readByteLength, fpgaController);
                            fpga.fpgaReadTo(readByteLength, target, address);
                        }
                    }
                    else
                    {
                        // Other devices read the whole length at once
                        fpga.fpgaReadTo(readByteLength, target, address);
                    }
                }
                finally
                {
                    fpgaController.Unlock();
                }
            }
            else
            {
                throw new InvalidOperationException("Read cannot be performed because FIFO is not ready for readback.");
            }
        }

        #endregion

        #region Protected Virtual Methods

        protected virtual void ConfigureFx3DataPath(long readByteLength, IController fpgaController)
        {
            if (!fpgaController.TryGetInterface<sdpApi1.Peripherals.IFpga>(out var fpga))
            {
                throw new InvalidOperationException("Could not resolve FPGA interface!");
            }

            if (IsMemoryRead(fpga))
            {
                // carefule: length is in one-based 4-byte words
                fpga.Control<uint>(
                    new uint[2]
                    {
                        Fx3MemoryReadCommand | (uint) ((readByteLength / 4) - 1),
                        Fx3MemoryAddress
                    }, 0, out var  dummy);
            }
            else
            {
                // carefule: length is in one-based 4-byte words
                fpga.Control<uint>(
                    new uint[2]
                    {
                        Fx3FifoReadCommand | (uint) ((readByteLength / 4) - 1),
                        Fx3FifoAddress
                    }, 0, out var dummy);
            }
        }

        protected virtual bool IsMemoryRead(sdpApi1.Peripherals.IFpga fpga)
        {
            if (isMemoryReadOverride.HasValue)
            {
                return isMemoryReadOverride.Value;
            }
            else
            {
                // When no override is given, a clear MemoryReadValue bit selects the memory
                // source. A set bit selects the FIFO source.
                return (ReadRegister(fifoAddress.CtrlCapture2) & fifoAddress.Flags.MemoryReadValue) == 0;
            }
        }

        /// <summary>
        /// Checks if error has occurred in FIFO capture.
        /// </summary>
        /// <returns>
        /// Returns <see langword="true"/> if error has occured, <see langword="false"/> otherwise.
        /// </returns>
        protected virtual bool GetHasJesd204BError()
        {
            var hasError = false;
            var jesdStatus = ReadRegister(fifoAddress.JesdStatus);
            // Either the ILAS flag or the CGS flag counts as a link error. Other status bits are
            // ignored here.
            if (((jesdStatus & fifoAddress.Flags.IlasErrorValue) != 0) || ((jesdStatus & fifoAddress.Flags.CgsErrorValue) != 0))
            {
                hasError = true;
            }
            return hasError;
        }

        /// <summary>
        /// Checks if FIFO is ready for read.
        /// </summary>
        /// <returns>
        /// Returns <see langword="true"/> if ready for read, <see langword="false"/> otherwise.
        /// </returns>
        protected virtual bool GetIsReadyForRead()
        {
            var readyForRead = false;
            if ((ReadRegister(fifoAddress.Status) & fifoAddress.Flags.ReadReadyFlagValue) > 0)
            {
                readyForRead = true;
            }
            return readyForRead;
        }

        #endregion

        #region Protected Not Virtual Methods

        protected void WriteFillLength(int fillLength)
        {
            WriteFillLength((long)fillLength);
        }

        /// <summary>
        /// Writes fill length to FIFO.
        /// </summary>
        /// <param name="fillLength">
        /// Fill length in words.
        /// </param>
        protected virtual void WriteFillLength(long fillLength)
        {
            // Zero or negative lengths are rejected here. Math.Log would give no usable exponent
            // for them.
            if (fillLength > 0)
            {
                // The capture size is stored as a power-of-two exponent, so the fill rounds up to
                // the next power of two. It is never less than MinExpValue, and the value written
                // is relative to MinExpValue. For example, 3000 words gives exponent 12 (4096
                // words) before the offset is taken away.
                uint exponent = (uint)Math.Ceiling(Math.Log(fillLength, 2));
                exponent = Math.Max(exponent, fifoAddress.Flags.MinExpValue);
                exponent = exponent - fifoAddress.Flags.MinExpValue;
                WriteRegister(fifoAddress.CaptureSizeExponent, exponent);
            }
            else
            {
                throw new ArgumentException("Fill length must be greater than zero.", nameof(fillLength));
            }
        }

        /// <summary>
        /// Write a FIFO FPGA register.
        /// </summary>
        /// <param name="address">
        /// Address of the register.
        /// </param>
        /// <param name="data">
        /// Data to write to the register.
        /// </param>
        protected virtual void WriteRegister(uint address, uint data)
        {
            // A single writer transaction is reused for every register write, so its Address and
            // Data are overwritten on each call.
            writer.Address = (int)address;
            writer.Data = data;
            TransactionManager.ExecuteTransaction(writer);
            writer.TryThrow();
        }

        /// <summary>
        /// Read a FIFO FPGA register.
        /// </summary>
        /// <param name="address">
        /// Address of the register.
        /// </param>
        /// <returns>
        /// Returns the register contents.
        /// </returns>
        protected virtual uint ReadRegister(uint address)
        {
            reader.Address = (int)address;
            TransactionManager.ExecuteTransaction(reader);
            reader.TryThrow();
            return (uint)reader.Result;
        }
    
        #endregion
    }
}
