/*
 * Drives an FPGA-hosted SPI master through register reads and writes, and can also stage bulk data
 * in FPGA block memory. Configure reads the buffer size and enables the master on its first call.
 * It then programs the clock divider, the mode bits, the byte counts, the idle cycles and the chip
 * selects, and stores the per-transfer sizes and clock rate that every later transfer depends on.
 * WriteThenRead has two paths. One drives each transfer through the address and data registers.
 * The other, used when memory access exists and transfers repeat or exceed four bytes, packs write
 * images into block memory, runs the batch and unpacks the read bytes from the same buffer.
 * Register access goes through an optional cache and sequencer: reads inside a sequence must
 * already be cached, so Configure prefetches what it reads, while transfer writes and status polls
 * bypass the cache.
 */
using DortaTor.Csa.Hardware.UnifiedSpiMaster.Enums;
using DortaTor.Csa.Numerics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace DortaTor.Csa.Hardware.UnifiedSpiMaster.HsdacSpiMaster
{
    public class HsdacUnifiedSpiMaster : IUnifiedSpiMaster
    {
        /// <summary>
        /// Register layout of the SPI master instance being driven; every address and bit field
        /// used below comes from it.
        /// </summary>
        private readonly HsdacFpgaRegisterMap.SpiMasterMap spiMasterMap;

        /// <summary>
        /// Used for every register access; the cache and sequencer fields below are casts of this
        /// same object, not separate devices.
        /// </summary>
        private IFpgaRegisterIo fpgaRegIo;

        /// <summary>
        /// Non-null only when the register object is also cached and reports CanSequence; when set,
        /// DoTransfer takes its read data from Result instead of from the register reads.
        /// </summary>
        private IRegisterSequencer sequencer;

        /// <summary>
        /// Null when the register object has no cache; every use is null-conditional, so caching
        /// steps are then simply skipped.
        /// </summary>
        private ICachedFpgaRegisterIo cacheControl;
        
        /// <summary>
        /// Set after the first Configure so Init and the initial memory setup run once per
        /// instance.
        /// </summary>
        private bool initDone;

        /// <summary>
        /// Bound on WaitForCompletion in milliseconds, measured from the start of the wait
        /// including any initial sleep.
        /// </summary>
        private int milliTimeout = 1000;

        /// <summary>
        /// Per-transfer byte counts stored by Configure; Write forces the read count to zero for
        /// its duration and restores it afterwards.
        /// </summary>
        private int writeBytesPerTransfer = 1;

        private int readBytesPerTransfer;

        /// <summary>
        /// Clamped to 1..255 by Configure and added to the bit count when estimating transfer time.
        /// </summary>
        private int idleCycles;

        /// <summary>
        /// When set, each transfer's bytes are reversed in order, both before sending and after
        /// receiving.
        /// </summary>
        private bool reverseWordBytes;

        /// <summary>
        /// Requested SPI rate kept by SetupSpiClock; WaitForCompletion divides by it, so it must be
        /// set by Configure before any transfer.
        /// </summary>
        private double spiClockRateHz;

        /// <summary>
        /// Get or set the actual frequency of the default SPI clock provided to the AD5700 SPI master.
        /// </summary>
        public double DeviceSystemClockHz { get; set; } = double.NaN;

        /// <summary>
        /// The maximum size of the SPI master BRAM image buffer
        /// </summary>
        public ulong MaxBufferByteSize { get; private set; } = sizeof(uint);

        private static readonly int MaxTransferCount = (int)Math.Pow(2, 24) - 1;

        /// <summary>
        /// Uses a 1000 ms timeout and the FMC1 register map with no memory access, so only the
        /// register path is available.
        /// </summary>
        public HsdacUnifiedSpiMaster(IFpgaRegisterIo fpgaRegIo)
            : this(fpgaRegIo, 1000, HsdacFpgaRegisterMap.SpiMasterFmc1)
        {
        }

        public HsdacUnifiedSpiMaster(IFpgaRegisterIo fpgaRegIo, int milliTimeout)
            : this(fpgaRegIo, milliTimeout, HsdacFpgaRegisterMap.SpiMasterFmc1)
        {
        }

        /// <summary>
        /// Same map but with memory access, which enables the block-memory path for repeated or
        /// longer-than-four-byte transfers.
        /// </summary>
        public HsdacUnifiedSpiMaster(IFpgaRegisterIo fpgaRegIo, int milliTimeout, IFpgaMemoryIo fpgaMemory)
            : this(fpgaRegIo, milliTimeout, HsdacFpgaRegisterMap.SpiMasterFmc1, fpgaMemory)
        {
            fpgaMemory.AssertNotNull(nameof(fpgaMemory));
        }

        internal HsdacUnifiedSpiMaster(
            IFpgaRegisterIo fpgaRegIo,
            int milliTimeout,
            HsdacFpgaRegisterMap.SpiMasterMap spiMasterMap,
            IFpgaMemoryIo fpgaMemory = null)
        {
            fpgaRegIo.AssertNotNull(nameof(fpgaRegIo));
            milliTimeout.AssertInRange(0, int.MaxValue, nameof(milliTimeout));

            spiMasterMap.AssertNotNull(nameof(spiMasterMap));

            this.spiMasterMap = spiMasterMap;

            this.milliTimeout = milliTimeout;
            this.fpgaRegIo = fpgaRegIo;
            // The sequencer is dropped when there is no cache, because CheckedReadRegisters
            // expects reads inside a sequence to be served from the cache, and also when it
            // reports it cannot sequence.
            this.cacheControl = fpgaRegIo as ICachedFpgaRegisterIo;

            this.sequencer = fpgaRegIo as IRegisterSequencer;

            if ((this.cacheControl == null) || ((this.sequencer != null) && !this.sequencer.CanSequence))
            {
                this.sequencer = null;
            }

            this.FpgaMemory = fpgaMemory;
        }

        public event EventHandler<SpiMasterEventArgs> StateChanged;

        protected IFpgaMemoryIo FpgaMemory { get; private set; }

        public void Configure(UnifiedSpiConfiguration config)
        {
            config.AssertNotNull(nameof(config));

            // Uses CsIndexes when it has entries, otherwise the single CsIndex; e.g. null
            // CsIndexes with CsIndex 3 gives {3}.
            var steppedSpis = config.CsIndexes?.Any() == true ? config.CsIndexes : new[] { config.CsIndex };

            if (steppedSpis.Any(cs => (cs < 0) || (cs >= 32)))
            {
                throw new InvalidOperationException("Chip Select not valid must be between 0-31!");
            }

            // On an empty cache, ReadState fetches every register the steps below read, so their
            // read-modify-write inside the sequence finds cached values.
            if (this.cacheControl?.IsCacheEmpty == true)
            {
                this.ReadState(steppedSpis);
            }

            // Caching stays on and the setup writes share one sequence until both scopes are
            // disposed; ConfigureComplete is raised only after that.
            using (this.cacheControl?.WithCache(true))
            using (this.sequencer?.BeginSequence())
            {
                this.OnStateChanged(SpiMasterState.ConfigureStarted);

                if (!this.initDone)
                {
                    // Memory is pointed at address 0 with auto-increment right after Init sizes
                    // the buffer and enables the master.
                    this.Init();

                    this.FpgaMemory?.Configure(0, true);

                    this.initDone = true;
                }

                this.SetupSpiClock(config.SpiClockRateHz);

                this.SetupSpiMode(
                    config.WireMode,
                    config.Cpol,
                    config.Cpha,
                    config.ContinuousClockEnable,
                    config.MOSIControl,
                    config.RaldarenSpiReadBitEnable);

                // Clamped to four bytes; DoTransfer rewrites it with the actual write length, and
                // the memory path sends bytes beyond four as additional data size.
                this.fpgaRegIo.WriteRegisters(
                    this.spiMasterMap.MAsize.Address,
                    (uint)Math.Min(4, config.WriteBytesPerTransfer));

                // Zeroes all four block-memory address registers so register-path reads start at
                // offset 0.
                this.fpgaRegIo.WriteRegisters(
                    this.spiMasterMap.BramAddr0700.Address,
                    0u,
                    0u,
                    0u,
                    0u);

                // Clamps e.g. 0 to 1 and 300 to 255.
                this.idleCycles = Math.Max(1, Math.Min(0xFF, config.IdleCyclesPerTransfer));
                this.fpgaRegIo.WriteRegisters(
                    this.spiMasterMap.ICycles.Address,
                    (uint)this.idleCycles);

                this.writeBytesPerTransfer = config.WriteBytesPerTransfer;
                this.readBytesPerTransfer = config.ReadBytesPerTransfer;
                this.reverseWordBytes = config.ReverseWordBytes;

                // Chip-select GPIO fields are set first, then the target enables for all 32
                // selects.
                this.SetupChipSelects(steppedSpis);

                this.ConfigureTargets(steppedSpis);

            }

            this.OnStateChanged(SpiMasterState.ConfigureComplete);
        }

        /// <summary>
        /// Clearing the cache makes the next Configure see it empty and prefetch registers again.
        /// </summary>
        public void CleanUp(UnifiedSpiConfiguration config)
        {
            this.cacheControl?.ClearCache();
        }

        /// <summary>
        /// Runs WriteThenRead with an empty read buffer and the read count forced to zero, so no
        /// read phase is requested; the inner call raises its own OperationsStarting and
        /// OperationsCompleted inside this pair.
        /// </summary>
        public void Write(byte[] writeData, int transferCount)
        {
            var currentRead = this.readBytesPerTransfer;

            try
            {
                this.readBytesPerTransfer = 0;

                this.OnStateChanged(SpiMasterState.OperationsStarting);

                using (this.cacheControl?.WithCache(true))
                {
                    this.WriteThenRead(writeData, new byte[0], transferCount);
                }
            }
            finally
            {
                // Restored in finally so a failed transfer does not leave the stored read count at
                // zero.
                this.readBytesPerTransfer = currentRead;
                this.OnStateChanged(SpiMasterState.OperationsCompleted);
            }
        }

        /// <summary>
        /// Always throws; each transfer here writes at least one byte, so reads go through
        /// WriteThenRead.
        /// </summary>
        public void Read(byte[] readData, int transferCount)
        {
            throw new NotSupportedException("At least one byte must be written");
        }

        public void WriteRead(byte[] writeData, byte[] readData, int transferCount)
        {
            throw new NotSupportedException("Fully bi-directional write/reads are not supported");
        }

        /// <summary>
        /// Each of transferCount transfers takes writeBytesPerTransfer bytes and yields
        /// readBytesPerTransfer bytes, both laid out consecutively; e.g. 2 write and 3 read bytes
        /// over 4 transfers need 8 and 12 bytes.
        /// </summary>
        public void WriteThenRead(byte[] writeData, byte[] readData, int transferCount)
        {
            writeData.AssertNotNull(nameof(writeData));

            if (this.writeBytesPerTransfer <= 0)
            {
                throw new InvalidOperationException("At least one byte must be written per transfer.");
            }

            if ((this.readBytesPerTransfer <= 0) && (readData?.Length > 0))
            {
                throw new InvalidOperationException("The read bytes per transfer must be greater than 0 to do a read.");
            }

            // Without memory access the write bytes go one per register from MAddrFirst, so at
            // most four fit.
            if ((this.writeBytesPerTransfer > 4) && (this.FpgaMemory == null))
            {
                throw new NotSupportedException("Only 1-4 write bytes supported for Write-Then-Read without BRAM memory access!");
            }

            if ((this.writeBytesPerTransfer * transferCount) > writeData.Length)
            {
                throw new ArgumentException("Insufficient Write Data supplied", nameof(writeData));
            }

            // A negative read count counts as zero and a null read buffer as length zero, so a
            // write-only call may pass null.
            if ((Math.Max(0, this.readBytesPerTransfer) * transferCount) > (readData?.Length ?? 0))
            {
                throw new ArgumentException("Read Data must be large enough to hold the resulting read data", nameof(readData));
            }

            try
            {
                this.OnStateChanged(SpiMasterState.OperationsStarting);

                // set this once for the duration of the WriteThenRead 
                using (this.cacheControl?.WithCache(true))
                {
                    // The memory path is taken only when memory exists and there is more than one
                    // transfer or more than four bytes either way; a single 2-write, 2-read
                    // transfer still uses registers.
                    if ((transferCount > 1
                        || this.writeBytesPerTransfer > 4
                        || this.readBytesPerTransfer > 4)
                        && (this.FpgaMemory != null))
                    {
                        this.WriteThenReadBram(writeData, readData, transferCount);
                    }
                    else
                    {
                        // Each uint holds one byte, matching the one-byte-per-register layout used
                        // by DoTransfer.
                        var readBuffer = this.readBytesPerTransfer > 0 ? new uint[this.readBytesPerTransfer] : new uint[0];
                        var writeBuffer = new uint[this.writeBytesPerTransfer];

                        for (int i = 0; i < transferCount; i++)
                        {
                            this.GetWriteBytes(writeData, writeBuffer, i * this.writeBytesPerTransfer);
                            // Only the first iteration writes the size and length registers; later
                            // transfers reuse them.
                            this.DoTransfer(writeBuffer, readBuffer, this.readBytesPerTransfer, i == 0);

                            if (this.readBytesPerTransfer > 0)
                            {
                                if (this.reverseWordBytes)
                                {
                                    // Mirrors the reversal GetWriteBytes applies on the way out.
                                    Array.Reverse(readBuffer);
                                }

                                this.GetReadBytes(readBuffer, readData, i * this.readBytesPerTransfer);
                            }
                        }
                    }
                }
            }
            finally
            {
                this.OnStateChanged(SpiMasterState.OperationsCompleted);
            }
        }

        /// <summary>
        /// Used for read-modify-write steps; an empty result is taken to mean an uncached read
        /// inside a sequence, and throws rather than continue with a missing value.
        /// </summary>
        protected uint[] CheckedReadRegisters(params int[] addresses)
        {
            var ret = this.fpgaRegIo.ReadRegisters(addresses);

            if (ret.Length == 0)
            {
                throw new InvalidOperationException("Attempt to read uncached registers during a sequence!");
            }

            return ret;
        }

        /// <summary>
        /// Rounds v up to a multiple of blocksize: 5 with 4 gives 8, and 8 stays 8.
        /// </summary>
        private static long EnforceBlockSize(long v, long blocksize)
        {
            return (long)Math.Ceiling(v / (double)blocksize) * blocksize;
        }

        /// <summary>
        /// Rounds v down to a multiple of blocksize: 4095 with 64 gives 4032.
        /// </summary>
        private static long EnforceLowerBlockSize(long v, long blocksize)
        {
            return (long)Math.Floor(v / (double)blocksize) * blocksize;
        }

        /// <summary>
        /// Splits data into bytes, least significant first, one per element; bytes beyond the
        /// buffer length are dropped, e.g. 0x012345 into 3 words gives 0x45, 0x23, 0x01.
        /// </summary>
        private static void GetRegisterWords(uint data, uint[] wordBuffer)
        {
            for (var i = 0; i < wordBuffer.Length; i++)
            {
                wordBuffer[i] = data & 0xFF;
                data >>= 8;
            }
        }

        private static uint[] GetRegisterWords(uint data, int wordCount)
        {
            var buffer = new uint[wordCount];

            GetRegisterWords(data, buffer);

            return buffer;
        }

        /// <summary>
        /// Address bytes needed for byteCount: below 255 one, below 65535 two, below 2^24 three,
        /// otherwise four; 12 gives 1 and 255 gives 2.
        /// </summary>
        private static int CalcAddressSize(uint byteCount)
        {
            if (byteCount >= 255u)
            {
                if (byteCount >= 65535u)
                {
                    if (byteCount >= (ulong)Math.Pow(2, 24))
                    {
                        return 4;
                    }

                    return 3;
                }

                return 2;
            }

            return 1;
        }

        /// <summary>
        /// Splits the transfers into batches that fit the memory buffer, advancing write and read
        /// offsets by the batch size times the per-transfer byte counts.
        /// </summary>
        private void WriteThenReadBram(byte[] writeData, byte[] readData, int transferCount)
        {
            // Image slot per transfer: without reads, the write bytes rounded up to 4; with reads,
            // 4 bytes plus the read bytes rounded up to 4, e.g. 3 read bytes give 8.
            var transferSize = this.readBytesPerTransfer * transferCount <= 0
                ? (uint)EnforceBlockSize(this.writeBytesPerTransfer, 4)
                : 4u + (uint)EnforceBlockSize(this.readBytesPerTransfer, 4);

            // get the # of images we can transfer in the BRAM block
            var transferImageMax = Math.Max(1, (int)(EnforceLowerBlockSize((long)this.MaxBufferByteSize, this.FpgaMemory.MinBlockByteSize) / transferSize) - 1);

            // loop doing bounded writes to HSDAC of ImageSize * Count
            long writeIndex = 0;
            // With a 4096-byte buffer, a 64-byte minimum block and 8-byte images, 511 transfers
            // fit per batch (one image is held back, minimum 1); 1200 transfers run as 511, 511
            // and 178, and only the last batch gets isLast true.
            while (writeIndex < transferCount)
            {
                var effectiveCount = (int)Math.Min(transferCount - writeIndex, transferImageMax);
                this.DoTransferWithBram(
                    writeData,
                    writeIndex * this.writeBytesPerTransfer,
                    readData,
                    writeIndex * this.readBytesPerTransfer,
                    effectiveCount,
                    (writeIndex + transferImageMax) >= transferCount);

                writeIndex += transferImageMax;
            }
        }

        /// <summary>
        /// Runs one register-path transfer: loads the write bytes and starts the master in one
        /// sequence, waits for the run bit to clear, then reads the result one byte per register in
        /// groups of four, moving the block-memory address before each group after the first.
        /// </summary>
        private void DoTransfer(
            uint[] writeBuffer,
            uint[] readBuffer,
            int readByteLength,
            bool init)
        {
            using (this.sequencer?.BeginSequence())
            {
                this.OnStateChanged(SpiMasterState.TransfersStarting);

                // On the first transfer the batch length is zeroed for a single transfer, and the
                // write and read sizes are set from the buffers.
                if (init)
                {
                    // setup to single transfer
                    this.fpgaRegIo.WriteRegisters(
                        this.spiMasterMap.SLength0700.Address,
                        0u,
                        0u,
                        0u);

                    this.fpgaRegIo.WriteRegisters(
                        this.spiMasterMap.MAsize.Address,
                        (uint)writeBuffer.Length);

                    this.fpgaRegIo.WriteRegisters(
                        this.spiMasterMap.MDsize0700.Address,
                        GetRegisterWords((uint)readByteLength, 3));
                }

                // write in bytes to TX
                using (this.cacheControl?.WithCache(false)) // ensure transfers aren't cached
                {
                    this.fpgaRegIo.WriteRegisters(this.spiMasterMap.MAddrFirst.Address, writeBuffer);

                    // 0x11 when a read follows, 1 otherwise; WaitForCompletion then polls bit 0 of
                    // this register.
                    this.fpgaRegIo.WriteRegisters(
                        this.spiMasterMap.MRun.Address,
                        (uint)((readByteLength > 0) ? 0x11 : 1));
                }
            }

            // wait for done
            this.WaitForCompletion(1);

            // read any data in
            if (readByteLength <= 0)
            {
                return;
            }

            // 4 plus the read bytes rounded up to 4, e.g. 6 read bytes give 12; the outer rounding
            // to 1 changes nothing.
            var transferEstimate = (uint)EnforceBlockSize(4u + (uint)EnforceBlockSize(readByteLength, 4), 1);

            if (transferEstimate > this.MaxBufferByteSize)
            {
                throw new InvalidOperationException($"The Estimate transfer size is greater than available buffer space: {this.MaxBufferByteSize} bytes");
            }

            // set BRAM address size
            var bramNextAddress = new uint[CalcAddressSize(transferEstimate)];

            // once the transfer is confirmed complete, read back the read data in blocks
            using (this.sequencer?.BeginSequence())
            {
                uint count = 0;
                uint[] data = null;
                var dataIndex = 0;
                // With 6 read bytes: the first pass reads 4 registers at offset 0, the second sets
                // the address to 4 and reads the remaining 2.
                for (int readByteIndex = 0; readByteIndex < readByteLength; readByteIndex += 4)
                {
                    if (readByteIndex != 0)
                    {
                        GetRegisterWords(count, bramNextAddress);
                        this.fpgaRegIo.WriteRegisters(
                            this.spiMasterMap.BramAddr0700.Address,
                            bramNextAddress);

                    }

                    using (this.cacheControl?.WithCache(false))
                    {
                        data = this.fpgaRegIo.ReadRegisters(
                            this.spiMasterMap.MDataFirst.Address,
                            (readByteIndex + 4) > readByteLength ? (readByteLength - readByteIndex) : 4);
                    }

                    if ((data != null) && (data.Length > 0))
                    {
                        Array.Copy(data, 0, readBuffer, dataIndex, data.Length);
                        dataIndex += data.Length;
                    }

                    count += 4;
                }

                // Only reads longer than four bytes moved the address, so only they need it set
                // back to 0 for the next transfer.
                if (readByteLength > sizeof(uint))
                {
                    // reset BRAM address
                    GetRegisterWords(0, bramNextAddress);
                    this.fpgaRegIo.WriteRegisters(
                        this.spiMasterMap.BramAddr0700.Address,
                        bramNextAddress);
                }
            }

            // when sequenced the read data is returned by the sequencer
            if (this.sequencer != null)
            {
                Array.Copy(this.sequencer.Result, readBuffer, readBuffer.Length);
            }

            this.OnStateChanged(SpiMasterState.TransfersCompleted);
        }

        /// <summary>
        /// Memory-path batch: packs write images into one buffer, writes it to memory, programs
        /// sizes and count, runs, waits, then reads the buffer back and extracts each transfer's
        /// read bytes.
        /// </summary>
        private void DoTransferWithBram(byte[] writeData,
            long writeDataIndex,
            byte[] readData,
            long readDataIndex,
            int transferCount,
            bool isLast)
        {
            writeData.AssertNotNull(nameof(writeData));

            var readLength = this.readBytesPerTransfer * transferCount;
            var run = (uint)((readLength > 0) ? 0x11 : 1);

            var transferImageSize = readLength <= 0
                ? (uint)EnforceBlockSize(this.writeBytesPerTransfer, 4)
                : 4u + (uint)EnforceBlockSize(this.readBytesPerTransfer, 4);

            // Total rounded up to the memory block size, e.g. 100 images of 8 bytes give 800 and
            // round to 832 with 64-byte blocks.
            var transferTotalSize = (uint)EnforceBlockSize(transferImageSize * transferCount, this.FpgaMemory.MinBlockByteSize);

            if (transferTotalSize > this.MaxBufferByteSize)
            {
                throw new InvalidOperationException($"The Estimate transfer size is greater than available buffer space: {this.MaxBufferByteSize} bytes");
            }

            // setup arrays for processing data
            var writeEntry = new byte[this.writeBytesPerTransfer];
            // The same buffer first carries the write images and is then overwritten by the
            // read-back.
            var totalWrite = ArrayExtensions.AllocateLargeArray<byte>(
                EnforceBlockSize(transferImageSize * transferCount, this.FpgaMemory.MinBlockByteSize));

            // Write to the FPGA BRAM
            long i = 0;
            long dataIndex = 0;
            // Each transfer's write bytes go to the start of its image slot; the rest of the slot
            // stays zero.
            for (long index = writeDataIndex; i < transferCount; i++)
            {
                Array.Copy(writeData, index, writeEntry, 0, this.writeBytesPerTransfer);

                if (this.reverseWordBytes)
                {
                    Array.Reverse(writeEntry);
                }

                Array.Copy(writeEntry, 0, totalWrite, dataIndex, this.writeBytesPerTransfer);

                dataIndex += transferImageSize;
                index += this.writeBytesPerTransfer;
            }

            this.FpgaMemory.Write(totalWrite, 0, totalWrite.Length);

            byte[] readEntry;
            // Perform the transfer
            using (this.sequencer?.BeginSequence())
            {
                // Earlier batches report TransfersInProgress and only the last reports
                // TransfersStarting.
                this.OnStateChanged(isLast ? SpiMasterState.TransfersStarting : SpiMasterState.TransfersInProgress);

                // size of additional write data (1-4 bytes already written)
                var writeSize = (uint)Math.Max(0, this.writeBytesPerTransfer - 4);

                // When reading, this holds the per-transfer read bytes; otherwise it holds the
                // write bytes beyond the first four, e.g. 6 write bytes give 2.
                this.fpgaRegIo.WriteRegisters(
                        this.spiMasterMap.MDsize0700.Address,
                        GetRegisterWords(
                            readLength > 0 ? (uint)this.readBytesPerTransfer : writeSize,
                            3));

                // set expected data in FPGA buffer
                this.fpgaRegIo.WriteRegisters(
                    this.spiMasterMap.SLength0700.Address,
                    GetRegisterWords((uint)transferCount, 3));

                using (this.cacheControl?.WithCache(false))
                {
                    // Points memory back at address 0 with auto-increment after the write, so
                    // ReadTo below starts at the first image.
                    this.FpgaMemory.Configure(0, true);

                    this.fpgaRegIo.WriteRegisters(
                        this.spiMasterMap.MRun.Address,
                        run);
                }
            }

            // wait for transfer to complete
            try
            {
                // On timeout or any other failure, the register dump is traced before the
                // exception is rethrown.
                this.WaitForCompletion(transferCount);
            }
            catch
            {
                this.DumpRegisters();
                throw;
            }

            // read any data in
            if (readLength <= 0)
            {
                return;
            }

            // read back the FPGA BRAM read
            this.FpgaMemory.ReadTo(totalWrite, 0, totalWrite.Length);

            // read off the data to be returned
            readEntry = new byte[this.readBytesPerTransfer];
            // Read bytes sit 4 bytes into each image: with 2 read bytes and 8-byte images,
            // transfer k's bytes are at 8k+4 and 8k+5.
            dataIndex = 0;
            long outIndex = 4;
            var readDataLongIndex = readDataIndex;
            while (dataIndex < transferCount)
            {
                // copy the transfer bytes to the entry
                Array.Copy(
                    totalWrite,
                    outIndex,
                    readEntry,
                    0,
                    this.readBytesPerTransfer);

                if (this.reverseWordBytes)
                {
                    Array.Reverse(readEntry);
                }

                Array.Copy(
                    readEntry,
                    0,
                    readData,
                    readDataLongIndex,
                    this.readBytesPerTransfer);

                dataIndex++;
                outIndex += transferImageSize;
                readDataLongIndex += this.readBytesPerTransfer;
            }

            this.OnStateChanged(SpiMasterState.TransfersCompleted);
        }

        /// <summary>
        /// Copies buffer.Length bytes from offset, one per uint, then reverses them if byte
        /// reversal is set.
        /// </summary>
        private void GetWriteBytes(byte[] writeData, uint[] buffer, int offset)
        {
            for (int i = 0, length = buffer.Length; i < length; i++)
            {
                buffer[i] = writeData[offset + i];
            }

            if (this.reverseWordBytes)
            {
                Array.Reverse(buffer);
            }
        }

        /// <summary>
        /// Keeps only the low byte of each word.
        /// </summary>
        private void GetReadBytes(uint[] source, byte[] buffer, int bufferOffset)
        {
            for (var i = 0; i < source.Length; i++)
            {
                buffer[bufferOffset + i] = (byte)source[i];
            }
        }

        private void WaitForCompletion(int transferCount)
        {
            var timer = Stopwatch.StartNew();

            // Estimated duration in ms: transfers times (idle cycles plus 8 bits per byte) divided
            // by the clock rate; 1000 transfers with 1 idle cycle and 4 bytes at 100 kHz give 330
            // ms.
            var lengthInMs = transferCount * (this.idleCycles + ((this.writeBytesPerTransfer + this.readBytesPerTransfer) * 8)) * 1000L / this.spiClockRateHz;

            // Short transfers skip the sleep and go straight to polling.
            if (lengthInMs > 50)
            {
                Thread.Sleep((int)Math.Ceiling(lengthInMs));
            }

            using (this.cacheControl?.WithCache(false))
            {
                this.OnStateChanged(SpiMasterState.TransfersInProgress);
                // The do-while polls at least once even when the sleep has already used up the
                // timeout.
                do
                {
                    // read the RUN signal - do not sequence this withit may be written again
                    if ((this.fpgaRegIo.ReadRegisters(this.spiMasterMap.MRun.Address, 1)[0] & 0b01u) == 0)
                    {
                        return;
                    }
                }
                while (timer.ElapsedMilliseconds <= this.milliTimeout);
            }

            throw new TimeoutException("Timed out waiting for SPI transfer to finish!");
        }

        private void Init()
        {
            // BramSize is an exponent: 10 gives 2^10 four-byte words, i.e. 4096 bytes.
            var bramSize = this.CheckedReadRegisters(this.spiMasterMap.BramSize.Address)[0];

            // maximum allocated data size in bytes
            this.MaxBufferByteSize = (ulong)Math.Pow(2, bramSize) * 4;

            // turn on the master
            this.EnableSpiMaster(isEnable: true);
        }

        /// <summary>
        /// Divider is the ceiling of system clock / (2 × SPI rate) minus 1: 100 MHz and 12 MHz give
        /// 3.17, written as 4; an unset system clock writes 0.
        /// </summary>
        private void SetupSpiClock(double spiClockRateHz)
        {
            this.spiClockRateHz = spiClockRateHz;

            // Set clock - divider for master clock
            var clockV = (uint)Math.Ceiling(
                double.IsNaN(this.DeviceSystemClockHz) ? 0 : (this.DeviceSystemClockHz / (2 * spiClockRateHz)) - 1);
            this.fpgaRegIo.WriteRegisters(this.spiMasterMap.MRate.Address, clockV);
        }

        private void SetupSpiMode(
            WireMode wireMode,
            ClockPolarity cpol,
            ClockPhase cpha,
            bool continuousClockEnable,
            MosiControl mosiControl,
            bool raldarenSpiReadBitEnable)
        {
            // configure wireMode, mosi idle state, cpol and cpha
            var modeRegAddr = this.spiMasterMap.MMode.Address;
            // Read-modify-write, so each field is cleared and then set, leaving bits outside the
            // handled fields as read.
            var modeV = this.CheckedReadRegisters(modeRegAddr)[0];
            modeV = (modeV & (byte)~this.spiMasterMap.MMode.THREE_WIRE.Mask)
                | (byte)((wireMode == WireMode.ThreeWire) ? this.spiMasterMap.MMode.THREE_WIRE.Mask : 0);

            modeV = (modeV & (byte)~this.spiMasterMap.MMode.CONT_CLK.Mask)
                | (byte)(continuousClockEnable ? this.spiMasterMap.MMode.CONT_CLK.Mask : 0);

            // configure the mosi control state
            modeV = modeV & (byte)~this.spiMasterMap.MMode.MOSI_CTRL.Mask;
            // ForceOne has no case here and falls to the throwing default.
            switch (mosiControl)
            {
                case MosiControl.ForceZero:
                    modeV = modeV | (byte)(this.spiMasterMap.MMode.MOSI_CTRL.ForceZero << this.spiMasterMap.MMode.MOSI_CTRL.RegOffset);
                    break;
                case MosiControl.LastRdWrData:
                    modeV = modeV | (byte)(this.spiMasterMap.MMode.MOSI_CTRL.OutputLastRdWr << this.spiMasterMap.MMode.MOSI_CTRL.RegOffset);
                    break;
                case MosiControl.Tristate:
                    modeV = modeV | (byte)(this.spiMasterMap.MMode.MOSI_CTRL.Tristate << this.spiMasterMap.MMode.MOSI_CTRL.RegOffset);
                    break;
                default:
                    throw new Exception($"Undefined mosi Control {mosiControl}");
            }

            modeV = modeV & ~(uint)this.spiMasterMap.MMode.DIS_AUTOREAD.Mask;
            
            // disable auto read unless the read bit is enabled
            modeV = modeV | (uint)(raldarenSpiReadBitEnable ? 0 : this.spiMasterMap.MMode.DIS_AUTOREAD.Mask);

            // clock polarity
            modeV = modeV & ~(uint)this.spiMasterMap.MMode.CPOL.Mask;
            modeV = modeV | (uint)((cpol == ClockPolarity.High) ? this.spiMasterMap.MMode.CPOL.Mask : 0);

            // clock edge
            modeV = modeV & ~(uint)this.spiMasterMap.MMode.CPHA.Mask;
            modeV = modeV | (uint)((cpha == ClockPhase.TrailingEdge) ? this.spiMasterMap.MMode.CPHA.Mask : 0);

            fpgaRegIo.WriteRegisters(modeRegAddr, modeV);
        }

        /// <summary>
        /// Two chip selects share each GPIO mode register; touched registers are read once,
        /// collected per address so both halves combine, then written once each.
        /// </summary>
        private void SetupChipSelects(int[] csIndices)
        {
            // setup GPIO_MODE - all targets to softcore driven (GPIO) for the selected targeted
            var chipMap = new Dictionary<int, uint>(sizeof(ulong));
            foreach (var targetIndex in csIndices)
            {
                // Chip select 5 maps to register offset 2, odd field.
                var wordOffset = targetIndex / 2;
                var address = this.spiMasterMap.GpioMode0011.Address + wordOffset;
                var bitField = (targetIndex % 2) == 0 ? this.spiMasterMap.GpioMode0011.GPIO_EVEN : this.spiMasterMap.GpioMode0011.GPIO_ODD;
                if (!chipMap.TryGetValue(address, out var regValue))
                {
                    regValue = this.CheckedReadRegisters(address)[0];
                }

                regValue &= ~(uint)bitField.Mask;
                regValue |= 0b11u << bitField.RegOffset;

                chipMap[address] = regValue;
            }

            // write the values
            chipMap.ForEach(kv => this.fpgaRegIo.WriteRegisters(kv.Key, kv.Value));
        }

        /// <summary>
        /// Rewrites the target enables for all 32 chip selects, eight per register, clearing every
        /// bit and setting only the selected ones, so previously selected targets are deselected.
        /// </summary>
        private void ConfigureTargets(int[] csIndices)
        {
            // setup MTarget0007 for all targets - only select desired target
            var chipMap = new Dictionary<int, uint>(sizeof(ulong));
            for (var index = 0; index < 32; index++)
            {
                // Chip select 10 maps to MTargets[1], field 2.
                var wordOffset = index / 8;
                var address = this.spiMasterMap.MTargets[wordOffset].Address;
                var bitField = this.spiMasterMap.MTargets[wordOffset].Targets[index % 8];
                if (!chipMap.TryGetValue(address, out var regValue))
                {
                    regValue = this.CheckedReadRegisters(address)[0];
                }

                regValue &= ~(uint)bitField.Mask;

                // if the chip select has been selected then enable it
                if (csIndices.Contains(index))
                {
                    regValue |= 1u << bitField.RegOffset;
                }

                chipMap[address] = regValue;
            }

            // write the values
            chipMap.ForEach(kv => this.fpgaRegIo.WriteRegisters(kv.Key, kv.Value));
        }

        /// <summary>
        /// Read-modify-write of the enable bit only.
        /// </summary>
        private void EnableSpiMaster(bool isEnable)
        {
            var regAddr = this.spiMasterMap.MEnb.Address;
            var enableField = this.spiMasterMap.MEnb.SPI_MASTER_ENABLE;

            var regValue = this.CheckedReadRegisters(regAddr)[0];

            regValue &= ~(uint)enableField.Mask;

            if (isEnable)
            {
                regValue |= 1u << enableField.RegOffset;
            }

            this.fpgaRegIo.WriteRegisters(regAddr, regValue);
        }

        /// <summary>
        /// Reads every register Configure later reads or writes in one sequence, filling the cache
        /// so CheckedReadRegisters succeeds inside Configure's sequence.
        /// </summary>
        private void ReadState(int[] csIndices)
        {
            using (this.sequencer?.BeginSequence())
            {
                List<int> readAddresses = new List<int>(50) // large enough to not force a resize
                {
                    this.spiMasterMap.Version.Address,
                    this.spiMasterMap.MEnb.Address,
                    this.spiMasterMap.MMode.Address,
                    this.spiMasterMap.BramSize.Address,
                    this.spiMasterMap.MAsize.Address,
                    this.spiMasterMap.ICycles.Address,
                    this.spiMasterMap.MRate.Address,
                };

                // 16 GPIO mode registers at two selects each cover all 32 chip selects.
                readAddresses.AddRange(Enumerable.Range(this.spiMasterMap.GpioMode0011.Address, 16));
                readAddresses.AddRange(Enumerable.Range(this.spiMasterMap.MTarget0007.Address, 4));
                readAddresses.AddRange(Enumerable.Range(this.spiMasterMap.MDsize0700.Address, 3));
                readAddresses.AddRange(Enumerable.Range(this.spiMasterMap.SLength0700.Address, 3));
                readAddresses.AddRange(Enumerable.Range(this.spiMasterMap.BramAddr0700.Address, 4));
                readAddresses.AddRange(Enumerable.Range(HsdacFpgaRegisterMap.BramAddress.Address, 4));

                this.fpgaRegIo.ReadRegisters(readAddresses.ToArray());

                this.OnStateChanged(SpiMasterState.CachingRegisters);
            }
        }

        /// <summary>
        /// Reads 256 registers from ModuleId plus the four block-memory address registers with
        /// caching off, and traces each as a hex address and value pair.
        /// </summary>
        private void DumpRegisters()
        {
            using (this.cacheControl?.WithCache(false))
            {
                var addresses = Enumerable.Range(this.spiMasterMap.ModuleId.Address, 256)
                    .Concat(Enumerable.Range(HsdacFpgaRegisterMap.BramAddress.Address, 4))
                    .ToArray();

                var data = this.fpgaRegIo.ReadRegisters(addresses);

                var dump = addresses.Zip(data, (a, b) => $"0x{a:X4}, 0x{b:X2}");

                Trace.WriteLine(String.Join(Environment.NewLine, dump));
            }
        }

        private void OnStateChanged(SpiMasterState state)
        {
            new SpiMasterEventArgs(state).Raise(this, ref this.StateChanged);
        }
    }
}
