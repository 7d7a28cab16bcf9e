/*
 * Drives a USB-connected board with an FPGA: it loads a bitstream into the FPGA, streams sample
 * data to it, and starts or stops its playback through the IHardwareDevice members. A raw USB
 * connection carries command bytes on bulk pipe 0x01, payloads on pipe 0x02 and replies on 0x81. A
 * FIFO wrapper around the same connection reads and writes the FPGA's byte-wide SPI registers for
 * play length, count, mode and control. Configuration downloads bit-reverse the file bytes and
 * send them between two command bytes. Vector downloads stop playback, size the play window,
 * handshake, then stream 16-bit samples in overlapped chunks. Asynchronous variants share one
 * worker-thread field, so only one background operation runs at a time, and they report through
 * the configuration and data-vector events.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.UI;
using DortaTor.IXNEBEX.Interfaces.HardwareDeviceTypes;

using NationalInstruments.UI;
using NationalInstruments.UI.WindowsForms;
using NationalInstruments.VisaNS;

using DortaTor.Vector.Common;
using DortaTor.Vector.Common.Formats;
using Microsoft.Win32;

namespace DortaTor.IXNEBEX.Hardware.DPGIO
{
    public class DPGIODevice : IHardwareDevice
    {
        // SPI interface to the FPGA
        private const short RA_TX_STATE = 0x10;
        private const short RA_TX_CTRL = 0x11;
        private const short RA_TX_MODE = 0x12;
        /// <summary>
        /// Multi-byte values below are split one byte per register, with the _0 address holding the
        /// least significant byte, as the getters and setters further down assemble them.
        /// </summary>
        private const short RA_TX_CLK_FREQ_0 = 0x20;
        private const short RA_TX_CLK_FREQ_1 = 0x21;
        private const short RA_TX_CLK_FREQ_2 = 0x22;
        private const short RA_TX_CLK_FREQ_3 = 0x23;
        private const short RA_TX_COUNT_0 = 0x24;
        private const short RA_TX_COUNT_1 = 0x25;
        private const short RA_TX_COUNT_2 = 0x26;
        private const short RA_TX_COUNT_3 = 0x27;
        private const short RA_ADDR_START_0 = 0x29;
        private const short RA_ADDR_START_1 = 0x2A;
        private const short RA_ADDR_START_2 = 0x2B;
        private const short RA_ADDR_STOP_0 = 0x2D;
        private const short RA_ADDR_STOP_1 = 0x2E;
        private const short RA_ADDR_STOP_2 = 0x2F;
        private const short RA_TX_CLK_PHASE_0 = 0x30;
        private const short RA_TX_CLK_PHASE_1 = 0x31;
        private const short RA_TX_NCO_FREQ_0 = 0x34;
        private const short RA_TX_NCO_FREQ_1 = 0x35;
        private const short RA_TX_NCO_FREQ_2 = 0x36;
        private const short RA_TX_NCO_FREQ_3 = 0x37;

        // properties
        private String resource_string;
        /// <summary>
        /// Shared with the FIFO wrapper created in the constructor, so a pipe selection made
        /// through BulkOutPipe or BulkInPipe stays in effect for the next user; each method here
        /// sets the pipe it needs before writing or reading.
        /// </summary>
        internal UsbRaw usb;

        /// <summary>
        /// Single worker thread shared by every asynchronous configuration and vector download;
        /// each starter throws InvalidOperationException while it is still alive.
        /// </summary>
        private Thread AsyncDownloadThread = null;
        /// <summary>
        /// Set by the worker-thread paths so the download routines raise status-update events;
        /// synchronous calls leave it false and raise none.
        /// </summary>
        private bool isAsync = false;
        private int Async_DownloadedBytes = 0;
        /// <summary>
        /// Holds the configuration length in bytes during a bitstream download but the sample count
        /// during a vector download, and serves as the denominator for progress percentages.
        /// </summary>
        private int Async_TotalBytes = 0;
        /// <summary>
        /// Last computed percentage, 0 to 100, shared between the event branch and the popup branch
        /// of the vector download.
        /// </summary>
        private double AsyncProgress;

        /// <summary>
        /// Only ever read in this class, so vector encoding always takes the 16-bit branch with LSB
        /// alignment.
        /// </summary>
        private int dataWidth = 16;
        private DataAlignmentE dataAlignment = DataAlignmentE.LSB;

        private Rx rx_internal;

        private FIFOInterface FIFO;
        private EVALCFirmware firmware_object;

        // constructors
        #region Constructor
        public DPGIODevice(string resource_string)
        {
            // Order matters here. The FIFO wraps the USB connection just opened, and the SPI
            // engine is then configured for 16-bit instructions, MSB first, with SDO active. Only
            // after that is the Rx object built on that FIFO.
            this.resource_string = resource_string;

            usb = new UsbRaw(resource_string);
            FIFO = new FIFOInterface(usb);

            firmware_object = new EVALCFirmware(this);

            FIFO.SPI_InitFW(0x5, new FIFOInterface.FIFO_SPI_PARAMETERS { LongInst = FIFOInterface.InstModeConstants.FIFO_SPI_MODE16, LSBFirst = FIFOInterface.ByteOrderConstants.FIFO_SPI_MSB, SDOActive = true });

            rx_internal = new Rx(FIFO);
        }
        #endregion Constructor

        #region IDisposable Members

        public void Dispose()
        {
            // Releases only the USB connection, which the FIFO and Rx objects both depend on.
            usb.Dispose();
        }

        #endregion

        #region IHardwareDevice Members

        public Rx Rx
        {
            get { return rx_internal; }
        }

        public override bool Equals(object obj)
        {
            // Two devices compare equal whenever their resource strings match, so separate
            // instances opened on the same resource count as one device; GetHashCode hashes the
            // same string, with null mapped to an empty string, to stay consistent with this.
            if (obj is DPGIODevice &&
                ((DPGIODevice)obj).VISA_Resource == VISA_Resource)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return (resource_string ?? "").GetHashCode();
        }

        public string FriendlyName
        {
            get { return "DPGIO"; }
        }

        public string VISA_Resource
        {
            get { return resource_string; }
        }

        public int DeviceIndex
        {
            get { return 0; }
            set { throw new NotImplementedException(); }
        }

        public DataAlignmentE DataAlignment
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public int DataWidth
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public IndividualUnitControl UnitControl()
        {
            // Builds a new plugin on every call rather than caching one.
            return new IndividualUnitPlugin(this);
        }

        public string[] AvailableConfigurations
        {
            get { return new string[] { "None Available" }; }
        }

        public string CurrentConfiguration
        {
            get 
            {
                // Register 0x0000 is read afresh for each test. 0xFF gives an empty name, 0x00
                // selects an AD9963 label from the IO voltage, and 0x01, 0x02 and 0x03 map to the
                // CMOS labels; any other value falls through to the empty string.
                if (SPI_Read(0x0000, 1)[0] == 0xFF)
                {
                    return "";
                }

                if (SPI_Read(0x0000, 1)[0] == 0x00)
                {
                    // Exact double comparison works because the IOVoltage getter returns only the
                    // literals 1.8, 2.5, 3.3 or NaN; NaN matches none of them and ends in the
                    // empty string.
                    if (IOVoltage == 1.8)
                        return "AD9963 - 1.8V";
                    if (IOVoltage == 2.5)
                        return "AD9963 - 2.5V";
                    if (IOVoltage == 3.3)
                        return "AD9963 - 3.3V";
                }
                else
                {
                    if (SPI_Read(0x0000, 1)[0] == 0x01)
                        return "3.3V CMOS";
                    if (SPI_Read(0x0000, 1)[0] == 0x02)
                        return "2.5V CMOS";
                    if (SPI_Read(0x0000, 1)[0] == 0x03)
                        return "1.8V CMOS";
                }
                
                return "";
            }
        }

        public bool DownloadConfiguration(string config)
        {
            // The install folder comes from the registry value Path. The three AD9963 names map to
            // bitstream files under its FPGA Configurations folder and set the matching IO voltage
            // first; any other string is used directly as a file path, with the voltage set to 2.5
            // V.
            string ad936x_app_path = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DortaTor\\IXNEBEX\\", "Path", "");
            string config_path = "";

            switch(config)
            {
                case "AD9963 - 1.8V":
                    IOVoltage = 1.8;
                    config_path = ad936x_app_path + "\\FPGA Configurations\\evalc_ad9963_18.bin";
                    break;
                case "AD9963 - 2.5V":
                    IOVoltage = 2.5;
                    config_path = ad936x_app_path + "\\FPGA Configurations\\evalc_ad9963_25.bin";
                    break;
                case "AD9963 - 3.3V":
                    IOVoltage = 3.3;
                    config_path = ad936x_app_path + "\\FPGA Configurations\\evalc_ad9963_33.bin";
                    break;
                default:
                    IOVoltage = 2.5;
                    config_path = config;
                    break;
            }

            FileStream fs = new FileStream(config_path, FileMode.Open, FileAccess.Read);
            BinaryReader bin = new BinaryReader(fs);

            // Reads the whole file into memory; DownloadConfigurationBytes then bit-reverses this
            // array in place.
            byte[] bytes = bin.ReadBytes((int)fs.Length);
            fs.Close();

            // Returns the transfer result, which is false if any USB step failed.
            return DownloadConfigurationBytes(bytes);
        }

        public bool DownloadConfigurationNoReload(string config)
        {
            // Sends command byte 0x17 and reads the reply on pipe 0x81. A first reply byte other
            // than zero returns false without loading anything; otherwise the normal file download
            // follows.
            usb.BulkOutPipe = 0x01;
            usb.Write(new byte[] { 0x17 });
            usb.BulkInPipe = 0x81;
            byte[] resp = usb.ReadByteArray();
            if (resp[0] != 0x0)
                return false;

            return DownloadConfiguration(config);
        }

        private void StartAsyncConfig(object config)
        {
            // Runs on AsyncDownloadThread. Setting isAsync makes DownloadConfigurationBytes raise
            // its status update, and the completed event then reads version and build date from
            // the freshly loaded FPGA.
            isAsync = true;

            DownloadConfigurationBytes((byte[])config);

            if (DownloadConfigurationAsyncCompleted != null)
            {
                DownloadConfigurationAsyncCompleted(ConfigurationVersion, ConfigurationBuildDate);
            }

            isAsync = false;
        }

        public void DownloadConfigurationAsync(string config)
        {
            // Uses the same name-to-file mapping as DownloadConfiguration. The IO voltage is set
            // and the file read on the calling thread, so file errors reach the caller, and only
            // the USB transfer runs on the worker.
            string ad936x_app_path = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DortaTor\\IXNEBEX\\", "Path", "");
            string config_path = "";

            switch(config)
            {
                case "AD9963 - 1.8V":
                    IOVoltage = 1.8;
                    config_path = ad936x_app_path + "\\FPGA Configurations\\evalc_ad9963_18.bin";
                    break;
                case "AD9963 - 2.5V":
                    IOVoltage = 2.5;
                    config_path = ad936x_app_path + "\\FPGA Configurations\\evalc_ad9963_25.bin";
                    break;
                case "AD9963 - 3.3V":
                    IOVoltage = 3.3;
                    config_path = ad936x_app_path + "\\FPGA Configurations\\evalc_ad9963_33.bin";
                    break;
                default:
                    IOVoltage = 2.5;
                    config_path = config;
                    break;
            }

            FileStream fs = new FileStream(config_path, FileMode.Open, FileAccess.Read);
            BinaryReader bin = new BinaryReader(fs);

            byte[] bytes = bin.ReadBytes((int)fs.Length);
            fs.Close();

            // A thread from an earlier vector or configuration download that is still running
            // blocks this one.
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartAsyncConfig));
                AsyncDownloadThread.Start(bytes);
            }
            else
                throw new System.InvalidOperationException("An asynchronous operation is already in progress");
        }

        public bool DownloadConfigurationBytes(byte[] config)
        {
            try
            {
                // Reverses the bit order of each byte in place, so the caller's array is changed
                // and bit x moves to bit 7-x. For example, 0x0B (00001011) becomes 0xD0 (11010000)
                // and 0x01 becomes 0x80; running the loop twice on the same array restores the
                // original.
                for (int k = 0; k < config.Length; k++)
                {
                    byte reversed = 0x00;
                    for (int x = 0; x < 8; x++)
                    {
                        if ((config[k] & (1 << x)) > 0)
                        {
                            reversed |= (byte)(0x80 >> x);
                        }
                    }
                    config[k] = reversed;
                }

                // Command 0x12 on pipe 0x01 comes before the bitstream, which goes out as one bulk
                // write on pipe 0x02; command 0x13 follows after a 100 ms pause, and another 100
                // ms pause ends the method.
                usb.BulkOutPipe = 0x01;
                usb.Write(new byte[] { 0x12 });

                Async_TotalBytes = config.Length;

                usb.BulkOutPipe = 0x02;
                var write_result = usb.BeginWrite(config, 0, config.Length);
                usb.EndWrite(write_result);

                // Progress is reported once, after the whole write has completed, so listeners see
                // a single 100 percent update.
                if (isAsync)
                {
                    Async_DownloadedBytes = config.Length;
                    if (DownloadConfigurationStatusUpdate != null)
                    {
                        DownloadConfigurationStatusUpdate((int)((Async_DownloadedBytes / (double)Async_TotalBytes) * 100));
                    }
                }

                System.Threading.Thread.Sleep(100);

                usb.BulkOutPipe = 0x01;
                usb.Write(new byte[] { 0x13 });

                System.Threading.Thread.Sleep(100);
            }
            catch (Exception)
            {
                // The closing command 0x13 is still attempted when any earlier step fails, and the
                // failure is then reported as false instead of an exception.
                usb.BulkOutPipe = 0x01;
                usb.Write(new byte[] { 0x13 });

                return false;
            }

            return true;
        }

        public double IOVoltage
        {
            get 
            {
                // The device reports code 0, 1 or 2 for 1.8, 2.5 or 3.3 V; any other code yields
                // NaN.
                byte reading = usb.ControlIn(0xC0, 4, 0, 5, 1)[0];

                if (reading == 0
                    )
                    return 1.8;
                if (reading == 1)
                    return 2.5;
                if (reading == 2)
                    return 3.3;

                return double.NaN;
            }
            set 
            {
                byte setting_value = 0;
                // Only the exact values 1.8, 2.5 and 3.3 are accepted, encoded as 0, 1 and 2, the
                // same codes the getter decodes. Anything else, such as 1.80001, throws before any
                // USB traffic.
                if (value == 1.8)
                {
                    setting_value = 0;
                }
                else if (value == 2.5)
                {
                    setting_value = 1;
                }
                else if (value == 3.3)
                {
                    setting_value = 2;
                }
                else
                    throw new System.ArgumentOutOfRangeException("IOVoltage must be 1.8, 2.5, or 3.3");

                usb.ControlOut(0x40, 4, setting_value, 5);
            }
        }


        public void DownloadConfigurationBytesAsync(byte[] config)
        {
            throw new NotImplementedException();
        }

        public event DownloadConfigurationCompletedEventHandler DownloadConfigurationAsyncCompleted;

        public event DownloadConfigurationErrorEventHandler DownloadConfigurationAsyncError;

        public event DownloadConfigurationStatusUpdateEventHandler DownloadConfigurationStatusUpdate;

        public void DownloadConfigurationAsyncCancel()
        {
            throw new NotImplementedException();
        }

        public bool DownloadDataVectorInt2D(int[,] data, bool ShowProgress)
        {
            // The sample count is the longer of the two dimensions, so a 2 x 1000 array gives
            // 1000. The popup flag passed on is false whatever ShowProgress says.
            return DownloadAnyVectorType(data, Math.Max(data.GetLength(0), data.GetLength(1)), false);
        }

        public bool DownloadDataVectorDouble2D(double[,] data, bool ShowProgress)
        {
            return DownloadAnyVectorType(data, Math.Max(data.GetLength(0), data.GetLength(1)), false);
        }

        public bool DownloadDataVectorInt1DNoProgress(int[] data)
        {
            return DownloadDataVectorInt1D(data, false);
        }
        public bool DownloadDataVectorInt1D(int[] data, bool ShowProgress)
        {
            throw new NotImplementedException();
        }

        public bool DownloadDataVectorDouble1D(double[] data, bool ShowProgress)
        {
            throw new NotImplementedException();
        }

        public bool DownloadInterleavedVectorInt1D(int[] data, int channels, bool ShowProgress)
        {
            throw new NotImplementedException();
        }

        public bool DownloadInterleavedVectorInt2D(int[,] data, int channels, bool ShowProgress)
        {
            throw new NotImplementedException();
        }

        public bool DownloadInterleavedVectorDouble1D(double[] data, int channels, bool ShowProgress)
        {
            throw new NotImplementedException();
        }

        public bool DownloadInterleavedVectorDouble2D(double[,] data, int channels, bool ShowProgress)
        {
            throw new NotImplementedException();
        }

        public void DownloadDataVectorAsyncInt2D(int[,] data, bool ShowProgress)
        {
            // The array and flag travel to StartAsyncDownload as an object array in the slot order
            // that method expects: data at index 0, ShowProgress at index 1.
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartAsyncDownload));
                AsyncDownloadThread.Start(new object[] { data, ShowProgress });
            }
            else
                throw new System.InvalidOperationException("An asynchronous operation is already in progress");
        }

        public void DownloadDataVectorAsyncDouble2D(double[,] data, bool ShowProgress)
        {
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartAsyncDownload));
                AsyncDownloadThread.Start(new object[] { data, ShowProgress });
            }
            else
                throw new System.InvalidOperationException("An asynchronous operation is already in progress");
        }

        public void DownloadDataVectorAsyncInt1D(int[] data, bool ShowProgress)
        {
            throw new NotImplementedException();
        }

        public void DownloadDataVectorAsyncDouble1D(double[] data, bool ShowProgress)
        {
            throw new NotImplementedException();
        }

        public void DownloadInterleavedVectorAsyncInt1D(int[] data, int channels, bool ShowProgress)
        {
            throw new NotImplementedException();
        }

        public void DownloadInterleavedVectorAsyncInt2D(int[,] data, int channels, bool ShowProgress)
        {
            if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
            {
                AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartInterleavedAsyncDownload));
                AsyncDownloadThread.Start(new object[] { data, channels, ShowProgress });
            }
            else
                throw new System.InvalidOperationException("An asynchronous operation is already in progress");
        }

        public void DownloadInterleavedVectorAsyncDouble1D(double[] data, int channels, bool ShowProgress)
        {
            throw new NotImplementedException();
        }

        public void DownloadInterleavedVectorAsyncDouble2D(double[,] data, int channels, bool ShowProgress)
        {
            throw new NotImplementedException();
        }

        public double DownloadAsyncProgress
        {
            get { throw new NotImplementedException(); }
        }

        public bool DownloadAsyncComplete
        {
            get { throw new NotImplementedException(); }
        }

        public void DownloadInterleavedVectorAsync(DataVector vector, int channels)
        {
            // Above 10 x 1048576 samples, the vector is streamed by
            // StartInterleavedAsyncChunkDownload, which splits pairs itself and does not receive
            // the channels argument.
            if (vector.Count() > 10485760)
            {
                if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
                {
                    AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartInterleavedAsyncChunkDownload));
                    AsyncDownloadThread.Start(new object[] { vector });
                }
                else
                    throw new System.InvalidOperationException("An asynchronous operation is already in progress");
            }
            else
            {
                // Consecutive samples are dealt out one per channel: with channels 2,
                // {a0,b0,a1,b1,a2,b2} becomes row 0 {a0,a1,a2} and row 1 {b0,b1,b2}. The column
                // count is Length / channels, so samples beyond a whole multiple are dropped; 7
                // samples over 2 channels give 3 columns.
                double[] data = vector.Data;
                double[,] data_interleaved = new double[channels, data.Length / channels];

                int k = 0;
                for (int x = 0; x < data_interleaved.GetLength(1); x++)
                {
                    for (int N = 0; N < channels; N++)
                    {
                        data_interleaved[N, x] = data[k];
                        k++;
                    }
                }
                if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
                {
                    AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartAsyncDownload));
                    // Passed with the popup flag false, so StartAsyncDownload routes the array
                    // through DownloadDataVectorDouble2D on the worker thread.
                    AsyncDownloadThread.Start(new object[] { data_interleaved, false });
                }
                else
                    throw new System.InvalidOperationException("An asynchronous operation is already in progress");
            }
        }

        private void StartAsyncChunkDownload(object parameters)
        {
            DataVector DataI = (DataVector)((object[])parameters)[0];
            DataVector DataQ = (DataVector)((object[])parameters)[1];

            int maxLength = Math.Max(DataI.Count(), DataQ.Count());
            
            for (int j = 0; j < maxLength; j += 10 * 1048576)
            {
                double[] data1 = DataI.DataChunk(j, 10 * 1048576);
                double[] data2 = DataQ.DataChunk(j, 10 * 1048576);

                int maxLongSide = Math.Max(data1.Length, data2.Length);
                double[,] data = new double[2, maxLongSide];

                for (int i = 0; i < maxLongSide; i++)
                {
                    if (data1.Length > i)
                        data[0, i] = data1[i];
                    else
                        data[0, i] = 0;

                    if (data2.Length > i)
                        data[1, i] = data2[i];
                    else
                        data[1, i] = 0;
                }

                try
                {
                    isAsync = true;
                    // totalLength is the full vector length, so the play length is sized for the
                    // whole vector on every chunk. progressDone and progressTotal let the
                    // percentage run across all chunks: with 25000000 samples, 5000000 into the
                    // second chunk reports (10485760 + 5000000) / 25000000, giving 61 percent.
                    DownloadAnyVectorType(data, Math.Max(data.GetLength(0), data.GetLength(1)), false, (ulong)(4 * j), (ulong)(maxLength), j, maxLength);
                    isAsync = false;
                }
                catch (Exception e)
                {
                    // With an error handler subscribed, the failure is reported and the loop
                    // carries on with the next chunk; without one, the exception is rethrown on
                    // this worker thread. The completed event is raised after the last chunk,
                    // including when earlier chunks reported errors.
                    if (DownloadDataVectorError != null)
                        DownloadDataVectorError(e);
                    else
                        throw e;
                }
            }
            if (DownloadDataVectorAsyncCompleted != null)
                DownloadDataVectorAsyncCompleted();
        }

        private void StartInterleavedAsyncChunkDownload(object parameters)
        {
            // Worker body for one interleaved vector. Each pass takes 20 x 1048576 values, that is
            // 10 x 1048576 I/Q pairs, and sends even positions to row 0 and odd positions to row
            // 1; an odd trailing value is dropped by the halving.
            DataVector Data = (DataVector)((object[])parameters)[0];

            int maxLength = Data.Count();
            for (int j = 0; j < maxLength; j += 20 * 1048576)
            {
                double[] DataInterleaved = Data.DataChunk(j, 20 * 1048576);

                int maxDeinterleavedLength = DataInterleaved.Length / 2;

                double[,] DataDeinterleaved = new double[2, maxDeinterleavedLength];

                int q = 0;
                for (int i = 0; i < maxDeinterleavedLength; i++)
                {
                    if (DataInterleaved.Length > q)
                        DataDeinterleaved[0, i] = DataInterleaved[q++];
                    else
                        DataDeinterleaved[0, i] = 0;

                    if (DataInterleaved.Length > q)
                        DataDeinterleaved[1, i] = DataInterleaved[q++];
                    else
                        DataDeinterleaved[1, i] = 0;
                }


                try
                {
                    isAsync = true;
                    // All lengths and offsets are halved so they count pairs rather than values. A
                    // vector of 30000000 values sets a play length for 15000000 pairs, and its
                    // second chunk starts its progress from 10485760 of 15000000.
                    DownloadAnyVectorType(DataDeinterleaved, Math.Max(DataDeinterleaved.GetLength(0), DataDeinterleaved.GetLength(1)), false, (ulong)(2 * j), (ulong)(maxLength) / 2, j/2, maxLength/2);
                    isAsync = false;
                }
                catch (Exception e)
                {
                    if (DownloadDataVectorError != null)
                        DownloadDataVectorError(e);
                    else
                        throw e;
                }
            }
            if (DownloadDataVectorAsyncCompleted != null)
                DownloadDataVectorAsyncCompleted();
        }

        public void DownloadDataVectorAsync(DataVector vectorI, DataVector vectorQ)
        {
            // If either vector has more than 5 x 1048576 samples, both go through the chunked
            // worker. Otherwise both are merged here into one 2-row array with the shorter one
            // padded with zeros; lengths 4 and 2 give row 1 {q0, q1, 0, 0}.
            if (vectorI.Count() > 5 * 1048576 || vectorQ.Count() > 5 * 1048576)
            {
                if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
                {
                    AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartAsyncChunkDownload));
                    AsyncDownloadThread.Start(new object[] { vectorI, vectorQ });
                }
                else
                    throw new System.InvalidOperationException("An asynchronous operation is already in progress");
            }
            else
            {
                double[] data1 = vectorI.Data;
                double[] data2 = vectorQ.Data;

                int maxLength = Math.Max(data1.Length, data2.Length);
                double[,] data = new double[2, maxLength];

                for (int i = 0; i < maxLength; i++)
                {
                    if (data1.Length > i)
                        data[0, i] = data1[i];
                    else
                        data[0, i] = 0;

                    if (data2.Length > i)
                        data[1, i] = data2[i];
                    else
                        data[1, i] = 0;
                }
                if (AsyncDownloadThread == null || !AsyncDownloadThread.IsAlive)
                {
                    AsyncDownloadThread = new Thread(new ParameterizedThreadStart(StartAsyncDownload));
                    AsyncDownloadThread.Start(new object[] { data, false });
                }
                else
                    throw new System.InvalidOperationException("An asynchronous operation is already in progress");
            }
        }

        /// <summary>
        /// Convenience overloads that pass zero for the total length and progress offsets, which
        /// the full overload treats as a single, self-contained download.
        /// </summary>
        private bool DownloadAnyVectorType(object data, int length, bool ShowProgressPopup)
        {
            return DownloadAnyVectorType(data, length, ShowProgressPopup, 0, 0, 0, 0);
        }
        private bool DownloadAnyVectorType(object data, int length, bool ShowProgressPopup, ulong StartingAddress)
        {
            return DownloadAnyVectorType(data, length, ShowProgressPopup, StartingAddress, 0, 0, 0);
        }
        /// <summary>
        /// Worker body for array downloads: parameters[0] is the array and parameters[1] an
        /// optional bool. The runtime type picks the download method. The completed event is raised
        /// only after that method returns normally; a thrown exception goes to
        /// DownloadDataVectorError if subscribed and is rethrown on this thread otherwise.
        /// </summary>
        private void StartAsyncDownload(object parameters)
        {
            try
            {
                object data = ((object[])parameters)[0];
                bool ShowProgress = false;
                if (((object[])parameters).Length > 1)
                    ShowProgress = (bool)((object[])parameters)[1];
                isAsync = true;

                if (data is int[,])
                    DownloadDataVectorInt2D((int[,])data, ShowProgress);
                else if (data is double[,])
                    DownloadDataVectorDouble2D((double[,])data, ShowProgress);
                else if (data is int[])
                    DownloadDataVectorInt1D((int[])data, ShowProgress);
                else if (data is double[])
                    DownloadDataVectorDouble1D((double[])data, ShowProgress);

                if (DownloadDataVectorAsyncCompleted != null)
                    DownloadDataVectorAsyncCompleted();

                isAsync = false;
            }
            catch (Exception e)
            {
                if (DownloadDataVectorError != null)
                    DownloadDataVectorError(e);
                else
                    throw e;
            }
        }

        /// <summary>
        /// Follows the same pattern, with the channel count at index 1 and the optional bool at
        /// index 2.
        /// </summary>
        private void StartInterleavedAsyncDownload(object parameters)
        {
            try
            {
                object data = ((object[])parameters)[0];
                int numChannels = (int)((object[])parameters)[1];
                bool ShowProgress = false;
                if (((object[])parameters).Length > 2)
                    ShowProgress = (bool)((object[])parameters)[2];
                isAsync = true;

                if (data is int[,])
                    DownloadInterleavedVectorInt2D((int[,])data, numChannels, ShowProgress);
                else if (data is double[,])
                    DownloadInterleavedVectorDouble2D((double[,])data, numChannels, ShowProgress);
                else if (data is int[])
                    DownloadInterleavedVectorInt1D((int[])data, numChannels, ShowProgress);
                else if (data is double[])
                    DownloadInterleavedVectorDouble1D((double[])data, numChannels, ShowProgress);

                if (DownloadDataVectorAsyncCompleted != null)
                    DownloadDataVectorAsyncCompleted();

                isAsync = false;
            }
            catch (Exception e)
            {
                if (DownloadDataVectorError != null)
                    DownloadDataVectorError(e);
                else
                    throw e;
            }
        }

        /// <summary>
        /// Stops playback, selects dual channel and sets the play length. It then sends command
        /// 0x15, waits for a 2-byte reply, and streams samples on pipe 0x02 in chunks of at most
        /// 8192 bytes. Here length counts samples, and each sample becomes two bytes.
        /// </summary>
        private bool DownloadAnyVectorType(object data, int length, bool ShowProgressPopup, ulong StartingAddress, ulong totalLength, int progressDone, int progressTotal)
        {
            int chunkSize = 8192;	//chunk data
            IAsyncResult usbWriteResult = null;

            bool offsetBinary = false;
            bool bothPolarities = false;

            eIndexOrdering indexOrdering = eIndexOrdering.ColumnFirst;

            Form_downloadProgress dlprog = null;

            try
            {
                usb.BulkOutPipe = 0x02;
                // Index ordering follows the array shape: when rows outnumber columns, samples are
                // taken down column 0; otherwise they are taken along row 0.
                if (data is double[,] && ((double[,])(data)).GetLength(0) > ((double[,])(data)).GetLength(1))
                    indexOrdering = eIndexOrdering.RowFirst;
                if (data is int[,] && ((int[,])(data)).GetLength(0) > ((int[,])(data)).GetLength(1))
                    indexOrdering = eIndexOrdering.RowFirst;

                // The progress form is created on whatever thread runs this method, worker or
                // caller. It is shown only when requested and is disposed on both success and
                // failure.
                dlprog = new Form_downloadProgress();

                if (ShowProgressPopup)
                {
                    dlprog.Show();
                }
                // Playback is stopped before the sample memory is rewritten. StopPlayback throws
                // if the state register does not read back zero, which aborts the download before
                // any data is sent.
                StopPlayback();

                Channel = TransmitChannel.Dual;
                
                // PlayLength is twice the sample count: 1000 samples give PlayLength 2000, which
                // the setter stores in the stop-address registers as 2000 / 2 - 1 = 999.
                if (totalLength == 0)
                    PlayLength = (ulong)length * 2;
                else
                    PlayLength = totalLength * 2;

                try
                {
                    // Any failure in the 0x15 handshake is replaced by one generic exception; the
                    // two reply bytes are read but not inspected.
                    usb.BulkOutPipe = 0x01;
                    usb.Write(new byte[] { 0x15 });
                    usb.BulkInPipe = 0x81;
                    byte[] preploadresp = usb.ReadByteArray(2);
                }
                catch (Exception)
                {
                    throw new Exception("Preparing for data download failed!");
                }

                usb.BulkOutPipe = 0x02;
                System.Threading.Thread.Sleep(100);

                // The outer loop runs until this many samples, not bytes, have been packed.
                Async_TotalBytes = length;
                // A chunk never exceeds twice the sample count. A 1000-sample vector goes as one
                // 2000-byte chunk, while 5000 samples go as 8192 bytes (4096 samples) followed by
                // a chunk holding 904 samples, zero-padded to 8192 bytes.
                chunkSize = Math.Min(length * 2, chunkSize);
                int total = 0;
                while (total < Async_TotalBytes)
                {
                    // A new buffer per chunk leaves the previous buffer untouched while its write
                    // may still be in flight.
                    byte[] usbData = new byte[chunkSize];
                    int usbSize = chunkSize;
                    usbSize = 0;

                    // The inner loop stops when every sample is packed or the buffer is full;
                    // total carries over, so the next chunk resumes at the next sample.
                    for (; total < length && usbSize < chunkSize; total++)
                    {
                        if (dataWidth <= 8)
                        {
                            throw new NotImplementedException();
                        }
                        else if (dataWidth <= 16)
                        {
                            UInt16 outBits = 0;

                            if (data is double[,])
                            {
                                double part = 0;

                                if (indexOrdering == eIndexOrdering.ColumnFirst)
                                    part = ((double[,])(data))[0, total];
                                else
                                    part = ((double[,])(data))[total, 0];

                                // offsetBinary and bothPolarities are fixed false, so doubles
                                // reach the final branch. Convert.ToInt32 rounds to nearest, with
                                // halves going to even, and the cast keeps the low 16 bits, so
                                // -3.0 becomes 0xFFFD and 2.5 becomes 2.
                                if (offsetBinary && bothPolarities != false)
                                {
                                    part *= (Math.Pow(2, DataWidth - 1) - 1);
                                    part += Math.Pow(2, DataWidth - 1);
                                    outBits = Convert.ToUInt16(part);
                                }
                                else if (offsetBinary && bothPolarities == false)
                                {
                                    part *= (Math.Pow(2, DataWidth) - 1);
                                    outBits = Convert.ToUInt16(part);
                                }
                                else
                                    outBits = (UInt16)Convert.ToInt32(part);
                            }
                            else if (data is int[,])
                            {
                                // Integer samples are cut to their low 16 bits the same way, so
                                // 70000 becomes 4464.
                                if (indexOrdering == eIndexOrdering.ColumnFirst)
                                    outBits = (UInt16)Convert.ToInt32(((Int32[,])(data))[0, total]);
                                else
                                    outBits = (UInt16)Convert.ToInt32(((Int32[,])(data))[total, 0]);
                            }
                            else
                            {
                                throw new ArgumentException("Unrecognized data format");
                            }

                            // MSB alignment would shift a narrower word to the top, for example
                            // 12-bit 0x0ABC to 0xABC0; with the fixed 16-bit width the shift is
                            // zero.
                            if (dataAlignment == DataAlignmentE.MSB)
                            {
                                outBits <<= (16 - dataWidth);
                            }

                            // Each sample is written low byte first, so 0xFFFD goes out as FD then
                            // FF.
                            usbData[usbSize++] = (byte)(outBits & 0xFF);
                            usbData[usbSize++] = (byte)(outBits >> 8);
                        }
                        else if (dataWidth <= 32)
                        {
                            throw new NotImplementedException();
                        }
                    }

                    // Waiting for the previous chunk only at this point lets its transfer overlap
                    // with packing the current one, so at most one write is outstanding.
                    if (usbWriteResult != null)
                        usb.EndWrite(usbWriteResult);

                    usb.BulkOutPipe = 0x02;
                    usbWriteResult = usb.BeginWrite(usbData, 0, chunkSize);

                    if (isAsync)
                    {
                        Async_DownloadedBytes = total;
                        // Progress counts samples already packed, including earlier chunks when a
                        // chunked worker supplies progressDone and progressTotal, and is capped at
                        // 100.
                        AsyncProgress = Math.Min(100,(((double)progressDone + Async_DownloadedBytes) / Math.Max((double)progressTotal, Async_TotalBytes)) * 100);
                        if (DownloadDataVectorStatusUpdate != null)
                            DownloadDataVectorStatusUpdate((int)AsyncProgress);
                    }

                    if (ShowProgressPopup)
                    {
                        Async_DownloadedBytes = total;
                        // The popup shows only this call's own fraction; Invoke carries the update
                        // over when the form belongs to another thread.
                        AsyncProgress = Math.Min(100,(((double)Async_DownloadedBytes) / Async_TotalBytes) * 100);
                        if (dlprog.InvokeRequired)
                        {
                            dlprog.Invoke((MethodInvoker)(() => { dlprog.progressBar.Value = (int)AsyncProgress; }));
                            dlprog.Invoke((MethodInvoker)(() => dlprog.Refresh()));
                        }
                        else
                        {
                            dlprog.progressBar.Value = (int)(AsyncProgress);
                            dlprog.Refresh();
                        }
                    }
                }

                // Waits for the final chunk, so every chunk has been handed to the USB layer when
                // the method returns.
                usb.EndWrite(usbWriteResult);

                System.Threading.Thread.Sleep(10);

                if (dlprog != null)
                {
                    dlprog.Dispose();
                }
            }
            catch (Exception e)
            {
                // Disposes the form if it is still open and passes the original exception on to
                // the caller or to the worker's error handling.
                if (dlprog != null && !(dlprog.IsDisposed))
                    dlprog.Dispose();
                throw e;
            }

            return true;
        }

        public event DownloadDataVectorCompletedEventHandler DownloadDataVectorAsyncCompleted;

        public event DownloadDataVectorStatusUpdateEventHandler DownloadDataVectorStatusUpdate;

        public event DownloadDataVectorErrorEventHandler DownloadDataVectorError;

        public void DownloadDataVectorAsyncCancel()
        {
            throw new NotImplementedException();
        }

        public double[,] UploadDataVector(int points)
        {
            // Reads 2 * points values that alternate between two channels and splits them:
            // {a,b,c,d,e,f} with points 3 gives row 0 {a,c,e} and row 1 {b,d,f}.
            int[] data = FIFO.Tx_ReadData(2 * points);

            FIFO.FillNoSuspend(0);
            FIFO.FillNoSuspendFinish();

            double[,] dataOut = new double[2, points];
            for (int i = 0; i < points; i++)
            {
                dataOut[0, i] = data[2 * i];
                dataOut[1, i] = data[2 * i + 1];
            }

            return dataOut;
        }

        public SynchronizationModeE SynchronizationMode
        {
            // Reports Automatic and ignores writes.
            get { return SynchronizationModeE.Automatic; }
            set { return; }
        }

        public event SynchronizationModeEventHandler SynchronizationModeChanged;
        public event PlayStatusEventHandler PlayStatusChanged;

        public PlayModeE PlayMode
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public ulong PlayCount
        {
            get
            {
                byte[] b = new byte[4];
                b[3] = FIFO.SPI_Read(RA_TX_COUNT_3, 1)[0];
                b[2] = FIFO.SPI_Read(RA_TX_COUNT_2, 1)[0];
                b[1] = FIFO.SPI_Read(RA_TX_COUNT_1, 1)[0];
                b[0] = FIFO.SPI_Read(RA_TX_COUNT_0, 1)[0];

                // The getter adds back the 1 that the setter subtracts, high byte from 0x27.
                return (UInt64)((b[3] << 24) | (b[2] << 16) | (b[1] << 8) | b[0]) + 1;
            }
            set
            {
                // The register holds one less than the requested count, so PlayCount = 5 writes 4,
                // high byte first, and only the low 32 bits of the result are kept. The transfer
                // bit is written afterwards, as with the other timing settings.
                UInt64 count = value - 1;
                FIFO.SPI_Write(RA_TX_COUNT_3, new byte[] { (byte)(count >> 24) }, 1);
                FIFO.SPI_Write(RA_TX_COUNT_2, new byte[] { (byte)(count >> 16) }, 1);
                FIFO.SPI_Write(RA_TX_COUNT_1, new byte[] { (byte)(count >> 8) }, 1);
                FIFO.SPI_Write(RA_TX_COUNT_0, new byte[] { (byte)count }, 1);

                _WriteTransferBit();
            }
        }

        public ulong PlayStartAddress
        {
            get
            {
                byte[] b = new byte[3];
                // The start address is 24 bits across three registers with the high byte at 0x2B;
                // bits above 23 are dropped on write.
                b[2] = FIFO.SPI_Read(RA_ADDR_START_2, 1)[0];
                b[1] = FIFO.SPI_Read(RA_ADDR_START_1, 1)[0];
                b[0] = FIFO.SPI_Read(RA_ADDR_START_0, 1)[0];

                return (UInt64)((b[2] << 16) | (b[1] << 8) | b[0]);
            }
            set
            {
                FIFO.SPI_Write(RA_ADDR_START_2, new byte[] { (byte)(value >> 16) }, 1);
                FIFO.SPI_Write(RA_ADDR_START_1, new byte[] { (byte)(value >> 8) }, 1);
                FIFO.SPI_Write(RA_ADDR_START_0, new byte[] { (byte)value }, 1);
            }
        }

        public ulong PlayCurrentAddress
        {
            get { throw new NotImplementedException(); }
        }

        public ulong PlayLength
        {
            get
            {
                byte[] b = new byte[3];
                b[2] = FIFO.SPI_Read(RA_ADDR_STOP_2, 1)[0];
                b[1] = FIFO.SPI_Read(RA_ADDR_STOP_1, 1)[0];
                b[0] = FIFO.SPI_Read(RA_ADDR_STOP_0, 1)[0];

                // The getter returns the stored stop value plus one, times two, undoing the
                // -1 adjustment that the setter applies.
                return (UInt64)((((b[2] << 16) | (b[1] << 8) | b[0]) + 1) * 2);
            }
            set
            {
                // The stop registers hold half the value minus one: 2000 becomes 999 (0x0003E7),
                // written as 0x00, 0x03 and 0xE7 to 0x2F, 0x2E and 0x2D. Odd values lose their
                // last unit, so 2001 reads back as 2000, and only 24 bits of the result are
                // stored.
                UInt64 addr = (value / 2) - 1;
                FIFO.SPI_Write(RA_ADDR_STOP_2, new byte[] { (byte)(addr >> 16) }, 1);
                FIFO.SPI_Write(RA_ADDR_STOP_1, new byte[] { (byte)(addr >> 8) }, 1);
                FIFO.SPI_Write(RA_ADDR_STOP_0, new byte[] { (byte)(addr) }, 1);

                _WriteTransferBit();
            }
        }

        private void _WriteTransferBit()
        {
            // Writes 0x01 to register 0xFF. PlayCount, PlayLength, CMOSDelay, SPI_Write and
            // StartPlayback call this after changing registers.
            FIFO.SPI_Write((short)0xFF,new byte[] { 0x01 }, 1);
        }

        public PlayStatusE PlayStatus
        {
            get { throw new NotImplementedException(); }
        }

        public bool EnableSyncInput
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }
        
        public void SetPlaying(bool IsPlaying)
        {
            if (IsPlaying)
            {
                StartPlayback();
            }
            else
            {
                StopPlayback();
            }
        }

        public void StartPlayback()
        {
            // With replayMode and triggerSource both zero, the mode byte written below is 0x01.
            byte replayMode = 0;
            byte triggerSource = 0;

            FIFO.FillNoSuspend(0);
            FIFO.FillNoSuspendFinish();

            // The SPI engine is set up again with the constructor's settings before any register
            // access here.
            FIFO.SPI_InitFW(0x05, new FIFOInterface.FIFO_SPI_PARAMETERS { LongInst = FIFOInterface.InstModeConstants.FIFO_SPI_MODE16, LSBFirst = FIFOInterface.ByteOrderConstants.FIFO_SPI_MSB, SDOActive = true });

            // Reading PlayLength and writing it back stores the stop address again and writes the
            // transfer bit, so the value from the last download is committed once more.
            PlayLength = PlayLength;

            FIFO.SPI_Write(RA_TX_MODE, new byte[] { (byte)(replayMode << 3 | (triggerSource << 2) | 1) }, 1);

            _WriteTransferBit();

            // Writing 1 to the control register starts playback; the state register must then read
            // exactly 0x01, or an exception is thrown.
            FIFO.SPI_Write(RA_TX_CTRL, new byte[] { (byte)0x01 }, 1);

            if ((FIFO.SPI_Read(RA_TX_STATE, 1)[0] != 0x01))
                throw new Exception("Playback did not start");
        }

        public void PausePlayback()
        {
            StopPlayback();
        }

        public void StopPlayback()
        {
            // Sets up SPI as StartPlayback does, clears the control register and requires the
            // state register to read 0x00. DownloadAnyVectorType relies on this throw to abort
            // before rewriting memory.
            FIFO.SPI_InitFW(0x05, new FIFOInterface.FIFO_SPI_PARAMETERS { LongInst = FIFOInterface.InstModeConstants.FIFO_SPI_MODE16, LSBFirst = FIFOInterface.ByteOrderConstants.FIFO_SPI_MSB, SDOActive = true });

            FIFO.SPI_Write(RA_TX_CTRL, new byte[] { (byte)0x00 }, 1);
            
            if ((FIFO.SPI_Read(RA_TX_STATE, 1)[0] != 0x00))
                throw new Exception("Could not stop playback!");
        }

        public int ReadRegister(uint address)
        {
            throw new NotImplementedException();
        }

        public void WriteRegister(uint address, uint value)
        {
            throw new NotImplementedException();
        }

        public HardwareSPIport[] SPIports
        {
            get { throw new NotImplementedException(); }
        }

        public System.Version ConfigurationVersion
        {
            get 
            {
                // Returns a default Version, 0.0, whatever bitstream is loaded.
                return new System.Version();
            }
        }

        public System.DateTime ConfigurationBuildDate
        {
            get 
            {
                // The build date is packed BCD over registers 1 to 4. Register 1 holds the
                // thousands and hundreds digits, register 2 the tens and units, and registers 3
                // and 4 the month and day. For example, 0x12 and 0x34 decode to year 1234, and
                // month 0x11 decodes to 11.
                byte[] yrs = new byte[2];
                yrs[1]=FIFO.SPI_Read(1,1)[0];
                yrs[0]=FIFO.SPI_Read(2,1)[0];

                byte mons = FIFO.SPI_Read(3, 1)[0];
                byte days = FIFO.SPI_Read(4, 1)[0];

                int yr = ((yrs[1] >> 4) * 1000) + ((yrs[1] & 0x0F) * 100) + ((yrs[0] >> 4) * 10) + ((yrs[0] & 0x0F));
                int mon = ((mons >> 4) * 10) + ((mons & 0x0F));
                int day = ((days >> 4) * 10) + ((days & 0x0F));

                // Digits that form no valid date, such as 0xFF giving month 165, make the DateTime
                // constructor throw, and DateTime.MinValue is returned instead.
                try{
                    return new DateTime(yr, mon, day);
                }
                catch (Exception)
                {
                    return DateTime.MinValue;
                }
            }
        }

        private string BCDtoString(byte bcd)
        {
            return "";
        }

        public IHardwareIdlePattern IdlePattern
        {
            get { throw new NotImplementedException(); }
        }

        public bool DataClockDetected
        {
            // Detection rests on the frequency reading being positive. A reading of zero, or one
            // whose top bit is set and so turns negative as Int32, counts as no clock.
            get { return (DataClockFrequency > 0); }
        }

        public double DataClockFrequency
        {
            get
            {
                byte[] b = new byte[4];
                b[3] = FIFO.SPI_Read(RA_TX_CLK_FREQ_3, 1)[0];
                b[2] = FIFO.SPI_Read(RA_TX_CLK_FREQ_2, 1)[0];
                b[1] = FIFO.SPI_Read(RA_TX_CLK_FREQ_1, 1)[0];
                b[0] = FIFO.SPI_Read(RA_TX_CLK_FREQ_0, 1)[0];

                // The four bytes, high byte from 0x23, are combined as a signed 32-bit value
                // before conversion to double.
                Int32 reading = (Int32)((b[3] << 24) | (b[2] << 16) | (b[1] << 8) | (b[0] << 0));
            
                return Convert.ToDouble(reading);
            }
        }

        public HardwareFirmware Firmware
        {
            get { return firmware_object; }
        }

        public double CMOSDelay
        {
            get
            {
                // Returns the raw byte of register 0x32, from 0 to 255.
                return FIFO.SPI_Read(0x32, 1)[0]; 
            }
            set
            {
                // Convert.ToInt16 rounds to nearest, with halves going to even, so 3.6 stores 4.
                // Only the low byte reaches the register, and the transfer bit follows.
                short tempSchar = Convert.ToInt16(value);
                FIFO.SPI_Write((short)0x32, new byte[] { (byte)tempSchar }, 1);

                _WriteTransferBit();
            }
        }

        /// <summary>
        /// The values match the low two bits of RA_TX_MODE that Channel reads and writes.
        /// </summary>
        public enum TransmitChannel
        {
            None = 0x00,
            A = 0x01,
            B = 0x02,
            Dual = 0x03,
        }

        /// <summary>
        /// Chooses whether DownloadAnyVectorType walks row 0 or column 0 of a 2-D array.
        /// </summary>
        private enum eIndexOrdering
        {
            ColumnFirst = 0,
            RowFirst = 1,
        }

        public TransmitChannel Channel
        {
            get
            {
                // Only bits 0 and 1 of the mode register are returned, so a mode byte of 0x0B
                // reads as Dual.
                return (TransmitChannel)(FIFO.SPI_Read(RA_TX_MODE, 1)[0] & 0x03);
            }
            set
            {
                // Read-modify-write that ORs the channel bits into the current mode byte. It can
                // add channel bits but leaves any bits already set, including other mode bits,
                // unchanged.
                byte b = FIFO.SPI_Read(RA_TX_MODE, 1)[0];
                FIFO.SPI_Write(RA_TX_MODE, new byte[] { (byte)(b | (byte)value) }, 1);
            }
        }

        public byte[] SPI_Read(Int16 address, int count)
        {
            // A plain register read; unlike SPI_Write, it does not touch the transfer bit.
            return FIFO.SPI_Read(address, count);
        }

        public void SPI_Write(Int16 address, byte[] data, int len)
        {
            // Every raw register write is followed by the transfer-bit write, as in the property
            // setters.
            FIFO.SPI_Write(address, data, len);
            _WriteTransferBit();
        }

        #endregion

        #region IHardwareDevice Members


        public JESD204Interface JESD204
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        #region IHardwareDevice Members


        public JESD204Core Jesd204Core
        {
            get { throw new NotImplementedException(); }
        }

        #endregion


        #region IHardwareDevice Members


        public eFrameSyncMode FrameSyncMode
        {
            get
            {
                throw new NotImplementedException("Frame Sync is not supported on the DPGI/O");
            }
            set
            {
                throw new NotImplementedException("Frame Sync is not supported on the DPGI/O");
            }
        }

        #endregion

        #region IHardwareDevice Members


        public FRU_Collection FRU_Data
        {
            // Returns no FRU data.
            get { return null; }
        }

        #endregion

        #region IHardwareDevice Members


        public eLVDSPortWidth LVDSPortWidth
        {
            // Reports Automatic and ignores writes.
            get { return eLVDSPortWidth.Automatic; }
            set { }
        }

        #endregion

        #region IHardwareDevice Members


        public void SoftReset()
        {
            
        }

        #endregion

        #region IHardwareDevice Members


        public UInt32 WriteMemory(UInt32 address, byte[] sourceData, int dimNum)
        {
            throw new NotImplementedException();
        }

        public byte[] ReadMemory(UInt32 address, UInt32 numBytes, int dimNum)
        {
            throw new NotImplementedException();
        }

        public UInt32 MemoryTransferSize
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        #region IHardwareDevice Members


        public LvdsCore LvdsCore
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        #region IHardwareDevice Members

        public bool ResetPending
        {
            // Always reports that no reset is pending.
            get { return false; }
        }

        #endregion
    }
}
