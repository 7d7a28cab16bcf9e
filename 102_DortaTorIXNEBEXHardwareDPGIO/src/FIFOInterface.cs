/*
 * Drives a USB-attached FIFO and SPI board by sending short command packets on bulk OUT endpoint 1
 * and reading replies on bulk IN endpoints. Fill commands load the FIFOs. Capture methods send a
 * one-byte selection through _CaptureBuffer and unpack the returned bytes into samples. The SPI
 * methods split register reads and writes into packets of at most 64 bytes. Two pieces of state
 * carry between calls: _output_width, which SelectOutputWidth sets and CaptureFIFO reads, and the
 * SPI channel and parameters stored by SPI_InitFW, which every SPI_Read and SPI_Write resends
 * first, so SPI_InitFW must run before any SPI transfer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using NationalInstruments.UI;
using NationalInstruments.UI.WaveformGraphSupport;
using NationalInstruments.VisaNS;

using DortaTor.Vector.Common.Interfaces;

namespace DortaTor.IXNEBEX.Hardware.DPGIO
{
    public class FIFOInterface
    {
        public enum FifoOutputWidth : int
        {
            FIFO_OW_16 = 0,
            FIFO_OW_18,
        }

        public enum InstModeConstants : int
        {
            FIFO_SPI_MODE8 = 0,
            FIFO_SPI_MODE16,
        }

        public enum ByteOrderConstants : int
        {
            FIFO_SPI_MSB = 0,
            FIFO_SPI_LSB,
        }

        /// <summary>
        /// Carries the three SPI settings. _InitSPIFirmware sends only LSBFirst and SDOActive to
        /// the firmware. LongInst decides between one and two instruction bytes in _SetAddressBytes
        /// and sets the packet header lengths in SPI_Read and SPI_Write.
        /// </summary>
        public struct FIFO_SPI_PARAMETERS
        {
            public InstModeConstants LongInst;         // 1 = 16 bit instructions
            public ByteOrderConstants LSBFirst;        // 1 = LSB first, 0 = MSB first
            public bool SDOActive;                  // 1 = Active SDO in 3-wire mode

            public FIFO_SPI_PARAMETERS(InstModeConstants LongInst, ByteOrderConstants LSBFirst, bool SDOActive)
            {
                this.LongInst = LongInst;
                this.LSBFirst = LSBFirst;
                this.SDOActive = SDOActive;
            }
        }

        #region Constants
        private const byte CMD_GET_VERSION = 0x00;
        private const byte CMD_SELECT_TOP_FIFO = 0x01;
        private const byte CMD_SELECT_BOTTOM_FIFO = 0x02;
        private const byte CMD_GET_FIFO_STATUS = 0x03;
        private const byte CMD_SELECT_2M_FIFO = 0x04;
        private const byte CMD_GET_FIFO_SIZE = 0x05;
        private const byte CMD_LEAD_LAG = 0x06;
        private const byte CMD_FILL_2M_FIFO = 0x07;
        private const byte CMD_FILL_AND_SUSPEND = 0x08;
        private const byte CMD_FILL_NO_SUSPEND = 0x09;
        private const byte CMD_FILL_NO_SUSPEND_FINISH = 0x0A;
        private const byte CMD_SINGLE_WORD_READ = 0x0B;
        private const byte CMD_CONTROL_ABCD = 0x0C;
        private const byte CMD_SPI_WRITE = 0x0D;
        private const byte CMD_SPI_READ = 0x0E;
        private const byte CMD_SPI_INIT = 0x0F;
        private const byte CMD_SET_FIFO_OW = 0x10;
        private const byte CMD_FILL_STREAM = 0x11;
        private const byte CMD_FPGA_CONFIG_SELECTMAP = 0x12;
        private const byte CMD_FPGA_CONFIG_END = 0x13;
        private const byte CMD_CTRL_USB = 0x14;
        private const byte CMD_SETUP_RAM_WRITE = 0x15;
        private const byte CMD_FPGA_CONFIG_ALTERA_START = 0x16;
        private const byte CMD_SELECT_TOP_RAM = 0x81;
        private const byte CMD_SELECT_BOTTOM_RAM = 0x82;

        private const byte FIFO_CH_A = 0x01;
        private const byte FIFO_CH_B = 0x02;
        private const byte FIFO5_FULL_CH_A = 0x10;
        private const byte FIFO5_FULL_CH_B = 0x02;

        /// <summary>
        /// Captures are requested in whole multiples of this size, with one block as the minimum.
        /// SRAM and BHB captures ask for one extra block at the front.
        /// </summary>
        private const int BUFFER_SIZE = 512;
        /// <summary>
        /// Marks a capture as SRAM both in the FIFOChannel argument and in the selection byte that
        /// is sent. SPI_ReadChannelParam also uses it as the 0x80 mask for SDOActive.
        /// </summary>
        private const int SRAM = 0x80;
        #endregion

        internal UsbRaw usb;
        /// <summary>
        /// CaptureFIFO reads this to use 4 bytes per sample at 18-bit width and 2 bytes otherwise.
        /// Only SelectOutputWidth changes it.
        /// </summary>
        private FifoOutputWidth _output_width = FifoOutputWidth.FIFO_OW_16;
        private FIFO_SPI_PARAMETERS _spi_param;
        /// <summary>
        /// Stays 0 until SPI_InitFW runs, and _InitSPIFirmware rejects 0. SPI_Read and SPI_Write
        /// therefore throw ArgumentOutOfRangeException if called before SPI_InitFW.
        /// </summary>
        private short _spi_channel = 0;

        public FIFOInterface(UsbRaw usb)
        {
            this.usb = usb;
        }

        private void _Swap(ref byte x, ref byte y)
        {
            byte temp = x;
            x = y;
            y = temp;
        }

        /// <summary>
        /// Sends a four-byte init packet: the opcode, a one-hot channel mask, the LSB-first flag
        /// and the SDO flag. Example: channel 1 gives mask 1 &lt;&lt; 2 = 0x04, channel 3 gives
        /// 0x10 and channel 5 gives 0x40. A channel outside 1 to 5 throws before anything is
        /// written.
        /// </summary>
        private void _InitSPIFirmware(short channel, FIFO_SPI_PARAMETERS param)
        {
            byte[] cmd_msg = new byte[4];

            cmd_msg[0] = CMD_SPI_INIT;

            if ((channel < 1) || (channel > 5))
            {
                throw new ArgumentOutOfRangeException("Channel number must be between 1 and 5 (inclusive).");
            }
            cmd_msg[1] = (byte)(1 << (channel + 1));

            cmd_msg[2] = (byte)((param.LSBFirst == ByteOrderConstants.FIFO_SPI_LSB) ? 1 : 0);
            cmd_msg[3] = (byte)((param.SDOActive) ? 1 : 0);

            // Send
            usb.BulkOutPipe = 0x01;
            usb.Write(cmd_msg);
        }

        /// <summary>
        /// Writes the SPI instruction for one transfer into buffer at start_pos and returns the
        /// index just past it. Bit 7 is the read flag. Bits 6 and 5 hold the data count minus one,
        /// capped at 3. The remaining low bits hold the address. In 8-bit mode this is one byte
        /// carrying the low 6 address bits; in 16-bit mode it is two bytes.
        /// </summary>
        private int _SetAddressBytes(byte[] buffer, FIFO_SPI_PARAMETERS SPI, short address, short read, int data_count, int start_pos)
        {
            byte inst1, inst2;

            // Max of 4 data values may be sent per transaction.
            byte count = (data_count > 4) ? (byte)(3) : (byte)(data_count - 1);

            // READ or NOT READ
            byte readencoded = (read == 1) ? (byte)1 : (byte)0;

            if (SPI.LongInst == InstModeConstants.FIFO_SPI_MODE8)
            {
                // Encode address and count.
                buffer[start_pos] = (byte)((readencoded << 7) | (count << 5) | (address & 0x3F));

                return start_pos + 1;
            }
            else
            {
                // Encode address and count
                inst1 = (byte)((readencoded << 7) | (count << 5) | ((address & 0x3F00) >> 8));
                inst2 = (byte)(address & 0xFF);

                // Example: a one-byte read of address 0x0060 in 16-bit mode gives inst1 = 0x80 and
                // inst2 = 0x60. MSB order writes 0x80 then 0x60, and LSB order swaps them.
                if (SPI.LSBFirst == ByteOrderConstants.FIFO_SPI_LSB)
                {
                    buffer[start_pos] = inst2;
                    buffer[start_pos + 1] = inst1;
                }
                else
                {
                    buffer[start_pos] = inst1;
                    buffer[start_pos + 1] = inst2;
                }
                return start_pos + 2;
            }
        }

        /// <summary>
        /// Sends ch_sel alone as the command, then reads and discards one status reply from IN
        /// endpoint 1. It then reads count bytes of data from IN endpoint 6. Any exception from
        /// these steps is replaced by ERR_FIFO_CAPTURE, so callers see only that type and not the
        /// original cause.
        /// </summary>
        private byte[] _CaptureBuffer(int count /* Should be a multiple of 512 */, byte ch_sel)
        {
            // Command message
            byte[] buffer = new byte[] { ch_sel };

            // Send Command
            try
            {
                usb.BulkOutPipe = 0x01;
                usb.Write(buffer);
                usb.BulkInPipe = (short)(0x80 + 1);
                byte[] status = usb.ReadByteArray();

                // Get Data
                usb.BulkInPipe = (short)(0x80 + 6);
                return usb.ReadByteArray(count);
            }
            catch (Exception)
            { throw new ERR_FIFO_CAPTURE(); }
        }

        #region FIFO Command Suite

        /// <summary>
        /// Uses a standard GET_DESCRIPTOR request for a string descriptor: type 3 goes in the high
        /// byte and index in the low byte, with up to 255 bytes returned. The first two bytes are
        /// the descriptor length and type, so decoding starts at offset 2 as UTF-16LE text.
        /// </summary>
        internal string FWVersion(short index)
        {
            byte[] temp = usb.ControlIn(0x80, 0x06, (short)(0x0300 | index), 0x0000, 0xFF);

            string version = Encoding.Unicode.GetString(temp, 2, temp.Length - 2);

            return version;
        }

        /// <summary>
        /// Issues a vendor-specific, device-to-host control request with request code 0xA2 and
        /// returns up to length bytes.
        /// </summary>
        internal byte[] GetEEPROMBytes(short length)
        {
            return usb.ControlIn((short)(0xC0), (short)(0xA2), (short)(0x00), (short)(0x00), length);
        }

        internal void SelectOutputWidth(FifoOutputWidth mode)
        {
            // Command
            byte[] buffer = new byte[2];
            buffer[0] = CMD_SET_FIFO_OW;
            // The firmware takes 0xFF for 18-bit width and 0x00 otherwise. _output_width is
            // updated once the command has been sent.
            buffer[1] = (mode == FifoOutputWidth.FIFO_OW_18) ? (byte)(0xff) : (byte)(0x00);

            // Send
            usb.BulkOutPipe = 0x01;
            usb.Write(buffer);
            // Set only after Write returns, so a send that throws leaves the previous width in
            // place for CaptureFIFO.
            _output_width = mode;
        }

        /// <summary>
        /// FIFOChannel -1 takes the BHB path. Otherwise channel bit 0x01 maps to status bit 0x10
        /// and channel bit 0x02 maps to status bit 0x02. The result is true when none of the mapped
        /// status bits are set. A channel with neither bit gives an empty mask and always returns
        /// true.
        /// </summary>
        internal bool GetFIFOFullFlag(short FIFOChannel)
        {
            if (FIFOChannel == -1) return GetBHBFullFlag();

            byte fulldata = (byte)((((FIFOChannel & FIFO_CH_A) != 0) ? FIFO5_FULL_CH_A : 0x00) |
                                    (((FIFOChannel & FIFO_CH_B) != 0) ? FIFO5_FULL_CH_B : 0x00));

            byte status = GetStatus();
            return ((status & fulldata) == 0) ? true : false;
        }

        /// <summary>
        /// Sends a two-byte fill-and-suspend command whose second byte stays 0. No reply is read
        /// before the optional wait.
        /// </summary>
        internal void FillFIFOs(int delay_ms)
        {
            // Fill the FIFOs
            byte[] buffer = new byte[2];

            buffer[0] = CMD_FILL_AND_SUSPEND;

            // Send the command
            usb.BulkOutPipe = 0x01;
            usb.Write(buffer);

            if (delay_ms > 0)
            {
                System.Threading.Thread.Sleep(delay_ms);
            }
        }

        /// <summary>
        /// One-byte fill command without suspend. Rx.Receive follows it with FillNoSuspendFinish
        /// before capturing.
        /// </summary>
        internal void FillNoSuspend(int delay_ms)
        {
            usb.BulkOutPipe = 0x01;
            usb.Write(new byte[] { CMD_FILL_NO_SUSPEND });

            if (delay_ms > 0)
            {
                System.Threading.Thread.Sleep(delay_ms);
            }
        }

        internal void FillNoSuspendFinish()
        {
            usb.BulkOutPipe = 0x01;
            usb.Write(new byte[] { CMD_FILL_NO_SUSPEND_FINISH });
        }

        /// <summary>
        /// Returns numSamples values from the chosen FIFO, with -1 going to CaptureBHB. The byte
        /// count is 4 bytes per sample at 18-bit width or 2 otherwise, rounded up to a multiple of
        /// 512 with 512 as the minimum. Example: 1000 samples at 16-bit need 2000 bytes, which
        /// rounds to 2048. Zero samples still request 512 bytes.
        /// </summary>
        internal int[] CaptureFIFO(int numSamples, short FIFOChannel)
        {
            if (FIFOChannel == -1) return CaptureBHB(numSamples);

            int byteCount = numSamples * ((_output_width == FifoOutputWidth.FIFO_OW_18) ? 4 : 2);

            // A channel with bit 0x02 set, such as 0x82, sends 0x01. Every other channel sends
            // 0x02.
            byte ch_sel = (byte)((FIFOChannel & FIFO_CH_B) == FIFO_CH_B ? 0x01 : 0x02); // Opposite of FIFO channel

            // Minimum and multiple of 512 for capturing
            byteCount = (int)(System.Math.Max(System.Math.Ceiling(((double)byteCount) / (double)BUFFER_SIZE) * (double)BUFFER_SIZE, (double)BUFFER_SIZE));

            int[] iqfifo = new int[numSamples];
            // SRAM captures ask for one extra 512-byte block and begin decoding at offset 512.
            // They read little-endian 16-bit pairs whatever _output_width is.
            if ((FIFOChannel & SRAM) == SRAM)
            {
                ch_sel |= SRAM; // SRAM flag

                byte[] bytefifo = _CaptureBuffer(byteCount + BUFFER_SIZE, ch_sel);
                int j = 0;

                //Convert and store the data.
                int i = BUFFER_SIZE;
                while (j < numSamples)
                {
                    iqfifo[j] = bytefifo[i + 1] << 8 | bytefifo[i];

                    j++;
                    i = i + 2;
                }
            }
            else
            {
                byte[] bytefifo = _CaptureBuffer(byteCount, ch_sel);

                if (_output_width == FifoOutputWidth.FIFO_OW_18)
                {
                    // Store and convert result bytes to ints
                    // Note that we have assumed that data is in signed format
                    // and we have to convert it to integer accordingly
                    // please refer the datasheet of the part for details.
                    // DortaTor.AD9963 - 32 bit format for each sample is as follows
                    // MSB
                    // 0 * * * 0 * * * 0 * * * 0 * * *
                    // 0 * * * 0 * * * 0 * * c * * * *
                    // B3[7:0] - B2[7:0] - B1[0] - B0[0] B1[7:1] - B0[7:1]

                    int j = 0;
                    int i = 0;
                    while (j < numSamples)
                    {
                        // Each sample packs two 9-bit halves. Byte 0 goes to bits 16..9 with bit 0
                        // of byte 1 at bit 17. Byte 2 goes to bits 7..0 with bit 0 of byte 3 at
                        // bit 8. As built, values range from 0 to 0x3FFFF and no sign extension
                        // happens here.
                        iqfifo[j] = ((bytefifo[i + 1] & 0x01) << 17) | (bytefifo[i] << 9) | // Q Data and Flag
                                    ((bytefifo[i + 3] & 0x01) << 8) | (bytefifo[i + 2]);    // I Data and Flag

                        j++;
                        i = i + 4;
                    }
                }
                else
                {
                    //Convert and store the data.
                    int j = 0;
                    int i = 0;
                    while (j < numSamples)
                    {
                        // Little-endian pair: bytes 0x34 then 0x12 give 0x1234.
                        iqfifo[j] = (bytefifo[i + 1] << 8) | bytefifo[i];

                        j++;
                        i = i + 2;
                    }
                }
            }
            return iqfifo;
        }

        /// <summary>
        /// Uses the same channel selection, rounding and SRAM flag as CaptureFIFO but returns raw
        /// bytes. In the SRAM case the leading 512-byte block is kept, so data starts at index 512
        /// and the array is longer than numBytes.
        /// </summary>
        internal byte[] CaptureFIFO_Bytes(int numBytes, short FIFOChannel)
        {
            if (FIFOChannel == -1) return CaptureBHB_Bytes(numBytes);

            int byteCount = numBytes;

            byte ch_sel = (byte)((FIFOChannel & FIFO_CH_B) == FIFO_CH_B ? 0x01 : 0x02); // Opposite of FIFO channel

            // Minimum and multiple of 512 for capturing
            byteCount = (int)(System.Math.Max(System.Math.Ceiling(((double)byteCount) / (double)BUFFER_SIZE) * (double)BUFFER_SIZE, (double)BUFFER_SIZE));

            if ((FIFOChannel & SRAM) == SRAM)
            {
                ch_sel |= SRAM; // SRAM flag

                return _CaptureBuffer(byteCount + BUFFER_SIZE, ch_sel);
            }
            else return _CaptureBuffer(byteCount, ch_sel);
        }

        /// <summary>
        /// Forwards unchanged. The 18-bit unpacking happens only if SelectOutputWidth last set
        /// FIFO_OW_18.
        /// </summary>
        internal int[] CaptureFIFO_18(int numSamples, short FIFOChannel)
        {
            return CaptureFIFO(numSamples, FIFOChannel);
        }

        /// <summary>
        /// Returns true when status bit 0x02 is set, which is the opposite sense of the test in
        /// GetFIFOFullFlag.
        /// </summary>
        internal bool GetBHBFullFlag()
        {
            byte buffer = 0, fulldata = 0x02;
            buffer = GetStatus();
            return ((buffer & fulldata) == 0) ? false : true;
        }

        /// <summary>
        /// Unlike FillFIFOs, this reads a two-byte acknowledgement from IN endpoint 1 before the
        /// optional delay. The content of the acknowledgement is not checked.
        /// </summary>
        internal void FillBHB(int delay_ms)
        {
            // Send the command
            usb.BulkOutPipe = 0x01;
            usb.Write(new byte[] { CMD_FILL_2M_FIFO });

            // Receive the ACK
            usb.BulkInPipe = (short)(0x80 + 1);
            usb.ReadByteArray(2);

            if (delay_ms > 0)
            {
                System.Threading.Thread.Sleep(delay_ms);
            }
        }

        /// <summary>
        /// Uses selection byte 0x07 and 2 bytes per sample. It requests one extra 512-byte block
        /// and skips it while decoding little-endian pairs.
        /// </summary>
        internal int[] CaptureBHB(int numSamples)
        {
            int byteCount = numSamples * 2;
            byte ch_sel = 0x07;

            // Minimum and multiple of 512 for capturing
            byteCount = (int)(System.Math.Max(System.Math.Ceiling(((double)byteCount) / (double)BUFFER_SIZE) * (double)BUFFER_SIZE, (double)BUFFER_SIZE));

            byte[] bytefifo = _CaptureBuffer(byteCount + BUFFER_SIZE, ch_sel);
            int[] iqfifo = new int[numSamples];
            int j = 0;

            //Convert and store the data.
            int i = BUFFER_SIZE;
            while (j < numSamples)
            {
                iqfifo[j] = bytefifo[i + 1] << 8 | bytefifo[i];

                j++;
                i = i + 2;
            }
            return iqfifo;
        }

        /// <summary>
        /// Returns the whole buffer, including the leading 512-byte block that CaptureBHB skips.
        /// </summary>
        internal byte[] CaptureBHB_Bytes(int numBytes)
        {
            int byteCount = numBytes;
            byte ch_sel = 0x07;

            // Minimum and multiple of 512 for capturing
            byteCount = (int)(System.Math.Max(System.Math.Ceiling(((double)byteCount) / (double)BUFFER_SIZE) * (double)BUFFER_SIZE, (double)BUFFER_SIZE));

            byte[] bytefifo = _CaptureBuffer(byteCount + BUFFER_SIZE, ch_sel);

            return bytefifo;
        }

        /// <summary>
        /// One-byte status query that returns the first byte of the reply from IN endpoint 1. Both
        /// full-flag methods depend on it.
        /// </summary>
        internal byte GetStatus()
        {
            // Send the command
            usb.BulkOutPipe = 0x01;
            usb.Write(new byte[] { CMD_GET_FIFO_STATUS });

            // Receive the response
            usb.BulkInPipe = (short)(0x80 + 1);
            byte[] result = usb.ReadByteArray(1);
            return result[0];
        }

        /// <summary>
        /// Packs the low bit of each argument into bits 0..3, with A lowest. Example: A=1, B=0,
        /// C=1, D=1 gives 0x0D.
        /// </summary>
        internal void ControlABCD(short A, short B, short C, short D)
        {
            byte[] buffer = new byte[2];
            buffer[0] = CMD_CONTROL_ABCD;
            buffer[1] = (byte)(((D & 0x01) << 3) | ((C & 0x01) << 2) | ((B & 0x01) << 1) | ((A & 0x01)));

            // Send the command
            usb.BulkOutPipe = 0x01;
            usb.Write(buffer);
        }

        /// <summary>
        /// Same packing for five lines, usb1 in bit 0 up to usb5 in bit 4. Higher bits of each
        /// argument are ignored.
        /// </summary>
        internal void ControlUSB_IO(short usb1, short usb2, short usb3, short usb4, short usb5)
        {
            byte[] buffer = new byte[2];
            buffer[0] = CMD_CTRL_USB;
            buffer[1] = (byte)(((usb5 & 0x01) << 4) | ((usb4 & 0x01) << 3) | ((usb3 & 0x01) << 2) | ((usb2 & 0x01) << 1) | ((usb1 & 0x01)));

            // Send the command
            usb.BulkOutPipe = 0x01;
            usb.Write(buffer);
        }

        /// <summary>
        /// Initializes the firmware first and stores the channel and parameters afterwards, so if
        /// the init throws the earlier stored values remain. Every later SPI_Read and SPI_Write
        /// resends the stored values.
        /// </summary>
        internal void SPI_InitFW(short channel, FIFO_SPI_PARAMETERS param)
        {
            _InitSPIFirmware(channel, param);

            _spi_param = param;
            _spi_channel = channel;
        }

        /// <summary>
        /// Writes the settings to SPI register 0. Each setting sets a pair of bits placed
        /// symmetrically about the middle of the byte: 0x18 is bits 3 and 4, 0x42 is bits 1 and 6,
        /// and 0x81 is bits 0 and 7. The byte therefore has the same value whichever end is shifted
        /// first. The transfer uses the parameters stored by SPI_InitFW, not param.
        /// </summary>
        internal void SPI_InitChannel(FIFO_SPI_PARAMETERS param)
        {
            byte[] local = new byte[] { (byte)((param.LongInst == InstModeConstants.FIFO_SPI_MODE16 ? 0x18 : 0x00) |
                                               (param.LSBFirst == ByteOrderConstants.FIFO_SPI_LSB ? 0x42 : 0x00) |
                                               (param.SDOActive ? 0x81 : 0x00)) };
            SPI_Write(0x0000, local, 1);
        }

        /// <summary>
        /// Returns parameters that are currently active
        /// in the current channel.
        /// </summary>
        /// <returns>FIFO_SPI_PARAMETERS</returns>
        internal FIFO_SPI_PARAMETERS SPI_ReadChannelParam()
        {
            // Decodes bits 3, 6 and 7 of register 0, one bit from each pair that SPI_InitChannel
            // sets.
            byte local = SPI_Read(0x0000, 1)[0];

            // Return parameters.
            return new FIFO_SPI_PARAMETERS
            {
                LongInst = ((local & 0x08) == 0x08) ? InstModeConstants.FIFO_SPI_MODE16 : InstModeConstants.FIFO_SPI_MODE8,
                LSBFirst = ((local & 0x40) == 0x40) ? ByteOrderConstants.FIFO_SPI_LSB : ByteOrderConstants.FIFO_SPI_MSB,
                SDOActive = ((local & SRAM) == SRAM)
            };
        }

        /// <summary>
        /// Reads register 0, writes it back with bits 0x24 set, then writes it with those bits
        /// cleared. The XOR clears them because the line before has just set them.
        /// </summary>
        internal void SPI_ResetChannel()
        {
            byte local = SPI_Read(0x0000, 1)[0]; // Get Parameters
            local |= 0x24;
            SPI_Write(0x0000, new byte[] { local }, 1);
            local ^= 0x24;
            SPI_Write(0x0000, new byte[] { local }, 1);
        }

        /// <summary>
        /// Reads length bytes starting at address in chunks of at most 64. cmd_data holds the
        /// opcode, the chunk byte count, and then one or two instruction bytes from
        /// _SetAddressBytes starting at index 2. Each reply from ReadByteArray is copied into
        /// returns, so it has to fit in the space from the chunk's start.
        /// </summary>
        internal byte[] SPI_Read(short address, int length)
        {
            // Properly initialize the firmware.
            _InitSPIFirmware(_spi_channel, _spi_param);

            int count = 0;
            int inst_length = (_spi_param.LongInst == InstModeConstants.FIFO_SPI_MODE8) ? 3 : 4;
            byte[] cmd_data = new byte[inst_length];
            byte[] returns = new byte[length];

            cmd_data[0] = CMD_SPI_READ; // Send SPI read command.

            // Max length
            int max_length = 64;

            // LSB-first reads walk upward: the chunk starting at i is addressed at address + i and
            // lands at returns[i].
            if (_spi_param.LSBFirst == ByteOrderConstants.FIFO_SPI_LSB)
            {
                for (int i = 0; i < length; i += max_length)
                {
                    // Maximum allowed length per USB transfer
                    count = System.Math.Min(length - i, max_length);

                    cmd_data[1] = (byte)(count & 0xFF);
                    this._SetAddressBytes(cmd_data, _spi_param, (short)(address + i), 1, count, 2);

                    usb.BulkOutPipe = 0x01;
                    usb.Write(cmd_data);
                    usb.BulkInPipe = (short)(0x80 + 1);
                    usb.ReadByteArray().CopyTo(returns, i);
                }
            }
            else
            {
                // MSB-first reads walk down from the last byte. Each chunk is addressed at its
                // highest address, copied into the span ending at i, then reversed in place.
                // Example: length 100 gives a 64-byte chunk addressed at address + 99 that fills
                // 36..99, then a 36-byte chunk at address + 35 that fills 0..35.
                for (int i = length - 1; i >= 0; i -= max_length)
                {
                    // Maximum allowed length per USB transfer
                    count = System.Math.Min((i + 1), max_length);

                    cmd_data[1] = (byte)(count & 0xFF);

                    this._SetAddressBytes(cmd_data, _spi_param, (short)(address + i), 1, count, 2);

                    usb.BulkOutPipe = 0x01;
                    usb.Write(cmd_data);
                    usb.BulkInPipe = (short)(0x80 + 1);
                    usb.ReadByteArray().CopyTo(returns, i - count + 1);

                    for (int j = 0; j < System.Math.Floor((double)count / 2.0); j++)
                    {
                        this._Swap(ref returns[i - count + 1 + j], ref returns[i - j]);
                    }
                }
            }

            return returns;
        }

        /// <summary>
        /// Each packet is the opcode, one or two instruction bytes and the data, with no count
        /// byte, and is held to 64 bytes. That leaves 62 data bytes per packet in 8-bit mode and 61
        /// in 16-bit mode. buffer is sized for the whole write and reused, and Take trims each
        /// packet to its header plus its own count.
        /// </summary>
        internal void SPI_Write(short address, byte[] data, int length)
        {
            _InitSPIFirmware(_spi_channel, _spi_param);

            // Max length
            int max_length = 64;
            int inst_length = (_spi_param.LongInst == InstModeConstants.FIFO_SPI_MODE8) ? 2 : 3;
            int count = length; // Data length

            byte[] buffer = new byte[inst_length + count];
            buffer[0] = CMD_SPI_WRITE;

            int i, j;
            if (_spi_param.LSBFirst == ByteOrderConstants.FIFO_SPI_LSB)
            {
                for (i = 0; i < length; i += max_length - inst_length)
                {
                    count = System.Math.Min(length - i, max_length - inst_length);

                    _SetAddressBytes(buffer, _spi_param, (short)(address + i), 0, count, 1);

                    for (j = 0; j < count; j++)
                    {
                        buffer[inst_length + j] = data[i + j];
                    }

                    usb.BulkOutPipe = 0x01;
                    usb.Write(buffer.Take(inst_length + count).ToArray());
                }
            }
            else
            {
                // MSB-first writes start from the end. Each packet is addressed at address + i and
                // carries data[i], data[i-1] and so on, in that order. Example: length 70 in
                // 16-bit mode sends data[69..9] at address + 69, then data[8..0] at address + 8.
                for (i = length - 1; i >= 0; i -= max_length - inst_length)
                {
                    count = System.Math.Min(i + 1, max_length - inst_length);

                    _SetAddressBytes(buffer, _spi_param, (short)(address + i), 0, count, 1);

                    for (j = 0; j < count; j++)
                    {
                        buffer[inst_length + j] = data[i - j];
                    }

                    usb.BulkOutPipe = 0x01;
                    usb.Write(buffer.Take(inst_length + count).ToArray());
                }
            }
        }
        #endregion

        /// <summary>
        /// Sends 0x81 as the selection byte and asks for exactly length*2 bytes, with no rounding
        /// to 512. Samples are big-endian pairs, the reverse of CaptureFIFO: bytes 0x12 then 0x34
        /// give 0x1234.
        /// </summary>
        internal int[] Tx_ReadData(int length)
        {
            var endpoint = 0x80 + 1;

            // Packet captures two bytes per I or Q sample
            var raw_data = _CaptureBuffer(length * 2, (byte)endpoint);
            var ret_val = new int[length];

            for (int i = 0; i < length; i++)
            {
                ret_val[i] = (raw_data[2 * i] << 8) | raw_data[(2 * i) + 1];
            }

            return ret_val;
        }
    }

    class ERR_STATUS : Exception
    {
        public ERR_STATUS() : base() { }
    }

    class ERR_FIFO_FILL : Exception
    {
        public ERR_FIFO_FILL() : base() { }
    }

    class ERR_FIFO_FINISH : Exception
    {
        public ERR_FIFO_FINISH() : base() { }
    }

    /// <summary>
    /// _CaptureBuffer throws this in place of any capture failure. Like the other ERR_ types here,
    /// it carries no message and no inner exception.
    /// </summary>
    class ERR_FIFO_CAPTURE : Exception
    {
        public ERR_FIFO_CAPTURE() : base() { }
    }

    class ERR_BHB_FILL : Exception
    {
        public ERR_BHB_FILL() : base() { }
    }

    class ERR_BHB_FINISH : Exception
    {
        public ERR_BHB_FINISH() : base() { }
    }

    class ERR_BHB_CAPTURE : Exception
    {
        public ERR_BHB_CAPTURE() : base() { }
    }

    class ERR_SPI_INIT : Exception
    {
        public ERR_SPI_INIT() : base() { }
    }

    class ERR_SPI_NEED_INIT : Exception
    {
        public ERR_SPI_NEED_INIT() : base() { }
    }

    class ERR_SPI_READ : Exception
    {
        public ERR_SPI_READ() : base() { }
    }

    class ERR_SPI_WRITE : Exception
    {
        public ERR_SPI_WRITE() : base() { }
    }

    class ERR_SPI_MESSAGE : Exception
    {
        public ERR_SPI_MESSAGE() : base() { }
    }

    class ERR_CONTROL_ABCD : Exception
    {
        public ERR_CONTROL_ABCD() : base() { }
    }

    class ERR_SET_OUTPUT_WIDTH : Exception
    {
        public ERR_SET_OUTPUT_WIDTH() : base() { }
    }

    class ERR_SPI_NO_SUPPORT : Exception
    {
        public ERR_SPI_NO_SUPPORT() : base() { }
    }

    class ERR_FILE_NOT_FOUND : Exception
    {
        public ERR_FILE_NOT_FOUND() : base() { }
    }

    class ERR_SET_CONFIGURE : Exception
    {
        public ERR_SET_CONFIGURE() : base() { }
    }

    class ERR_CTRL_USB : Exception
    {
        public ERR_CTRL_USB() : base() { }
    }
}
