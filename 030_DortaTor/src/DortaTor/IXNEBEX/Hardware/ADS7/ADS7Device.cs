/*
 * Drives a USB-attached board in one of two hardware models, chosen once from the product ID in
 * the device path; while constructing, it checks firmware dates and memory modules and sets clock
 * outputs. Registers are reached through three-byte SPI commands in ReadRegister and
 * WriteRegister. Bulk memory and waveform data go through FPGA write and read commands cut into 64
 * KiB pieces on V1 and 16 KiB on V2, while clocks, power monitors and board identity records go
 * over I2C. Every waveform entry point reshapes its input into a two-row I/Q array and ends in the
 * seven-argument DownloadAnyVectorType, which stops playback, clears the DDR byte counter, streams
 * 16-bit samples and compares the counter afterwards. Async variants run the same work on the
 * single AsyncDownloadThread and report through events, and StartConfig parses and streams FPGA
 * configuration files. Most hardware exchanges lock the shared usb object, which serializes
 * callers on different threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DortaTor.Vector.Common;
using System.Windows.Forms;
using Microsoft.Win32;
using DortaTor.IXNEBEX.USB;
using DortaTor.IXNEBEX.Hardware.Helpers;
using DortaTor.IPMI;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;

namespace DortaTor.IXNEBEX.Hardware.ADS7
{
    /// <summary>
    /// Each instance opens its USB link in the constructor, so creating one needs the board
    /// attached and can throw before any method is called.
    /// </summary>
    public class ADS7Device : IHardwareDevice, IDisposable
    {
        public static int ADS7DeviceCount = 0;


        /// <summary>
        /// The member picks both a register base and a bank word in the memory code: DIMM1 maps to
        /// base 0x100 and bank 0, DIMM2 to base 0x200 and bank 0x10.
        /// </summary>
        public enum DIMM
        {
            /// <summary>
            ///  Select DIMM1 (809) for DDR memory operations
            /// </summary>
            DIMM1 = 0,

            /// <summary>
            ///  Select DIMM2 (800) for DDR memory operations
            /// </summary>
            DIMM2 = 1

        }

        /// <summary>
        /// Read afresh at every register and header calculation, so a change through MemorySODIMM
        /// applies from the next access; assigning it sends nothing to the hardware by itself.
        /// </summary>
        DIMM UsingDIMM = DIMM.DIMM1;


        /// <summary>
        /// Friendly name of ADS7 board.
        /// </summary>
        /// <value>Friendly name of ADS7 board.</value>
        public string FriendlyName
        {
            get
            {
                // HardwareModel is fixed in the constructor, so the name does not change over an
                // instance's life; Unknown is returned only for a value outside the two enum
                // members.
                if (HardwareModel == eADS7HardwareModel.ADS7_V1)
                {
                    return "ADS7-V1";
                }
                else if (HardwareModel == eADS7HardwareModel.ADS7_V2)
                {
                    return "ADS7-V2";
                }
                else
                {
                    return "Unknown";
                }
            }
        }

        /// <summary>
        /// Device index unit for this ADS7.
        /// </summary>
        /// <value>Device index unit for this ADS7.</value>
        public int DeviceIndex
        {
            get
            {
                // Fixed at 1, and the setter discards its value, so the assignment in Open has no
                // effect on this result.
                return 1;
            }
            set
            {
                //ADS7 does not support multiple units at this time, so do nothing
            }
        }


        /// <summary>
        /// Control the direction the data bits are sent out to program the DAC.
        /// </summary>
        /// <value>The direction data bits are sent. Defaults to LSB First.</value>
        public HardwareDeviceTypes.DataAlignmentE DataAlignment
        {
            get
            {
                // The property always throws, while the private dataAlignment field below still
                // steers sample packing in DownloadAnyVectorType and can be changed only from
                // inside this class.
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Bits per sample for DownloadAnyVectorType: widths up to 8 and from 17 to 32 throw
        /// NotImplementedException there, so only 9 to 16 produce data. With LSB_Justified
        /// alignment each sample is shifted left by 16 minus this width.
        /// </summary>
        int dataWidth = 16;

        /// <summary>
        /// MSB_Justified by default, so samples leave unshifted; LSB_Justified shifts them toward
        /// the top of the 16-bit word, e.g. width 14 shifts left by 2.
        /// </summary>
        HardwareDeviceTypes.DataAlignmentE dataAlignment = HardwareDeviceTypes.DataAlignmentE.MSB_Justified;

        ushort loopCount = 1;

        /// <summary>
        /// Data width in bits.
        /// </summary>
        /// <value>The number of bits in a word of data. Always 16 for ADS7.</value>
        public int DataWidth
        {
            get
            {
                return dataWidth;
            }
            // No range check here; a width is first tested by the branches inside
            // DownloadAnyVectorType when a download runs.
            set
            {
                dataWidth = value;
            }
        }

        /// <summary>
        /// Provides a plug-in object to configure sample-rate, memory buffer code generation, FIFO playback configurations, etc.
        /// </summary>
        /// <returns></returns>
        public IndividualUnitControl UnitControl()
        {
            // Returns a new plug-in object on each call, each one bound to this device instance.
            return new IndividualUnitPlugin(this);
        }


        /// <summary>
        /// The list of configuration files embedded in the IXNEBEX Downloader exe.
        /// </summary>
        /// <returns></returns>
        public string[] AvailableConfigurations
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Checks if a valid configuration is loaded into the FPGA
        /// </summary>
        /// <returns>True if a valid configuration is loaded, false otherwise</returns>

        public bool IsAConfigLoaded(bool applySettling)
        {
            if (applySettling)
            {
                // A true flag waits 500 ms before the module ID register is sampled, so a
                // just-programmed FPGA gets that long before the read.
                Thread.Sleep(500);
            }
            // Reads the module ID in the region at fmc_select (0x300); only 1, the JESD204 value
            // of FMC_ModuleID, counts as loaded, so an LVDS image reading 2 returns false.
            int result = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.MODULE_ID.Address);
            return (result == 1);
        }


        /// <summary>
        /// Downloads a two-dimension integer data vector to the target emulator. Row 0 is channel I, Row 1 is channel Q.
        /// </summary>
        /// <param name="data">The two-dimensional data vector to download.</param>
        /// <returns>True, if successful, False if unsuccessful.</returns>
        public bool DownloadDataVectorInt2D(int[,] data)
        {
            // The count passed down is twice the longer dimension, so a 2 x 1000 array gives 2000,
            // which DownloadAnyVectorType halves back to 1000 I/Q frames; a 1000 x 2 array gives
            // the same count and is read by columns instead.
            bool result = DownloadAnyVectorType(data, (2 * Math.Max(data.GetLength(0), data.GetLength(1))), false);

            try
            {
                // Clearing the parameter drops only this method's reference, and the caller's
                // array stays reachable. The forced collection and finalizer wait run after every
                // download whatever its size, and the empty catch keeps any failure there away
                // from the result.
                data = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Downloads a two-dimension integer data vector to the target emulator. Row 0 is channel I, Row 1 is channel Q.
        /// </summary>
        /// <param name="data">The two-dimensional data vector to download.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        /// <returns>True, if successful, False if unsuccessful.</returns>
        public bool DownloadDataVectorInt2D(int[,] data, bool ShowProgress)
        {
            // Same as the one-argument overload except that ShowProgress is forwarded, which
            // creates and shows the progress form on the calling thread.
            bool result = DownloadAnyVectorType(data, (2 * Math.Max(data.GetLength(0), data.GetLength(1))), ShowProgress );

            try
            {
                data = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch { }

            return result;

        }

        /// <summary>
        /// Downloads a two-dimension double data vector to the target emulator. Row 0 is channel I, Row 1 is channel Q.
        /// </summary>
        /// <param name="data">The two-dimensional data vector to download.</param>
        /// <returns>True, if successful, False if unsuccessful.</returns>
        public bool DownloadDataVectorDouble2D(double[,] data)
        {
            // Double samples take the same path; DownloadAnyVectorType rounds each value to an
            // integer and keeps its low 16 bits, see the conversion there.
            bool result = DownloadAnyVectorType(data, (2 * Math.Max(data.GetLength(0), data.GetLength(1))), false);

            try
            {
                data = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Downloads a two-dimension double data vector to the target emulator. Row 0 is channel I, Row 1 is channel Q.
        /// </summary>
        /// <param name="data">The two-dimensional data vector to download.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        /// <returns>True, if successful, False if unsuccessful.</returns>
        
        public bool DownloadDataVectorDouble2D(double[,] data, bool ShowProgress)
        {

            // Double overload with the progress form option; otherwise it behaves like the
            // one-argument DownloadDataVectorDouble2D.
            bool result = DownloadAnyVectorType(data, (2 * Math.Max(data.GetLength(0), data.GetLength(1))), ShowProgress);
            
            try
            {
                data = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch { }

            return result;
        }


        /// <summary>
        /// Downloads a one-dimensional integer data vector.
        /// </summary>
        /// <param name="data">The one-dimensional data vector to download.</param>
        /// <returns>True, if successful, False if unsuccessful.</returns>
        public bool DownloadDataVectorInt1DNoProgress(int[] data)
        {
            return DownloadDataVectorInt1D(data, false);
        }

        /// <summary>
        /// Downloads a one-dimensional integer data vector.
        /// </summary>
        /// <param name="data">The one-dimensional data vector to download.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        /// <returns>True, if successful, False if unsuccessful.</returns>
        public bool DownloadDataVectorInt1D(int[] data, bool ShowProgress)
        {
            bool result = DownloadInterleavedVectorInt1D(data, 2, ShowProgress);

            try
            {
                data = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch { }

            return result;

        }

        /// <summary>
        /// Downloads a one-dimensional double data vector.
        /// </summary>
        /// <param name="data">The one-dimensional data vector to download.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        /// <returns>True, if successful, False if unsuccessful.</returns>
        public bool DownloadDataVectorDouble1D(double[] data, bool ShowProgress)
        {

            // The double interleaver rounds its column count up and pads with zero, where the
            // integer one rounds down and drops; see DownloadInterleavedVectorDouble1D for how
            // many frames are then sent.
            bool result = DownloadInterleavedVectorDouble1D(data, 2, ShowProgress);

            try
            {
                data = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Downloads a one-dimensional integer data vector to a specified number of data channels of this ADS7.
        /// </summary>
        /// <param name="data">The data vector to download.</param>
        /// <param name="channels">The number of channels to interleave, or partition the one-dimensional data into.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        /// <returns>True, if successful, False if unsuccessful.</returns>
        public bool DownloadInterleavedVectorInt1D(int[] data, int channels, bool ShowProgress)
        {

            // Column count rounds down: 7 values over 2 channels give a 2 x 3 array, and the
            // seventh value is not copied.
            int[,] interleavedData = new int[channels, data.Length / channels];
            int sourceIndex = 0;

            // Deals consecutive source values round-robin across channels: indices 0, 1, 2, 3 land
            // in [0,0], [1,0], [0,1], [1,1].
            for (int sampleIndex = 0; sampleIndex < interleavedData.GetLength(1); sampleIndex++)
            {
                for (int chanIndex = 0; chanIndex < channels; chanIndex++)
                {
                    interleavedData[chanIndex, sampleIndex] = data[sourceIndex];
                    sourceIndex++;

                }
            }

            bool result = DownloadAnyVectorType(interleavedData, data.Length, ShowProgress);

            try
            {
                data = null;
                interleavedData = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Downloads a two-dimensional integer data vector to a specified number of data channels of this ADS7.
        /// </summary>
        /// <param name="data">The data vector to download.</param>
        /// <param name="channels">The number of channels to interleave, or partition thhe two-dimensional data into.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        /// <returns>True, if successful, False if unsuccessful.</returns>
        public bool DownloadInterleavedVectorInt2D(int[,] data, int channels, bool ShowProgress)
        {

            // Only the first row or the first column of data is used: the longer dimension picks
            // which one, and it is read as one flat vector and dealt across channels like the 1D
            // version.
            int[,] interleavedData = new int[channels, Math.Max(data.GetLength(0), data.GetLength(1)) / channels];
            eIndexOrdering RowColOrder = eIndexOrdering.ColumnFirst;

            // A tall array (more rows than columns) is read down column 0; a wide or square one is
            // read along row 0.
            if (data.GetLength(0) > data.GetLength(1))
                RowColOrder = eIndexOrdering.RowFirst;

            int sourceIndex = 0;

            for (int sampleIndex = 0; sampleIndex < interleavedData.GetLength(1); sampleIndex++)
            {
                for (int chanIndex = 0; chanIndex < channels; chanIndex++)
                {

                    if (RowColOrder == eIndexOrdering.ColumnFirst)
                        interleavedData[chanIndex, sampleIndex] = data[0, sourceIndex++];
                    else
                        interleavedData[chanIndex, sampleIndex] = data[sourceIndex++, 0];

                }
            }

            // The count is rebuilt from the interleaved shape, so values dropped by the rounding
            // down are not counted in the sample total.
            bool result = DownloadAnyVectorType(interleavedData, (channels * interleavedData.GetLength(1)), ShowProgress);

            try
            {
                data = null;
                interleavedData = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch { }
            
            return result;
       }

        /// <summary>
        /// Downloads a one-dimensional double data vector to a specified number of data channels of this ADS7.
        /// </summary>
        /// <param name="data">The data vector to download.</param>
        /// <param name="channels">The number of channels to interleave, or partition the one-dimensional data into.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        /// <returns>True, if successful, False if unsuccessful.</returns>
        public bool DownloadInterleavedVectorDouble1D(double[] data, int channels, bool ShowProgress)
        {

            int datalength = data.Length;

            // Rounds the column count up: 7 values over 2 channels give 2 x 4, with the last Q
            // slot left at 0.0 by the array default.
            double[,] interleavedData = new double[channels, (int)Math.Ceiling((double)datalength / channels)];

            int sourceIndex = 0;

            for (int sampleIndex = 0; sampleIndex < interleavedData.GetLength(1); sampleIndex++)
            {
                // The sourceIndex guard stops copying once input runs out, which leaves the padded
                // tail at zero.
                for (int chanIndex = 0; (chanIndex < channels) && (sourceIndex < datalength); chanIndex++)
                {
                    interleavedData[chanIndex, sampleIndex] = data[sourceIndex];
                    sourceIndex++;
                }
            }


            // Passes the original length, so 7 values give 3 frames in DownloadAnyVectorType, and
            // the fourth column, holding the seventh value and the zero pad, is not sent. The
            // four-argument overload is used with start address 0.
            bool result = DownloadAnyVectorType(interleavedData, data.Length, ShowProgress, 0);

            try
            {
                interleavedData = null;
                data = null;
                 GC.Collect();
                 GC.WaitForPendingFinalizers();
            }
            catch { }

            return result;

        }

        

        /// <summary>
        /// Downloads a two-dimensional double data vector to a specified number of data channels of this ADS7.
        /// </summary>
        /// <param name="data">The data vector to download.</param>
        /// <param name="channels">The number of channels to interleave, or partition the one-dimensional data into.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        /// <returns>True, if successful, False if unsuccessful.</returns>
        public bool DownloadInterleavedVectorDouble2D(double[,] data, int channels, bool ShowProgress)
        {

           double [,] interleavedData;
           bool downloadResult;

            // Orientation and column count both come from the longer dimension, rounded down, in
            // one step before the copy.
            eIndexOrdering RowColOrder = eIndexOrdering.ColumnFirst;

            if (data.GetLength(0) > data.GetLength(1))
            {
                RowColOrder = eIndexOrdering.RowFirst;
                interleavedData = new double[channels, data.GetLength(0) / channels];
            }
            else
            {
                interleavedData = new double[channels, data.GetLength(1) / channels];
            }

            int sourceIndex = 0;

            for (int sampleIndex = 0; sampleIndex < interleavedData.GetLength(1); sampleIndex++)
            {
                for (int chanIndex = 0; chanIndex < channels; chanIndex++)
                {

                    if (RowColOrder == eIndexOrdering.ColumnFirst)
                        interleavedData[chanIndex, sampleIndex] = data[0, sourceIndex++];
                    else
                        interleavedData[chanIndex, sampleIndex] = data[sourceIndex++, 0];

                }
            }

            // Unlike the other downloaders, the cleanup here sits inside the try, so it is skipped
            // when the download throws and the exception is passed on to the caller.
            try
            {
                downloadResult = DownloadAnyVectorType(interleavedData, (channels * interleavedData.GetLength(1)), ShowProgress, 0);

                data = null;
                interleavedData = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return downloadResult;
            }
            catch (Exception lcuo_exc)
            {
                throw lcuo_exc;
            }
        }

        /// <summary>
        /// Downloads a two-dimensional integer data vector to the target emulator, as an Asynchronous Operation. Row 0 is channel I, Row 1 is channel Q.
        /// </summary>
        /// <param name="data">The two-dimensional data vector to download.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        public void DownloadDataVectorAsyncInt2D(int[,] data, bool ShowProgress)
        {
            // Only one background operation at a time is allowed. A thread that has finished does
            // not count; one that is sleeping or blocked does.
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                // The worker gets an object array of data and flag; StartAsyncDownload picks the
                // overload from the runtime type of element 0.
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartAsyncDownload));
                AsyncDownloadThread.Name = "DownloadDataVectorAsyncInt2D Thread";
                AsyncDownloadThread.Start(new object[] { data, ShowProgress });
            }
            else
                throw new InvalidOperationException("An asynchronous operation is already in progress");

        }

        /// <summary>
        /// Downloads a two-dimensional double data vector to the target emulator, as an Asynchronous Operation. Row 0 is channel I, Row 1 is channel Q.
        /// </summary>
        /// <param name="data">The two-dimensional data vector to download.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        public void DownloadDataVectorAsyncDouble2D(double[,] data, bool ShowProgress)
        {
            // AsyncDownloadThread is one slot shared with every other async download and with
            // DownloadConfigurationAsync, so any of them still alive makes this throw.
            if ((AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive))
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartAsyncDownload));
                AsyncDownloadThread.Name = "DownloadDataVectorAsyncDouble2D Thread";
                AsyncDownloadThread.Start(new object[] { data, ShowProgress });
            }
            else
                throw new InvalidOperationException("An asynchronous operation is already in progress");
        }

        /// <summary>
        /// Downloads a one-dimensional integer data vector, as an Asynchronous Operation.
        /// </summary>
        /// <param name="data">The one-dimensional data vector to download.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        public void DownloadDataVectorAsyncInt1D(int[] data, bool ShowProgress)
        {
            if ((AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive))
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartAsyncDownload));
                AsyncDownloadThread.Name = "DownloadDataVectorAsyncInt1D Thread";
                AsyncDownloadThread.Start(new object[] { data, ShowProgress});
            }
            else
                throw new InvalidOperationException("An asynchronous operation is already in progress");
        }

        /// <summary>
        /// Downloads a one-dimensional double data vector, as an Asynchronous Operation.
        /// </summary>
        /// <param name="data">The one-dimensional data vector to download.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        public void DownloadDataVectorAsyncDouble1D(double[] data, bool ShowProgress)
        {
            if ((AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive))
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartAsyncDownload));
                AsyncDownloadThread.Name = "DownloadDataVectorAsyncDouble1D Thread";
                AsyncDownloadThread.Start(new object[] { data, ShowProgress });
            }
            else
                throw new InvalidOperationException("An asynchronous operation is already in progress");
        }

        /// <summary>
        /// Downloads two one-dimensional data vectors, as an Asynchronous Operation. Each vector should be a separate channel.
        /// This method will break down data into chunks of (0x5 << 21) samples, 
        /// so that DDR does not cause exceptions in .NET if large data vectors are sent.
        /// </summary>
        /// <param name="vectorI">I vector in Voltage</param>
        /// <param name="vectorQ">Q vector in Voltage</param>
        public void DownloadDataVectorAsync(DataVector vectorI, DataVector vectorQ)
        {
            // Above 0x5 << 20 = 5,242,880 samples in either vector the chunked worker is used, and
            // it steps by 0x5 << 21 = 10,485,760. At or below the threshold the vectors are copied
            // here, on the caller's thread, in one piece.
            if ((vectorI.Count() > (0x5 << 20)) || (vectorQ.Count() > (0x5 << 20)))
            {
                if ((AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive))
                {
                    AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartAsyncChunkDownload));
                    AsyncDownloadThread.Name = "DownloadDataVectorAsync Thread";
                    AsyncDownloadThread.Start(new object[] { vectorI, vectorQ });
                }
                else
                    throw new InvalidOperationException("An asynchronous operation is already in progress");
            }
            else
            {
                double[] channelI = vectorI.Data;
                double[] channelQ = vectorQ.Data;
                int vectorLength = Math.Max(channelI.Length, channelQ.Length);
                double[,] data = new double[2, vectorLength];
                for (int i = 0; i < vectorLength; i++)
                {
                    if (channelI.Length > i)
                        data[0, i] = channelI[i];
                    else
                        data[0, i] = 0;

                    if (channelQ.Length > i)
                        data[1, i] = channelQ[i];
                    else
                        data[1, i] = 0;

                }
                // The array is built before the busy check, so a busy slot throws only after the
                // copy has been made.
                if ((AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive))
                {
                    AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartAsyncDownload));
                    AsyncDownloadThread.Name = "DownloadDataVectorAsync Thread";
                    AsyncDownloadThread.Start(new object[] { data, false });
                }
                else
                    throw new InvalidOperationException("An asynchronous operation is already in progress");

                channelI = null;
                channelQ = null;
            }
        }

        /// <summary>
        /// Runs on AsyncDownloadThread. If element 0 is none of the four listed types, nothing is
        /// downloaded and DownloadDataVectorAsyncCompleted is still raised.
        /// </summary>
        private void StartAsyncDownload(object parameters)
        {
            try
            {
                object data = ((object[])parameters)[0];
                bool showProgressForm = false;
                if (((object[])parameters).Length > 1)
                    showProgressForm = (bool)((object[])parameters)[1];

                // isAsync makes DownloadAnyVectorType compute progress and raise
                // DownloadDataVectorStatusUpdate after each bulk transfer; it is one instance
                // field shared by every download.
                isAsync = true;

                if (data is int[,])
                    DownloadDataVectorInt2D((int[,])data, showProgressForm);
                else if (data is double[,])
                    DownloadDataVectorDouble2D((double[,])data, showProgressForm);
                else if (data is int[])
                    DownloadDataVectorInt1D((int[])data, showProgressForm);
                else if (data is double[])
                    DownloadDataVectorDouble1D((double[])data, showProgressForm);

                data = null;

                if (DownloadDataVectorAsyncCompleted != null)
                    DownloadDataVectorAsyncCompleted();

                // Cleared only on the success path. After an exception it stays true until another
                // worker sets it, so a synchronous download in between also raises progress
                // events.
                isAsync = false;
            }
            catch (Exception ex)
            {
                // With no DownloadDataVectorError subscriber the exception is rethrown on the
                // worker thread, and an uncaught exception there ends the process under default
                // .NET settings; subscribe before starting to receive failures as events.
                if(DownloadDataVectorError != null)
                    DownloadDataVectorError(ex);
                else
                    throw ex;
            }
        }

        private void StartAsyncChunkDownload(object parameters)
        {
            // Unpacks both vectors on the worker. Each pass takes up to 10,485,760 samples per
            // channel, zero-pads the shorter one, and sends the pair with offsets and totals so
            // that progress spans the whole vector.
            DataVector vectorI = (DataVector)((object[])parameters)[0];
            DataVector vectorQ = (DataVector)((object[])parameters)[1];

            int vectorLength = Math.Max(vectorI.Count(), vectorQ.Count());
            // For 12,000,000 samples the loop runs at offsets 0 and 10,485,760, which means two
            // calls to DownloadAnyVectorType.
            for (int vectorCounter = 0; vectorCounter < vectorLength; vectorCounter += (0x5 << 21))
            {
                double[] channelI = vectorI.DataChunk(vectorCounter, (0x5 << 21));
                double[] channelQ = vectorQ.DataChunk(vectorCounter, (0x5 << 21));
                int chunkLength = Math.Max(channelI.Length, channelQ.Length);
                double[,] data = new double[2, chunkLength];
                for (int i = 0; i < chunkLength; i++)
                {
                    if (channelI.Length > i)
                        data[0, i] = channelI[i];
                    else
                        data[0, i] = 0;

                    if (channelQ.Length > i)
                        data[1, i] = channelQ[i];
                    else
                        data[1, i] = 0;
                }
                channelI = null;
                channelQ = null;
                GC.Collect();//data chunks from previous download
                try
                {
                    isAsync = true;
                    // The count is twice the chunk length, and the start address is offset x 2
                    // bytes x 2 channels. totalLength is the full per-channel length, so
                    // PlayLength becomes twice that, and progressDone/progressTotal give the
                    // whole-vector percentage. Each call still resets the DDR counter and checks
                    // the byte count of its own chunk.
                    DownloadAnyVectorType(data, (2 * Math.Max(data.GetLength(0), data.GetLength(1))), false, (ulong)(vectorCounter * sizeof(short) * 2), (ulong)vectorLength, vectorCounter, vectorLength);
                    isAsync = false;
                }
                catch (Exception ex)
                {
                    // An error in one chunk is reported and the loop goes on with the next chunk;
                    // with no handler the rethrow ends both the loop and the worker.
                    if(DownloadDataVectorError != null)
                        DownloadDataVectorError(ex);
                    else
                        throw ex;
                }
                finally
                {
                    data = null;
                    GC.Collect();//data usually large for DownloadAnyVectorType
                }
            }

            // Raised after the loop even when some chunks reported errors through the event.
            if (DownloadDataVectorAsyncCompleted != null)
                DownloadDataVectorAsyncCompleted();

        }

        /// <summary>
        /// Downloads a one-dimensional integer data vector to a specified number of data channels of this ADS7, as an Asynchronous Operation.
        /// </summary>
        /// <param name="data">The data vector to download.</param>
        /// <param name="channels">The number of channels to interleave, or partition the one-dimensional data into.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        public void DownloadInterleavedVectorAsyncInt1D(int[] data, int channels, bool ShowProgress)
        {

            // Parameters travel as data, channels and flag; StartInterleavedAsyncDownload unboxes
            // channels from slot 1.
            if ((AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive))
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartInterleavedAsyncDownload));
                AsyncDownloadThread.Name = "DownloadInterleavedVectorAsyncInt1D Thread";
                AsyncDownloadThread.Start(new object[] { data, channels, ShowProgress});
            }
            else
                throw new InvalidOperationException("An asynchronous operation is already in progress");
        }

        /// <summary>
        /// Downloads a two-dimensional integer data vector to a specified number of data channels of this ADS7, as an Asynchronous Operation.
        /// </summary>
        /// <param name="data">The data vector to download.</param>
        /// <param name="channels">The number of channels to interleave, or partition the two-dimensional data into.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        public void DownloadInterleavedVectorAsyncInt2D(int[,] data, int channels, bool ShowProgress)
        {

            if ((AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive))
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartInterleavedAsyncDownload));
                AsyncDownloadThread.Name = "DownloadInterleavedVectorAsyncInt2D Thread";
                AsyncDownloadThread.Start(new object[] { data, channels, ShowProgress });
            }
            else
                throw new InvalidOperationException("An asynchronous operation is already in progress");
        }

        /// <summary>
        /// Downloads a one-dimensional double data vector to a specified number of data channels of this ADS7, as an Asynchronous Operation.
        /// </summary>
        /// <param name="data">The data vector to download.</param>
        /// <param name="channels">The number of channels to interleave, or partition the one-dimensional data into.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        public void DownloadInterleavedVectorAsyncDouble1D(double[] data, int channels, bool ShowProgress)
        {

            if ((AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive))
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartInterleavedAsyncDownload));
                AsyncDownloadThread.Name = "DownloadInterleavedVectorAsyncDouble1D Thread";
                AsyncDownloadThread.Start(new object[] { data, channels, ShowProgress });
            }
            else
                throw new InvalidOperationException("An asynchronous operation is already in progress");
        }

        /// <summary>
        /// Downloads a two-dimensional double data vector to a specified number of data channels of this ADS7, as an Asynchronous Operation.
        /// </summary>
        /// <param name="data">The data vector to download.</param>
        /// <param name="channels">The number of channels to interleave, or partition the two-dimensional data into.</param>
        /// <param name="showProgress">Displays a progress bar.</param>
        public void DownloadInterleavedVectorAsyncDouble2D(double[,] data, int channels, bool ShowProgress)
        {
            if ((AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive))
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartInterleavedAsyncDownload));
                AsyncDownloadThread.Name = "DownloadInterleavedVectorAsyncDouble2D Thread";
                AsyncDownloadThread.Start(new object[] { data, channels, ShowProgress });
            }
            else
                throw new InvalidOperationException("An asynchronous operation is already in progress");


        }

        /// <summary>
        /// Downloads a one-dimensional data vector to the target emulator, as an Asynchronous Operation.
        /// This method will break down data into chunks of (0x5 << 22) samples,
        /// so that DDR does not throw exceptions in .NET if large data vectors are sent.
        /// </summary>
        /// <param name="vector">One dimensional data vector with equal points for I and Q.</param>
        /// <param name="channels">The number of device channels to spread the vector over as a true interleave.</param>
        public void DownloadInterleavedVectorAsync(DataVector vector, int channels)
        {

            // Above 0x5 << 21 = 10,485,760 values the chunked worker is used. It receives only the
            // vector, so that path always deals into 2 rows whatever channels is.
            if (vector.Count() > (0x5 << 21))
            {
                if ((AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive))
                {
                    AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartInterleavedAsyncChunkDownload));
                    AsyncDownloadThread.Name = "StartInterleavedAsyncChunkDownload Thread";
                    AsyncDownloadThread.Start(new object[] { vector });
                }
                else
                    throw new InvalidOperationException("An asynchronous operation is already in progress");
            }
            else
            {
                // Smaller vectors are interleaved here on the caller's thread, with the column
                // count rounded down as in DownloadInterleavedVectorInt1D.
                double[] data = vector.Data;
                double[,] interleavedData = new double[channels, data.Length / channels];

                int sourceIndex = 0;

                for (int sampleIndex = 0; sampleIndex < interleavedData.GetLength(1); sampleIndex++)
                {
                    for (int chanIndex = 0; chanIndex < channels; chanIndex++)
                    {
                        interleavedData[chanIndex, sampleIndex] = data[sourceIndex];
                        sourceIndex++;
                    }
                }


                if ((AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive))
                {
                    AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartAsyncDownload));
                    AsyncDownloadThread.Name = "Async Data Download Thread";
                    // Passes the finished array as double[,], so StartAsyncDownload sends it
                    // through DownloadDataVectorDouble2D with a count of twice its longer
                    // dimension.
                    AsyncDownloadThread.Start(new object[] { interleavedData, false });
                }
                else
                    throw new InvalidOperationException("An asynchronous operation is already in progress");
            }

        }

        private void StartInterleavedAsyncDownload(object parameters)
        {
            try
            {
                // Slot 1 must hold a boxed int and slot 2, if present, a bool; a wrong type throws
                // InvalidCastException, which goes to the error event.
                object data = ((object[])parameters)[0];
                int channels = (int)((object[])parameters)[1];
                bool showProgressForm = false;
                if (((object[])parameters).Length > 2)
                    showProgressForm = (bool)((object[])parameters)[2];

                isAsync = true;

                if (data is int[,])
                    DownloadInterleavedVectorInt2D((int[,])data, channels, showProgressForm);
                else if (data is double[,])
                    DownloadInterleavedVectorDouble2D((double[,])data, channels, showProgressForm);
                else if (data is int[])
                    DownloadInterleavedVectorInt1D((int[])data, channels, showProgressForm);
                else if (data is double[])
                    DownloadInterleavedVectorDouble1D((double[])data, channels, showProgressForm);

                // Raised even when data matched none of the four types and nothing was sent.
                if (DownloadDataVectorAsyncCompleted != null)
                    DownloadDataVectorAsyncCompleted();

                isAsync = false;
            }
            catch (Exception ex)
            {
                if (DownloadDataVectorError != null)
                    DownloadDataVectorError(ex);
                else
                    throw ex;
            }
        }

        private void StartInterleavedAsyncChunkDownload(object parameters)
        {
            DataVector vector = (DataVector)((object[])parameters)[0];

            int vectorLength = vector.Count();
            for (int vectorCounter = 0; vectorCounter < vectorLength; vectorCounter += (0x5 << 22))
            {
                double[] DataChunk = vector.DataChunk(vectorCounter, (0x5 << 22));
                // An odd chunk length drops its last value: 5 values give 2 frames, built from
                // indices 0 to 3.
                int chunkLength = DataChunk.Length / 2;
                double[,] interleavedData = new double[2, chunkLength];
                int chunkCounter = 0;
                for (int i = 0; i < chunkLength; i++)
                {
                    if (DataChunk.Length > chunkCounter)
                        interleavedData[0, i] = DataChunk[chunkCounter++];
                    else
                        interleavedData[0, i] = 0;

                    if (DataChunk.Length > chunkCounter)
                        interleavedData[1, i] = DataChunk[chunkCounter++];
                    else
                        interleavedData[1, i] = 0;
                }

                

                try
                {
                    isAsync = true;
                    // Offsets and totals are halved to frames, and the start address is
                    // vectorCounter x 2 bytes, which equals frames x 4 bytes.
                    DownloadAnyVectorType(interleavedData, (2 * Math.Max(interleavedData.GetLength(0), interleavedData.GetLength(1))), false, (ulong)(vectorCounter * sizeof(short)), (ulong)vectorLength / 2, vectorCounter / 2, vectorLength / 2);
                    isAsync = false;
                }
                catch (Exception ex)
                {
                    if (DownloadDataVectorError != null)
                        DownloadDataVectorError(ex);
                    else
                        throw ex;

                }
            }

            if (DownloadDataVectorAsyncCompleted != null)
                DownloadDataVectorAsyncCompleted();

        }

        public void DownloadRawDataAsynchronously(byte[] data, bool ShowProgress)
        {
            // Sends the bytes as given, with no sample conversion, using the shared async slot.
            if ((AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive))
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartRawDataDownload));
                AsyncDownloadThread.Name = "DownloadRawDataAsynchronously Thread";
                AsyncDownloadThread.Start(new object[] { data, ShowProgress });
            }
            else
                throw new InvalidOperationException("An asynchronous operation is already in progress");
        }

        public void DownloadRawData(byte[] data, bool ShowProgress)
        {
            // Runs the raw routine on the caller's thread, so its wrapped exceptions reach the
            // caller directly.
            StartRawDataDownload(new object[] { data, ShowProgress });
        }

        private void StartRawDataDownload(object parameters)
        {
            byte[] data;

            // Each stage wraps a failure in a new Exception whose message holds the inner
            // exception's text, so the message names the stage; the inner exception object itself
            // is not attached.
            try
            {
                data = (byte[])((object[])parameters)[0];
                bool showProgressForm = false;
                if (((object[])parameters).Length > 1)
                    showProgressForm = (bool)((object[])parameters)[1];
            }
            catch (Exception ex)
            {
                throw new Exception("Could not parse parameters: " + ex.ToString());
            }

            
            try
            {
                // StopPlayback disables the transmit core and sets playStatus to Stopped directly,
                // so no PlayStatusChanged event fires.
                StopPlayback();
            }
            catch (Exception ex)
            {
                throw new Exception("Could not stop playback: " + ex.ToString());
            }

            try
            {
                // Base 0x100 for DIMM1 or 0x200 for DIMM2. CSR_1 gets 0x0F and the four PBUF_0
                // bytes are cleared, so the count read back at the end covers only this download.
                WriteRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.CSR_1.Address, 0x0F);	//initialize logic

                WriteRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_3.Address, 0x00);			//setup burst length
                WriteRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_2.Address, 0x00);
                WriteRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_1.Address, 0x00);
                WriteRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_0.Address, 0x00);
            }

            catch (Exception ex)
            {
                throw new Exception("Could not write registers: " + ex.ToString());
            }

            // Bytes per USB command: 64 KiB on V1 and 16 KiB on V2. The same size sets the
            // rounding of the final byte-count check.
            uint bulkTransferSize = 0x00010000;
            if (HardwareModel == eADS7HardwareModel.ADS7_V2)
            {
                bulkTransferSize = 0x00004000;
            }

            uint[] FPGA_Header;
            uint EBIU_Config;

            try
            {
                FPGA_Header = new uint[10];

                EBIU_Config = 0x88170000;
                
                //Read from registry
                string config_str = (string)Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\DortaTor\\IXNEBEX\\" + HardwareModel.ToString() + "\\", "EBIUCTL0", "0xFFC3FFC2");
                // Registry.GetValue returns null when the key is absent, which keeps 0x88170000,
                // and returns the default string when only the value is absent. The string is
                // parsed as hex, so non-hex text throws and is reported as a header failure.
                if (config_str != null)
                    EBIU_Config = Convert.ToUInt32(config_str, 16);

                // Slot 1 is the bank word (0 for DIMM1, 0x10 for DIMM2), slot 2 the configuration
                // word from above, and slot 7 half the transfer size. Slot 5 is filled per piece
                // in the loop below.
                FPGA_Header[0] = 1;	// read/write
                FPGA_Header[1] = (uint)((UsingDIMM == DIMM.DIMM1) ? 0x00000000 : 0x00000010);	// DDR bank
                FPGA_Header[2] = EBIU_Config;
                FPGA_Header[3] = 0x00000000;	// AMC_START
                FPGA_Header[4] = 0x00000100;	// AMC_TYPE - 0x100 for 16 bits, 0x200 for 32 bits
                FPGA_Header[6] = 0x00000000;	// starting address
                FPGA_Header[7] = (bulkTransferSize / 2);	//bytes to send - 512 (256 * 2)
                FPGA_Header[8] = 0x00000000;
                FPGA_Header[9] = 0x00000001;

            }
            catch (Exception ex)
            {
                throw new Exception("Could not generate headers: " + ex.ToString());
            }

            try
            {
                uint txBytes = 0;

                // txBytes grows by a full transfer size each pass, so the short last piece ends
                // the loop: 40,000 bytes on V2 go out as 16,384, 16,384 and 7,232.
                while (txBytes < data.Length)
                {
                    byte[] dataChunk = new byte[(int)Math.Min(bulkTransferSize, data.Length - txBytes)];
                    // Slot 5 is half the piece's byte count, e.g. 8,192 for a full V2 piece and
                    // 3,616 for the 7,232-byte tail.
                    FPGA_Header[5] = (uint)Math.Min(bulkTransferSize, data.Length - txBytes) / 2;	// pushmod= number of data bytes

                    for (int i = 0; i < bulkTransferSize; i++)
                    {
                        dataChunk[i] = data[txBytes + i];
                        if (data.Length == (txBytes + i + 1))
                            break;
                    }
                    // The usb lock is held per command only, so register calls from other threads
                    // can run between pieces.
                    lock (usb)
                    {
                        usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_ASYNC_FPGA_WRITE, (uint)(dataChunk.Length), 0, false, (uint)(10), FPGA_Header, dataChunk);
                    }

                    txBytes += bulkTransferSize;
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Could not download data: " + ex.ToString());
            }

            try
            {
                // Completion is raised before the byte count is verified, so a handler can run
                // ahead of a mismatch error for the same download.
                if (DownloadDataVectorAsyncCompleted != null)
                    DownloadDataVectorAsyncCompleted();
            }
            catch (Exception ex)
            {
                throw new Exception("Could not call DownloadDataVectorAsyncCompleted: " + ex.ToString());
            }

            // Stored in samples, bytes / 2; the PlayLength setter doubles it back and writes it to
            // the RDMA byte-count registers.
            PlayLength = (ulong)data.Length / sizeof(ushort);

            uint returnValue = (uint)((ReadRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_3.Address) << 24) |
            (ReadRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_2.Address) << 16) |
            (ReadRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_1.Address) << 8) |
            ReadRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_0.Address));
            // The expected count is the byte total rounded up to whole transfers: 40,000 bytes on
            // V2 expect 3 x 16,384 = 49,152.
            uint ExpectedBytes = (uint)(Math.Ceiling((double)data.Length / bulkTransferSize) * bulkTransferSize);
            if (returnValue != ExpectedBytes)
            {
                Exception ex_E = new Exception("Vector was not downloaded correctly. Received byte count did not match sent byte count. (Expected length=0x" + ExpectedBytes.ToString("X") + ", PBUF_0=0x" + returnValue.ToString("X") + ")");
                if (DownloadDataVectorError != null)
                    DownloadDataVectorError(ex_E);
                else
                    throw ex_E;
            }
        }

     
        /// <summary>
        /// Amount of data downloaded in asynchronous operation.
        /// </summary>
        public double DownloadAsyncProgress
        {
            get
            {
                // Percentage from 0 to 100, last written by DownloadAnyVectorType. Nothing resets
                // it between downloads, so it shows the previous value until the next transfer.
                return AsyncProgress;
            }
        }

        /// <summary>
        /// Checks if the asynchronous operation is complete.
        /// </summary>
        public bool DownloadAsyncComplete
        {
            get
            {
                // Also true when no async operation was ever started, or when the worker ended
                // through an exception.
                if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Cancels an asynchronous operation.
        /// </summary>
        public void DownloadDataVectorAsyncCancel()
        {
            // Throws NullReferenceException if no async operation was ever started. Thread.Abort
            // raises ThreadAbortException in the worker, whose catch hands it to
            // DownloadDataVectorError when subscribed.
            AsyncDownloadThread.Abort();
        }


        /// <summary>
        /// This is the main downloader for the ADS7. It will break down the object into chunks for a row-first or column-first enumeration
        /// of the bits.
        /// </summary>
        /// <param name="data">This can be any type of non-jagged multi-dimensional data that will be reduced into uints or ushorts.</param>
        /// <param name="length">This is the number of samples downloaded into the waveform.</param>
        /// <param name="ShowProgressPopup">Determines whether the progress form should be shown.</param>
        /// <returns>Returns length of the data vector that was sent.</returns>
        private bool DownloadAnyVectorType(object data, int length, bool ShowProgressPopup)
        {
            // Delegates with zero start address, totals and progress offsets, so PlayLength is set
            // from SampleCount and progress covers this call only.
            bool returnResult = DownloadAnyVectorType(data, length, ShowProgressPopup, 0UL, 0UL, 0, 0);

            try
            {
                data = null;
                GC.Collect();
            }
            catch { }
            


            return returnResult;
        }

        private bool DownloadAnyVectorType(object data, int length, bool ShowProgressPopup, ulong StartingAddress)
        {
            // Forwards StartingAddress as the fourth argument, with zero totals and progress
            // offsets.
            bool returnResult = DownloadAnyVectorType(data, length, ShowProgressPopup, StartingAddress, 0UL, 0, 0);

            
            try
            {
                data = null;
                GC.Collect();
            }
            catch { }

            return returnResult;
        }

        /// <summary>
        /// This is the main downloader for the ADS7. It will break down the object into chunks for a row-first or column-first enumeration
        /// of the bits.
        /// </summary>
        /// <param name="data">This can be any type of non-jagged multi-dimensional data that will be reduced into uints or ushorts.</param>
        /// <param name="SampleCount">This is unscaled DAC data meant to be sent to the ADC.</param>
        /// <param name="ShowProgressPopup">Determines whether the progress form should be shown.</param>
        /// <returns>Returns length of the data vector that was sent.</returns>
        private bool DownloadAnyVectorType(object data, int SampleCount, bool ShowProgressPopup, ulong StartingAddress, ulong totalLength, int progressDone, int progressTotal)
        {
            // Each USB command carries exactly one full buffer of this size, 64 KiB on V1 or 16
            // KiB on V2, at 4 bytes per I/Q frame.
            uint bulkTransferSize = 0x00010000;
            if (HardwareModel == eADS7HardwareModel.ADS7_V2)
            {
                bulkTransferSize = 0x00004000;
            }

            // Both flags start false and this method does not change them, so double samples take
            // the last branch. There Convert.ToInt32 rounds to nearest even and the low 16 bits
            // are kept: 1.5 becomes 2, -1.0 becomes 0xFFFF, and values beyond int range throw
            // OverflowException.
            bool IsSigned = false;
            bool IsTwosComplement = false;

            eIndexOrdering RowColOrder = eIndexOrdering.ColumnFirst;
            Form_downloadProgress dlprog = null;
            int chunkCount = 1;
            int length = SampleCount / 2;

            try
            {
                // If a status thread exists, sets IsShuttingDown and busy-waits on this thread,
                // without sleeping, until that thread is neither Running nor WaitSleepJoin. Both
                // exit paths below clear the flag and call StartPollingThread again.
                if (StatusPollThread != null)
                {
                    IsShuttingDown = true;
                    do { } while (StatusPollThread.ThreadState == ThreadState.Running || StatusPollThread.ThreadState == ThreadState.WaitSleepJoin);
                }

                usb.BulkOutPipe = 1;

                if (data is double[,] && ((double[,])data).GetLength(0) > ((double[,])data).GetLength(1))
                    RowColOrder = eIndexOrdering.RowFirst;
                if (data is int[,] && ((int[,])data).GetLength(0) > ((int[,])data).GetLength(1))
                    RowColOrder = eIndexOrdering.RowFirst;


                // The form is created and shown on the current thread; later updates go through
                // Invoke only when another thread owns it.
                if (ShowProgressPopup)
                {
                    dlprog = new Form_downloadProgress();
                    dlprog.Show();
                }

                // Holds the usb Monitor and usb.Lock for the whole download, so register calls
                // from other threads wait until every buffer and the check are done. The inner
                // finally releases usb.Lock even when a buffer throws.
                lock (usb)
                {
                    usb.Lock();
                    try
                    {

                    StopPlayback();

                    // A nonzero totalLength comes from the chunked workers and is the per-channel
                    // length of the whole vector, so PlayLength = totalLength x 2 spans every
                    // chunk rather than just this one.
                    if (totalLength == 0)
                        PlayLength = (ulong)SampleCount;
                    else
                        PlayLength = totalLength * 2;

                    WriteRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.CSR_1.Address, 0x0F);	//initialize logic

                    WriteRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_3.Address, 0);			//setup burst length
                    WriteRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_2.Address, 0);
                    WriteRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_1.Address, 0);
                    WriteRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_0.Address, 0);

                    System.Threading.Thread.Sleep(100);


                    // Async_TotalBytes holds the frame count and is the denominator of the popup
                    // progress.
                    Async_TotalBytes = length;
                    for (int i = 0; i < Async_TotalBytes; )
                    {
                        // Every buffer is a full bulkTransferSize, so the last one is zero-filled:
                        // 1000 frames (4,000 bytes) on V2 still send 16,384 bytes.
                        byte[] dataChunk = new byte[(int)bulkTransferSize];
                        uint dataChunkCounter = bulkTransferSize;

                        dataChunkCounter = 0;

                        // Fills until the buffer is full or frames run out; at 4 bytes per frame a
                        // V1 buffer holds 16,384 frames and a V2 buffer 4,096.
                        while ((i < length) && (dataChunkCounter < bulkTransferSize))
                        {
                            // These throws happen inside the locks. The finally releases usb.Lock,
                            // and the outer catch disposes the form, clears IsShuttingDown and
                            // restarts polling before rethrowing.
                            if (dataWidth <= 8)
                            {
                                throw new System.NotImplementedException();
                            }
                            else if (dataWidth <= 16)
                            {
                                for (int write_chunk = 0; write_chunk < chunkCount; write_chunk++)
                                {
                                    // Guards the final pass when fewer frames remain than
                                    // chunkCount.
                                    if ((i + write_chunk) >= length)//need to break if we reach the last sample
                                        break;

                                    ushort sampleData = 0;

                                    if (data is double[,])
                                    {
                                        double element_value = 0;
                                        if (RowColOrder == eIndexOrdering.ColumnFirst)
                                            element_value = ((double[,])data)[0, i + write_chunk];
                                        else
                                            element_value = ((double[,])data)[i + write_chunk, 0];

                                        // When both flags are set, -1..1 maps around a midpoint of
                                        // 2^(width-1): at width 16, -1.0 gives 1, 0.0 gives 32768
                                        // and 1.0 gives 65535.
                                        if ((IsSigned) && (IsTwosComplement))
                                        {
                                            element_value *= ((Math.Pow(2, (DataWidth - 1)) - 1));
                                            element_value += Math.Pow(2, (DataWidth - 1));
                                            sampleData = Convert.ToUInt16(element_value);

                                        }
                                        else if ((IsSigned) && (IsTwosComplement == false))
                                        {
                                            // This branch scales by 2^width - 1, so 0.5 at width
                                            // 16 gives 32767.5, which Convert.ToUInt16 rounds to
                                            // 32768; negative input throws OverflowException.
                                            element_value *= (Math.Pow(2, DataWidth) - 1);
                                            sampleData = Convert.ToUInt16(element_value);
                                        }
                                        else
                                        {
                                            sampleData = (ushort)Convert.ToInt32(element_value);
                                        }

                                    }
                                    else if (data is int[,])
                                    {
                                        if (RowColOrder == eIndexOrdering.ColumnFirst)
                                            sampleData = (ushort)Convert.ToInt32(((int[,])data)[0, i + write_chunk]);
                                        else
                                            sampleData = (ushort)Convert.ToInt32(((int[,])data)[i + write_chunk, 0]);
                                    }
                                    else
                                    {
                                        throw new System.ArgumentException("Unrecognized data format");
                                    }


                                    // Shifts left by 16 - dataWidth: at width 12, 0x0ABC becomes
                                    // 0xABC0, and any bits above bit 11 are pushed out.
                                    if (dataAlignment == HardwareDeviceTypes.DataAlignmentE.LSB_Justified)
                                    {
                                        sampleData = (ushort)(sampleData << (16 - dataWidth));

                                    }

                                    // Low byte first: 0x1234 is stored as 0x34, then 0x12.
                                    dataChunk[dataChunkCounter] = (byte)(sampleData & 0xFF);
                                    dataChunkCounter += 1;
                                    dataChunk[dataChunkCounter] = (byte)((sampleData) >> 8);
                                    dataChunkCounter += 1;

                                }


                                for (int write_chunk = 0; write_chunk < chunkCount; write_chunk++)
                                {
                                    if ((i + write_chunk) >= length)//need to break if we reach the last sample
                                        break;

                                    ushort sampleData = 0;

                                    if (data is double[,])
                                    {
                                        double element_value = 0;
                                        if (RowColOrder == eIndexOrdering.ColumnFirst)
                                            element_value = ((double[,])data)[1, i + write_chunk];
                                        else
                                            element_value = ((double[,])data)[i + write_chunk, 1];

                                        if ((IsSigned) && (IsTwosComplement))
                                        {
                                            element_value *= ((Math.Pow(2, (DataWidth - 1)) - 1));
                                            element_value += Math.Pow(2, (DataWidth - 1));
                                            sampleData = Convert.ToUInt16(element_value);

                                        }
                                        else if ((IsSigned) && (IsTwosComplement == false))
                                        {
                                            element_value *= (Math.Pow(2, DataWidth) - 1);
                                            sampleData = Convert.ToUInt16(element_value);
                                        }
                                        else
                                        {
                                            sampleData = (ushort)Convert.ToInt32(element_value);
                                        }

                                    }
                                    else if (data is int[,])
                                    {
                                        if (RowColOrder == eIndexOrdering.ColumnFirst)
                                            sampleData = (ushort)Convert.ToInt32(((int[,])data)[1, i + write_chunk]);
                                        else
                                            sampleData = (ushort)Convert.ToInt32(((int[,])data)[i + write_chunk, 1]);
                                    }
                                    else
                                    {
                                        throw new System.ArgumentException("Unrecognized data format");
                                    }


                                    if (dataAlignment == HardwareDeviceTypes.DataAlignmentE.LSB_Justified)
                                    {
                                        sampleData = (ushort)(sampleData << (16 - dataWidth));

                                    }

                                    dataChunk[dataChunkCounter] = (byte)(sampleData & 0xFF);
                                    dataChunkCounter += 1;
                                    dataChunk[dataChunkCounter] = (byte)((sampleData) >> 8);
                                    dataChunkCounter += 1;

                                }


                                i += chunkCount;
                            }
                            else if (dataWidth <= 32)
                            {
                                throw new System.NotImplementedException();
                            }



                        }

                        // The header and the registry read are rebuilt for every buffer, so a
                        // registry change during a download applies to the following buffers.
                        uint[] FPGA_Header = new uint[10];

                        uint EBIU_Config = 0x88170000;
                        
                        //Read from registry
                        string config_str = (string)Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\DortaTor\\IXNEBEX\\" + HardwareModel.ToString() + "\\", "EBIUCTL0", "0xFFC3FFC2");
                        if (config_str != null)
                            EBIU_Config = Convert.ToUInt32(config_str, 16);

                        FPGA_Header[0] = 1;	// read/write 
                        FPGA_Header[1] = (uint)((UsingDIMM == DIMM.DIMM1) ? 0x00000000 : 0x00000010);	// DDR bank
                        FPGA_Header[2] = EBIU_Config;
                        FPGA_Header[3] = 0x00000000;	// AMC_START
                        FPGA_Header[4] = 0x00000100;	// AMC_TYPE - 0x100 for 16 bits, 0x200 for 32 bits
                        FPGA_Header[6] = 0x00000000;	// starting address
                        FPGA_Header[7] = bulkTransferSize / 2;	//bytes to send - 512 (256 * 2)
                        FPGA_Header[8] = 0x00000000;
                        FPGA_Header[9] = 0x00000001;
                        // Always bulkTransferSize / 2 here, because dataChunk is always a full
                        // buffer.
                        FPGA_Header[5] = (uint)Math.Min(bulkTransferSize, dataChunk.Length) / 2;	// pushmod= number of data bytes

                        usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_ASYNC_FPGA_WRITE, (uint)(dataChunk.Length), 0, false, (uint)(10), FPGA_Header, dataChunk);

                        // In async mode the percentage uses whole-vector totals when given. For
                        // the second chunk call of a 12,000,000-sample vector with 1,000,000
                        // frames done, it is (10,485,760 + 1,000,000) / 12,000,000, about 95.7%.
                        if (isAsync)
                        {
                            Async_DownloadedBytes = i;
                            AsyncProgress = (Math.Min(100, (((double)(progressDone + Async_DownloadedBytes) / Math.Max(progressTotal, Async_TotalBytes)) * 100)));
                            if (DownloadDataVectorStatusUpdate != null)
                                DownloadDataVectorStatusUpdate((int)AsyncProgress);
                        }

                        // The popup shows progress for this call only: frames done over this
                        // call's frame count.
                        if (ShowProgressPopup)
                        {
                            Async_DownloadedBytes = i;
                            AsyncProgress = (Math.Min(100, (((double)Async_DownloadedBytes / (double)Async_TotalBytes) * 100)));
                            if (dlprog.InvokeRequired)
                            {
                                dlprog.Invoke(new MethodInvoker(delegate{dlprog.progressBar.Value = (int)AsyncProgress;}));
                                dlprog.Invoke(new MethodInvoker(delegate { dlprog.Refresh(); }));
                            }
                            else
                            {
                                dlprog.progressBar.Value = (int)AsyncProgress;
                                dlprog.Refresh();
                            }
                        }


                        //clear the dataChunk array for memory considerations
                        dataChunk = null;
                        // Forces a full collection after every buffer; a 10,485,760-frame chunk on
                        // V2 makes 2,560 such collections.
                        GC.Collect();
                    }
                    System.Threading.Thread.Sleep(10); //give the firmware a little time to make sure it's finished before checking PBUF_0

                    //Verify the vector is loaded correctly
                    uint returnValue = (uint)((ReadRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_3.Address) << 24) |
                        (ReadRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_2.Address) << 16) |
                        (ReadRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_1.Address) << 8) |
                        ReadRegister((uint)((UsingDIMM == DIMM.DIMM1) ? 0x100 : 0x200) | FPGARegisterMap.DDR.PBUF_0_0.Address));
                    // The expected count rounds frames x 4 bytes up to whole buffers, matching the
                    // zero-filled tail: 1000 frames on V2 give 4,000 bytes and an expected 16,384.
                    uint ExpectedBytes = (uint)(Math.Ceiling(((double)(length * 4) / bulkTransferSize)) * bulkTransferSize);
                    // A mismatch goes to DownloadDataVectorError when subscribed, and the method
                    // still returns true. With no handler it throws, and the outer catch restarts
                    // polling before rethrowing.
                    if (returnValue != ExpectedBytes)
                    {
                        Exception ex = new Exception("Vector was not downloaded correctly. Received byte count did not match sent byte count. (Expected length=0x" + ExpectedBytes.ToString("X") + ", PBUF_0=0x" + returnValue.ToString("X") + ")");
                        if (DownloadDataVectorError != null)
                            DownloadDataVectorError(ex);
                        else
                            throw ex;
                    }

                    }
                    finally
                    {
                        usb.Unlock();
                    }

                }
                if (ShowProgressPopup) {dlprog.Dispose();}
                IsShuttingDown = false;
                StartPollingThread("Started from DownloadAnyVectorType");
            }
            catch (Exception e)
            {
                // Disposes the form only if it exists and is not yet disposed, so a failure before
                // the form was created is handled too.
                if ((dlprog != null) && !dlprog.IsDisposed) dlprog.Dispose();
                IsShuttingDown = false;
                StartPollingThread("Started from DownloadAnyVectorType");
                throw e;
            }

            try
            {
                data = null;
                GC.Collect();
            }
            catch { }

            // Reached on every path that does not throw, including a byte-count mismatch already
            // reported through the event.
            return true;
        }

        /// <summary>
        /// Upload ADC vector into the ADS7 device. 
        /// </summary>
        public double[,] UploadDataVector(int points)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Controls and monitors the synchronization operations for multi-device systems.
        /// </summary>
        /// <value>Synchronization mode of the ADS7.</value>
        public HardwareDeviceTypes.SynchronizationModeE SynchronizationMode
        {
            // Always reports Synchronous; any assignment throws.
            get { return HardwareDeviceTypes.SynchronizationModeE.Synchronous; }
            //Not supported by ADS7
            set
            {
                throw new NotImplementedException();
            }
        }


        /// <summary>
        /// Cached play mode; Continuous is the only value the PlayMode setter accepts.
        /// </summary>
        HardwareDeviceTypes.PlayModeE playMode = HardwareDeviceTypes.PlayModeE.Continuous;

        /// <summary>
        /// Controls playback of the ADS7.
        /// </summary>
        /// <value>Playback mode of the ADS7.</value>
        public HardwareDeviceTypes.PlayModeE PlayMode
        {
            get { return playMode; }
            //Not supported by ADS7
            set
            {
                // Assigning the current value has no effect, which lets StartPlayback write
                // playMode back through this property.
                if (value != playMode)
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Controls the number of iterations for finite playback of the ADS7.
        /// </summary>
        /// <value>Play count for finite playback mode..</value>
        public ulong PlayCount
        {
            get
            {
                // Always 1; any assignment throws.
                return 1;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Gets and sets the start address of memory on the system being played back.
        /// </summary>
        public ulong PlayStartAddress
        {
            get
            {
                // Four byte reads assembled most significant first: 0x12, 0x34, 0x56, 0x78 at
                // offsets 0x80 to 0x83 give 0x12345678. DIMM2 uses the 0x280 block.
                if (UsingDIMM == DIMM.DIMM1)
                    return (ulong)((ReadRegister(0x180) << 24) | (ReadRegister(0x181) << 16) | (ReadRegister(0x182) << 8) | ReadRegister(0x183));
                else if (UsingDIMM == DIMM.DIMM2)
                    return (ulong)((ReadRegister(0x280) << 24) | (ReadRegister(0x281) << 16) | (ReadRegister(0x282) << 8) | ReadRegister(0x283));
                else
                    throw new NotImplementedException();

            }
            set
            {
                if (UsingDIMM == DIMM.DIMM1)
                {
                    // Top byte first. WriteRegister sends only the low 8 bits of each value, so
                    // value >> 8 delivers byte 2, and bits above 31 are not written.
                    WriteRegister(0x180, (uint)(value >> 24));
                    WriteRegister(0x181, (uint)(value >> 16));
                    WriteRegister(0x182, (uint)(value >> 8));
                    WriteRegister(0x183, (uint)value);
                }
                else if(UsingDIMM == DIMM.DIMM2)
                {
                    WriteRegister(0x280, (uint)(value >> 24));
                    WriteRegister(0x281, (uint)(value >> 16));
                    WriteRegister(0x282, (uint)(value >> 8));
                    WriteRegister(0x283, (uint)value);
                }
                else
                    throw new NotImplementedException();

            }
        }

        /// <summary>
        /// Gets the current play address of the system being played back.
        /// </summary>
        public ulong PlayCurrentAddress
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Held in hardware as a byte count in the four RDMA byte-count registers of the fmc_select
        /// region, at 2 bytes per sample: 1000 samples store 2000.
        /// </summary>
        public ulong PlayLength
        {
            get
            {
                //read the byte count registers
                int read_value  = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.RDMA_BC3.Address);
                // Assembled most significant byte first, then halved back to samples.
                read_value  = (read_value  << 8) | ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.RDMA_BC2.Address);
                read_value  = (read_value  << 8) | ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.RDMA_BC1.Address);
                read_value = (read_value << 8) | ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.RDMA_BC0.Address);
                //return sample count
                return (ulong)read_value / 2;

            }
            // Only the low 32 bits of the doubled byte count reach the four registers, one byte
            // each.
            set
            {
                //calc byte count
                ulong byteCount = value * 2;
                //set the byte count registers
                WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.RDMA_BC3.Address, (uint)(byteCount >> 24));
                WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.RDMA_BC2.Address, (uint)(byteCount >> 16));
                WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.RDMA_BC1.Address, (uint)(byteCount >> 8));
                WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.RDMA_BC0.Address, (uint)byteCount);
            }
        }

        HardwareDeviceTypes.PlayStatusE playStatus = HardwareDeviceTypes.PlayStatusE.Stopped;

        /// <summary>
        /// Returns the current status of the playing (or non-playing) ADS7.
        /// </summary>
        public HardwareDeviceTypes.PlayStatusE PlayStatus
        {
            get
            {
                // With DoPolling false every read queries the hardware; otherwise the value from
                // the last status update is returned unchanged.
                if (!DoPolling)
                    UpdateDeviceStatus();

                return playStatus;
            }
        }

        /// <summary>
        /// Raises PlayStatusChanged only when the value differs, so repeated polls of the same
        /// status stay silent; StopPlayback assigns the field directly and raises nothing.
        /// </summary>
        internal HardwareDeviceTypes.PlayStatusE UpdatePlayStatus
        {
            set
            {
                if (value != playStatus)
                {
                    playStatus = value;
                    if (PlayStatusChanged != null) PlayStatusChanged(playStatus);
                }
            }
        }

        public bool EnableSyncInput
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Starts/stops playback on the ADS7. Useful, but not required for cleanly turning playback on and off.
        /// </summary>
        /// <param name="IsPlaying">True to start playing, False to stop playing.</param>
        public void SetPlaying(bool IsPlaying)
        {
            if (IsPlaying)
                StartPlayback();
            else
                StopPlayback();
        }
        /// <summary>
        /// Starts playback of the hardware.
        /// </summary>
        public void StartPlayback()
        {
            // Assigning playMode to itself passes the setter's equality test and does not throw.
            PlayMode = playMode; // Assign cached value.

            //Enable Core
            ((JESD204CoreInterface)jesd204Tx).Enable = true;
            // Status is read back only when polling is off, so PlayStatusChanged can fire from
            // this call if CSR_3 bit 0 reads set.
            if (!DoPolling)
                UpdateDeviceStatus();

        }

        /// <summary>
        /// Pushes the pause control button on the hardware.
        /// </summary>
        public void PausePlayback()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Pushes the stop control button on the hardware.
        /// </summary>
        public void StopPlayback()
        {
            ((JESD204CoreInterface)jesd204Tx).Enable = false;
            playStatus = HardwareDeviceTypes.PlayStatusE.Stopped;
        }


        /// <summary>
        /// Read from the ADS7 SPI Interface using the FMC SPI address.
        /// </summary>
        /// <param name="address">May be from the FMC_JESD204 or FMC_AD7794 region of the register address map.</param>
        /// <returns></returns>
        public int ReadRegister(uint address)
        {
            // Builds a 17-word SPI header and sends three bytes: address bits 15..8 with bit 7 set
            // (WriteRegister leaves it clear), address bits 7..0, and a zero. Address 0x3A5 sends
            // 0x83, 0xA5, 0x00.
            uint[] header = new uint[17];
            header[0] = 10000000; //10MHz
            header[1] = 32;							// cpol, cpha
            header[2] = 8;							// device specific control data
            header[3] = 0;							// CS number
            header[4] = 0;							// number of bytes for receive
            header[5] = 0;							// active high or low
            header[9] = 0;							// Don't disable read-back
            header[10] = 0;

            header[16] = 1;							// enable SPI when started

            byte[] sdpcommand;
            byte[] result;

            byte [] devreg_array = new byte[3];
            devreg_array[0] = (byte)((address >> 8) | 0x80);
            devreg_array[1] = ((byte)(address));
            sdpcommand =  devreg_array;

            // The lock lets only one thread issue a command on the shared usb object at a time.
            lock (usb)
            {
                result = usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_SPI_TRANSFER, (uint)(sdpcommand.Length), 3, true, (uint)(header.Length), header, sdpcommand);
            }

            // The value is reply byte 2, so results range from 0 to 255; a reply shorter than
            // three bytes throws IndexOutOfRangeException.
            return result[2];
        }


        /// <summary>
        /// Write to the ADS7 SPI Interface using the FMC SPI address.
        /// </summary>
        /// <param name="address">May be from the FMC_JESD204 or FMC_AD7794 region of the register address map.</param>
        /// <param name="value"></param>
        public void WriteRegister(uint address, uint value)
        {
            uint[] header = new uint[17];
            header[0] = 10000000; //10MHz
            header[1] = 32;							// cpol, cpha
            header[2] = 8;							// device specific control data
            header[3] = 0;							// CS number
            header[4] = 0;							// number of bytes for receive
            header[5] = 0;							// active high or low
            header[9] = 0;							// Don't disable read-back
            header[10] = 0;

            header[16] = 1;							// enable SPI when started

            // Sends the address high byte with bit 7 clear, the address low byte, then the low 8
            // bits of value: address 0x185 with value 0x1FF sends 0x01, 0x85, 0xFF.
            byte[] sdpcommand = { (byte)(address >> 8), (byte)(address & 0xff), (byte)(value) };
            lock (usb)
            {
                usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_SPI_TRANSFER, (uint)(sdpcommand.Length), 0, false, (uint)(header.Length), header, sdpcommand);
            }
        }

        /// <summary>
        /// Write to memory using AMC EBIU.
        /// This is a work in progress and is useful for chasing down FPGA hardware issues.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="sourceData"></param>
        /// <param name="dimNum"></param>
        /// <returns></returns>
        public uint WriteMemory(uint address, byte[] sourceData, int dimNum)
        {
            // Only address 0 is accepted. dimNum 0 selects base 0x100 and bank 0, any other value
            // base 0x200 and bank 0x10. CSR_1 gets 0x8F here, where the vector downloads write
            // 0x0F.
            if (address != 0) throw new ArgumentException("address must be 0 at this time!");

            uint DIMM_base = (uint)((dimNum == 0) ? 0x100 : 0x200);

            //initialize logic
            WriteRegister(DIMM_base | FPGARegisterMap.DDR.CSR_1.Address, 0x8F); //SR, ODT, PRE_SEL, ENABLE

            WriteRegister(DIMM_base | FPGARegisterMap.DDR.PBUF_0_3.Address, 0x00);			//setup burst length
            WriteRegister(DIMM_base | FPGARegisterMap.DDR.PBUF_0_2.Address, 0x00);
            WriteRegister(DIMM_base | FPGARegisterMap.DDR.PBUF_0_1.Address, 0x00);
            WriteRegister(DIMM_base | FPGARegisterMap.DDR.PBUF_0_0.Address, 0x00);

            // WriteMemoryBulk does the chunked transfer, so the counter cleared above reflects
            // only these bytes.
            WriteMemoryBulk((uint)(DIMM_base == 0x100 ? 0x00 : 0x10), sourceData);

            //Verify the vector is loaded correctly
            int byte_4 = ReadRegister(DIMM_base | FPGARegisterMap.DDR.PBUF_0_3.Address);
            int byte_3 = ReadRegister(DIMM_base | FPGARegisterMap.DDR.PBUF_0_2.Address);
            int byte_2 = ReadRegister(DIMM_base | FPGARegisterMap.DDR.PBUF_0_1.Address);
            int byte_1 = ReadRegister(DIMM_base | FPGARegisterMap.DDR.PBUF_0_0.Address);
            // Returns the PBUF_0 counter assembled most significant byte first, for the caller to
            // compare with what was written.
            uint returnValue = (uint)((byte_4 << 24) | (byte_3 << 16) | (byte_2 << 8) | byte_1);

            return returnValue;
        }

        private void WriteDdrMemory(byte[] sourceData, uint dim)
        {
            for (int i = 0; i < sourceData.Length; i += 2)
            {
                ushort addr = (ushort)(sourceData[i] | (i + 1 < sourceData.Length ? (sourceData[i + 1] << 8) : 0));

                //write 16 bit value
                WriteMemory((uint)(dim == 0x100 ? 0x00 : 0x10), addr);
            }
        }

        /// <summary>
        /// Read from memory using AMC EBIU.
        /// This is a work in progress and is useful for chasing down FPGA hardware issues.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="numBytes"></param>
        /// <param name="dimNum"></param>
        /// <returns></returns>
        public byte[] ReadMemory(uint address, uint numBytes, int dimNum)
        {
            // Same preconditions and register setup as the byte-array WriteMemory; ReadMemoryBulk
            // then returns exactly numBytes.
            if (address != 0) throw new ArgumentException("address must be 0 at this time!");

            uint DIMM_base = (uint)((dimNum == 0) ? 0x100 : 0x200); 

            //initialize logic
            WriteRegister(DIMM_base | FPGARegisterMap.DDR.CSR_1.Address, 0x8F);

            WriteRegister(DIMM_base | FPGARegisterMap.DDR.PBUF_0_3.Address, 0x00);         //setup burst length
            WriteRegister(DIMM_base | FPGARegisterMap.DDR.PBUF_0_2.Address, 0x00);
            WriteRegister(DIMM_base | FPGARegisterMap.DDR.PBUF_0_1.Address, 0x00);
            WriteRegister(DIMM_base | FPGARegisterMap.DDR.PBUF_0_0.Address, 0x00);


            byte[] returnVal = ReadMemoryBulk((uint)(DIMM_base == 0x100 ? 0x00 : 0x10), numBytes);


            return returnVal;
        }

        private byte[] ReadDdrMemory(uint numBytes, uint dim)
        {
            byte[] buffer = new byte[numBytes];
            ushort readBack = 0xCCCC;

            //Each read returns a 16 bit value, which is split into 2 bytes.
            for (int i = 0; i < numBytes; i += 2)
            {
                readBack = (ushort)ReadMemory((uint)(dim == 0x100 ? 0x00 : 0x10));
                buffer[i] = (byte)(readBack & 0xff);
                buffer[i + 1] = (byte)((readBack & 0xff00) >> 8);

            }

            return buffer;
        }

        /// <summary>
        /// Memory and device modules might want to use two 512 MB of SODIMM memory that resides 
        /// on DIMM1 (809 at the front of the board) and DIMM2 (800 at the back of the board)
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public uint ReadMemory(uint address)
        {
            uint EBIU_Config = 0x88170000;
            //Read from registry
            string config_str = (string)Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\DortaTor\\IXNEBEX\\" + HardwareModel.ToString() + "\\", "EBIUCTL0", "0xFFC3FFC2");
            if (config_str != null)
                EBIU_Config = Convert.ToUInt32(config_str, 16);

            uint[] FPGA_Header = new uint[10];

            FPGA_Header[0] = 0x00000001;	// read/write
            // address lands in the bank slot of the header, not in slot 6, which stays 0, so this
            // reads at the start of the selected bank.
            FPGA_Header[1] = address;	// DDR bank
            FPGA_Header[2] = EBIU_Config;
            FPGA_Header[3] = 0xFFC20802;	// AMC_START
            FPGA_Header[4] = 0x00000001;	// AMC_TYPE - 0x100 for 16 bits, 0x200 for 32 bits
            FPGA_Header[5] = 0x00000001;
            FPGA_Header[6] = 0x00000000;	// starting address
            FPGA_Header[7] = 0x00000001;	//bytes to readback - 512 (256 * 2)
            FPGA_Header[8] = 0x00000000;
            FPGA_Header[9] = 0x00000000;

            byte[] sdpreply;

            lock (usb)
            {
                sdpreply = usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_ASYNC_FPGA_READ, (uint)(0), 2, true, (uint)(FPGA_Header.Length), FPGA_Header);
            }

            // The two reply bytes combine little-endian: 0x34, 0x12 give 0x1234.
            return (uint)sdpreply[0] | ((uint)sdpreply[1] << 8);
        }

        /// <summary>
        /// Write to memory using AMC EBIU.
        /// This is a work in progress and is useful for chasing down FPGA hardware issues.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="value"></param>
        public void WriteMemory(uint address, uint value)
        {
            // Single 16-bit write using the single read's header except slot 9, which is set to 1;
            // address again goes into the bank slot.
            uint EBIU_Config = 0x88170000;
            //Read from registry
            string config_str = (string)Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\DortaTor\\IXNEBEX\\" + HardwareModel.ToString() + "\\", "EBIUCTL0", "0xFFC3FFC2");
            if (config_str != null)
                EBIU_Config = Convert.ToUInt32(config_str, 16);

            uint[] FPGA_Header = new uint[10];

            FPGA_Header[0] = 0x00000001;	// read/write
            FPGA_Header[1] = address;	// DDR bank
            FPGA_Header[2] = EBIU_Config;
            FPGA_Header[3] = 0xFFC20802;	// AMC_START
            FPGA_Header[4] = 0x00000001;	// AMC_TYPE - 0x100 for 16 bits, 0x200 for 32 bits
            FPGA_Header[5] = 0x00000001;
            FPGA_Header[6] = 0x00000000;	// starting address
            FPGA_Header[7] = 0x00000001;	//bytes to readback - 512 (256 * 2)
            FPGA_Header[8] = 0x00000000;
            FPGA_Header[9] = 0x00000001;

            // Only bits 0 to 15 of value are sent, low byte first.
            byte[] sdpcommand = new byte[2];

            //Low byte
            sdpcommand[0] = (byte)(value);

            //High byte
            sdpcommand[1] = (byte)((value) >> 8);

            lock (usb)
            {
                usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_ASYNC_FPGA_WRITE, (uint)sdpcommand.Length, 0, false, (uint)(FPGA_Header.Length), FPGA_Header, sdpcommand);
            }
        }

        private byte[] ReadMemoryBulk(uint address, uint numBytes)
        {
            uint bulkTransferSize = 0x00010000;
            if (HardwareModel == eADS7HardwareModel.ADS7_V2)
            {
                bulkTransferSize = 0x00004000;
            }

            uint EBIU_Config = 0x88170000;
            //Read from registry
            string config_str = (string)Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\DortaTor\\IXNEBEX\\" + HardwareModel.ToString() + "\\", "EBIUCTL0", "0xFFC3FFC2");
            if (config_str != null)
                EBIU_Config = Convert.ToUInt32(config_str, 16);

            // Rounds up to whole transfers and trims at the end: 20,000 bytes on V2 read 32,768
            // and return the first 20,000.
            uint numBytes_trunc = (uint)(Math.Ceiling((double)numBytes / bulkTransferSize) * bulkTransferSize); //rounded up to the transfer size

            uint numBytes_div_2 = numBytes_trunc / 2;
            uint[] FPGA_Header = new uint[10];

            FPGA_Header[0] = 0x00000001;	// read/write
            FPGA_Header[1] = address;	// DDR bank
            FPGA_Header[2] = EBIU_Config;
            FPGA_Header[3] = 0xFFC20802;	// AMC_START
            FPGA_Header[4] = 0x00000100;	// AMC_TYPE - 0x100 for 16 bits, 0x200 for 32 bits
            FPGA_Header[5] = numBytes_div_2;
            FPGA_Header[6] = 0x00000000;	// starting address
            FPGA_Header[7] = Math.Min(bulkTransferSize, numBytes_trunc) / 2;	//bytes to readback - 512 (256 * 2)
            FPGA_Header[8] = 0x00000000;
            FPGA_Header[9] = 0x00000000;


            byte[] result = new byte[numBytes_trunc];

            lock (usb)
            {
                for (uint i = 0; i < numBytes_trunc;)
                {
                    // Slot 5 is the word count for this pass: a full V2 transfer asks for 8,192
                    // words and expects 16,384 reply bytes. The whole loop runs under one usb
                    // lock.
                    FPGA_Header[5] = (uint)Math.Min(bulkTransferSize, numBytes_trunc - i) / sizeof(ushort);
                    byte[] part = usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_ASYNC_FPGA_READ, (0), FPGA_Header[5] * (sizeof(ushort)), true, (uint)(FPGA_Header.Length), FPGA_Header);
                    part.CopyTo(result, (int)i);
                    i += (uint)part.Length;
                }
            }


            // Take returns only the requested bytes, dropping the rounding surplus.
            return result.Take((int)numBytes).ToArray();

        }

        public void WriteMemoryBulk(uint address, byte[] data)
        {
            // Does no register setup of its own; the byte-array WriteMemory clears CSR_1 and
            // PBUF_0 before calling it.
            uint bulkTransferSize = 0x00010000;
            if (HardwareModel == eADS7HardwareModel.ADS7_V2)
            {
                bulkTransferSize = 0x00004000;
            }

            uint[] FPGA_Header = new uint[10];

            uint EBIU_Config = 0x88170000;
            //Read from registry
            string config_str = (string)Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\DortaTor\\IXNEBEX\\" + HardwareModel.ToString() + "\\", "EBIUCTL0", "0xFFC3FFC2");
            if (config_str != null)
                EBIU_Config = Convert.ToUInt32(config_str, 16);

            FPGA_Header[0] = 1;	// read/write
            FPGA_Header[1] = address;	// DDR bank
            FPGA_Header[2] = EBIU_Config;
            FPGA_Header[3] = 0x00000000;	// AMC_START
            FPGA_Header[4] = 0x00000100;	// AMC_TYPE - 0x100 for 16 bits, 0x200 for 32 bits
            FPGA_Header[6] = 0x00000000;	// starting address
            FPGA_Header[7] = bulkTransferSize / 2;	//bytes to send - 512 (256 * 2)
            // Slot 7 is overwritten with half the smaller of the transfer size and data.Length, so
            // a 1,000-byte write puts 500 there; StartRawDataDownload keeps half the transfer size
            // instead.
            FPGA_Header[7] = (uint)Math.Min(bulkTransferSize, data.Length) / 2;
            FPGA_Header[8] = 0x00000000;
            FPGA_Header[9] = 0x00000001;

            try
            {
                uint txBytes = 0;

                while (txBytes < data.Length)
                {
                    byte[] dataChunk = new byte[(int)Math.Min(bulkTransferSize, data.Length - txBytes)];

                    for (int i = 0; i < bulkTransferSize; i++)
                    {
                        dataChunk[i] = data[txBytes + i];
                        if (data.Length == (txBytes + i + 1))
                            break;
                    }
                    // Same per-piece word count as the raw download: half the piece's bytes.
                    FPGA_Header[5] = (uint)Math.Min(bulkTransferSize, data.Length - txBytes) / 2;	// pushmod= number of data bytes
                    lock (usb)
                    {
                        usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_ASYNC_FPGA_WRITE, (uint)(dataChunk.Length), 0, false, (uint)(10), FPGA_Header, dataChunk);
                    }

                    txBytes += bulkTransferSize;
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Could not download data: " + ex.ToString());
            }


        }


        /// <summary>
        /// Provides SPI port objects for discovering and configuring SPI port hardware.
        /// </summary>
        public HardwareSPIport[] SPIports
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Provides a Idle Pattern control class.
        /// </summary>
        public IHardwareIdlePattern IdlePattern
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Chosen in Open from HardwareModel; its BuildDateTime, read there, is the first command
        /// sent to the board.
        /// </summary>
        HardwareFirmware firmware_object = null;

        ADS7_V1IdlePattern idle_pattern;

        /// <summary>
        /// Control firmware downloads and queries for firmware version.
        /// </summary>
        public HardwareFirmware Firmware
        {
            get { return firmware_object; }
        }

        /// <summary>
        /// The USB presentation string for uniquely identifying a device attached to the computer system.
        /// </summary>
        public string DevicePath
        {
            get
            {
                // Taken from the usb object, so it throws after Dispose has set usb to null.
                return usb.DevicePath;
            }
        }




        /// <summary>
        /// Display name of the last configuration StartConfig loaded successfully, cut to 18
        /// characters; set to empty after a failed load.
        /// </summary>
        string lastConfigLoaded = "";

        /// <summary>
        /// Gets the name of the current ADS7 hardware configuration. In this case will always return
        /// the current configuration in DDR, just like the ADS-5-V2-EBZ system.
        /// </summary>
        public string CurrentConfiguration
        {
            get
            {
                int test_id = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.MODULE_ID.Address);
                // Clears the cached name when the module ID reads as neither JESD204 (1) nor LVDS
                // (2). Otherwise the cached name is returned as is, and it stays empty until
                // StartConfig succeeds in this instance.
                if ((FMC_ModuleID)(test_id) != FMC_ModuleID.JESD204 &&
                    (FMC_ModuleID)(test_id) != FMC_ModuleID.LVDS)
                    lastConfigLoaded = "";

                return lastConfigLoaded;
            }

        }

        /// <summary>
        /// Gets the version of the current ADS7 configuration.
        /// </summary>
        public System.Version ConfigurationVersion
        {
            get { return new Version(0, 0, 0, 0); }
        }

        /// <summary>
        /// Gets the build date of the current ADS7 configuration. Must have been previously downloaded on this system 
        /// or else no data will be provided, at which point DateTime.MinValue.Ticks will be returned.
        /// </summary>
        public System.DateTime ConfigurationBuildDate
        {
            // new DateTime(0) equals DateTime.MinValue, whatever LastLoadedConfigurationBuildDate
            // holds.
            get { return new DateTime(0); }
        }

        /// <summary>
        /// Returns true if a valid data clock over 10 MHz has been detected by the ADS7.
        /// </summary>
        public bool DataClockDetected
        {
            // DataClockFrequency already returns 0 at or below 1e6 Hz, so this is true only above
            // 1 MHz.
            get { return (DataClockFrequency > 0); }
        }


        internal double data_clock_freq = 0;


        /// <summary>
        /// Gets the frequency of the observed data clock.
        /// </summary>
        public double DataClockFrequency
        {
            get
            {
                if (!DoPolling)
                    UpdateDeviceStatus();

                // Refreshes from hardware when polling is off, then reports anything at or below 1
                // MHz as 0.
                double retVal = data_clock_freq;
                if (retVal > 1e6)
                    return retVal;
                else
                    return 0;
            }
        }


        /// <summary>
        /// Download a configuration to the FPGA fabric.
        /// </summary>
        /// <param name="config_name">The full path to the bit file or short name (e.g. AD9739_12p8M) to be downloaded.</param>
        /// <returns>True on success. If unsuccessful throws an exception.</returns>
        public bool DownloadConfiguration(string config_name)
        {


            // ConfigurationPath returns an empty string when no candidate file exists, which makes
            // the FileStream constructor throw ArgumentException.
            string data_name = ConfigurationPath(config_name);

            //Data is read and flushed as bytes
            FileStream fs = new FileStream(data_name, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            byte[] data = br.ReadBytes((int)fs.Length);
            fs.Close();
            int chunk_start = 0;
            LastLoadedConfigurationBuildDate = DateTime.MinValue;

            // A file starting with 0xFF is sent whole from offset 0; any other file is first
            // parsed as six length-prefixed header fields.
            if (data[0] != 0xFF)
            {
                byte[][] chunks = new byte[6][];
                int chunkCounter = 1;

                int dataCounter = 0;
                // Each field is a 2-byte big-endian length followed by that many bytes, so 0x00,
                // 0x0D reads 13 bytes. After the third field and every later one, including the
                // sixth, one more byte is skipped.
                while (chunkCounter <= chunks.Length)
                {
                    //get chunk length
                    int chunkLength = (data[dataCounter] << 8) | data[dataCounter + 1];

                    //Don't add the length bytes for now, isn't used in the system
                    dataCounter += 2;

                    //Make sure recovered chunk has the correct length
                    byte[] chunk = new byte[chunkLength];
                    for (int index = 0; index < chunkLength; index++)
                        chunk[index] = data[dataCounter + index];

                    chunks[chunkCounter++ - 1] = chunk;
                    dataCounter += chunkLength;
                    if (chunkCounter >= 4)//1 is there for FF
                        dataCounter += 1;


                }


                // Field 3 is split on ';' into name=value pairs. Parts without '=' are skipped, a
                // USERID value is parsed as hex into a uint, and a repeated name makes
                // Dictionary.Add throw ArgumentException.
                string ident_data = System.Text.Encoding.ASCII.GetString(chunks[2]);
                string[] header_split = ident_data.TrimEnd('\0').Split(';');

                Dictionary<string, object> userBytes = new Dictionary<string, object>();
                foreach (string parameter in header_split)
                {
                    if (!parameter.Contains('='))
                    {
                        continue;
                    }
                    string[] temp = parameter.Split('=');
                    switch (temp[0].ToUpper())
                    {
                        case "USERID":
                            uint userVal = Convert.ToUInt32(temp[1], 16);
                            userBytes.Add(temp[0], userVal);
                            break;
                        default:
                            userBytes.Add(temp[0], temp[1]);
                            break;
                    }
                }

                // Field 4 holds the FPGA part string, compared exactly after trailing NULs are
                // trimmed, so a file built for the other model's part is refused before anything
                // is sent.
                string pn = System.Text.Encoding.ASCII.GetString(chunks[3]);
                pn = pn.TrimEnd('\0');

                if (HardwareModel == eADS7HardwareModel.ADS7_V1 &&
                    pn != "7vx690tffg1761")
                    throw new System.Exception("Incorrect FPGA specified in configuration file");

                if (HardwareModel == eADS7HardwareModel.ADS7_V2 &&
                    pn != "7vx330tffg1157")
                    throw new System.Exception("Incorrect FPGA specified in configuration file");
                
                
                string fpga_ver = System.Text.Encoding.ASCII.GetString(chunks[4]);
                fpga_ver = fpga_ver.TrimEnd('\0');
                string ver_zero = " ";
                string fpga_time = System.Text.Encoding.ASCII.GetString(chunks[5]);
                fpga_time = fpga_time.TrimEnd('\0');
                // Fields 5 and 6 are joined with a space and parsed by DateTime.Parse under the
                // current culture; text it cannot parse throws FormatException and stops the load.
                LastLoadedConfigurationBuildDate = DateTime.Parse(fpga_ver + ver_zero + fpga_time);

                // The four bytes after the header are read into locals but not sent; the bitstream
                // handed on starts at chunk_start, just past them.
                byte lfsrA = data[dataCounter + 0];
                byte lfsrB = data[dataCounter + 1];
                byte lfsrC = data[dataCounter + 2];
                byte lfsrD = data[dataCounter + 3];
                chunk_start = dataCounter + 4;
            }

            // StartConfig takes the file bytes, a display name, a start offset, and a flag
            // choosing events over exceptions, which is false here.
            object[] OneArgCfg = new object[4];

            OneArgCfg[0] = data;

            //Name must be no larger than 18 characters.
            if (config_name != data_name)
            {
                // A short name is kept as given and a full path is reduced to its file name
                // without extension; either is cut to 18 characters, so a 25-character name keeps
                // its first 18.
                if (config_name.Length > 18)
                    OneArgCfg[1] = config_name.Substring(0, 18);
                else
                    OneArgCfg[1] = config_name;

            }
            else
            {
                //extract file name from file path
                string sub_file = System.IO.Path.GetFileNameWithoutExtension(data_name);

                if (sub_file.Length > 18)
                    OneArgCfg[1] = sub_file.Substring(0, 18);
                else
                    OneArgCfg[1] = sub_file;
            }
            OneArgCfg[2] = chunk_start;
            OneArgCfg[3] = false;

            // Runs on the caller's thread; with the flag false, failures come back as exceptions.
            StartConfig(OneArgCfg);

            // Failures arrive as exceptions in this mode, so reaching here means the FPGA reported
            // done and, after a good program result, both memory controllers finished within the
            // timeout.
            return true;
        }

        /// <summary>
        /// Download a configuration to the FPGA fabric, only if the desired config to be loaded is different from the 
        /// current CurrentConfiguration in hardware.
        /// </summary>
        /// <param name="config_name">The full path to the bit file or short name (e.g. AD9739_12p8M) to be downloaded.</param>
        /// <returns>True on success. If unsuccessful throws an exception.</returns>
        public bool DownloadConfigurationNoReload(string config)
        {
            // Compares the resolved file's name without extension, ignoring case, with
            // CurrentConfiguration; an equal name returns true without touching the hardware.
            string fname = Path.GetFileNameWithoutExtension(ConfigurationPath(config));
            if ( fname.ToUpper() == CurrentConfiguration.ToUpper())
                return true;
            else
                return DownloadConfiguration(config);
        }

        public bool DownloadConfigurationBytes(byte[] config)
        {
            throw new NotImplementedException();
        }

        public void DownloadConfigurationBytesAsync(byte[] config)
        {
            throw new NotImplementedException();
        }

        public void DownloadConfigurationAsyncCancel()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gives an absolute path to the FPGA configuration name. Currently it looks for a bit, xsvf, and jic file in that order.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        private string ConfigurationPath(string config)
        {
            // Get the install path from the registry
            string path = "";
            // Registry.GetValue returns null when the key is absent, and null concatenates as
            // empty, so candidates then start at "\FPGA Configurations\", rooted on the current
            // drive.
            string IXNEBEXPath = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\DortaTor\IXNEBEX\", "Path", "");

            //This finds the most recent revision code
            byte hardwareCode = System.Text.Encoding.ASCII.GetBytes(this.HardwareVersion)[0];
            // Tries revision letters from the board's own down to 'A' and keeps the first file
            // that exists: a board reporting 'C' tries C, then B, then A. A character below 'A'
            // skips the loop and returns an empty string.
            for (byte code = (byte)hardwareCode; code >= 'A'; code--)
            {
                string charCode = System.Text.Encoding.ASCII.GetString(new byte[] { code });
                // Holds the model suffix string rather than a width, picked by HardwareModel.
                string dataWidthString = (HardwareModel == eADS7HardwareModel.ADS7_V1) ? ".ADS7V1" : ".ADS7V2";
                string alphaCode = charCode + dataWidthString;
                // Interface names map to three base names, with all three CMOS voltages sharing
                // one file; LVDS on a V1 board at revision B tries the LVDS base name followed by
                // ".B" and the V1 suffix.
                switch (config)
                {
                    case "LVDS (DCO)":
                    case "LVDS (DCO) Std":
                    case "LVDS":
                        path = IXNEBEXPath + @"\FPGA Configurations\LVDS." + alphaCode;
                        break;
                    case "LVDS (PLL)":
                    case "LVDS_PLL":
                        path = IXNEBEXPath + @"\FPGA Configurations\LVDS_PLL." + alphaCode;
                        break;
                    case "LVCMOS-3.3V (DCO)":
                    case "LVCMOS-3.3V":
                        path = IXNEBEXPath + @"\FPGA Configurations\CMOS." + alphaCode;
                        break;
                    case "LVCMOS-2.5V (DCO)":
                    case "LVCMOS-2.5V":
                        path = IXNEBEXPath + @"\FPGA Configurations\CMOS." + alphaCode;
                        break;
                    case "LVCMOS-1.8V (DCO)":
                    case "LVCMOS-1.8V":
                        path = IXNEBEXPath + @"\FPGA Configurations\CMOS." + alphaCode;
                        break;
                    default:
                        // Other names without an extension are looked up in the same folder; a
                        // name with an extension is taken as a path unchanged, but the file must
                        // still exist.
                        if (System.IO.Path.GetExtension(config) == "")
                        {
                            path = IXNEBEXPath + @"\FPGA Configurations\" + config + "." + alphaCode;
                        }
                        else
                            path = config;

                        break;
                }

                if (System.IO.File.Exists(path))
                    break;
                else
                    path = "";
            }

            return path;
        }

        /// <summary>
        /// Download a configuration to the FPGA Fabric in async context using a CommonUI progress form.
        /// </summary>
        /// <param name="config">Short name (AD9739_5p4M) or absolute path to configuration file (*.bit, *.xsvf, *.jic)</param>
        public void DownloadConfigurationAsync(string config)
        {

            // Resolving the file, stopping the status thread and parsing the header all happen on
            // the caller's thread. Only programming runs on AsyncDownloadThread, so header errors
            // are thrown here rather than sent to the error event.
            string data_name = ConfigurationPath(config);

            if (StatusPollThread != null)
            {
                IsShuttingDown = true;
                // Unlike the wait in DownloadAnyVectorType, this one ends as soon as the thread is
                // not Running, even if it is in WaitSleepJoin.
                do { } while ((StatusPollThread.ThreadState == ThreadState.Running));
            }

            FileStream fs = new FileStream(data_name, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            byte[] data = br.ReadBytes((int)fs.Length);
            fs.Close();
			int chunk_start= 0;
            LastLoadedConfigurationBuildDate = DateTime.MinValue;

            if (data[0] != 0xFF)
            {
                byte[][] chunks = new byte[6][];

                int dataCounter = 0;
                int chunkCounter = 1;
                while (chunkCounter <= chunks.Length)
                {
                    //get chunk length
                    int chunkLength = (data[dataCounter] << 8) | data[dataCounter + 1];

                    //Don't add the length bytes for now, isn't used in the system
                    dataCounter += 2;

                    //Make sure recovered chunk has the correct length
                    byte[] chunk = new byte[chunkLength];
                    for (int index = 0; index < chunkLength; index++)
                        chunk[index] = data[dataCounter + index];

                    chunks[chunkCounter++ - 1] = chunk;
                    dataCounter += chunkLength;
                    if (chunkCounter >= 4)//1 is there for FF
                        dataCounter +=1;
                        
                        
                }


                string ident_data = System.Text.Encoding.ASCII.GetString(chunks[2]);
                string[] header_split = ident_data.TrimEnd('\0').Split(';');
                string magic_byte = header_split[0];

                //The user bytes are 1-based indexed, so start at 1 to avoid the system tag
                for (int packstr_index = 1; packstr_index < header_split.Length; packstr_index++)
                {
                    // Pairs after the first are scanned. A UserID value is parsed as hex from
                    // character 7, just past "UserID=", so malformed text throws here.
                    if (header_split[packstr_index].Contains("UserID"))
                    {
                        uint userVal = Convert.ToUInt32(header_split[packstr_index].Substring(7), 16);
                    }
                    if (header_split[packstr_index].Contains("Version"))
                    {
                        string verString = header_split[packstr_index];
                    }
                }

                string pn = System.Text.Encoding.ASCII.GetString(chunks[3]);
                pn = pn.TrimEnd('\0');

                if (HardwareModel == eADS7HardwareModel.ADS7_V1 &&
                    pn != "7vx690tffg1761")
                    throw new System.Exception("Incorrect FPGA specified in configuration file");
                if (HardwareModel == eADS7HardwareModel.ADS7_V2 &&
                    pn != "7vx330tffg1157")
                    throw new System.Exception("Incorrect FPGA specified in configuration file");
                

                string fpga_ver = System.Text.Encoding.ASCII.GetString(chunks[4]);
                fpga_ver = fpga_ver.TrimEnd('\0');
                string ver_zero = " ";
                string fpga_time = System.Text.Encoding.ASCII.GetString(chunks[5]);
                fpga_time = fpga_time.TrimEnd('\0');
                LastLoadedConfigurationBuildDate = DateTime.Parse(fpga_ver + ver_zero + fpga_time);

                byte lfsrA = data[dataCounter + 0];
                byte lfsrB = data[dataCounter + 1];
                byte lfsrC = data[dataCounter + 2];
                byte lfsrD = data[dataCounter + 3];
                chunk_start = dataCounter + 4;
            }

            // The busy check comes after the file read and parse, so a busy slot still costs that
            // work before InvalidOperationException.
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartConfig));

                object[] allArgs = new object[4];
                allArgs[0] = data;
                if (config != data_name)
                {
                    if (config.Length > 18)
                        allArgs[1] = config.Substring(0, 18);
                    else
                        allArgs[1] = config;

                }
                else
                {
                    //extract file name from file path
                    string sub_file = System.IO.Path.GetFileNameWithoutExtension(data_name);

                    if (sub_file.Length > 18)
                        allArgs[1] = sub_file.Substring(0, 18);
                    else
                        allArgs[1] = sub_file;
                }
                allArgs[2] = chunk_start;
                // true makes StartConfig report progress and outcome through
                // DownloadConfigurationStatusUpdate, DownloadConfigurationAsyncCompleted and
                // DownloadConfigurationAsyncError.
                allArgs[3] = true;
                AsyncDownloadThread.Start(allArgs);
            }
            else
                throw new InvalidOperationException("An asynchronous operation is already in progress");
        }

        private void StartConfig(object Config)
        {
            // Unpacks the four arguments; the local isAsync hides the instance field of the same
            // name and only chooses events over exceptions.
            object[] allArgs = ((object[])Config);
            byte[] data = (byte[])allArgs[0];
            string FloorUnit = (string)allArgs[1];
            int chunk_start = (int)allArgs[2];
            bool isAsync = (bool)allArgs[3];
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();
            // The board-manufacturer check is skipped only when the entry assembly is named
            // IXNEBEXDownloader. With no entry assembly, for example when the host is not a managed
            // process, the check is enforced.
            bool enforceFMC = false;
            if (assembly == null)
            {
                enforceFMC = true;
            }
            else if (assembly != null && assembly.GetName().Name != "IXNEBEXDownloader")
            {
                enforceFMC = true;
            }
            // V1 refuses when either connector's FRU manufacturer differs from the expected string
            // or when neither connector answers; V2 checks only P1 and needs it present. These
            // checks throw even in async mode rather than using the error event.
            if (enforceFMC)
            {
                if (HardwareModel == eADS7HardwareModel.ADS7_V1)
                {
                    if (((FMC1_FRUData != null) && (FMC1_FRUData.BoardInfoArea.BoardManufacturer != "DortaTor")) ||
                        ((FMC2_FRUData != null) && (FMC2_FRUData.BoardInfoArea.BoardManufacturer != "DortaTor")))
                    {
                        throw new System.Exception("A non-DortaTor board is connected! FPGA Configuration cannot continue.");
                    }

                    if ((FMC1_FRUData == null) && (FMC2_FRUData == null))
                    {
                        //This prevents the ADS7 from trying to configure if nothing is installed on FMC1 or FMC2
                        throw new Exception("No DortaTor boards are connected! FPGA Configuration cannot continue.");
                    }

                }
                else if (HardwareModel == eADS7HardwareModel.ADS7_V2)
                {
                    if (((FMC1_FRUData == null) || (FMC1_FRUData.BoardInfoArea.BoardManufacturer != "DortaTor")))
                    {
                        throw new System.Exception("No DortaTor boards are connected! FPGA Configuration cannot continue.");
                    }

                }
            }

            // DoPolling false makes PlayStatus and DataClockFrequency read hardware directly until
            // it is set true after programming; the spin then waits for any status thread to exit.
            DoPolling = false;
            do { } while (StatusPollThread != null && StatusPollThread.IsAlive); //wait for the thread to finish

            // V1 turns on the FMC adjustable supplies. On failure a modal message box appears,
            // even on the worker thread, and then the error goes to the async event or is
            // rethrown. V2 instead sends a single board command with no result check.
            if (HardwareModel == eADS7HardwareModel.ADS7_V1)
            {
                try
                {
                    if (!EnableFMCSupply()) throw new Exception("FMC Supplies could not be turned on");
                }
                catch (Exception ex_cf)
                {
                    MessageBox.Show("The FMC power supplies could not be enabled. Please power-cycle the ADS7 and try again.", "FMC Supply Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (isAsync && DownloadConfigurationAsyncError != null)
                    {
                        DownloadConfigurationAsyncError(ex_cf);
                        return;
                    }
                    throw;
                }

            }
            else if (HardwareModel == eADS7HardwareModel.ADS7_V2)
            {
                usb.SDPCommand((CSA_USB.sdp_Command)0xF8000012, 0, 0, false);
            }






            try
            {
                // Takes the usb Monitor and usb.Lock for the whole programming run; they are
                // released by explicit Unlock and Monitor.Exit calls further down rather than by a
                // finally block.
                Monitor.Enter(usb);
                usb.Lock();
            }
            catch (Exception e)
            {
                usb.Unlock();
                Monitor.Exit(usb);
                throw new System.Exception("FPGA not ready to be configured!");
            }

            // 2,000 ms during programming instead of the 500 ms set in Open, and it is left at
            // 2,000 afterwards.
            usb.Timeout = 2000;
            
            DateTime StartTime = DateTime.Now;

            // Programming piece size: 64 KiB on V1, 16 KiB on V2.
            int max_chunk_size = -1;
            if (HardwareModel == eADS7HardwareModel.ADS7_V1)
            {
                max_chunk_size = 1024 * 64;

            }
            else if (HardwareModel == eADS7HardwareModel.ADS7_V2)
            {
                max_chunk_size = 1024 * 16;
            }

            // Counts pieces after chunk_start, rounded up: a 3,000,000-byte payload on V2 gives
            // 184, sent as 183 full pieces of 16,384 bytes and a final one of 1,728.
            int chunks = (int)Math.Ceiling((double)(data.Length - chunk_start) / max_chunk_size);
            int data_length = data.Length;
            uint last_chunk = 1;
            int program_result;
            int i = 0;

            uint[] FPGA_Header = new uint[2 * 64];
            byte[] dataChunk;
            int dataChunkCounter = 0;

            for (i = 0; i < (chunks - 1); i++)
            {
                // Slot 0 is the byte offset sent so far, and slot 2 is 2 for the first piece and 3
                // afterwards. Slot 4 stays 0 until the final piece sets it to 1.
                FPGA_Header[0] = (uint)dataChunkCounter;
                FPGA_Header[1] = 1;	// read/write
                if (i == 0)
                    FPGA_Header[2] = (uint)2;	// read/write
                else
                    FPGA_Header[2] = (uint)3;	// read/write

                FPGA_Header[3] = last_chunk;


                FPGA_Header[4] = 0;

                dataChunk = new byte[max_chunk_size];

                for (int index = 0; index < dataChunk.Length; index++)
                    dataChunk[index] = data[chunk_start + dataChunkCounter + index];

                //Bit-reversal for parallel download
                for (int index = 0; index < dataChunk.Length; index += 2)
                {
                    // Swaps each byte pair and reverses the bits of both bytes: 0x01, 0x03 become
                    // 0xC0, 0x80.
                    byte value_A = dataChunk[index];
                    dataChunk[index] = ReverseBitsWith4Operations(dataChunk[index + 1]);
                    dataChunk[index + 1] = ReverseBitsWith4Operations(value_A);
                }

                usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_PROGRAM_FPGA, (uint)dataChunk.Length, 0, false, (5), FPGA_Header, dataChunk);

                // Reported before the piece is counted, starting at 0, and measured against the
                // whole file including the header, so it stays under 100.
                if (isAsync && DownloadConfigurationStatusUpdate != null)
                    DownloadConfigurationStatusUpdate((int)(((double)dataChunkCounter / (double)data_length) * 100));

                dataChunkCounter += dataChunk.Length;
            }


            FPGA_Header[0] = (uint)dataChunkCounter;
            FPGA_Header[1] = 1;	// read/write
            FPGA_Header[2] = 3;	// read/write
            FPGA_Header[3] = last_chunk;
            FPGA_Header[4] = 1;

            dataChunk = new byte[data_length - (chunk_start + dataChunkCounter)];

            for (int index = 0; index < dataChunk.Length; index++)
                dataChunk[index] = data[chunk_start + dataChunkCounter + index];

            //Bit-reversal for parallel download
            for (int index = 0; index < dataChunk.Length; index += 2)
            {
                // The pair swap needs the final piece to have an even length; an odd one reads
                // past its end and throws IndexOutOfRangeException.
                byte value_A = dataChunk[index];
                dataChunk[index] = ReverseBitsWith4Operations(dataChunk[index + 1]);
                dataChunk[index + 1] = ReverseBitsWith4Operations(value_A);
            }

            // Only the final piece asks for a one-byte reply. A reply of 1 sets program_result to
            // 1, which counts as failure below; anything else leaves 0.
            byte[] sdp_result = usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_PROGRAM_FPGA, (uint)dataChunk.Length, 1, true, (5), FPGA_Header, dataChunk);
            if (sdp_result[0] == 1)
                program_result = 1;
            else
                program_result = 0;


            //check if the done signal is high
            uint[] DONECheck = new uint[2];
            DONECheck[0] = 1;	// read/write
            DONECheck[1] = 0;	// read/write

            // A done-status reply other than 1 overrides the result with 2, so the failure codes
            // are 1 from the final piece and 2 from this check.
            sdp_result = usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_FPGA_CONF_DONE_STATUS, 0, 1, true, (uint)(DONECheck.Length), DONECheck);

            if (sdp_result[0] != 1)
                program_result = 2;


            DateTime ElapsedTime = DateTime.Now;
            if (program_result == 0)
            {
                //Success is determined when both DDR 0 and DDR1 have ddrinit_finish = 1
                DateTime ExecutionTime_Start = DateTime.Now;
                // Polls CSR_0 at bases 0x100 and 0x200 every 100 ms. Both must show bit 2 (0x4)
                // within 9 seconds, or status_result becomes true, meaning the wait timed out.
                TimeSpan timeout = new TimeSpan(0, 0, 9);
                bool status_result;
                do
                {
                    System.Threading.Thread.Sleep(100);
                    if ((ReadRegister(0x100 | FPGARegisterMap.DDR.CSR_0.Address) & 0x4) != 0)
                    {
                        if ((ReadRegister(0x200 | FPGARegisterMap.DDR.CSR_0.Address) & 0x4) != 0)
                        {
                            status_result = false;
                            break;
                        }
                    }

                    DateTime RunningTime = DateTime.Now;
                    if (RunningTime.Subtract(ExecutionTime_Start) >= timeout)
                    {
                        status_result = true;
                        break;
                    }
                } while (true);

                // In async mode with a handler, the timeout is reported and execution carries on
                // with program_result still 0, so the completed event follows and the name is
                // cached.
                if (status_result == true)
                {
                    if (isAsync && DownloadConfigurationAsyncError != null)
                        DownloadConfigurationAsyncError(new Exception("SODIMM did not start correctly"));
                    else
                    {
                        usb.Unlock();
                        Monitor.Exit(usb);
                        throw new Exception("SODIMM did not start correctly");
                    }
                }
            }

            usb.Unlock();
            System.Threading.Thread.Sleep(100);
            usb.Timeout = 2000;


            Monitor.Exit(usb);
            data = null;

            // Polling is re-enabled before the outcome is reported, so a synchronous failure
            // throws with DoPolling true but without clearing IsShuttingDown or calling
            // StartPollingThread.
            DoPolling = true;
            if (isAsync)
            {
                // Completion passes a fixed Version(0, 0) and the build date parsed from the
                // header, which is MinValue for a headerless file.
                if (DownloadConfigurationAsyncCompleted != null && (program_result == 0))
                    DownloadConfigurationAsyncCompleted(new Version(0, 0), this.LastLoadedConfigurationBuildDate);
                else if (DownloadConfigurationAsyncError != null && (program_result > 0))
                    DownloadConfigurationAsyncError(new Exception("FPGA Configuration Failed (" + program_result.ToString() + ")"));

            }
            else
            {
                if (program_result > 0) throw new Exception("FPGA Configuration Failed (" + program_result.ToString() + ")");
            }

            IsShuttingDown = false;

            // Caches the display name only on success; CurrentConfiguration reports it from then
            // on.
            lastConfigLoaded = (program_result == 0?FloorUnit:"");

            StartPollingThread("Started from StartConfig");

        }

        private static byte ReverseBitsWith4Operations(byte b)
        {
            // Reverses the bit order of one byte using 64-bit multiply and mask arithmetic: 0x01
            // gives 0x80, 0x03 gives 0xC0, 0xF0 gives 0x0F.
            return (byte)(((b * 0x80200802ul) & 0x0884422110ul) * 0x0101010101ul >> 32);
        }

        public double[,] UploadVector(int points)
        {
            throw new NotImplementedException();
        }

        public string AttachedEvalBoardName
        {
            get { throw new NotImplementedException(); }
        }


        internal FRU_Data FMC1_FRUData
        {
            // Writes offset 0 and reads 255 bytes at I2C address 0x50 on connector FMC1, under the
            // usb Monitor. Any exception, including one from parsing FRU_Data, yields null, so
            // null means empty or unreadable alike.
            get
            {
                FRU_Data fru_data;
                try
                {
                    Monitor.Enter(usb);
                    byte[] fRU_DataArray;
                    try
                    {
                        fRU_DataArray = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.FMC1, 0x50, 255, true, new byte[] { 0 });
                    }
                    finally
                    {
                        Monitor.Exit(usb);
                    }
                    if (fRU_DataArray != null)
                    {
                        fru_data = new FRU_Data(fRU_DataArray);
                    }
                    else
                    {
                        fru_data = null;
                    }
                }
                catch
                {
                    fru_data = null;
                }
                return fru_data;
            }
        }


        internal FRU_Data FMC2_FRUData
        {
            // Same read on connector FMC2; every access runs a fresh I2C transaction, with no
            // caching.
            get
            {
                FRU_Data fru_data;
                try
                {
                    Monitor.Enter(usb);
                    byte[] fRU_DataArray;
                    try
                    {
                        fRU_DataArray = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.FMC2, 0x50, 255, true, new byte[] { 0 });
                    }
                    finally
                    {
                        Monitor.Exit(usb);
                    }
                    if (fRU_DataArray != null)
                    {
                        fru_data = new FRU_Data(fRU_DataArray);
                    }
                    else
                    {
                        fru_data = null;
                    }
                }
                catch
                {
                    fru_data = null;
                }
                return fru_data;
            }
        }


        internal string FMC1_AttachedModule()
        {
            // Returns "None" when nothing answers and an empty string, after logging to the
            // console, when the manufacturer differs. Returns "Unknown" when reading the fields
            // throws, and otherwise the board part number.
            FRU_Data test = null;
            try
            {
                test = FMC1_FRUData;
                if (test == null) return ("None");
                if (test.BoardInfoArea.BoardManufacturer != "DortaTor")
                {
                    Console.WriteLine("ADS7: The board connected to P1 is not an DortaTor board. Only DortaTor' boards are supported. The board appears to be designed by " + test.BoardInfoArea.BoardManufacturer + ".");
                    return ("");
                }

            }
            catch
            {
                return ("Unknown");
            }

            return (test.BoardInfoArea.BoardPartNumber);
        }



        internal string FMC2_AttachedModule()
        {
            // Same rules, applied to connector P2.
            FRU_Data test = null;
            try
            {
                test = FMC2_FRUData;
                if (test == null) return ("None");
                if (test.BoardInfoArea.BoardManufacturer != "DortaTor")
                {
                    Console.WriteLine("ADS7: The board connected to P2 is not an DortaTor board. Only DortaTor' boards are supported. The board appears to be designed by " + test.BoardInfoArea.BoardManufacturer + ".");
                    return ("");
                }

            }
            catch
            {
                return ("Unknown");
            }

            return (test.BoardInfoArea.BoardPartNumber);
        }



        public FRU_Collection FRU_Data
        {
            get
            {
                // Built afresh on each access: P1 always, P2 only on V1, so V2 callers find no P2
                // key. Values are null for empty connectors.
                FRU_Collection fru_data = new FRU_Collection();
                fru_data.Add("P1", FMC1_FRUData);

                if (HardwareModel == eADS7HardwareModel.ADS7_V1)
                {
                    fru_data.Add("P2", FMC2_FRUData);
                }
                return fru_data;
            }
        }

        internal void RestartDevice()
        {
            // Any exception from the reset command is discarded, so the caller cannot tell whether
            // the command was sent.
            try
            {
                usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_RESET_BOARD, 0, 0, false);
            }
            catch { }
        }



        /// <summary>
        /// Gets the single-byte character code revision from the USB interface. Int16.MaxValue if communication 
        /// is lost or the USB stream pipe is broken.
        /// </summary>
        public string HardwareVersion
        {
            get
            {
                byte[] returnVal;
                Monitor.Enter(usb);
                try
                {
                    // One-byte reply read under the usb Monitor; its character is the highest
                    // revision letter ConfigurationPath searches, and an empty reply makes
                    // GetString throw.
                    returnVal = usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_USER_GET_HW_VERSION, 0, 1, true);
                }
                finally
                {
                    Monitor.Exit(usb);
                }
                return System.Text.Encoding.ASCII.GetString(returnVal, 0, 1);
            }

        }

        /// <summary>
        /// Created together in Open, with transmit and receive both on base 0x300; StartPlayback
        /// and StopPlayback toggle the transmit core's Enable.
        /// </summary>
        JESD204Interface jesd204;
        JESD204CoreInterfaceRx jesd204Rx;
        JESD204CoreInterfaceTx jesd204Tx;
        JESD204CoreInterfaceClocks jesd204Clocks;
        JESD204Core jesd204Core;


        public JESD204Interface JESD204 { get { return jesd204; } }

        public JESD204CoreInterfaceRx JESD204Rx { get { return jesd204Rx; } }

        public JESD204Core Jesd204Core { get { return jesd204Core; } }

        /// <summary>
        /// The current sync mode for the FMC_JESD204 hardware.
        /// </summary>
        public HardwareDeviceTypes.eFrameSyncMode FrameSyncMode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Selects the SODIMM used for memory operations.
        /// </summary>
        public DIMM MemorySODIMM
        {
            get
            {
                // Returns the selection without reading hardware; see UsingDIMM for when a new
                // value takes effect.
                return UsingDIMM;
            }
            set
            {
                UsingDIMM = value;
            }
        }

        public HardwareDeviceTypes.eLVDSPortWidth LVDSPortWidth
        {
            get
            {
                return default(HardwareDeviceTypes.eLVDSPortWidth);
            }
            set
            {
            }
        }

        public void SoftReset()
        {
        }

        public uint MemoryTransferSize
        {
            get { throw new NotImplementedException(); }
        }

        public LvdsCore LvdsCore
        {
            get { throw new NotImplementedException(); }
        }

        public bool ResetPending
        {
            get { return false; }
        }

        /// <summary>
        /// Defaults to V1 and is set in the constructor from the product ID. Bulk sizes,
        /// programming piece sizes, FRU rules, firmware windows and file suffixes all branch on it.
        /// </summary>
        internal eADS7HardwareModel HardwareModel = eADS7HardwareModel.ADS7_V1;

        internal enum eADS7HardwareModel
        {
            ADS7_V1,
            ADS7_V2
        }

        private enum eIndexOrdering
        {
            ColumnFirst,
            RowFirst
        }

        /// <summary>
        /// Read once in Open and compared with the model's minimum and maximum dates.
        /// </summary>
        internal DateTime FirmwareBuildDate = DateTime.MinValue;
        /// <summary>
        /// Reset to MinValue at the start of each load and set from the bitstream header, so it
        /// stays MinValue for headerless files.
        /// </summary>
        internal DateTime LastLoadedConfigurationBuildDate = DateTime.MinValue;



        #region OTHER EVENTS
        /// <summary>
        /// Raised on whatever thread runs the operation, which is the worker for async calls, so
        /// Windows Forms handlers must marshal to the UI thread before touching controls.
        /// </summary>
        public event HardwareDeviceTypes.DownloadDataVectorCompletedEventHandler DownloadDataVectorAsyncCompleted;
        public event HardwareDeviceTypes.DownloadDataVectorStatusUpdateEventHandler DownloadDataVectorStatusUpdate;
        public event HardwareDeviceTypes.DownloadDataVectorErrorEventHandler DownloadDataVectorError;
        public event HardwareDeviceTypes.DownloadConfigurationCompletedEventHandler DownloadConfigurationAsyncCompleted;
        public event HardwareDeviceTypes.DownloadConfigurationErrorEventHandler DownloadConfigurationAsyncError;
        public event HardwareDeviceTypes.DownloadConfigurationStatusUpdateEventHandler DownloadConfigurationStatusUpdate;
        public event HardwareDeviceTypes.SynchronizationModeEventHandler SynchronizationModeChanged;
        public event HardwareDeviceTypes.PlayStatusEventHandler PlayStatusChanged;
        /// <summary>
        /// This event is depreciated.
        /// </summary>
        /// <param name="EvalBoardConnected"></param>
        public delegate void EvalBoardConnectedArgs(bool EvalBoardConnected);

        public event EvalBoardConnectedArgs EvalBoardConnectedChanged;
        public delegate void dHardwareDisconnected();
        /// <summary>
        /// Raised from CSADisconnected when the USB object reports a disconnect.
        /// </summary>
        public event dHardwareDisconnected HardwareDisconnected;

        #endregion

        string devPath = "";
        /// <summary>
        /// One slot for all async downloads and the async configuration load; a new operation
        /// starts only when it is null or no longer alive.
        /// </summary>
        System.Threading.Thread AsyncDownloadThread = null;
        System.Threading.Thread StatusPollThread = null;

        /// <summary>
        /// Shared USB channel and lock object; Dispose sets it to null, after which hardware calls
        /// throw.
        /// </summary>
        internal CSA_USB usb = null;

        bool isAsync = false;

        internal bool IsShuttingDown = false;
        /// <summary>
        /// False means status properties query hardware on each read; StartConfig clears it while
        /// programming and sets it true at the end.
        /// </summary>
        public bool DoPolling = false;

        /// <summary>
        /// Counts of frames written so far in DownloadAnyVectorType, used only for the progress
        /// percentage.
        /// </summary>
        int Async_DownloadedBytes = 0;
        int Async_TotalBytes = 0;
        double AsyncProgress = 0;

        /// <summary>
        /// Base ORed into every JESD204 and LVDS register offset, e.g. 0x300 | offset; the
        /// transceiver objects in Open are also given 0x300.
        /// </summary>
        internal uint fmc_select = 0x300;

        /// <summary>
        /// Passed as force to SetTransceiverRange2 on the first check only, and cleared after that
        /// check whether or not anything was written.
        /// </summary>
        bool firstPLLCheck = true;
        /// <summary>
        /// Makes the line-rate notification fire once per run of consecutive change detections; a
        /// check that sees no change clears it.
        /// </summary>
        bool DidThrowTransceiverClockChange = false;
        /// <summary>
        /// Records whether P1 had a board at the first connection check, so that board is not
        /// announced as newly connected.
        /// </summary>
        bool EvalBoardFoundAtPowerup = false;
        /// <summary>
        /// Holds -1 until DDR3Clock is first set in Open.
        /// </summary>
        double LastDDR3Clock = -1;

        public ADS7Device(string devPath)
        {
            this.devPath = devPath;

            // Takes the four hex digits right after the 13-character marker, which is the product
            // ID. If the marker is absent, IndexOf returns -1 and the digits are read from index
            // 12; non-hex text throws FormatException.
            string VID = devPath.Substring(devPath.IndexOf("VID_0456&PID_") + 13, 4);
            int value = Convert.ToUInt16(VID, 16);
            // 0xB614 selects V1 and 0xB615 V2; any other value keeps the V1 default.
            if (value == 0xB614)
            {
                HardwareModel = eADS7HardwareModel.ADS7_V1;
            }
            else if (value == 0xB615)
            {
                HardwareModel = eADS7HardwareModel.ADS7_V2;
            }
            // Open runs inside the constructor, so construction performs USB I/O and can throw.
            Open();
        }

        private void Open()
        {
            //Create USB object with a disconnect callback
            usb = new CSA_USB(devPath, new EventHandler(CSADisconnected));
            // 500 ms for normal traffic; StartConfig raises it to 2,000 ms.
            usb.Timeout = 500;

            if (HardwareModel == eADS7HardwareModel.ADS7_V1)
            {
                firmware_object = new ADS7_V1Firmware(this);
            }
            else if (HardwareModel == eADS7HardwareModel.ADS7_V2)
            {
                firmware_object = new ADS7_V2Firmware(this);
            }

            try
            {
                DeviceIndex = 1;
            }
            catch (Exception e)
            {
                Dispose();
            }

            idle_pattern = new ADS7_V1IdlePattern(this);
            jesd204 = new ADS7_JESD204Interface(this);

            // Transmit and receive interfaces address the same 0x300 region; the core object ties
            // them to the shared clocks object.
            jesd204Tx = new ADS7_JESD204InterfaceTx(this, 0x300);
            jesd204Rx = new ADS7_JESD204InterfaceRx(this, 0x300);
            jesd204Clocks = new ADS7_JESDInterfaceClocks(this);
            jesd204Core = new ADS7_JESD204Core(this, jesd204Tx, jesd204Rx, jesd204Clocks);

            SPI = new SPI(this);

            try
            {
                // The first real exchange with the board; any failure is replaced by the generic
                // communication message and stops construction.
                FirmwareBuildDate = firmware_object.BuildDateTime;
            }
            catch (Exception e)
            {
                FirmwareBuildDate = DateTime.MinValue;
                throw (new Exception("Communication with the ADS7 failed. This often means that another program, or a previously running program, has locked the device. Reset the ADS7 and try again. If this error persists, please contact DortaTor."));
            }

            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();
            // Firmware dates outside the supported window stop construction, except when running
            // under IXNEBEXDownloader, which is the tool used to change the firmware.
            if (assembly != null && assembly.GetName().Name != "IXNEBEXDownloader")
            {
                // Dates below the model's minimum or above its maximum throw. The check is skipped
                // when there is no entry assembly, whereas the FMC check in StartConfig is
                // enforced in that case.
                if (HardwareModel == eADS7HardwareModel.ADS7_V1)
                {
                    if (FirmwareBuildDate < ADS7_V1MinimumFirmware.MinimumFirmwareVersion)
                    {
                        Console.WriteLine("ADS7-V1: Firmware must be upgraded using IXNEBEXDownloader before continuing");
                        throw (new Exception("A firmware update to the ADS7-V1 is required before continuing. Please use IXNEBEXDownloader to update the firmware with the Advanced/Debug button"));
                    }
                    else if (FirmwareBuildDate > ADS7_V1MinimumFirmware.MaximumFirmwareVersion)
                    {
                        Console.WriteLine("ADS7-V1: Firmware must be changed using IXNEBEXDownloader before continuing");
                        throw (new Exception("A firmware change to the ADS7-V1 is required before continuing. Please use IXNEBEXDownloader to change the firmware with the Advanced/Debug button"));
                    }

                }
                else if (HardwareModel == eADS7HardwareModel.ADS7_V2)
                {
                    if (FirmwareBuildDate < ADS7_V2MinimumFirmware.MinimumFirmwareVersion)
                    {
                        Console.WriteLine("ADS7-V2: Firmware must be upgraded using IXNEBEXDownloader before continuing");
                        throw (new Exception("A firmware update to the ADS7-V2 is required before continuing. Please use IXNEBEXDownloader to update the firmware with the Advanced/Debug button"));
                    }
                    else if (FirmwareBuildDate > ADS7_V2MinimumFirmware.MaximumFirmwareVersion)
                    {
                        Console.WriteLine("ADS7-V2: Firmware must be changed using IXNEBEXDownloader before continuing");
                        throw (new Exception("A firmware change to the ADS7-V2 is required before continuing. Please use IXNEBEXDownloader to change the firmware with the Advanced/Debug button"));
                    }

                }

            }

            // Checks both memory modules over the MISC I2C bus; each must report a part number
            // with the one accepted prefix, or construction throws.
            for (int chip = 0; chip < 2; chip++)
            {
                DDR3_SPD chip_spd = null;
                try
                {
                    // 8-bit addresses are shifted right once for I2C: 0xA4 becomes 0x52 and 0xA6
                    // becomes 0x53.
                    uint address = (uint)((chip == 0) ? 0xA4 : 0xA6);

                    //Write the word address
                    usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.MISC, address >> 1, 0, false, new byte[] { 0x00 });

                    //Read the SPD header
                    byte[] eeprom_out = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.MISC, address >> 1, 1, true);
                    chip_spd = new DDR3_SPD(eeprom_out);

                    //Reset the word address and read the bytes used by SPD
                    usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.MISC, address >> 1, 0, false, new byte[] { 0x00 });
                    // The first read gets one byte to learn how many SPD bytes are used. The
                    // pointer is then reset, and that count minus one is read and parsed again.
                    eeprom_out = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.MISC, address >> 1, (UInt32)(chip_spd.SPDBytesUsed - 1), true);
                    chip_spd = new DDR3_SPD(eeprom_out);
                }

                catch (Exception e)
                {
                    // The not-installed message is chosen by matching ArgumentOutOfRangeException
                    // and its message text from DDR3_SPD; other failures get the generic memory
                    // message with their text appended.
                    if ((e is ArgumentOutOfRangeException) && (e.Message.Contains("EEPROM_Contents cannot be null or zero length")))
                    {
                        throw (new Exception("Memory modules are not installed. Contact DortaTor for memory modules to install in this ADS7 before continuing."));

                    }
                    else
                        throw (new Exception("An error occurred communicating with the memory modules. Contact DortaTor for memory modules to install in this ADS7 before continuing.\n\n" + e.Message));

                }

                if (!chip_spd.ModulePartNumber.StartsWith("8KTF51264HZ-1G9"))
                {
                    throw (new Exception("An unsupported memory module is installed. Contact DortaTor for memory modules to install in this ADS7 before continuing."));

                }
            }



            //Default to 200 MHz
            AD9577_SetFrequency(0, 200e6);
            // With the 25 MHz reference, the frequency search hits 200 MHz exactly at multiplier
            // 96 and dividers 2 and 6 (2.4 GHz / 12); both outputs share that multiplier register.
            AD9577_SetFrequency(1, 200e6);

            //Set DDR3 frequency
            if (HardwareModel == eADS7HardwareModel.ADS7_V1)
            {
                // 212.5 MHz for output 2: the search lands exactly on multiplier 102 and dividers
                // 2 and 6, 2.55 GHz / 12, at the top of the allowed VCO range.
                DDR3Clock = 212.5e6;
            }
            else if (HardwareModel == eADS7HardwareModel.ADS7_V2)
            {
                DDR3Clock = 212.5e6;
            }

            //Set DDR memory chips to DIMM1 SODIMM (DDR0)
            WriteRegister(0x300 | FPGARegisterMap.FMC_JESD204.RDMA_MEM_SELECT.Address, 0);
            // UsingDIMM is not changed here, so MemorySODIMM and this select register are set
            // independently.
            WriteRegister(0x400 | FPGARegisterMap.FMC_JESD204.RDMA_MEM_SELECT.Address, 0);

            StartPollingThread("Started from Open method");
        }

        ~ADS7Device()
        {
            // Dispose spins on the status thread, drops the usb reference and suppresses further
            // finalization.
            Dispose();
        }


        internal SPI SPI = null;

        private void CSADisconnected(object sender, EventArgs args)
        {

            // Forwards on whatever thread the USB layer calls back from.
            if (HardwareDisconnected != null) HardwareDisconnected();
        }


        internal void StartPollingThread(string StartLocationDescription)
        {
        }

        /// <summary>
        /// Prevent execution stall when shutting down polling thread from dispose
        /// </summary>
        internal void StopStatusThread()
        {
            // Spins only while the thread is Running; a sleeping or blocked thread ends the wait
            // at once.
            if (StatusPollThread != null)
            {
                IsShuttingDown = true;
                do { } while (StatusPollThread.ThreadState == ThreadState.Running);
            }
        }

        /// <summary>
        /// Get PLL Lock Information
        /// </summary>
        internal void UpdateDeviceStatus()
        {
            // Does nothing unless the clocks object has AutoPllSelect on. It then checks P1, reads
            // the module ID, updates data_clock_freq from the LVDS counter or the transceiver
            // check, and sets play status from CSR_3 bit 0.
            if (!jesd204Core.Clocks.AutoPllSelect)
                return;

            //Do this first, trying to read things while the unit is off will cause an exception.
            CheckForEvalBoardPhysicalConnectStateChange();

            // Read outside any try, so a failure here reaches PlayStatus or DataClockFrequency
            // callers.
            FMC_ModuleID module_id = (FMC_ModuleID)ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.MODULE_ID.Address);


            if (module_id == FMC_ModuleID.JESD204)
            {
                if (jesd204Core.Clocks.AutoPllSelect)
                    CheckForJESD204ConfigChange();
            }
            else if (module_id == FMC_ModuleID.LVDS)
            {
                try
                {
                    // Counter bytes are combined most significant first and multiplied by 10: a
                    // count of 12,500,000 reports 125 MHz, and an all-ones count gives 0.
                    int c0 = ReadRegister(fmc_select | FPGARegisterMap.FMC_LVDS.FCNTR3.Address);
                    int c1 = ReadRegister(fmc_select | FPGARegisterMap.FMC_LVDS.FCNTR2.Address);
                    int c2 = ReadRegister(fmc_select | FPGARegisterMap.FMC_LVDS.FCNTR1.Address);
                    int c3 = ReadRegister(fmc_select | FPGARegisterMap.FMC_LVDS.FCNTR0.Address);
                    uint CountVal = (uint)((c0 << 24) | (c1 << 16) | (c2 << 8) | c3);

                    if (CountVal != UInt32.MaxValue)
                        data_clock_freq = CountVal * 10u;
                    else
                        data_clock_freq = 0;
                }
                catch
                {
                    data_clock_freq = 0;
                }
            }
            try
            {
                int csr3 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CSR_3.Address);

                // Goes through UpdatePlayStatus, so a change raises PlayStatusChanged; read errors
                // leave the status unchanged.
                if ((csr3 & 1) > 0)
                    UpdatePlayStatus = HardwareDeviceTypes.PlayStatusE.Running;
                else
                    UpdatePlayStatus = HardwareDeviceTypes.PlayStatusE.Stopped;
            }
            catch { }
        }

        internal void CheckForJESD204ConfigChange()
        {
            //First measure the reference clock, and also get the CPLL transceiver freq

            double CPLL_freq = 0;
            double refClock_Hz = 0;
            // Reads the active PLL's line-rate counter and the TX reference counter. It then
            // reprograms when the two differ by more than 1 MHz, the reference-lost bit is set, or
            // the PLL choice should change.
            TransceiverPLL currentPLL = GetSelectedPLL(fmc_select);

            // A failed read counts as reference lost at 0 Hz, which falls under the 12.5 MHz
            // cutoff below and changes nothing.
            bool REFLOST_is_HI = true;
            try
            {
                //Read current PLL frequency
                CPLL_freq = ReadTransceiverPLLFreq(fmc_select, currentPLL);

                //Get the refclk lost bit 
                REFLOST_is_HI = IsRefLostHi(fmc_select, currentPLL);
            }
            catch
            {
                CPLL_freq = 0;
                REFLOST_is_HI = true;
            }

            try
            {
                refClock_Hz = ReadTXFreq(fmc_select);

            }
            catch
            {
                refClock_Hz = 0;
            }

            // Recorded before the cutoff, so rates at or below 12.5 MHz still reach
            // DataClockFrequency.
            data_clock_freq = CPLL_freq;

            if (CPLL_freq > 12500000)//Eliminate configs that don't have a high-speed data rate.
            {

                // E.g. 250 MHz on the CPLL moves to QPLL, being over 1 kHz above 200 MHz. A
                // reference of 249.5 MHz is within 1 MHz, so only the PLL change triggers the
                // reprogramming.
                bool refClockChanged = Math.Abs(refClock_Hz - CPLL_freq) > 1000000;

                TransceiverPLL newPLL = DeterminePLL(currentPLL, CPLL_freq);

                bool pllChanged = currentPLL != newPLL;
                if (refClockChanged || REFLOST_is_HI || pllChanged)
                {
                    // Waits 100 ms, writes the range for the new PLL (forced on the first check),
                    // and resets the transceivers. It then raises the line-rate event once, until
                    // a quiet check clears the flag.
                    Thread.Sleep(100);
                    SetTransceiverRange2(fmc_select, CPLL_freq, currentPLL, newPLL, firstPLLCheck);
                    ResetTransceivers();

                    if (!DidThrowTransceiverClockChange)
                    {
                        ((ADS7_JESD204Interface)jesd204).ThrowLineRateChanged(true, true);
                        DidThrowTransceiverClockChange = true;
                    }
                }
                else
                {
                    DidThrowTransceiverClockChange = false;
                }
            }
            firstPLLCheck = false;

        }

        bool IsPllSelectionValid(TransceiverPLL pll, double refClk)
        {
            if (pll == TransceiverPLL.CPLL)
                return refClk < 200100000;
            else if (pll == TransceiverPLL.QPLL)
                return refClk > 199900000;
            return false;
        }

        TransceiverPLL DeterminePLL(TransceiverPLL currentPLL, double currentRefClk)
        {
            double PLL_deadband = 1e3;

            // Uses a 1 kHz deadband around 200 MHz: CPLL moves to QPLL above 200,001,000 Hz and
            // QPLL moves back below 199,999,000 Hz. Readings in between keep the current PLL, so
            // it does not toggle at exactly 200 MHz.
            if (currentPLL == TransceiverPLL.CPLL && currentRefClk > (200000000 + PLL_deadband))
                return TransceiverPLL.QPLL;
            else if (currentPLL == TransceiverPLL.QPLL && currentRefClk < (200000000 - PLL_deadband))
                return TransceiverPLL.CPLL;

            return currentPLL;
        }

        internal enum TransceiverPLL
        {
            CPLL,
            QPLL
        }

        TransceiverPLL GetSelectedPLL(uint fmc_select)
        {
            // CSR_3 bit 4 (0x10) set means QPLL; the two range routines set and clear that same
            // bit.
            int c3 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CSR_3.Address);

            if ((c3 & 0x10) > 0)
                return TransceiverPLL.QPLL;
            else
                return TransceiverPLL.CPLL;

        }

        bool IsRefLostHi(uint fmc_select, TransceiverPLL pll)
        {
            // Checks bit 3 of CSR_1 for QPLL or of CSR_2 for CPLL; both registers are read either
            // way.
            int CSR1 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CSR_1.Address);
            int CSR2 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CSR_2.Address);

            if (pll == TransceiverPLL.QPLL)
                return (CSR1 & 0x08) > 0;
            else
                return (CSR2 & 0x08) > 0;

        }

        double ReadTransceiverPLLFreq(uint fmc_select, TransceiverPLL pll)
        {
            if (pll == TransceiverPLL.CPLL)
                return ReadCPLLFreq(fmc_select);
            else
                return ReadQPLLFreq(fmc_select);
        }

        /// <summary>
        /// Reads value directly from CPLL counters
        /// </summary>
        /// <returns>CPLL line rate frequency in Hz</returns>
        double ReadCPLLFreq(uint fmc_select)
        {
            double CPLL_Freq_Hz = 0;

            int c0 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CPLL_CNTR3.Address);
            int c1 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CPLL_CNTR2.Address);
            int c2 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CPLL_CNTR1.Address);
            int c3 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CPLL_CNTR0.Address);

            // Bytes combine most significant first; 0xFFFFFFFF is treated as no reading.
            uint CPLLCOUNT = (uint)((c0 << 24) | (c1 << 16) | (c2 << 8) | c3);

            //Multiply by 10 to account for the fact that the counter
            //runs over a tenth of a second.
            if (CPLLCOUNT != UInt32.MaxValue)
                CPLL_Freq_Hz = (CPLLCOUNT) * 10;
            else
                CPLL_Freq_Hz = 0;

            return CPLL_Freq_Hz;
        }

        /// <summary>
        /// Reads value directly from QPLL counters
        /// </summary>
        /// <returns>QPLL line rate frequency in Hz</returns>
        double ReadQPLLFreq(uint fmc_select)
        {
            double QPLL_Freq_Hz = 0;

            // Same byte order and scaling, applied to the QPLL counters.
            int c0 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.QPLL_CNTR3.Address);
            int c1 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.QPLL_CNTR2.Address);
            int c2 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.QPLL_CNTR1.Address);
            int c3 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.QPLL_CNTR0.Address);

            uint QPLLCOUNT = (uint)((c0 << 24) | (c1 << 16) | (c2 << 8) | c3);

            //Multiply by 10 to account for the fact that the counter
            //runs over a tenth of a second.
            if (QPLLCOUNT != UInt32.MaxValue)
                QPLL_Freq_Hz = (QPLLCOUNT) * 10;
            else
                QPLL_Freq_Hz = 0;

            return QPLL_Freq_Hz;
        }



        double ReadTXFreq(uint fmc_select)
        {
            // Same scaling on the TX reference counters; CheckForJESD204ConfigChange compares the
            // result with the PLL reading.
            double refClock_Freq_Hz = 0;
            int c0 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_CNTR3.Address);
            int c1 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_CNTR2.Address);
            int c2 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_CNTR1.Address);
            int c3 = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_CNTR0.Address);

            uint REFCOUNT = (uint)((c0 << 24) | (c1 << 16) | (c2 << 8) | c3);

            //Add a 0 to account for the fact that there are
            //10 counts for every Hz.
            if (REFCOUNT != UInt32.MaxValue)
                refClock_Freq_Hz = (REFCOUNT) * 10;
            else
                refClock_Freq_Hz = 0;

            return refClock_Freq_Hz;
        }

        /// <summary>
        /// Last FRU record seen on P1; the connection check compares against it to detect insertion
        /// and removal.
        /// </summary>
        internal FRU_Data Cached_FRU_Data = null;

        /// <summary>
        /// Returns whether or not the EVAL board is connected
        /// </summary>
        /// <returns>True if EVAL board connected; false if disconneced</returns>
        internal bool CheckForEvalBoardPhysicalConnectStateChange()
        {
            // The cast needs FRU_Collection to be a Dictionary<string, FRU_Data>, or it throws
            // InvalidCastException; on V1 the getter also reads P2.
            FRU_Data fru_data = ((Dictionary<string, FRU_Data>)FRU_Data)["P1"];
            bool btmConnectedRetVal = fru_data != null;


            // On the first call only, records whether P1 is populated; FirstFRUCache then
            // withholds the connect event for a board present from the start.
            if (FirstTestForEvalBoardFoundAtPowerup)
            {
                EvalBoardFoundAtPowerup = fru_data != null;
                FirstTestForEvalBoardFoundAtPowerup = false;
            }

            if (Cached_FRU_Data == null && fru_data != null)//The module on connector "P1" has already been plugged in; capture 
            {
                Cached_FRU_Data = fru_data;
                if (!FirstFRUCache)
                {
                    PollingEvalBoardConnectedChanged(true);
                }
                else
                {
                    FirstFRUCache = false;
                    if (!EvalBoardFoundAtPowerup)
                    {
                        PollingEvalBoardConnectedChanged(true);
                    }
                }
            }
            else if (fru_data != Cached_FRU_Data) //Module on Connector "P1" was/is removed, or has been changed by accident.
            {
                // A cached record that differs from the new read, including null after removal, is
                // dropped and a disconnect event raised.
                Cached_FRU_Data = null;
                PollingEvalBoardConnectedChanged(false);
            }

            return btmConnectedRetVal;
        }

        bool FirstFRUCache = true;
        bool FirstTestForEvalBoardFoundAtPowerup = true;
        /// <summary>
        /// Toggles the reset pin on all devices 
        /// </summary>
        internal void ResetTransceivers()
        {
            // Writes 0xAA to SERDES, then reads CSR_1 and CSR_2 up to five times, stopping early
            // once bit 3 is clear in both; these are the same bits IsRefLostHi checks.
            WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.SERDES.Address,0xAA);
            bool trnReset = false;
            for (int i = 0; i < 5; ++i)
            {
                int csrA = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CSR_1.Address);
                int csrB = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CSR_2.Address);
                if (((csrA & 0x08) == 0) && ((csrB & 0x08) == 0))
                {
                    trnReset = true;
                    break;
                }

            }
        }

        internal void SetTransceiverRange(uint FMCSelect, double LineRate)
        {
            // read the current speed in the transceiver registers
            uint CSR3 = (uint)ReadRegister(FMCSelect | FPGARegisterMap.FMC_JESD204.CSR_3.Address);

            // At or above 8 GHz it applies the QPLL values and sets CSR_3 bit 4; below that it
            // applies the CPLL values and clears the bit. Each side writes only when the bit is
            // not already as wanted, and the values match SetTransceiverRangeQPLL and
            // SetTransceiverRangeCPLL.
            if (LineRate >= 8e9)
            {
                if ((CSR3 & 0x10) == 0x00)
                {
                    SetAllTransceiversDRPregister(0x11, 0x6B30); // PMA_CFG
                    SetAllTransceiversDRPregister(0x005D, 0x7C00);
                    SetAllTransceiversDRPregister(0x0061, 0x0008); // PLL_CFG3
                    SetAllTransceiversDRPregister(0x0065, 0x0004); // PLL_LPF1
                    SetAllTransceiversDRPregister(0x006A, 0x000C); // PLL_LPF3

                    SetAllTransceiversDRPregister(0x99, 0x7080); //RX_CFG0
                    SetAllTransceiversDRPregister(0x009A, 0x001e); // RX_CFG1
                    SetAllTransceiversDRPregister(0x00A8, 0x001A); // RX_CDR_CFG4
                    WriteRegister(FMCSelect | FPGARegisterMap.FMC_JESD204.CSR_3.Address, CSR3 | 0x10);
                }
            }
            else
            {
                if ((CSR3 & 0x10) > 0x00)
                {
                    SetAllTransceiversDRPregister(0x11, 0x6930); // PMA_CFG
                    SetAllTransceiversDRPregister(0x005D, 0x0400);
                    SetAllTransceiversDRPregister(0x0061, 0xC008); // PLL_CFG3
                    SetAllTransceiversDRPregister(0x0065, 0x0001); // PLL_LPF1
                    SetAllTransceiversDRPregister(0x006A, 0x0004); // PLL_LPF3

                    SetAllTransceiversDRPregister(0x99, 0x8480); //RX_CFG0
                    SetAllTransceiversDRPregister(0x009A, 0x0001); // RX_CFG1
                    SetAllTransceiversDRPregister(0x00A8, 0x0018); // RX_CDR_CFG4

                    WriteRegister(FMCSelect | FPGARegisterMap.FMC_JESD204.CSR_3.Address, CSR3 & ~(0x10u));
                }
            }
        }

        internal void SetTransceiverRange2(uint FMCSelect, double refClk, TransceiverPLL currentPLL, TransceiverPLL targetPLL, bool force)
        {
            // Writes only when the target differs from the current PLL or force is set; the target
            // alone picks the routine.
            if (currentPLL != targetPLL || force)
            {
                if (targetPLL == TransceiverPLL.CPLL)
                    SetTransceiverRangeCPLL(FMCSelect);
                else
                    SetTransceiverRangeQPLL(FMCSelect);
            }
        }

        /// <summary>
        /// Selects CPLL.
        /// </summary>
        /// <param name="FMCSelect"></param>
        private void SetTransceiverRangeCPLL(uint FMCSelect)
        {
            // CSR_3 is read before the DRP writes and written back with only bit 4 cleared.
            uint CSR3 = (uint)ReadRegister(FMCSelect | FPGARegisterMap.FMC_JESD204.CSR_3.Address);

            SetAllTransceiversDRPregister(17, 0x6930); // PMA_CFG
            SetAllTransceiversDRPregister(93, 0x0400); // CPLL_CFG3
            SetAllTransceiversDRPregister(97, 0xC008); // PLL_CFG3
            SetAllTransceiversDRPregister(101, 0x0001); // PLL_LPF1
            SetAllTransceiversDRPregister(106, 0x0004); // PLL_LPF3

            SetAllTransceiversDRPregister(153, 0x8480); //RX_CFG0
            SetAllTransceiversDRPregister(154, 0x0001); // RX_CFG1
            SetAllTransceiversDRPregister(168, 0x0018); // RX_CDR_CFG0
            WriteRegister(FMCSelect | FPGARegisterMap.FMC_JESD204.CSR_3.Address, CSR3 & ~(0x10u));
        }

        /// <summary>
        /// Selects QPLL.
        /// </summary>
        /// <param name="FMCSelect"></param>
        private void SetTransceiverRangeQPLL(uint FMCSelect)
        {
            // Same sequence with the QPLL values, writing CSR_3 back with bit 4 set.
            uint CSR3 = (uint)ReadRegister(FMCSelect | FPGARegisterMap.FMC_JESD204.CSR_3.Address);
            SetAllTransceiversDRPregister(17, 0x6B30); // CPLL_PMA_CFG
            SetAllTransceiversDRPregister(93, 0x7C00); // CPLL_CFG3
            SetAllTransceiversDRPregister(97, 0x0008); // PLL_CFG3
            SetAllTransceiversDRPregister(101, 0x0004); // PLL_LPF1
            SetAllTransceiversDRPregister(106, 0x000C); // PLL_LPF3

            SetAllTransceiversDRPregister(153, 0x7080); //RX_CFG0
            SetAllTransceiversDRPregister(154, 0x001e); // RX_CFG1
            SetAllTransceiversDRPregister(168, 0x001A); // RX_CDR_CFG0
            WriteRegister(FMCSelect | FPGARegisterMap.FMC_JESD204.CSR_3.Address, CSR3 | 0x10);
        }

        /// <summary>
        /// Does multiple passes at write using the transceiver access port
        /// </summary>
        /// <param name="address"></param>
        /// <param name="value"></param>
        private void SetAllTransceiversDRPregister(int address, int value)
        {
            // For every address used here (17 to 168), (address >> 1) & 0x80 is 0, so the
            // write-enable register gets 1; addresses 256 to 511 would give 0x81.
            WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.DRP_WEA.Address, (uint)(((address >> 1) & 0x80) + 1));

            // Set the Address
            WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.DRP_ADDR.Address, (uint)address);

            // Write the Data Value
            WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.DRP_WDATA0.Address, (uint)value);
            // WriteRegister keeps only the low 8 bits, so WDATA0 gets bits 7..0 and the shift
            // gives WDATA1 bits 15..8.
            WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.DRP_WDATA1.Address, (uint)value >> 8);

            // Write the Enable Bit
            WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address, (uint)(0xFF));

            // Poll the enable bits until the transaction is complete
            int csrA = 0xffff;
            // After all eight enable bits are set, busy-polls DRP_EN0 and DRP_EN1 until both read
            // zero.
            do
            {
                csrA = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.DRP_EN0.Address) |
                       (ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.DRP_EN1.Address) << 8);
            }
            while (csrA > 0);
        }

        private void PollingEvalBoardConnectedChanged(bool EvalBoardConnected)
        {
            if (EvalBoardConnectedChanged != null)
                EvalBoardConnectedChanged(EvalBoardConnected);
        }


        public void Dispose()
        {
            //Don't allow StatusPoll to respond to any hardware changes by shutting it down
            if (StatusPollThread != null)
            {
                // Spins without sleeping until the status thread is neither Running nor
                // WaitSleepJoin.
                IsShuttingDown = true;
                do { } while (StatusPollThread.ThreadState == ThreadState.Running || StatusPollThread.ThreadState == ThreadState.WaitSleepJoin);
            }

            // Drops the reference; afterwards any method that uses usb throws.
            usb = null;
            GC.SuppressFinalize(this);
        }
            

        #region AD9577 functions
        /// <summary>
        /// Set frequency of Output 0 or 1
        /// </summary>
        /// <param name="Output">0 for output 0 1 for output 1</param>
        /// <param name="Frequency">frequency in Hz</param>
        internal void AD9577_SetFrequency(int Output, double Frequency)
        {

            //Matching the ADS5-V2-EBZ @ 25 MHz crystal
            double refClk = 25e6;
            //Enable I2C
            AD9577_WriteRegister(AD9577Register.C0, (byte)AD9577RegisterC0.EnI2C);

            // Searches multiplier P 80 to 131, first divider AF 2 to 6 and second divider ADV 1 to
            // 31. Only P where 25 MHz x P lies between 2.15 and 2.55 GHz, i.e. 86 to 102, is kept,
            // and the output nearest the target wins; strict less-than keeps the first of equal
            // results.
            double best_difference = double.MaxValue;
            int P = 80;
            int AF = 2;
            int ADV = 1;

            for (int test_P = 80; test_P <= 80+51; test_P++)
            {
                for (int test_AF = 2; test_AF <= 6; test_AF++)
                {
                    for (int test_ADV = 1; test_ADV <= 31; test_ADV++)
                    {
                        if ((refClk * test_P >= 2.150e9) &&
                            (refClk * test_P <= 2.55e9))
                        {
                            //Run divisors
                            double calc_out = (refClk*test_P)/(test_AF)/test_ADV;
                            double difference = Math.Abs(calc_out - Frequency);
                            if (difference < best_difference)
                            {
                                best_difference = difference;
                                P = test_P;
                                AF = test_AF;
                                ADV = test_ADV;
                            }
                        }
                    }
                }
            }

            // Outputs 0 and 1 both write AF0, so setting one changes the multiplier the other
            // reads back. Outputs 2 and 3 clear BF0 to BF2 and write 208 to ABF0 and the
            // multiplier to BF3; other values write only the calibration below. Dividers pack as
            // AF << 5 | ADV, so AF 2, ADV 6 gives 0x46.
            switch (Output)
            {
                case 0:
                    AD9577_WriteRegister(AD9577Register.AF0, (byte)(P - 80));
                    AD9577_WriteRegister(AD9577Register.ADV0, (byte)((AF << 5) | ADV));
                    break;
                case 1:
                    AD9577_WriteRegister(AD9577Register.AF0, (byte)(P - 80));
                    AD9577_WriteRegister(AD9577Register.ADV1, (byte)((AF << 5) | ADV));
                    break;
                case 2:
                    AD9577_WriteRegister(AD9577Register.BF0, (byte)0);
                    AD9577_WriteRegister(AD9577Register.BF1, (byte)0);
                    AD9577_WriteRegister(AD9577Register.BF2, (byte)0);
                    AD9577_WriteRegister(AD9577Register.ABF0, (byte)208);
                    AD9577_WriteRegister(AD9577Register.BF3, (byte)(P-80));
                    AD9577_WriteRegister(AD9577Register.BDV0, (byte)((AF << 5) | ADV));
                    break;
                case 3:
                    AD9577_WriteRegister(AD9577Register.BF0, (byte)0);
                    AD9577_WriteRegister(AD9577Register.BF1, (byte)0);
                    AD9577_WriteRegister(AD9577Register.BF2, (byte)0);
                    AD9577_WriteRegister(AD9577Register.ABF0, (byte)208);
                    AD9577_WriteRegister(AD9577Register.BF3, (byte)(P-80));
                    AD9577_WriteRegister(AD9577Register.BDV1, (byte)((AF << 5) | ADV));
                    break;
            }


            //Write Core calibration
            AD9577_WriteRegister(AD9577Register.X0, (byte)AD9577RegisterX0.NewAcq);
            AD9577_WriteRegister(AD9577Register.X0, (byte)0);

        }

        /// <summary>
        /// Get frequency of Output 0 or 1 or 2
        /// </summary>
        /// <param name="Output">0 for output 0, 1 for output 1, 2 for SYSREF</param>
        /// <returns>frequency in Hz</returns>
        internal double AD9577_GetFrequency(int Output)
        {
            //Matching the ADS5-V2-EBZ @ 25 MHz crystal
            double refClk = 25e6;

            double[] retVal = new double[4];

            //Enable I2C
            AD9577_WriteRegister(AD9577Register.C0, (byte)AD9577RegisterC0.EnI2C);
            // PDP3 from G0 bit 1 divides the reference by 1 or 2, and divider registers split into
            // the AF part above bit 5 and ADV in bits 4..0. After SetFrequency(0, 200e6), output 0
            // reads 25 MHz x 96 / (2 x 6) = 200 MHz.
            int PDP3 = (AD9577_ReadRegister(AD9577Register.G0) >> 1) & 0x1;
            int P0 = (AD9577_ReadRegister(AD9577Register.AF0) & 0x1F) + 80;
            int DF = AD9577_ReadRegister(AD9577Register.BF1) & 0xFF;
            int BF2 = AD9577_ReadRegister(AD9577Register.BF2) & 0xFF;
            int BF3 = (AD9577_ReadRegister(AD9577Register.BF3) & 0x1F) + 80;
            int ADV0P = AD9577_ReadRegister(AD9577Register.ADV0) >> 5;
            int ADV0D = AD9577_ReadRegister(AD9577Register.ADV0) & 0x1F;
            int ADV1P = AD9577_ReadRegister(AD9577Register.ADV1) >> 5;
            int ADV1D = AD9577_ReadRegister(AD9577Register.ADV1) & 0x1F;
            int BDV0P = AD9577_ReadRegister(AD9577Register.BDV0) >> 5;
            int BDV0D = AD9577_ReadRegister(AD9577Register.BDV0) & 0x1F;
            int BDV1P = AD9577_ReadRegister(AD9577Register.BDV1) >> 5;
            int BDV1D = AD9577_ReadRegister(AD9577Register.BDV1) & 0x1F;

            // Outputs 0 and 1 use the integer multiplier. Outputs 2 and 3 add a fraction, DF/BF2,
            // which is integer division here; SetFrequency writes 0 to BF2, taken as no fraction.
            // The multipliers are stored less 80, as SetFrequency writes them.
            double PLL3_VCO = refClk / (PDP3 + 1);

            // Uses double division, so an unprogrammed divider product of 0 gives infinity instead
            // of throwing; an Output above 3 throws IndexOutOfRangeException at the return.
            retVal[0] = PLL3_VCO * P0 / (ADV0P * ADV0D);
            retVal[1] = PLL3_VCO * P0 / (ADV1P * ADV1D);
            retVal[2] = PLL3_VCO * (BF3 + (BF2 == 0 ? 0 : DF / BF2)) / (BDV0P * BDV0D);
            retVal[3] = PLL3_VCO * (BF3 + (BF2 == 0 ? 0 : DF / BF2)) / (BDV1P * BDV1D);

            return retVal[Output];
}

        private void AD9577_WriteRegister(AD9577Register register, byte value)
        {
            lock (usb)
            {
                // Sends register then value as two bytes to I2C address 0x40 on MISC, under the
                // usb lock; the read below sends the register and takes one byte without that
                // lock.
                usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.MISC, (uint)0x40, 0, false, new byte[] { (byte)register, value });
            }
        }

        private byte AD9577_ReadRegister(AD9577Register register)
        {
            byte[] result = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.MISC, (uint)0x40, 1, true, new byte[] { (byte)register });
            return result[0];
        }

        internal double DDR3Clock
        {
            // Returns the requested value cached by the setter, not a reading from the chip; -1
            // before the first set.
            get
            {
                return LastDDR3Clock;
            }
            set
            {
                // Programs output 2 through the frequency search; the cache stores the request
                // even when the search can only approximate it.
                AD9577_SetFrequency(2, value);
                LastDDR3Clock = value;
            }
        }

        private void PrintRegs()
        {
            uint reg = FPGARegisterMap.FMC_JESD204.TX_PAGE.Address;
            ReadRegister(fmc_select | reg);

            reg = FPGARegisterMap.FMC_JESD204.PAGE_OP.Address;
            ReadRegister(fmc_select | reg);

            reg = FPGARegisterMap.FMC_JESD204.CSR_4.Address;
            ReadRegister(fmc_select | reg);

            reg = FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address;
            ReadRegister(fmc_select | reg);

            int txPage = ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address);

            WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address, (uint)((txPage & 0xF0) | 1));
            ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CSR_4.Address);
            ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address);

            WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address, (uint)((txPage & 0xF0) | 2));
            ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.CSR_4.Address);
            ReadRegister(fmc_select | FPGARegisterMap.FMC_JESD204.SYNC_LOC.Address);

            WriteRegister(fmc_select | FPGARegisterMap.FMC_JESD204.TX_PAGE.Address, (uint)txPage);
        }

        /// <summary>
        /// Register addresses for the clock helpers. Divider registers hold AF in bits 7..5 and ADV
        /// in bits 4..0, and AF0 and BF3 hold multipliers less 80.
        /// </summary>
        enum AD9577Register
        {
            C0 = 0x40,
            X0 = 0x1F,
            BP0 = 0x11,
            AF0 = 0x18,
            BF3 = 0x1C,
            BF0 = 0x19,
            BF1 = 0x1A,
            BF2 = 0x1B,
            ABF0 = 0x1D,
            ADV0 = 0x22,
            ADV1 = 0x23,
            ADV2 = 0x24,
            BDV0 = 0x25,
            BDV1 = 0x26,
            BDV2 = 0x27,
            BS1 = 0x2A,
            BS2 = 0x2B,
            BS3 = 0x2C,
            AM0 = 0x30,
            AM1 = 0x31,
            AM2 = 0x32,
            BM0 = 0x33,
            BM1 = 0x34,
            BM2 = 0x35,
            BM3 = 0x36,
            BM4 = 0x37,
            BM5 = 0x38,
            DR1 = 0x3A,
            DR2 = 0x3B,
            G0 = 0x3D
        }

        [FlagsAttribute]
        enum AD9577RegisterC0
        {
            EnI2C = 2
        }
        [FlagsAttribute]
        enum AD9577RegisterBP0
        {
            Bleed = 4,
            PDCH1 = 2,
            PDCH0 = 1
        }
        [FlagsAttribute]
        enum AD9577RegisterX0
        {
            NewAcq = 1
        }

        //This register can be used to disable any unused 
        //output channel drivers and reference output by
        //explicitly setting the appropriate bit to Logic 
        //1.
        [FlagsAttribute]
        enum AD9577RegisterABF0
        {
            Fixed = 0xC0,
            PD_SDM = 0x10
        }

        [FlagsAttribute]
        enum AD9577RegisterADV2
        {
            SyncCh01 = 1
        }

        [FlagsAttribute]
        enum AD9577RegisterBDV2
        {
            SyncCh23 = 1
        }

        [FlagsAttribute]
        enum AD9577RegisterDR2
        {
            PDRefOut = 1
        }

        [FlagsAttribute]
        enum AD9577RegisterDR1
        {
            PDCH3 = 0x80,
            PDCH2 = 0x40
        }

        [FlagsAttribute]
        enum AD9577RegisterG0
        {
            PDPLL1 = 0x08,
            PDPLL2 = 0x04,
            R = 0x02
        }

        #endregion //AD9577 functions

        #region ADM1166 Defines and Functions
        #region Cache
        /// <summary>
        /// Values of the module ID register; IsAConfigLoaded accepts only JESD204, while
        /// CurrentConfiguration keeps its name for either value.
        /// </summary>
        internal enum FMC_ModuleID : int
        {
            JESD204 = 0x0001,
            LVDS = 0x0002,
        }
        #endregion Cache

        internal struct ADM1166_ADC_Results
        {
            internal double FMC1_VADJ;
            internal double VCC1_VADJ;
            internal double FMC2_VADJ;
            internal double VCC2_VADJ;
            internal double VIN_12V;
            internal double FPGA_1V0_MGT;
            internal double FPGA_1V0;
            internal double FPGA_1V8;
            internal double FPGA_1V0_SENSE;
            internal double FPGA_1V0_MGT_SENSE;
            internal double FPGA_1V8_MGT_SENSE;
            internal double FPGA_1V2_MGT_SENSE;
            internal double FPGA_2V0_SENSE;
            internal double FMC_3V3_SENSE;
            internal double FPGA_1V8_SENSE;
            internal double VCC1V5_SENSE;
            internal double VCC1_VADJ_SENSE;
            internal double FMC1_VADJ_SENSE;
            internal double VCC2_VADJ_SENSE;
            internal double FMC2_VADJ_SENSE;
            internal double FPGA_1V8_MGT;
            internal double FPGA_2V0;
            internal double FMC_3V3;
            internal double FPGA_1V2_MGT;
        }

        private byte[] ADM1166_ReadRegister(int Register, int Count)
        {
            lock (usb)
            {
                byte[] output = new byte[Count];
                for (int i = 0; i < Count; i++)
                {
                    byte Reg = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)0x34, 1, false, new byte[] { (byte)(Register + i) })[0];
                    output[i] = Reg;
                }
                return output;
            }
        }

        private void ADM1166_WriteRegister(int Register, byte Value)
        {
            lock (usb)
            {
                usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)0x34, 0, false, new byte[] { (byte)Register, (byte)Value });
            }
        }

        /// <summary>
        /// Checks if the ADM1166 device is the device queried 
        /// </summary>
        /// <returns>True if ADM1166 is present, False if not</returns>
        internal bool ADM1166_VerifyManufactuerID()
        {
            lock (usb)
            {
                //Read the mfr ID
                usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)0x34, 0, false, new byte[] { 0xF4 });
                byte[] mfrid = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)0x34, 1, false);

                if (mfrid[0] != (int)'A')
                    return false;

                return true;
            }
        }

        internal void ADM1166_EnableSupply(int PDO, bool Enabled)
        {
            if (Enabled)
                throw (new Exception("EnableSupply() can only be used to turn off supplies, use EnableFMCSupply to turn on"));

            byte FPGA_DR_Reg = 0;
            switch (PDO)
            {
                case 1:
                    FPGA_DR_Reg = 0x07; break;
                case 2:
                    FPGA_DR_Reg = 0x0F; break;
                case 3:
                    FPGA_DR_Reg = 0x17; break;
                case 4:
                    FPGA_DR_Reg = 0x1F; break;
            }

            byte Reg = (byte)(0x0F | ((Enabled ? 0x30 : 0x00)));

            lock (usb)
            {
                usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)0x34, 0, false, new byte[] { FPGA_DR_Reg, Reg });
            }
        }

        /// <summary>
        /// Enables VADJ on FMC1 and FMC2
        /// </summary>
        /// <returns>True if successful</returns>
        internal bool EnableFMCSupply()
        {
            uint[] FPGA_Header = new uint[4];

            float voltage = 1.8f;
            FPGA_Header[0] = BitConverter.ToUInt32(BitConverter.GetBytes(voltage), 0);
            FPGA_Header[1] = 0x00000004;	// ADS7 FMC Select 1 (P1)
            FPGA_Header[2] = BitConverter.ToUInt32(BitConverter.GetBytes(voltage), 0);
            FPGA_Header[3] = 0x00000008;	// ADS7 FMC Select 2 (P2)

            byte[] result = usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_SET_FMC_VADJ, 0, 1, true, 4, FPGA_Header);
            if (result[0] != 0)
                return false;

            return true;
        }

        /// <summary>
        /// Disables VADJ on FMC 1 and FMC2
        /// </summary>
        internal void DisableFMCSupply()
        {
            //Disable FMC 1
            ADM1166_EnableSupply(2, false);
            ADM1166_EnableSupply(1, false);

            //Disable FMC 2
            ADM1166_EnableSupply(4, false);
            ADM1166_EnableSupply(3, false);

        }

        internal ADM1166_ADC_Results ADM1166_ReadADC()
        {
            lock (usb)
            {
                ADM1166_ADC_Results results = new ADM1166_ADC_Results();

                ADM1166_ReadRegister(0xF4, 4);

                ADM1166_WriteRegister(0x05, 2);
                ADM1166_WriteRegister(0x0D, 2);
                ADM1166_WriteRegister(0x15, 2);
                ADM1166_WriteRegister(0x1D, 2);

                //Enable LDO
                usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)(0x98 >> 1), 0, false, new byte[] { 0x01 });
                usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)(0x9A >> 1), 0, false, new byte[] { 0x01 });

                ADM1166_WriteRegister(0x80, 0);
                ADM1166_WriteRegister(0x81, 0);
                ADM1166_WriteRegister(0x82, 1);

                DateTime current_date = DateTime.Now;
                int count = 0;
                while ((ADM1166_ReadRegister(0x82, 1)[0] & 0x01) == 0x01)
                {
                    count++;
                }

                ADM1166_WriteRegister(0x82, 0x8);

                //READ ADC result registers
                byte[] val = null;
                val = ADM1166_ReadRegister(0xA0, 2);
                results.FMC1_VADJ = (((val[0] << 8) | val[1]) / 4095.0) * 2.048;

                val = ADM1166_ReadRegister(0xA2, 2);
                results.VCC1_VADJ = (((val[0] << 8) | val[1]) / 4095.0) * 2.048;

                val = ADM1166_ReadRegister(0xA4, 2);
                results.FMC2_VADJ = (((val[0] << 8) | val[1]) / 4095.0) * 2.048;

                val = ADM1166_ReadRegister(0xA6, 2);
                results.VCC2_VADJ = (((val[0] << 8) | val[1]) / 4095.0) * 2.048;

                val = ADM1166_ReadRegister(0xA8, 2);
                results.VIN_12V = (((val[0] << 8) | val[1]) / 4095.0) * 8.4 + 6.0;

                val = ADM1166_ReadRegister(0xAE, 2);
                results.FPGA_1V0_MGT = (((val[0] << 8) | val[1]) / 4095.0) * 2.048;

                val = ADM1166_ReadRegister(0xB0, 2);
                results.FPGA_1V0 = (((val[0] << 8) | val[1]) / 4095.0) * 2.048;

                val = ADM1166_ReadRegister(0xB2, 2);
                results.FPGA_1V8 = (((val[0] << 8) | val[1]) / 4095.0) * 2.048 / 0.688474;

                val = ADM1166_ReadRegister(0xB4, 2);
                results.FPGA_1V0_SENSE = ((2.048 - (((val[0] << 8) | val[1]) / 4095.0) * 2.048)) / 80 / .001;

                val = ADM1166_ReadRegister(0xB6, 2);
                results.VCC1_VADJ_SENSE = ((2.048 - (((val[0] << 8) | val[1]) / 4095.0) * 2.048)) / 160 / .001;

                ADM1166_WriteRegister(0x82, 0);
                ADM1166_WriteRegister(0x80, 0xFF);
                ADM1166_WriteRegister(0x81, 0x3);

                for (int i = 1; i < 8; i++)
                {
                    usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)(0x98 >> 1), 0, false, new byte[] { (byte)(1 << i) });
                    usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)(0x9A >> 1), 0, false, new byte[] { (byte)(1 << i) });

                    ADM1166_WriteRegister(0x82, (byte)(0x10 | 0x03));

                    do
                    {
                    } while ((ADM1166_ReadRegister(0x82, 1)[0] & 0x01) == 1);

                    val = ADM1166_ReadRegister(0xB4, 2);
                    switch (i)
                    {

                        case 1: results.FPGA_1V0_MGT_SENSE = ((2.048 - (((val[0] << 8) | val[1]) / 4095.0) * 2.048)) / 160 / .001; break;
                        case 2: results.FPGA_1V8_MGT_SENSE = ((2.048 - (((val[0] << 8) | val[1]) / 4095.0) * 2.048)) / 160 / .001; break;
                        case 3: results.FPGA_1V2_MGT_SENSE = ((2.048 - (((val[0] << 8) | val[1]) / 4095.0) * 2.048)) / 160 / .001; break;
                        case 4: results.FPGA_2V0_SENSE = ((2.048 - (((val[0] << 8) | val[1]) / 4095.0) * 2.048)) / 160 / .001; break;
                        case 5: results.FMC_3V3_SENSE = ((2.048 - (((val[0] << 8) | val[1]) / 4095.0) * 2.048)) / 160 / .001; break;
                        case 6: results.FPGA_1V8_SENSE = ((2.048 - (((val[0] << 8) | val[1]) / 4095.0) * 2.048)) / 160 / .001; break;
                        case 7: results.VCC1V5_SENSE = ((2.048 - (((val[0] << 8) | val[1]) / 4095.0) * 2.048)) / 160 / .001; break;
                    }

                    val = ADM1166_ReadRegister(0xB6, 2);
                    switch (i)
                    {
                        case 1: results.FMC1_VADJ_SENSE = ((2.048 - (((val[0] << 8) | val[1]) / 4095.0) * 2.048)) / 160 / .001; break;
                        case 2: results.VCC2_VADJ_SENSE = ((2.048 - (((val[0] << 8) | val[1]) / 4095.0) * 2.048)) / 160 / .001; break;
                        case 3: results.FMC2_VADJ_SENSE = ((2.048 - (((val[0] << 8) | val[1]) / 4095.0) * 2.048)) / 160 / .001; break;
                        case 4: results.FPGA_1V8_MGT = (((val[0] << 8) | val[1]) / 4095.0) * 2.048; break;
                        case 5: results.FPGA_2V0 = (((val[0] << 8) | val[1]) / 4095.0) * 2.048; break;
                        case 6: results.FMC_3V3 = (((val[0] << 8) | val[1]) / 4095.0) * (1 / 0.6) * 2.048; break;
                        case 7: results.FPGA_1V2_MGT = (((val[0] << 8) | val[1]) / 4095.0) * 2.048; break;
                    }
                }
                return results;
            }
        }

        #endregion

        internal enum PsuName : int
        {
            FPGA_1V0
        ,VCC3V3
        ,FPGA_1V8
        ,VCC1V5
        ,FPGA_1V0_MGT
        ,FMC_3V3
        ,FMC_1V8
        ,FPGA_2V0
        ,FPGA_1V2_MGT
        ,VIN_12V
        ,FMC_12V
        }

        internal struct PowerResult
        {
            internal double Voltage;
            internal double Current;
        }


        internal Dictionary<PsuName, PowerResult> ADS7V2_PowerMonitoring()
        {
            uint number_of_psu = 11;
            Dictionary<PsuName, PowerResult> return_val = new Dictionary<PsuName, PowerResult>((int)number_of_psu);

            byte[] result_i = usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_READ_CURRENTS, 0, number_of_psu * 2, true);
            byte[] result_v = usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_READ_VOLTAGES, 0, number_of_psu * 2, true);
        
            for (uint psu_counter = 0; psu_counter < number_of_psu; psu_counter++)
            {
                short raw_result_i = (short)(result_i[psu_counter * 2] | (result_i[psu_counter * 2 + 1] << 8));

                UInt32 raw_result_v = (uint)result_v[psu_counter * 2] | (((uint)result_v[psu_counter * 2 + 1]) << 8);

                //voltage scaling per rail
                double voltage_result = 0;

                switch ((PsuName)psu_counter)
                {
                    case PsuName.FPGA_1V0:
                    case PsuName.FPGA_1V0_MGT:
                    {
                        voltage_result = 0.00030012004801920766 * (raw_result_v * Math.Pow(10, 0));
                        break;
                    }
                    case PsuName.VCC3V3:
                    case PsuName.FPGA_1V8:
                    case PsuName.VCC1V5:
                    case PsuName.FMC_3V3:
                    case PsuName.FMC_1V8:
                    case PsuName.FPGA_2V0:
                    case PsuName.FPGA_1V2_MGT:
                    {
                        voltage_result = 0.00018008283810552856 * (raw_result_v * Math.Pow(10, 1));
                        break;
                    }
                    case PsuName.VIN_12V:
                    {
                        voltage_result = 5.2086046148236886e-05 * (raw_result_v * Math.Pow(10, 2));
                        break;
                    }
                    case PsuName.FMC_12V:
                    {
                        voltage_result = .00643310546875 * raw_result_v;
                        break;
                    }
                }

                //current scaling per rail
                double current_result = 0;

                switch ((PsuName)psu_counter)
                {
                    case PsuName.FPGA_1V0:
                    case PsuName.VCC1V5:
                    case PsuName.FMC_3V3:
                    case PsuName.FMC_1V8:
                    {
                        current_result = Math.Max(0, -0.00012509382036527395 * (raw_result_i * Math.Pow(10, 2)));
                        break;
                    }
                    case PsuName.VCC3V3:
                    {
                        current_result = Math.Max(0, -8.339588024351597e-06 * (raw_result_i * Math.Pow(10, 2)));
                        break;
                    }
                    case PsuName.FPGA_1V8:
                    case PsuName.FPGA_1V0_MGT:
                    case PsuName.FPGA_2V0:
                    case PsuName.FPGA_1V2_MGT:
                    {
                        current_result = Math.Max(0, -1.6679176048703194e-05 * (raw_result_i * Math.Pow(10, 2)));
                        break;
                    }
                    case PsuName.VIN_12V:
                    {
                        current_result = 0.0012391573729863693 * (raw_result_i * Math.Pow(10, 1) - 20475);
                        break;
                    }
                    case PsuName.FMC_12V:
                    {
                        current_result = 0.02583984375 * raw_result_i / 80;
                        break;
                    }
                }

                return_val.Add((PsuName)psu_counter, new PowerResult() { Voltage = voltage_result, Current = current_result });

            }
                return return_val;
        }

        #region ADM1178
        [FlagsAttribute]
        enum ADM1178_CommandByte
    {
        V_CONT = 0x01,
        V_ONCE = 0x02,
        I_CONT = 0x04,
        I_ONCE = 0x08,
        VRANGE = 0x10,
        STATUS_RD = 0x40
    }

    internal struct ADM1178_Result
    {
        public double Voltage;
        public double Current;
        public bool   ADC_OC;
        public bool   ADC_ALERT;
        public bool   HS_OC;
        public bool   HS_ALERT;
        public bool   OFF_STATUS;
        public bool   OFF_ALERT;
    }

    internal ADM1178_Result FMC12P0V_Status()
    {
        ADM1178_Result return_val = new ADM1178_Result();
        byte i2c_addr = 0x72;

        lock (usb)
        {

            usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)i2c_addr, 0, false, new byte[] { 0x0A });
            byte[] ret_val_array = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)i2c_addr, 3, false);


            return_val.Voltage = .00643310546875 * ((ret_val_array[0] << 4) | ret_val_array[2] >> 4);
            return_val.Current = Math.Max(0,2.583984375e-05 * ((ret_val_array[1] << 4) | (ret_val_array[2] & 0xf)) / 40e-3 - .008);
            usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)i2c_addr, 0, false, new byte[] { 0x40 });
            ret_val_array = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)i2c_addr, 1, false);

            return_val.ADC_OC       = (ret_val_array[0] & 0x01) > 0;
            return_val.ADC_ALERT    = (ret_val_array[0] & 0x02) > 0;
            return_val.HS_OC        = (ret_val_array[0] & 0x04) > 0;
            return_val.HS_ALERT     = (ret_val_array[0] & 0x08) > 0;
    
            return_val.OFF_STATUS   = (ret_val_array[0] & 0x10) > 0;
            return_val.OFF_ALERT    = (ret_val_array[0] & 0x20) > 0;

            return return_val;
        }
    }

    //Forces device to turn off. clear with control byte V_CONT
    internal void FMC12P0V_ForceOff(bool SWOFF)
    {
        byte i2c_addr = 0x72;

        lock (usb)
        {
            usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)i2c_addr, 0, false, new byte[] { 0x83, (byte)((SWOFF) ? 0x01 : 0x00) });
        }
    }
    #endregion //ADM1178


        internal void PowerCycleBoard()
        {
            DialogResult rs= MessageBox.Show("Power to the board will be turned off for approximately 4 seconds and then restored. Continue?","Power Cycle",MessageBoxButtons.YesNo,MessageBoxIcon.Warning);
            if (rs == DialogResult.Yes)
                usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)0x20, 0, false, new byte[] { 0xD9 });
        }

        #region ADM1276 Defines and Functions
        private enum ADM1276_Command
        {
            OPERATION = 0x01,
            CAPABILITY = 0x19,
            READ_VIN = 0x88,
            READ_VOUT = 0x8B,
            READ_IOUT = 0x8C,
            READ_PIN = 0x97,
            POWER_CYCLE = 0xD9
        }

        internal struct ADM1276_Result
        {
            public double input_voltage;
            public double current;
            public double output_voltage;
        }



        internal ADM1276_Result InputPower_Status()
        {
            lock (usb)
            {
                try
                {
                    byte[] v_read = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)0x20, 2, true, new byte[] { 0x88 });
                    byte[] v_out_read = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)0x20, 2, true, new byte[] { 0x8B });
                    byte[] i_read = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)0x20, 2, true, new byte[] { 0x8C });

                    ADM1276_Result return_val = new ADM1276_Result();

                    return_val.input_voltage = 0.005208 * ((v_read[1] << 8 | (v_read[0])) + .5);
                    return_val.output_voltage = 0.005208 * ((v_out_read[1] << 8 | (v_out_read[0])) + .5);
                    double current = 0.0000124 * ((i_read[1] << 8 | (i_read[0])) - 2048);

                    return_val.current = current / 0.001;

                    return return_val;
                }
                catch (Exception ex)
                {
                    ADM1276_Result return_val;
                    return_val = new ADM1276_Result();
                    return_val.input_voltage = -1;
                    return_val.output_voltage = -1;
                    return_val.current = -1;
                    return return_val;
                }
            }
        }
        #endregion

        #region ADM1293: High Accuracy Power Monitoring
        enum ADM1293_Command
        {
            CLEAR_FAULTS = 0x03,
            CAPABILITY = 0x19,
            IOUT_OC_WARN_LIMIT = 0x4A,
            VIN_OV_WARN_LIMIT = 0x57,
            VIN_UV_WARN_LIMIT = 0x58,
            PIN_OP_WARN_LIMIT = 0x6B,  
            STATUS_BYTE = 0x78,
            STATUS_WORD = 0x79,
            STATUS_IOUT = 0x7B,
            STATUS_INPUT = 0x7C, 
            STATUS_MFR_SPECIFIC = 0x80,
            READ_EIN = 0x86,
            READ_EOUT = 0x87,
            READ_VIN = 0x88,
            READ_IOUT = 0x8C,
            READ_PIN = 0x97,
            PMBUS_REVISION = 0x98,
            MFR_ID = 0x99,
            MFR_MODEL = 0x9A,
            MFR_REVISION = 0x9B,
            MAX_IOUT = 0xD0,
            PEAK_VIN = 0xD1,
            PEAK_VAUX = 0xD2,
            PMON_CONTROL = 0xD3,
            PMON_CONFIG = 0xD4,
            ALERT1_CONFIG = 0xD5,
            ALTER2_CONFIG = 0xD6,
            DEVICE_CONFIG = 0xD8,
            MAX_PIN = 0xDA,
            READ_PIN_EXT = 0xDB,
            READ_EIN_EXT = 0xDC,
            READ_VAUX = 0xDD,
            VAUX_OV_WARN_LIMIT = 0xDE,
            VAUX_UV_WARN_LIMIT = 0xDF,
            MIN_IOUT = 0xE3,
            MIN_PIN = 0xE4,
            READ_EOUT_EXT = 0xE5,
            RSENSE_CAL = 0xEA,
            HYSTERESIS_LOW = 0xF2,
            HYSTERESIS_HIGH = 0xF3,
            STATUS_HYSTERESIS = 0xF4
        }

        enum ADM1293_Address
        {
            FPGA_1V0 = 0x22,
            VCC3V3 = 0x24,
            FPGA_1V8 = 0x26,
            VCC1V5 = 0x82,
            FPGA_1V0_MGT = 0x84,
            FMC_3V3 = 0x86,
            FMC_1V8 = 0x88,
            FPGA_2V0 = 0x8A,
            FPGA_1V2_MGT = 0x8C,
        }

        internal bool ADM1293_VerifyMfrID(int I2C_Address)
        {
            lock (usb)
            {
                byte[] mfr;
                mfr = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)(I2C_Address >> 1), 4, true, new byte[] { 0x99 });
                if (mfr == null)
                    return false;

                string mystr = System.Text.Encoding.ASCII.GetString(mfr).Substring(1);
                mfr = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)(I2C_Address >> 1), 12, true, new byte[] { 0x9A });
                if (mfr == null)
                    return false;

                string mystr2 = System.Text.Encoding.ASCII.GetString(mfr).Substring(1);
                if (mystr != "RALDAREN" || !mystr2.Contains("ADM1293"))
                {
                    return false;
                }

                return true;
            }
        }

        internal double ADM1293_ReadVoltage(int I2C_Address)
        {
            lock (usb)
            {
                byte[] retVal = usb.SDP_I2C(CSA_USB.eSDP_I2C_Connector.PMU, (uint)(I2C_Address >> 1), 2, true, new byte[] { 0x88 });
                if (retVal == null)
                    return double.NaN;

                short v_read = (short)((retVal[1] << 8) | (retVal[0]));

                double voltage;
                if (I2C_Address == (int)ADM1293_Address.FPGA_1V0)
                    voltage = 0.00030012004801920766 * v_read;
                else
                    voltage = 0.00018008283810552856 * (v_read * 10.0);

                return voltage;
            }
        }

        internal Dictionary<string, double> ADM1293_ReadCurrents()
        {
            Dictionary<string, double> return_val = new Dictionary<string, double>(9);

            ushort[] psu_current_digipot_gain = new ushort[]
            {
                25,  /*FPGA_1V0*/
                25,  /*VCC3V3*/
                25,  /*FPGA_1V8*/
                25,  /*VCC1V5*/
                50,  /*FPGA_1V0_MGT*/
                25,  /*FMC_3V3*/
                25,  /*FMC_1V8*/
                50,  /*FPGA_2V0*/
                50,  /*FPGA_1V2_MGT*/
             };

            ushort[] psu_sense_resistors = new ushort[]
            {
                (ushort)1,/*FPGA_1V0*/   
                (ushort)15,/*VCC3V3*/   
                (ushort)15,/*FPGA_1V8*/   
                (ushort)1,/*VCC1V5*/   
                (ushort)15,/*FPGA_1V0_MGT*/   
                (ushort)1,/*FMC_3V3*/   
                (ushort)1,/*FMC_1V8*/   
                (ushort)15,/*FPGA_2V0*/   
                (ushort)15,/*FPGA_1V2_MGT*/   
            };

            string[] psu_names = new string[]
            {
                "FPGA_1V0",
                "VCC3V3",
                "FPGA_1V8",
                "VCC1V5",
                "FPGA_1V0_MGT",
                "FMC_3V3",
                "FMC_1V8",
                "FPGA_2V0",
                "FPGA_1V2_MGT"
            };

            try
            {
                byte[] ret_val;
                lock (usb)
                {
                    ret_val = usb.SDPCommand(CSA_USB.sdp_Command.RALDAREN_SDP_CMD_READ_CURRENTS, 0, 9 * 2, true);
                }
                ushort[] adC_Read = new ushort[9];

                int index = 0;
                for (int i = 0; i < 9 * 2; i += 2)
                {
                    adC_Read[index++] = (ushort)((ret_val[i + 1] << 8) | ret_val[i]);
                }

                float[] currents = new float[9];
                for (int i = 0; i < 9; i++)
                {
                    if (psu_current_digipot_gain[i] == 25)
                        currents[i] = (float)(1.0/(7994 * psu_sense_resistors[i]) * (short)adC_Read[i] * 100);
                    else
                        currents[i] = (float)(1.0/(3997 * psu_sense_resistors[i]) * (short)adC_Read[i] * 100);

                    currents[i] *= -1;

                    return_val.Add(psu_names[i], currents[i]);
                }


                return return_val;
            }
            catch 
            {
                return null;
            }

        }
        #endregion ADM1293: High Accuracy Power Monitoring
    }


}
