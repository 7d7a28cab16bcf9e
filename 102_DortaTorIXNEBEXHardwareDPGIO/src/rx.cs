/*
 * Controls the receive side of the board through a shared FIFOInterface. Receive fills the FIFO
 * and captures samples, while the properties read or change FPGA registers over SPI. Each register
 * property first calls Select with CS_FPGA, which reinitializes the SPI firmware for 16-bit
 * instructions, MSB first, with SDO active. Setters then write 1 to register 0xFF through
 * _WriteTransferBit.
 */
using System;
using NationalInstruments.VisaNS;

namespace DortaTor.IXNEBEX.Hardware.DPGIO
{
    public class Rx
    {
        private const short RA_HD_CONFIG = 0x0A;

        private const short RA_RX_MODE = 0x50;

        private const short RA_RX_CLK_FREQ_0 = 0x60;
        private const short RA_RX_CLK_FREQ_1 = 0x61;
        private const short RA_RX_CLK_FREQ_2 = 0x62;
        private const short RA_RX_CLK_FREQ_3 = 0x63;

        private const short RA_RX_CLK_PHASE_0 = 0x70;
        private const short RA_RX_CLK_PHASE_1 = 0x71;
        
        public enum SPIChipSelect : int
        {
            None = 0,
            CSB_1, CSB_2, CSB_3, CSB_4, CS_FPGA
        }

        private FIFOInterface FIFO;

        private SPIChipSelect _chip_select;

        internal int numSamples = 8192;

        public Rx(FIFOInterface FIFO)
        {
            this.FIFO = FIFO;
        }

        /// <summary>
        /// Fills without suspend, waits 30 ms and finishes the fill. It then captures numSamples*2
        /// values from channel 130 (0x82), which is the SRAM bit plus channel bit 0x02. Selection
        /// byte 0x81 is sent and the first 512 bytes are skipped. With the default of 8192, that
        /// gives 16384 values.
        /// </summary>
        public int[] Receive()
        {
            FIFO.FillNoSuspend(30);
            FIFO.FillNoSuspendFinish();
            return FIFO.CaptureFIFO(numSamples * 2, 130);
        }

        public int ReceiveDataRate
        {
            get
            {
                byte data = 0x00;

                Select(SPIChipSelect.CS_FPGA);
                data = Read(RA_RX_MODE);
                data &= 0x01;
                return data;
            }
            // Read-modify-write of RA_RX_MODE: only bit 0 changes, taking the low bit of value.
            set
            {
                byte data = 0x00;

                Select(SPIChipSelect.CS_FPGA);
                data = Read(RA_RX_MODE);
                data &= 0xFE;
                data |= (byte)(value & 0x01);
                Write(RA_RX_MODE, data);
                _WriteTransferBit();
            }
        }

        public int NumberOfSamples
        {
            get { return numSamples; }
            set { numSamples = value; }
        }

        /// <summary>
        /// The enum value becomes the firmware channel, CSB_1 as 1 through CS_FPGA as 5. This
        /// matches the 1 to 5 range that _InitSPIFirmware accepts.
        /// </summary>
        public void Select(SPIChipSelect chip_select)
        {
            if (chip_select != SPIChipSelect.None)
            {
                FIFOInterface.FIFO_SPI_PARAMETERS param = new FIFOInterface.FIFO_SPI_PARAMETERS(
                    FIFOInterface.InstModeConstants.FIFO_SPI_MODE16,
                    FIFOInterface.ByteOrderConstants.FIFO_SPI_MSB,
                    true);

                FIFO.SPI_InitFW((short)chip_select, param);
                _chip_select = chip_select;
            }
            else
            {
                throw new Exception("Error: This device does not have a valid chip select.");
            }
        }

        public int ReceiveClockDelay
        {
            get
            {
                Select(SPIChipSelect.CS_FPGA);
                return Read(0x72, 1)[0];
            }
            // The byte cast keeps only the low 8 bits of value.
            set
            {
                Select(SPIChipSelect.CS_FPGA);
                Write(0x72, (byte)value);
                _WriteTransferBit();
            }
        }

        #region SPI Communication
        public byte Read(short address)
        {
            return Read(address, 1)[0];
        }

        public byte[] Read(short address, int count)
        {
            return FIFO.SPI_Read(address, count);
        }

        public void Write(short address, byte data)
        {
            Write(address, new byte[] { data }, 0, 1);
        }

        /// <summary>
        /// Copies the slice so that SPI_Write always receives an array starting at index 0.
        /// </summary>
        public void Write(short address, byte[] data, int offset, int count)
        {
            byte[] temp = new byte[count];
            Array.Copy(data, offset, temp, 0, count);
            FIFO.SPI_Write(address, temp, count);
        }
        #endregion

        private void _WriteTransferBit()
        {
            Write(0xFF, 1);
        }

        public double DataClockFrequency
        {
            get
            {
                byte[] bytes = new byte[4];
                Select(SPIChipSelect.CS_FPGA);
                // Each byte is read with a separate one-byte SPI transfer on the FPGA chip select.
                bytes[3] = FIFO.SPI_Read(RA_RX_CLK_FREQ_3, 1)[0];
                bytes[2] = FIFO.SPI_Read(RA_RX_CLK_FREQ_2, 1)[0];
                bytes[1] = FIFO.SPI_Read(RA_RX_CLK_FREQ_1, 1)[0];
                bytes[0] = FIFO.SPI_Read(RA_RX_CLK_FREQ_0, 1)[0];

                // Register 0x63 supplies the most significant byte. Example: bytes 0x00, 0x01,
                // 0x86, 0xA0 read from 0x63 down to 0x60 give 100000. A top byte of 0x80 or more
                // makes the int, and so the result, negative.
                int ret = (bytes[3] << 24) | (bytes[2] << 16) | (bytes[1] << 8) | bytes[0];

                return Convert.ToDouble(ret);
            }
        }
    }
}
