// Plain stand-in for a controller board on USB, behind the SDP API stand-in: the one unit that the
// setting SDPAPI1_STANDIN_UNIT (environment) asks for, as "KIND [MAJOR.MINOR.MAINT.BUILD [yyyy-MM-dd]]",
// KIND being IXNEBEX3, SDPH1, ADS7V1, ADS7V2, ADS8V1, ADS8V2, ADS9V1 or ADS9V2 (firmware 0.0.0.0 of no
// date when not given). Without the setting no unit is listed. The unit keeps what is written to it
// (FPGA registers, FPGA memory, I2C devices, GPIO pins, vendor requests, bulk transfers) and answers reads with
// it; FPGA, flash and SDRAM images are taken from files that must exist. Its capture FPGA captures
// at once when started (register 0x140, bit 1: status 0x14A reports done and ready), and captured
// data (FPGA memory or a user command never written) are counting 16-bit words.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace sdpApi1
{
    internal sealed class StandInUnit
    {
        internal const string Setting = "SDPAPI1_STANDIN_UNIT";

        private static readonly Dictionary<string, int> Pids = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "IXNEBEX3", 0x7032 }, { "SDPH1", 0xB62B }, { "ADS7V1", 0xB62C }, { "ADS7V2", 0xB62D },
            { "ADS8V1", 0xB663 }, { "ADS8V2", 0xB62E }, { "ADS9V1", 0xB62F }, { "ADS9V2", 0xB666 }
        };

        private static StandInUnit current;

        private readonly Dictionary<uint, uint> registers = new Dictionary<uint, uint>();
        private readonly Dictionary<long, byte[]> memory = new Dictionary<long, byte[]>();
        private readonly Dictionary<int, byte[]> i2cDevices = new Dictionary<int, byte[]>();
        private readonly Dictionary<int, byte[]> vendorRequests = new Dictionary<int, byte[]>();
        private readonly Dictionary<uint, Array> userCommands = new Dictionary<uint, Array>();
        private readonly List<byte> bulk = new List<byte>();
        private int bulkReadPosition;

        private StandInUnit(string value, string kind, Version firmware, DateTime firmwareDate)
        {
            SettingValue = value;
            Kind = kind.ToUpperInvariant();
            Pid = Pids[kind];
            FirmwareVersion = firmware;
            FirmwareDate = firmwareDate;
            DevicePath = string.Format(CultureInfo.InvariantCulture, @"\\?\usb#vid_0456&pid_{0:x4}#standin0#{{63877f09-a790-11d4-a5f9-00902778e44f}}", Pid);
        }

        internal string SettingValue { get; private set; }

        internal string Kind { get; private set; }

        internal int Pid { get; private set; }

        internal string DevicePath { get; private set; }

        internal Version FirmwareVersion { get; private set; }

        internal DateTime FirmwareDate { get; private set; }

        /// <summary>FX3 boards (ADS8, ADS9) take header words; the Blackfin boards address/data words.</summary>
        internal bool IsFx3
        {
            get { return Kind.StartsWith("ADS8", StringComparison.Ordinal) || Kind.StartsWith("ADS9", StringComparison.Ordinal); }
        }

        internal bool FpgaLoaded { get; set; }

        /// <summary>The connector GPIO port: the pin levels and the pins that are outputs.</summary>
        internal byte GpioData { get; set; }

        internal byte GpioOutputs { get; set; }

        internal object Sync
        {
            get { return registers; }
        }

        /// <summary>
        /// The unit the setting asks for now; the same unit while the setting stays the same.
        /// </summary>
        internal static StandInUnit Requested()
        {
            string value = Environment.GetEnvironmentVariable(Setting);
            if (string.IsNullOrWhiteSpace(value))
            {
                current = null;
                return null;
            }

            if (current == null || current.SettingValue != value)
            {
                string[] parts = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (!Pids.ContainsKey(parts[0]))
                {
                    throw new ArgumentException("Unknown controller kind in " + Setting + ": " + parts[0]);
                }

                Version firmware = parts.Length > 1 ? Version.Parse(parts[1]) : new Version(0, 0, 0, 0);
                DateTime date = parts.Length > 2 ? DateTime.ParseExact(parts[2], "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.MinValue;
                current = new StandInUnit(value, parts[0], firmware, date);
            }

            return current;
        }

        internal static StandInUnit ByDeviceNumber(int devNum)
        {
            return devNum == 0 ? current : null;
        }

        internal static void RequireFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new FileNotFoundException("The image file was not found.", path);
            }
        }

        internal uint ReadRegister(uint address)
        {
            uint value;
            registers.TryGetValue(address, out value);
            return value;
        }

        internal void WriteRegister(uint address, uint value)
        {
            registers[address] = value;
            if ((address & 0xFFFF) == CaptureControl && (value & CaptureStart) != 0)
            {
                // The capture FPGA's capture ends at once: done (bit 2) and FIFO ready (bit 3), in the same map.
                uint status = (address & 0xFFFF0000) | CaptureStatus;
                registers[status] = ReadRegister(status) | 0xC;
            }
        }

        /// <summary>The capture FPGA's control register (start flag, bit 1) and status register.</summary>
        private const uint CaptureControl = 0x140, CaptureStart = 0x2, CaptureStatus = 0x14A;

        /// <summary>
        /// FPGA memory by port (or stream address): the bytes last written there; a port never written
        /// holds captured data (counting 16-bit words).
        /// </summary>
        internal void WriteMemory(long port, byte[] data)
        {
            memory[port] = data;
        }

        internal byte[] ReadMemory(long port, int length)
        {
            byte[] data;
            if (!memory.TryGetValue(port, out data))
            {
                return CountingWords(length);
            }

            byte[] result = new byte[length];
            if (data != null)
            {
                Array.Copy(data, result, Math.Min(length, data.Length));
            }

            return result;
        }

        /// <summary>
        /// An I2C device is a register file: a write sets the register pointer with its first byte
        /// and stores the rest from there; a read goes on from the pointer.
        /// </summary>
        internal void I2cWrite(int slave, byte[] data)
        {
            byte[] device = I2cDevice(slave);
            if (data.Length == 0)
            {
                return;
            }

            int pointer = data[0];
            for (int i = 1; i < data.Length; i++)
            {
                device[(pointer + i - 1) & 0xFF] = data[i];
            }

            device[256] = data[0];
        }

        internal byte[] I2cRead(int slave, int length)
        {
            byte[] device = I2cDevice(slave);
            byte[] result = new byte[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = device[(device[256] + i) & 0xFF];
            }

            return result;
        }

        internal void VendorOut(byte request, ushort value, ushort index, byte[] data)
        {
            vendorRequests[(request << 16) | index] = data != null && data.Length > 0 ? (byte[])data.Clone() : BitConverter.GetBytes(value);
        }

        internal void VendorIn(byte request, ushort index, byte[] data, int length)
        {
            byte[] stored;
            Array.Clear(data, 0, Math.Min(length, data.Length));
            if (vendorRequests.TryGetValue((request << 16) | index, out stored))
            {
                Array.Copy(stored, data, Math.Min(Math.Min(length, data.Length), stored.Length));
            }
        }

        /// <summary>
        /// A user command answers with the data last written with it; one that was never written (a
        /// capture command) answers with captured data: counting 16-bit words, as long as asked for.
        /// </summary>
        internal T[] UserCommand<T>(uint cmd, T[] writeData, int readLength) where T : struct
        {
            if (writeData != null && writeData.Length > 0)
            {
                userCommands[cmd] = (T[])writeData.Clone();
            }

            Array stored;
            T[] result = new T[readLength];
            if (userCommands.TryGetValue(cmd, out stored) && stored is T[])
            {
                Array.Copy(stored, result, Math.Min(readLength, stored.Length));
            }
            else if (!userCommands.ContainsKey(cmd))
            {
                byte[] words = CountingWords(Buffer.ByteLength(result));
                Buffer.BlockCopy(words, 0, result, 0, words.Length);
            }

            return result;
        }

        /// <summary>
        /// Captured data as the stand-in makes it: little-endian 16-bit words counting up from 0.
        /// </summary>
        internal static byte[] CountingWords(int byteCount)
        {
            byte[] data = new byte[byteCount];
            for (int i = 0; i < byteCount; i++)
            {
                data[i] = (byte)(i % 2 == 0 ? i / 2 : i / 512);
            }

            return data;
        }

        internal void BulkOut(byte[] data)
        {
            bulk.AddRange(data);
        }

        internal byte[] BulkIn(int count)
        {
            byte[] result = new byte[count];
            int available = Math.Max(0, Math.Min(count, bulk.Count - bulkReadPosition));
            bulk.CopyTo(bulkReadPosition, result, 0, available);
            bulkReadPosition += available;
            return result;
        }

        private byte[] I2cDevice(int slave)
        {
            byte[] device;
            if (!i2cDevices.TryGetValue(slave, out device))
            {
                // 256 registers and the register pointer.
                device = new byte[257];
                i2cDevices.Add(slave, device);
            }

            return device;
        }
    }
}
