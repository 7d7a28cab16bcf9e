// Plain stand-in for the FPGA, GPIO, SPI, I2C and asynchronous parallel ports of the SDP API, on the unit that the stand-in lists
// (StandInUnit). FPGA control words are taken as the callers form them: on the Blackfin boards
// (SDP-H1, ADS7) an address with bit 15 set for a read above 8 or 16 data bits; on the ADS8 an
// address above a write flag (0x100) and 8 data bits; on the ADS9 a two-word header (register
// write 0x2, register read 0x3, stream write 0x086, stream read 0x186, with the count less one)
// and the address; on the FX3 boards also the commands of the FPGA register IO (0x20000000, address,
// data to write; 0x30000000, address to read; several in one call). Registers and memory answer with
// what was written, and an FPGA image's lines "ADDRESS VALUE" (hex) are registers that its FPGA reports once
// loaded (its identity, the clocks it counts); on the Blackfin boards a bulk write moves the DDR buffer pointer PBUF_0 (registers
// 0x180 to 0x183, high byte first) on by the bytes it carries, as their FPGA does.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using sdpApi1.Enum;
using sdpApi1.FX3;
using sdpApi1.Peripherals;

namespace sdpApi1
{
    internal sealed class StandInFpga : IFpga, IFpgaPrivileged, IADS8Fpga
    {
        private readonly StandInUnit unit;
        private readonly float[] vadj = new float[16];
        private uint[] header;

        internal StandInFpga(StandInUnit unit)
        {
            this.unit = unit;
            ControlWordSize = 32;
        }

        public bool autoConfigVadj { get; set; }

        public int fpgaControlSClk { get; set; }

        public int ControlWordSize { get; set; }

        public int ebiuAMBCTL0 { get; set; }

        public void fpgaConfigStatus(ref bool configLoaded)
        {
            configLoaded = unit.FpgaLoaded;
        }

        public void doAutoConfVadj()
        {
        }

        public int programFpga(string programFilePath)
        {
            StandInUnit.RequireFile(programFilePath);
            // The image's lines "ADDRESS VALUE" (hex) are registers its FPGA reports once loaded, such as its identity.
            foreach (string[] pair in File.ReadLines(programFilePath).Select(l => l.Split(' ')).Where(p => p.Length == 2))
            {
                uint address, value;
                if (uint.TryParse(pair[0], NumberStyles.HexNumber, null, out address) && uint.TryParse(pair[1], NumberStyles.HexNumber, null, out value))
                {
                    unit.WriteRegister(address, value);
                }
            }

            unit.FpgaLoaded = true;
            return 0;
        }

        public int Control<T>(T[] writeData, int readLength, out T[] readData) where T : struct
        {
            uint[] words = writeData.Select(w => Convert.ToUInt32(w)).ToArray();
            uint[] read = null;
            int result = fpgaControl(words, readLength, ref read);
            readData = read.Select(r => (T)Convert.ChangeType(r, typeof(T))).ToArray();
            return result;
        }

        public int fpgaControl(uint[] writeData, int readLength, ref uint[] readData)
        {
            lock (unit.Sync)
            {
                readData = unit.IsFx3 && IsFx3RegisterCommands(writeData)
                    ? Fx3RegisterControl(writeData, readLength)
                    : unit.Kind.StartsWith("ADS9", StringComparison.Ordinal)
                        ? HeaderControl(writeData, readLength)
                        : WordControl(writeData, readLength);
            }

            return 0;
        }

        public int fpgaReadU16(int readLength, out ushort[] readData, int address)
        {
            readData = new ushort[readLength];
            return fpgaReadTo(readLength, readData, address);
        }

        public int fpgaReadTo<T>(int readLength, T[] readData, int address) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] bytes = unit.ReadMemory(StreamAddress(address), readLength * size);
            Buffer.BlockCopy(bytes, 0, readData, 0, Math.Min(bytes.Length, Buffer.ByteLength(readData)));
            return 0;
        }

        public void fpgaReadTo(long readLength, Stream target, int address)
        {
            byte[] bytes = unit.ReadMemory(StreamAddress(address), (int)readLength);
            target.Write(bytes, 0, bytes.Length);
        }

        public int fpgaWriteFrom<T>(T[] writeData, int address) where T : struct
        {
            byte[] bytes = new byte[Buffer.ByteLength(writeData)];
            Buffer.BlockCopy(writeData, 0, bytes, 0, bytes.Length);
            Written(StreamAddress(address), bytes);
            return 0;
        }

        public void fpgaWriteFrom(long length, Stream source, int address)
        {
            byte[] bytes = new byte[length];
            int read = 0;
            while (read < length)
            {
                int count = source.Read(bytes, read, (int)length - read);
                if (count == 0)
                {
                    break;
                }

                read += count;
            }

            Written(StreamAddress(address), bytes);
        }

        public float GetFMCVadjConfig(SdpConnector connector)
        {
            return vadj[(int)connector];
        }

        public void doFMCVadjConfig(SdpConnector connector, float voltage)
        {
            vadj[(int)connector] = voltage;
        }

        public void SetGpifMode(GpifMode mode)
        {
        }

        /// <summary>
        /// Memory goes to the port (endpoint) given, or on the ADS9 to the address of the last
        /// stream header.
        /// </summary>
        private long StreamAddress(int port)
        {
            if (header != null && (header[0] >> 20 == 0x086 || header[0] >> 20 == 0x186))
            {
                return 0x100000000L | header[1];
            }

            return port;
        }

        private void Written(long address, byte[] bytes)
        {
            lock (unit.Sync)
            {
                unit.WriteMemory(address, bytes);
                if (!unit.IsFx3)
                {
                    uint pointer = 0;
                    for (uint r = 0x180; r <= 0x183; r++)
                    {
                        pointer = (pointer << 8) | (unit.ReadRegister(r) & 0xFF);
                    }

                    pointer += (uint)bytes.Length;
                    for (uint r = 0x183; r >= 0x180; r--, pointer >>= 8)
                    {
                        unit.WriteRegister(r, pointer & 0xFF);
                    }
                }
            }
        }

        private uint[] WordControl(uint[] words, int readLength)
        {
            bool ads8 = unit.Kind.StartsWith("ADS8", StringComparison.Ordinal);
            int dataBits = ads8 ? 16 : ControlWordSize - 16;
            uint[] read = new uint[readLength];
            int r = 0;
            foreach (uint word in words)
            {
                uint address = word >> dataBits;
                uint data = word & ((1u << dataBits) - 1);
                bool isRead = ads8 ? (data & 0x100) == 0 : (address & 0x8000) != 0;
                if (!ads8)
                {
                    address &= 0x7FFF;
                }
                else
                {
                    data &= 0xFF;
                }

                if (isRead)
                {
                    if (r < read.Length)
                    {
                        read[r++] = unit.ReadRegister(address);
                    }
                }
                else
                {
                    unit.WriteRegister(address, data);
                }
            }

            return read;
        }

        /// <summary>
        /// The FX3 register commands of the FPGA register IO: a write is 0x20000000, address, data; a read is
        /// 0x30000000, address; several of them in one call.
        /// </summary>
        private static bool IsFx3RegisterCommands(uint[] words)
        {
            return words.Length >= 2
                && ((words[0] == 0x20000000 && words.Length % 3 == 0) || (words[0] == 0x30000000 && words.Length % 2 == 0));
        }

        private uint[] Fx3RegisterControl(uint[] words, int readLength)
        {
            uint[] read = new uint[readLength];
            int r = 0;
            for (int i = 0; i + 1 < words.Length;)
            {
                if (words[i] == 0x20000000 && i + 2 < words.Length)
                {
                    unit.WriteRegister(words[i + 1], words[i + 2]);
                    i += 3;
                }
                else
                {
                    if (r < read.Length)
                    {
                        read[r++] = unit.ReadRegister(words[i + 1]);
                    }

                    i += 2;
                }
            }

            return read;
        }

        private uint[] HeaderControl(uint[] words, int readLength)
        {
            uint[] read = new uint[readLength];
            if (header != null && header[0] >> 28 == 0x2)
            {
                // the data words of a register write header
                for (int i = 0; i < words.Length; i++)
                {
                    unit.WriteRegister(header[1] + (uint)i, words[i]);
                }

                header = null;
                return read;
            }

            header = words.Length >= 2 ? new[] { words[0], words[1] } : null;
            if (header != null && header[0] >> 28 == 0x3)
            {
                for (int i = 0; i < readLength; i++)
                {
                    read[i] = unit.ReadRegister(header[1] + (uint)i);
                }

                header = null;
            }

            return read;
        }
    }

    /// <summary>
    /// The asynchronous parallel port, with a register file on the bus as the parallel converters
    /// keep it: a word with bit 15 set writes its low 9 bits to the register in bits 9 to 14; a word
    /// without it selects that register, and a read answers with the selected register's address and
    /// data (the next one for each further word).
    /// </summary>
    internal sealed class StandInAsyncParallel : IAsyncParallel
    {
        /// <summary>The bus registers are kept beside the FPGA registers of the unit.</summary>
        private const uint BusRegisters = 0x80000000;

        private readonly StandInUnit unit;
        private uint selected;

        internal StandInAsyncParallel(StandInUnit unit)
        {
            this.unit = unit;
        }

        public int wrRdPulseWidth { get; set; }

        public int tCnvWait { get; set; }

        public int nChannels { get; set; }

        public bool intEnable { get; set; }

        public int frequency { get; set; }

        public int csPulseWidth { get; set; }

        public int cnvstWidth { get; set; }

        public bool cnvstPol { get; set; }

        public bool cnvstEnable { get; set; }

        public int addressIncr { get; set; }

        public int write(ushort[] writeData, int address)
        {
            lock (unit.Sync)
            {
                foreach (ushort word in writeData)
                {
                    uint register = (uint)(word >> 9) & 0x3F;
                    if ((word & 0x8000) != 0)
                    {
                        unit.WriteRegister(BusRegisters | register, (uint)word & 0x1FF);
                    }
                    else
                    {
                        selected = register;
                    }
                }
            }

            return 0;
        }

        public int read(int readLength, ref ushort[] readData, int address)
        {
            readData = new ushort[readLength];
            lock (unit.Sync)
            {
                for (int i = 0; i < readLength; i++)
                {
                    uint register = (selected + (uint)i) & 0x3F;
                    readData[i] = (ushort)((register << 9) | unit.ReadRegister(BusRegisters | register));
                }
            }

            return 0;
        }
    }

    /// <summary>
    /// The GPIO port of the connector: the output pins keep the levels last written; a read answers with them.
    /// </summary>
    internal sealed class StandInGpio : IGpio
    {
        private readonly StandInUnit unit;

        internal StandInGpio(StandInUnit unit)
        {
            this.unit = unit;
        }

        public int configOutput(byte pinMask)
        {
            unit.GpioOutputs |= pinMask;
            return 0;
        }

        public int configInput(byte pinMask)
        {
            unit.GpioOutputs &= (byte)~pinMask;
            return 0;
        }

        public int dataWrite(byte data)
        {
            unit.GpioData = (byte)((unit.GpioData & ~unit.GpioOutputs) | (data & unit.GpioOutputs));
            return 0;
        }

        public int dataRead(out byte data)
        {
            data = unit.GpioData;
            return 0;
        }
    }

    /// <summary>
    /// The SPI port of the connector. On the ADS7 and SDP-H1 boards it holds the unit's FPGA registers (the map of the
    /// FPGA control words) for words of 17 to 32 bits: the top 16 bits are the command (bit 15 the read flag, the rest
    /// the address), a write keeps the low bits as the register's value, a read answers them. The port has no chip
    /// select, so this one register file serves the whole bus. Shorter words, and the other units, read 0.
    /// </summary>
    internal sealed class StandInSpi : ISpi
    {
        private readonly StandInUnit unit;
        private readonly int wordSize;

        internal StandInSpi(StandInUnit unit, int wordSize)
        {
            this.unit = unit;
            this.wordSize = wordSize;
        }

        public int writeRead(uint[] writeData, out uint[] readData)
        {
            readData = new uint[writeData.Length];
            if (wordSize <= 16 || wordSize > 32 || !(unit.Kind.StartsWith("ADS7", StringComparison.Ordinal) || unit.Kind == "SDPH1"))
            {
                return 0;
            }

            int dataBits = wordSize - 16;
            uint dataMask = (uint)((1UL << dataBits) - 1);
            lock (unit.Sync)
            {
                for (int i = 0; i < writeData.Length; i++)
                {
                    uint command = (writeData[i] >> dataBits) & 0xFFFF;
                    if ((command & 0x8000) != 0)
                    {
                        readData[i] = unit.ReadRegister(command & 0x7FFF) & dataMask;
                    }
                    else
                    {
                        unit.WriteRegister(command, writeData[i] & dataMask);
                    }
                }
            }

            return 0;
        }
    }

    internal sealed class StandInI2c : II2c
    {
        private readonly StandInUnit unit;

        internal StandInI2c(StandInUnit unit)
        {
            this.unit = unit;
        }

        public byte bus { get; set; }

        public SdpConnector connector { get; set; }

        public byte slaveAddress { get; set; }

        public int sclFrequency { get; set; }

        public bool repeatStart { get; set; }

        public int write(byte[] writeData)
        {
            unit.I2cWrite(Slave, writeData);
            return 0;
        }

        public int read(int readLength, out byte[] readData)
        {
            readData = unit.I2cRead(Slave, readLength);
            return 0;
        }

        public int writeRead(byte[] writeData, int readLength, out byte[] readData)
        {
            write(writeData);
            return read(readLength, out readData);
        }

        public int readRegAddress8(byte regAddress, int readLength, out byte[] readData)
        {
            return writeRead(new[] { regAddress }, readLength, out readData);
        }

        private int Slave
        {
            get { return (bus << 8) | slaveAddress; }
        }
    }
}
