namespace DortaTor.IXNEBEX.Hardware.IXNEBEX3
{
    #region Using Directives

    using Interfaces;
    using Interfaces.Enumerations;
    using System;
    using System.Threading;
    using Vector.Common;
    #endregion

    /// <summary>
    /// Driver for communicating with the IXNEBEX controller.
    /// </summary>
    public abstract class IxnebexControllerInterfaceBase : IConverterInterface, IConverterInterfaceIxnebexExtended
    {
        #region Private Member Variables

        private IXNEBEX3Device controller;

        private PlayMode playMode;

        private ushort playCount = 1;

        private int dataWidth = 16;

        private Thread downloadThread;

        private bool isAsync = false;

        private int downloadedBytes;

        private int totalBytesToDownload;

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when a call to <see cref="DownloadDataVectorAsync"/> successfully completes.
        /// </summary>
        public event DownloadDataVectorCompletedEventHandler DownloadDataVectorAsyncCompleted;

        /// <summary>
        /// Occurs when <see cref="DownloadDataVectorAsync(Array)"/> has downloaded a block and
        /// is reporting its progress.
        /// </summary>
        public event DownloadDataVectorStatusUpdateEventHandler DownloadDataVectorStatusUpdate;

        /// <summary>
        /// Occures when an error occures during an async download 
        /// </summary>
        public event DownloadDataVectorErrorEventHandler DownloadDataVectorError;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IxnebexControllerInterfaceBase"/> class.
        /// </summary>
        /// <param name="controller">Converter controller.</param>
        public IxnebexControllerInterfaceBase(IXNEBEX3Device controller)
        {
            this.controller = controller;
        }

        #endregion

        #region Public Interface Properties

        /// <summary>
        /// Gets the progress in percent of the current asychronous operation.
        /// </summary>
        public double DownloadAsyncProgress { get; private set; }

        /// <summary>
        /// Gets a value indicating if a valid data clock is detected.
        /// </summary>
        public bool DataClockDetected
        {
            get
            {
                return this.DataClockFrequency > 0;
            }
        }

        /// <summary>
        /// Gets the DAC update clock frequency.
        /// </summary>
        public double DataClockFrequency
        {
            get
            {
                var dataClkFreq = this.controller.GetDataClockFrequency();
                // Readings at or below 1 MHz are reported as 0, which makes DataClockDetected
                // false.
                if (dataClkFreq > 1000000)
                {
                    return dataClkFreq;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets the play start address.
        /// </summary>
        public ulong PlayStartAddress
        {
            get
            {
                // The 32-bit start address is split across two 16-bit registers. The MSB word is
                // shifted up by 16 and ORed with the LSB word.
                return (ulong)((this.controller.ReadRegister((uint)RegisterAddresses.PLAY_START_MSB_ADDRESS) << 16) |
                    this.controller.ReadRegister((uint)RegisterAddresses.PLAY_START_LSB_ADDRESS));
            }

            set
            {
                // The LSB word is written before the MSB word. Any bits above 32 in value are
                // passed through to the MSB write unmasked.
                this.controller.WriteRegister((uint)RegisterAddresses.PLAY_START_LSB_ADDRESS, (uint)(value & 0xFFFF));
                this.controller.WriteRegister((uint)RegisterAddresses.PLAY_START_MSB_ADDRESS, (uint)(value >> 16));
            }
        }

        /// <summary>
        /// Gets or sets the play mode.
        /// </summary>
        public PlayMode PlayMode
        {
            get
            {
                return this.playMode;
            }

            set
            {
                this.playMode = value;
                // Continuous mode writes a repeat count of 0. Every other mode writes the stored
                // playCount.
                if (this.playMode == Interfaces.Enumerations.PlayMode.Continuous)
                {
                    this.controller.WriteRegister((uint)RegisterAddresses.DAC_REPEAT_LSB_ADDRESS, 0);
                }
                else
                {
                    this.controller.WriteRegister((uint)RegisterAddresses.DAC_REPEAT_LSB_ADDRESS, this.playCount);
                }
            }
        }

        /// <summary>
        /// Gets or sets the pay count.
        /// </summary>
        public ulong PlayCount
        {
            get
            {
                return this.playCount;
            }

            set
            {
                // The count is truncated to 16 bits, so 65536 becomes 0. It is only pushed to the
                // device in PlayUntilRepeatCount mode, and otherwise takes effect on the next
                // PlayMode set.
                this.playCount = (ushort)value;
                if (this.playMode == Interfaces.Enumerations.PlayMode.PlayUntilRepeatCount)
                {
                    this.controller.WriteRegister((uint)RegisterAddresses.DAC_REPEAT_LSB_ADDRESS, this.playCount);
                }
            }
        }

        /// <summary>
        /// Gets or sets the vector data width in bits
        /// </summary>
        public int DataWidth
        {
            get
            {
                return this.dataWidth;
            }

            set
            {
                // The accepted range is 9 to 16 inclusive.
                if (value <= 8 || value > 16)
                {
                    throw new ArgumentOutOfRangeException("Only values between 9 and 16 included are supported");
                }

                this.dataWidth = value;
            }
        }

        #endregion

        #region Public Interface Methods

        /// <summary>
        /// Starts or resumes playback of the converter.
        /// </summary>
        public void StartPlayback()
        {
            this.controller.Controller.WriteDataToDevice((byte)RequestTypes.Control, (byte)ControllerBits.Start, 0x0001, null);

            // If in internal sync mode start the counter to kick off the DAC core
            if (this.controller.SynchronizationMode != Interfaces.Enumerations.SynchronizationMode.External)
            {
                var val = this.controller.ReadRegister((uint)RegisterAddresses.SYNC_CONFIG_ADDRESS);
                // Setting bit 0x0004 of the sync configuration, while keeping the other bits,
                // starts the internal counter.
                this.controller.WriteRegister((uint)RegisterAddresses.SYNC_CONFIG_ADDRESS, val | (uint)(0x0004));
            }
        }

        /// <summary>
        /// Pauses playback after the current sample has finished so that playback may be resumed by calling
        /// <see cref="StartPlayback"/>
        /// </summary>
        public void PausePlayback()
        {
            this.controller.Controller.WriteDataToDevice((byte)RequestTypes.Control, (byte)ControllerBits.Pause, 0x0001, null);
        }
        /// <summary>
        /// Stops playback.
        /// </summary>
        public void StopPlayback()
        {
            this.controller.Controller.WriteDataToDevice((byte)RequestTypes.Control, (byte)ControllerBits.Stop, 0x0001, null);
        }

        /// <summary>
        /// Sets the playback length to the value of the given parameter.
        /// </summary>
        /// <param name="length">The total number of vector samples that will be played when the device is stared.</param>
        public void SetPlayLength(ulong length)
        {
             var tempVal = length;
            this.controller.WriteRegister((uint)RegisterAddresses.PLAY_LENGTH_LSB_ADDRESS, (uint)(tempVal & 0xFFFF));
            this.controller.WriteRegister((uint)RegisterAddresses.PLAY_LENGTH_MSB_ADDRESS, (uint)(tempVal >> 16));
        }

        /// <summary>
        /// Uploads the given data to external memory and sets the device's length register.
        /// </summary>
        /// <param name="data">A 2 dimensional array containing 'I' and 'Q' sample pairs.</param>
        /// <returns>If download was successfull TRUE or otherwise FALSE.</returns>
        public bool DownloadDataVectorDouble2D(double[,] data)
        {
            // The sample count is taken as the larger dimension, so the array must be 2xN or Nx2.
            bool ret = this.DownloadAnyVectorType(data, Math.Max(data.GetLength(0), data.GetLength(1)));
            data = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return ret;
        }

        /// <summary>
        /// Uploads the given data to external memory and sets the device's length register in a background thread. Subscribe
        /// to :<see cref="DownloadDataVectorAsyncCompleted"/> to recieve a notification upon completion.
        /// </summary>
        /// <param name="data">A 2 dimensional array containing 'I' and 'Q' sample pairs.</param>
        public void DownloadDataVectorAsync<T>(T[,] data) where T : struct
        {
            // Only one background download may run at a time. The check is not atomic, so two
            // threads calling at once can both pass it.
            if (this.downloadThread == null || !this.downloadThread.IsAlive)
            {
                this.downloadThread = new System.Threading.Thread(this.StartAsyncDownload);
                this.downloadThread.Name = "DownloadDataVectorAsyncDouble2D Thread";
                downloadThread.Start(data);
            }
            else
            {
                throw new System.InvalidOperationException("An asynchronous operation is already in progress");
            }
        }

        public void DownloadDataVectorAsync(IDataVector vectorI, IDataVector vectorQ)
        {
            // If the number of total points is too much for the device to hold we need to break it up
            if (vectorI.Count() > 5242880 || vectorQ.Count() > 5242880)
            {
                if (this.downloadThread == null || !this.downloadThread.IsAlive)
                {
                    this.downloadThread = new System.Threading.Thread(this.StartAsyncChunkDownload);
                    this.downloadThread.Name = "DownloadDataVectorAsync Thread";
                    downloadThread.Start(new object[] { vectorI, vectorQ });
                }
                else
                {
                    throw new System.InvalidOperationException("An asynchronous operation is already in progress");
                }
            }
            else // Download as single chunk
            {
                double[] tempVectorI = vectorI.Data;
                double[] tempVectorQ = vectorQ.Data;
                int totalLength = Math.Max(tempVectorI.Length, tempVectorQ.Length);
                double[,] data = new double[2, totalLength];
                for (int i = 0; i < totalLength; ++i)
                {
                    if (tempVectorI.Length > i)
                    {
                        data[0, i] = tempVectorI[i];
                    }
                    else
                    {
                        data[0, i] = 0;
                    }

                    if (tempVectorQ.Length > i)
                    {
                        data[1, i] = tempVectorQ[i];
                    }
                    else
                    {
                        data[1, i] = 0;
                    }
                }

                if (this.downloadThread == null || !this.downloadThread.IsAlive)
                {
                    this.downloadThread = new System.Threading.Thread(this.StartAsyncDownload);
                    this.downloadThread.Name = "DownloadDataVectorAsync Thread";
                    downloadThread.Start(data);
                }
                else
                {
                    throw new System.InvalidOperationException("An asynchronous operation is already in progress");
                }
                tempVectorI = null;
                tempVectorQ = null;
            }
        }

        /// <summary>
        /// Uploads the given data to external memory and sets the device's length register in a background thread. Subscribe
        /// to :<see cref="DownloadDataVectorAsyncCompleted"/> to recieve a notification upon completion.
        /// </summary>
        /// <param name="data">A 1 dimensional array containing interleaved 'I' and 'Q' sample pairs.</param>
        public void DownloadInterleavedVectorAsync<T>(T[] data) where T : struct
        {
            if (this.downloadThread == null || !this.downloadThread.IsAlive)
            {
                this.downloadThread = new System.Threading.Thread(this.StartInterleavedAsyncDownload);
                this.downloadThread.Name = "DownloadInterleavedVectorAsyncDouble1D Thread";
                downloadThread.Start(data);
            }
            else
            {
                throw new System.InvalidOperationException("An asynchronous operation is already in progress");
            }
        }

        private void StartInterleavedAsyncDownload(object data)
        {
            try
            {
                this.isAsync = true;
                if (data is double[])
                {
                    // Interleaved data is I0,Q0,I1,Q1,... and is split into a 2xN array. An odd
                    // trailing element is dropped by the integer division. Only double[] is
                    // accepted.
                    int len = ((double[])data).Length / 2;
                    int k = 0;
                    double[,] tmpArray = new double[2, len];
                    for (int i = 0; i < len; ++i)
                    {
                        for (int j = 0; j < 2; ++j)
                        {
                            tmpArray[j, i] = ((double[])data)[k++];
                        }
                    }

                    this.DownloadAnyVectorType(tmpArray, len);
                    data = null;
                    tmpArray = null;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    if (this.DownloadDataVectorAsyncCompleted != null)
                    {
                        this.DownloadDataVectorAsyncCompleted();
                    }

                    this.isAsync = false;
                }
                else
                {
                    throw new NotSupportedException("Data type not supported");
                }
            }
            catch(Exception ex)
            {
                // Errors go to the error event when there is a handler. Without one, the exception
                // is rethrown on the background thread. isAsync stays true after an error.
                if (this.DownloadDataVectorError != null)
                {
                    this.DownloadDataVectorError(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        private void StartAsyncDownload(object data)
        {
            try
            {
                this.isAsync = true;
                // Only int[,] and double[,] are downloaded. Any other type is reported as an error.
                if (data is int[,])
                {
                    this.DownloadAnyVectorType((int[,])data, Math.Max(((int[,])data).GetLength(0), ((int[,])data).GetLength(1)));
                }
                else if (data is double[,])
                {
                    this.DownloadAnyVectorType((double[,])data, Math.Max(((double[,])data).GetLength(0), ((double[,])data).GetLength(1)));
                }
                else
                {
                    throw new NotSupportedException("Data type not supported");
                }
                data = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();

                if (this.DownloadDataVectorAsyncCompleted != null)
                {
                    this.DownloadDataVectorAsyncCompleted();
                }

                this.isAsync = false;
            }
            catch (Exception ex)
            {
                if (this.DownloadDataVectorError != null)
                {
                    this.DownloadDataVectorError(ex);
                }
                else
                {
                    throw;
                }
            }
        }

        private void StartAsyncChunkDownload(object parameters)
        {
            IDataVector vectorI = (IDataVector)((object[])parameters)[0];
            IDataVector vectorQ = (IDataVector)((object[])parameters)[1];
            // Each chunk is 10485760 points per channel, which is twice the 5242880 threshold. A
            // vector just over the threshold therefore goes in one chunk.
            int chunkSize = 10485760;
            int totalProgress = Math.Max(vectorI.Count(), vectorQ.Count());
            
            for (int i = 0; i < totalProgress; i += chunkSize)
            {
                double[] chunkI = vectorI.DataChunk(i, chunkSize);
                double[] chunkQ = vectorQ.DataChunk(i, chunkSize);

                int totalLength = Math.Max(chunkI.Length, chunkQ.Length);
                double[,] data = new double[2, totalLength];
                for (int j = 0; j < totalLength; ++j)
                {
                    if (chunkI.Length > j)
                    {
                        data[0, j] = chunkI[j];
                    }
                    else
                    {
                        data[0, j] = 0;
                    }

                    if (chunkQ.Length > j)
                    {
                        data[1, j] = chunkQ[j];
                    }
                    else
                    {
                        data[1, j] = 0;
                    }
                }

                // Release reference
                chunkI = null;
                chunkQ = null;
                GC.Collect();

                try
                {
                    this.isAsync = true;
                    // Every chunk runs a full stop, set-length and DMA cycle. Chunks are sent in
                    // sequence through the same download routine.
                    this.DownloadAnyVectorType(data, Math.Max(data.GetLength(0), data.GetLength(1)), (ulong)totalProgress, i, totalProgress);
                    this.isAsync = false;
                }
                catch (Exception ex)
                {
                    // A failed chunk is reported, and the loop then moves on to the next chunk.
                    // The completed event is still raised at the end.
                    if (this.DownloadDataVectorError != null)
                    {
                        this.DownloadDataVectorError(ex);
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    // Release reference
                    data = null;
                    GC.Collect();
                }
            }

            if (this.DownloadDataVectorAsyncCompleted != null)
            {
                this.DownloadDataVectorAsyncCompleted();
            }
        }

        #endregion

        #region Private Methods

        private bool DownloadAnyVectorType<T>(T[,] data, int length, ulong totalLength = 0, int progressDone = 0, int progressTotal = 0) where T : struct
        {
            IndexOrdering index = IndexOrdering.ColumnFirst;

            int bytesInChunk = 4; // 4 bytes per chunk in IXNEBEX3 app FPGA

            try
            {
                // Determine the index ordering of the data
                if (data.GetLength(0) > data.GetLength(1))
                {
                    index = IndexOrdering.RowFirst;
                }

                // The device lock is taken before the transfer and released in the finally below,
                // on success and on an exception alike.
                this.controller.Controller.Lock(10000);
                this.StopPlayback();
                if (totalLength == 0)
                {
                    this.SetPlayLength((ulong)length * 2);
                }
                else
                {
                    this.SetPlayLength(totalLength * 2);
                }

                // DMA mode is switched on with value 1 before streaming and switched off with
                // value 0 after EndWrite. The 100 ms and 10 ms sleeps give the device time around
                // those mode changes.
                this.controller.Controller.WriteDataToDevice((byte)RequestTypes.DMA, 0x0000, 0x0001, null);
                this.controller.Controller.SetTransferTimeout(30000);

                Thread.Sleep(100);

                int checkCurrPos = 0;
                // totalBytesToDownload holds a sample count per channel, not a byte count. It is
                // also the progress denominator for a single-chunk download.
                this.totalBytesToDownload = length;

                while (checkCurrPos < this.totalBytesToDownload)
                {
                    byte[] tempVector = new byte[(int)DmaTransferBlock.Payload];

                    int tempMaxAddress = (int)DmaTransferBlock.Payload;

                    //Write chunk entire block
                    tempMaxAddress = 0;
                    while ((checkCurrPos < length) && (tempMaxAddress < (int)DmaTransferBlock.Payload))
                    {
                        for (int i = 0; i < 2; ++i)
                        {
                            for (int j = 0; j < bytesInChunk; ++j)
                            {
                                // On the last partial group, the samples past length are skipped
                                // rather than padded, so the bytes left in the block stay zero
                                // from the array allocation.
                                if ((checkCurrPos + j) >= length)
                                {
                                    break;
                                }

                                // Determine what index ordering the data is in. Could be RowFirst or ColumnFirst
                                ushort sample = 0;
                                if (index == IndexOrdering.ColumnFirst)
                                {
                                    // Each value is rounded by Convert.ToInt32 and then truncated
                                    // to its low 16 bits, so negative values wrap into two's
                                    // complement, e.g. -1 becomes 0xFFFF. The value is not scaled
                                    // to DataWidth.
                                    sample = (ushort)Convert.ToInt32(data[i, checkCurrPos + j]);
                                }
                                else
                                {
                                    sample = (ushort)Convert.ToInt32(data[checkCurrPos + j, i]);
                                }
                                tempVector[tempMaxAddress] = (byte)(sample & 0xFF);
                                ++tempMaxAddress;
                                tempVector[tempMaxAddress] = (byte)(sample >> 8);
                                ++tempMaxAddress;
                            }
                        }

                        // Move the check positions
                        checkCurrPos += bytesInChunk;
                    }

                    // The full Payload size is always sent, even when the final block holds fewer
                    // samples. The unused tail goes out as zeros.
                    this.controller.Controller.BeginWrite(tempVector, 0, (int)DmaTransferBlock.Payload);
                    if (this.isAsync)
                    {
                        this.downloadedBytes = checkCurrPos;
                        // For a chunked download, progressDone is the chunk's starting sample and
                        // progressTotal the overall count. For example, a chunk starting at
                        // 10485760 with 2000000 samples sent, out of 20000000 in total, gives
                        // (10485760 + 2000000) / 20000000 * 100, about 62.4. The result is clamped
                        // to 100.
                        this.DownloadAsyncProgress = Math.Min(100, (((double)(progressDone + this.downloadedBytes) / Math.Max(progressTotal, this.totalBytesToDownload)) * 100));
                        if (this.DownloadDataVectorStatusUpdate != null)
                        {
                            this.DownloadDataVectorStatusUpdate((int)this.DownloadAsyncProgress);
                        }
                    }

                    // Release reference
                    tempVector = null;
                    GC.Collect();
                }
                this.controller.Controller.EndWrite();
                Thread.Sleep(10);
                this.controller.Controller.WriteDataToDevice((byte)RequestTypes.DMA, 0x0000, 0x0000, null);

                // This is still the correct behavior for internal counter sync. The counter needs to be resart manually
                // while the DAC core is running
                if (this.controller.SynchronizationMode != Interfaces.Enumerations.SynchronizationMode.Counter)
                {
                    Thread.Sleep(200);
                    this.controller.Controller.WriteDataToDevice((byte)RequestTypes.Control, (byte)ControllerBits.Start, 0x0001, null);
                }
            }
            finally
            {
                this.controller.Controller.Unlock();
                data = null;
                GC.Collect();
            }

            return true;
        }

        enum IndexOrdering
        {
            ColumnFirst,
            RowFirst
        }

        #endregion
    }
}
