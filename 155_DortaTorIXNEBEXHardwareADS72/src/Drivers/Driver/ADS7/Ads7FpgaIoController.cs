/*
 * Downloads an FPGA configuration buffer over the USB link, either on the caller's thread or on a
 * BackgroundWorker. The buffer is sent in chunks of maxBytesPerBuffer bytes as program commands,
 * then DONE is queried. The result is an int: 0 success, 1 the final program reply's first byte
 * was 0x01, 2 DONE status not 0x01, 3 an exception during transfer. A later code overwrites an
 * earlier one. Asynchronous callers get the code through the DownloadCompleted or DownloadError
 * event, and progress through DownloadStatus. USB access is serialised by a Monitor on the USB
 * object plus its own Lock/Unlock.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using DortaTor.IXNEBEX.Ads7SeriesCommon.FpgaConfiguration;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7.USB;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7
{
    
    public class Ads7FpgaIoController : IFpgaIoController
    {
        #region Subclasses
        /// <summary>
        /// Bundles the buffer and start offset into the single argument object that
        /// BackgroundWorker passes to DoWork.
        /// </summary>
        struct DownloadParams
        {
            public byte[] data { get; set; }
            public int startingIndex { get; set; }
        };

        #endregion
        #region Members
        private EventHandler<DownloadStatusEventArgs> downloadStatusHandler;
        private EventHandler<DownloadCompletedEventArgs> downloadCompletedHandler;
        private EventHandler<DownloadErrorEventArgs> downloadErrorHandler;

        private CSA_USB usb = null;

        /// <summary>
        /// Chunk size for each program command. Each chunk is byte-pair swapped by index m and m+1,
        /// so the size is expected to be even.
        /// </summary>
        private int maxBytesPerBuffer;

        /// <summary>
        /// Set by every public entry point. Progress is reported only when it is true and a worker
        /// is present, so synchronous downloads raise no status events.
        /// </summary>
        private bool isAsync;

        private BackgroundWorker backgroundWorker = null;
        #endregion

        #region Constructors and Object Creation
        public Ads7FpgaIoController(CSA_USB usb, int maxBytesPerBuffer)
        {
            this.usb = usb;
            this.maxBytesPerBuffer = maxBytesPerBuffer;
            isAsync = false;

            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = false;

            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            backgroundWorker.ProgressChanged += backgroundWorker_ProgressChanged;
        }

        ~Ads7FpgaIoController()
        {
        }
        #endregion


        #region IFpgaIoController Interface Members
        public event EventHandler<DownloadStatusEventArgs> DownloadStatus
        {
            // Synchronized accessors lock on the instance, so subscribing and unsubscribing from
            // several threads cannot lose a delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                downloadStatusHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                downloadStatusHandler -= value;
            }
        }

        public event EventHandler<DownloadCompletedEventArgs> DownloadCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                downloadCompletedHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                downloadCompletedHandler -= value;
            }
        }

        public event EventHandler<DownloadErrorEventArgs> DownloadError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                downloadErrorHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                downloadErrorHandler -= value;
            }
        }

        /// <summary>
        /// Synchronously download config buffer to FPGA
        /// </summary>
        /// <param name="data">Byte array to be written to the FPGA</param>
        /// <returns>Status Code of download</returns>
        public int Download(byte[] data)
        {
            return Download(data, 0);
        }

        /// <summary>
        /// Synchronously download config buffer to FPGA
        /// </summary>
        /// <param name="data">Byte array to be written to the FPGA</param>
        /// <returns>Status Code of download</returns>
        public int Download(byte[] data, int startingIndex)
        {
            isAsync = false;
            return this.Download(data, startingIndex, null, null);
        }

        /// <summary>
        /// Asynchronously download config buffer to FPGA
        /// </summary>
        /// <returns>Status Code of download</returns>
        /// <param name="data">Byte array to be written to the FPGA</param>
        public int DownloadAsync(byte[] data)
        {
            // Forwards to the overload below, which sets the flag again.
            isAsync = true;
            return DownloadAsync(data, 0);
        }

        /// <summary>
        /// Asynchronously download config buffer to FPGA
        /// </summary>
        /// <returns>Status Code of download</returns>
        /// <param name="data">Byte array to be written to the FPGA</param>
        public int DownloadAsync(byte[] data, int startingIndex)
        {
            isAsync = true;
            // RunWorkerAsync throws InvalidOperationException if a previous download is still
            // running. Check IsBusy first.
            backgroundWorker.RunWorkerAsync(
                new DownloadParams()
                {
                    data = data,
                    startingIndex = startingIndex
                }
            );
            // Always returns 0 straight away. The real return code arrives later through the
            // completed or error event.
            return 0;
        }

        /// <summary>
        /// True while an asynchronous download is running
        /// </summary>
        public bool IsBusy
        {
            get { return backgroundWorker != null && backgroundWorker.IsBusy; }
        }
        #endregion

        #region Background Worker Thread
        void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (downloadStatusHandler != null)
            {
                downloadStatusHandler(this, new DownloadStatusEventArgs
                {
                    PercentComplete = e.ProgressPercentage,
                    Msg = e.ProgressPercentage + "% complete",
                    Time = DateTime.Now
                });
            }
        }

        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string message = "";

            // The message is chosen in this order: exception text, then "Canceled", then the
            // return code.
            if (e.Error != null)
                message = e.Error.Message;
            else if (e.Cancelled)
                message = "Canceled";
            else
                message = "Download return code: " + e.Result;

            try
            {
                // If the worker threw, e.Result cannot be read, so the exception return code 3 is
                // reported through the error event instead.
                int returnCode = e.Error != null ? 3 : (int)e.Result;
                // Only code 0 with a subscribed completed handler raises DownloadCompleted. A
                // code-0 result with no completed handler falls through to DownloadError, with
                // ReturnCode 0.
                if (returnCode == 0 && downloadCompletedHandler != null)
                {
                    downloadCompletedHandler(this, new DownloadCompletedEventArgs
                    {
                        ReturnCode = returnCode,
                        Msg = message,
                        Time = DateTime.Now
                    });
                }
                else if(downloadErrorHandler != null)
                {
                    downloadErrorHandler(this, new DownloadErrorEventArgs()
                    {
                        ReturnCode = returnCode,
                        Msg = message,
                        Time = DateTime.Now
                    }
                    );
                }
            }
            catch
            {
                //something wrong happened, no way to deal with it
            }
        }

        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            BackgroundWorker worker = sender as BackgroundWorker;
            DownloadParams param = (DownloadParams)e.Argument;
            // The int result is boxed into e.Result, which RunWorkerCompleted unboxes.
            e.Result = Download(param.data, param.startingIndex, worker, e);
        }

        /// <summary>
        /// Downloads the configuration buffer to the board
        /// </summary>
        /// <param name="data">Configuration buffer</param>
        private int Download(byte[] data, int startingIndex, BackgroundWorker worker, DoWorkEventArgs e)
        {
            int intPercentDone = 0;

            int ret = 0;

            // The sum and the difference of two ints have the same parity, so this check requires
            // the bytes actually sent (Length − startingIndex) to be even. Example: Length 11,
            // start 1 gives 12, accepted, and 10 bytes are sent.
            if ((data.Length + startingIndex) % 2 != 0)
                throw new ArgumentException("FPGA config data length must be a multiple of 2");


            try
            {

                // Takes and releases both locks once, as a readiness probe. A failure while
                // acquiring them becomes the "FPGA not ready" exception.
                Monitor.Enter(usb);                 //Lock our USB access to the controller
                usb.Lock();
            }
            catch (Exception)
            {
                throw new Exception("FPGA not ready to be configured!");
            }
            finally
            {
                usb.Unlock();
                Monitor.Exit(usb);
            }

            const int iTimeout = 2000;
            usb.Timeout = iTimeout;

            int programByteCount = data.Length - startingIndex;
            // Example: 10000 bytes with 4096-byte buffers gives ceil(2.44) = 3 passes. The loop
            // sends two full chunks, and the final command carries the remaining 1808 bytes.
            var estimatedPasses = (int)Math.Ceiling((double)programByteCount / maxBytesPerBuffer);

            uint programParameter = 0x01;

            try
            {
                Monitor.Enter(usb);
                usb.Lock();

                int currentChunkInitialIndex = 0;

                uint[] programArgs = new uint[128];

                // The loop runs estimatedPasses − 1 times. When the whole buffer fits in one
                // chunk, the loop is skipped and everything goes in the final command, which uses
                // 3 in programArgs[2] rather than the first-chunk value 2.
                for (int x = 0; x < estimatedPasses - 1; x++)
                {
                    // programArgs[0] is the offset relative to startingIndex. programArgs[4] stays
                    // 0 on intermediate chunks and becomes 1 only on the final one.
                    programArgs[0] = (uint)currentChunkInitialIndex;
                    programArgs[1] = (uint)0x0001; // 1 mode.bulkByte
                    if (x == 0)
                        programArgs[2] = (uint)0x0002;
                    else
                        programArgs[2] = (uint)0x0003;
                    programArgs[3] = (uint)programParameter;
                    programArgs[4] = (uint)0;

                    var chunk = new byte[maxBytesPerBuffer];
                    for (int i = 0; i < chunk.Length; i++)
                    {
                        chunk[i] = data[startingIndex + currentChunkInitialIndex + i];
                    }

                    // Swaps each byte pair and bit-reverses both bytes. Example: 0x01, 0x02
                    // becomes 0x40, 0x80.
                    for (int m = 0; m < chunk.Length; m += 2)
                    {
                        byte tmp = chunk[m];
                        chunk[m] = ReverseBitsWith4Operations(chunk[m + 1]);
                        chunk[m + 1] = ReverseBitsWith4Operations(tmp);
                    }

                    usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_PROGRAM_FPGA, (UInt32)chunk.Length, 0, false, 5, programArgs, chunk);

                    if (isAsync && worker != null)
                    {
                        // Progress is measured against programByteCount, the bytes actually sent.
                        int progress = (int)((double)currentChunkInitialIndex / programByteCount * 100);
                        if (progress > intPercentDone)
                        {
                            intPercentDone = progress;
                            worker.ReportProgress(progress);
                        }
                    }

                    currentChunkInitialIndex += chunk.Length;
                }

                //Final part of the program FPGA transfer below...

                //last write
                programArgs[0] = (uint)currentChunkInitialIndex;
                programArgs[1] = (uint)0x0001; // 1 mode.bulkByte
                programArgs[2] = (uint)0x0003;
                programArgs[3] = (uint)programParameter;
                programArgs[4] = (uint)1;

                // The remainder is whatever lies past the full chunks. Its length is even because
                // the buffer and full chunks are both even.
                var chunk2 = new byte[data.Length - (startingIndex  + currentChunkInitialIndex)];
                for (int i = 0; i < chunk2.Length; i++)
                {
                    chunk2[i] = data[startingIndex + currentChunkInitialIndex +  i];
                }

                for (int m = 0; m < chunk2.Length; m += 2)
                {
                    byte tmp = chunk2[m];
                    chunk2[m] = ReverseBitsWith4Operations(chunk2[m + 1]);
                    chunk2[m + 1] = ReverseBitsWith4Operations(tmp);
                }

                // Only the final program command waits for a reply, whose first byte decides
                // between code 1 and code 0.
                byte[] rtnArray = usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_PROGRAM_FPGA, (UInt32)chunk2.Length, 1, true, 5, programArgs, chunk2);

                if (rtnArray[0] == 0x01)
                    ret = 1;
                else
                    ret = 0;





                uint[] csArgs = new uint[2];
                csArgs[0] = 0x01;
                csArgs[1] = 0x00;

                // Queries configuration DONE status after programming. A reply other than 0x01
                // overrides the earlier code with 2.
                rtnArray = usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_FPGA_CONF_DONE_STATUS, 0, 0x01, true, (UInt32)csArgs.Length, csArgs);

                if (rtnArray[0] != 0x01)
                    ret = 2;


            }
            catch (Exception)
            {
                // Any failure inside the transfer becomes code 3, including USB errors and an
                // empty reply array.
                ret = 3;
            }
            finally
            {
                // Resets the timeout to the same 2000 value and releases the USB locks on every
                // path.
                usb.Timeout = iTimeout;
                usb.Unlock();
                Monitor.Exit(usb);
            }

            //Customers might toggle PROGB rapidly...the next load may occur faster than hardware can bring DONE low.
            Thread.Sleep(100);
            
            // The 100 ms pause above runs after the locks are released and before the code is
            // returned, including for code 3.
            return ret;
        }

        /// <summary>
        /// Reverses the bit order of a byte with a 64-bit multiply, mask and multiply, so bit 0
        /// becomes bit 7. Example: 0x01 gives 0x80, and 0x0F gives 0xF0.
        /// </summary>
        static byte ReverseBitsWith4Operations(byte b)
        {
            return (byte)((b * 0x80200802UL & 0x0884422110UL) * 0x0101010101UL >> 32);
        }
        #endregion
    }
}
