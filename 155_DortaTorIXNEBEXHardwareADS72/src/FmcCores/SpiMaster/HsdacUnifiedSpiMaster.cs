/*
 * Drives an SPI master built from FPGA registers reached through IFpgaRegisterIo. The constructor
 * reads the board id to pick the system clock and then enables the master. Configure programs the
 * clock divider, the mode bits, the chip-select pin mode and the target enable, and CleanUp clears
 * that target enable again. Read and Write each load the address count, the transfer length and
 * the left-aligned address bytes. Both move data through a four-byte window chosen by the data
 * offset register, set the start bit, and poll until the hardware clears it.
 */
using DortaTor.Csa.Numerics;
using DortaTor.IXNEBEX.Interfaces;
using System;
using System.Linq;
using System.Threading;

namespace DortaTor.IXNEBEX.Hardware.ADS72.FmcCores.SpiMaster
{
    /// <summary>
    /// Callers should call Configure before Read or Write, and CleanUp afterwards, for the same
    /// chip select.
    /// </summary>
    public class HsdacUnifiedSpiMaster : IUnifiedSpiMaster
    {
        /// <summary>
        /// Register offsets used directly by Read and Write, without the SpiMaster bank base that
        /// the setup methods add.
        /// </summary>
        private const uint SpiExecuteAddress = 0x541;
        private const uint SpiBufferCountAddress = 0x550;
        private const uint SpiLengthAddress = 0x554;
        private const uint SpiAddressBufferAddress = 0x560;
        private const uint SpiDataAddress = 0x564;
        private const uint SpiDataOffsetAddress = 0x568;
        /// <summary>
        /// Bit flags in the execute register. Read sets the FIFO reset bit together with start;
        /// Write uses start alone.
        /// </summary>
        private const uint ResetFifosMask = 0x10;
        private const uint StartSpiMask = 0x01;

        IFpgaRegisterIo fpgaRegIo;
        public HsdacUnifiedSpiMaster(IFpgaRegisterIo fpgaRegIo)
        {
            if (fpgaRegIo == null)
            {
                // Null is rejected before Init issues any register access.
                throw new Exception("fpgaRegIo is null");
            }
            this.fpgaRegIo = fpgaRegIo;
            this.Init();
        }

        private void Init()
        {
            // Determine FPGA clock frequency base on the image's board id
            uint boardId = this.fpgaRegIo.ReadRegisters((uint)HsdacFpgaRegisterMap.GlobalCsr.BoardId.Address, 1)[0];
            // Ids 1 and 2 give a 200 MHz clock and id 4 gives 250 MHz. Any other value, including
            // 3, throws, so no instance exists without a known clock.
            switch (boardId)
            {
                case 1:
                case 2:
                    this.DeviceSystemClockHz = 200e6;
                    break;
                case 4:
                    this.DeviceSystemClockHz = 250e6;
                    break;
                default:
                    throw new Exception($"Unknown board id {boardId}. Is FPGA image loaded?");
            }

            // The master is enabled only after the clock is known, so every constructed instance
            // has it switched on.
            this.EnableSpiMaster(true);
        }

        /// <summary>
        /// Device clock of the SPI Master
        /// </summary>
        public double DeviceSystemClockHz { get; set; }

        /// <summary>
        /// Max buffer size of this SPI master
        /// </summary>
        public int MaxBufferSize => 4;

        /// <summary>
        /// Configure the spi master
        /// </summary>
        public void Configure(UnifiedSpiConfiguration config)
        {
            // The rate, mode and chip-select pin are set first, and the target is enabled last.
            this.SetupSpiClock(config.SpiClockRateHz);
            this.SetupSpiMode(config.WireMode, config.Cpol, config.Cpha, config.ContinuousClockEnable, config.MOSIControl, config.RaldarenSpiReadBitEnable);
            this.SetupChipSelect(config.CsIndex);
            this.EnableTarget(config.CsIndex, true);
        }

        /// <summary>
        /// Clean up the configurations
        /// </summary>
        public void CleanUp(UnifiedSpiConfiguration config)
        {
            this.EnableTarget(config.CsIndex, false);
        }

        /// <summary>
        /// SPI read
        /// </summary>
        public void Read(byte[] address, int bytesPerReadWord, out byte[] readData)
        {
            // Writing the reset bit without start clears the FIFOs before the new transfer is
            // loaded.
            this.fpgaRegIo.WriteRegisters(
                SpiExecuteAddress,
                ResetFifosMask);

            // Only address lengths 1, 2 and 4 are decoded; any other length gives register 0,
            // while its true length is still written as the count.
            int reg = GetRegister(address);

            this.fpgaRegIo.WriteRegisters(
                SpiBufferCountAddress,
                (uint)address.Length);

            // The byte count is split into its low three bytes, low byte first; for example, 4
            // becomes {4, 0, 0}.
            this.fpgaRegIo.WriteRegisters(
                SpiLengthAddress,
                BitConverter.GetBytes(bytesPerReadWord).Select(x => (uint)x).Take(3).ToArray());

            // Set start address
            this.fpgaRegIo.WriteRegisters(
                SpiAddressBufferAddress,
                GetRegVals(reg, address.Length, 4));

            // Set start address
            this.fpgaRegIo.WriteRegisters(
                SpiDataOffsetAddress,
            BitConverter.GetBytes(0).Select(x => (uint)x).Take(4).ToArray());

            // Start spi transfer
            this.fpgaRegIo.WriteRegisters(
                SpiExecuteAddress,
                ResetFifosMask | StartSpiMask);

            // Make sure all reads are complete.
            int waitTimeMax = 300;
            // Waits on the start bit. The counter starts at 300 and is tested before each 10 ms
            // sleep, so the timeout fires on the 301st busy read, after about 3 s.
            while ((this.fpgaRegIo.ReadRegisters(SpiExecuteAddress, 1)[0] & StartSpiMask) != 0)
            {
                if (waitTimeMax-- == 0)
                {
                    throw new TimeoutException("spi read completion flag timeout");
                }
                Thread.Sleep(10);
            }

            // The output is sized by the caller's byte count, not by any value read back from
            // hardware.
            readData = new byte[bytesPerReadWord];

            // Reads via SPI always need to be 4 bytes
            int hsdacSpiReadRdBufRegOffset = 0;
            for (int i = 0; i < readData.Length; i++)
            {
                // For every 4th byte, set the correct read address
                if (i % 4 == 0)
                {
                    // Each group of four bytes needs its own window. For 6 bytes, offset 0 serves
                    // bytes 0–3 and offset 4 serves bytes 4–5 at SpiDataAddress+0 and +1.
                    hsdacSpiReadRdBufRegOffset = i;
                    // Set start address
                    this.fpgaRegIo.WriteRegisters(
                        SpiDataOffsetAddress,
                        BitConverter.GetBytes(hsdacSpiReadRdBufRegOffset).Select(x => (uint)x).Take(4).ToArray());
                }
                // Only the low 8 bits of each register read are kept.
                readData[i] = (byte)this.fpgaRegIo.ReadRegisters((uint)(SpiDataAddress + (i % 4)), 1)[0];
            }
        }


        /// <summary>
        /// SPI write
        /// </summary>
        public void Write(byte[] address, byte[] writeData)
        {
            // Clears the execute register entirely, with no FIFO reset, unlike Read.
            this.fpgaRegIo.WriteRegisters(
                SpiExecuteAddress,
                0);

            int reg = GetRegister(address);

            this.fpgaRegIo.WriteRegisters(
                SpiBufferCountAddress,
                (uint)address.Length);

            // The length here is the data size, sent as its low three bytes, low byte first.
            this.fpgaRegIo.WriteRegisters(
                SpiLengthAddress,
                BitConverter.GetBytes(writeData.Length).Select(x => (uint)x).Take(3).ToArray());

            // Set start address
            this.fpgaRegIo.WriteRegisters(
                SpiAddressBufferAddress,
                GetRegVals(reg, address.Length, 4));

            // Hack since HSDAC's SPI master hdl is backwards
            writeData = (byte[])writeData.Clone();
            // The clone leaves the caller's array in its order. For {0x12, 0x34}, the window gets
            // 0x34 at offset 0 and 0x12 at offset 1.
            Array.Reverse(writeData);
            int hsdacSpiWriteRdBufRegOffset = 0;
            for (int i = 0; i < writeData.Length; i++)
            {
                // For every 4th byte, set the correct read address
                if (i % 4 == 0)
                {
                    hsdacSpiWriteRdBufRegOffset = i;
                    // Set start address
                    this.fpgaRegIo.WriteRegisters(
                        SpiDataOffsetAddress,
                        BitConverter.GetBytes(hsdacSpiWriteRdBufRegOffset).Select(x => (uint)x).Take(4).ToArray());
                }
                // Each byte goes in its own register; the window offset was set above when i
                // reached a multiple of 4.
                this.fpgaRegIo.WriteRegisters((uint)(SpiDataAddress + (i % 4)),new uint[] { writeData[i] });
            }

            // Start spi transfer
            this.fpgaRegIo.WriteRegisters(
                SpiExecuteAddress,
                StartSpiMask);

            // Make sure all writes are complete.
            int waitTimeMax = 300;
            // Same bounded poll as Read, timing out after about 3 s of 10 ms sleeps.
            while ((this.fpgaRegIo.ReadRegisters(SpiExecuteAddress, 1)[0] & StartSpiMask) != 0)
            {
                if (waitTimeMax-- == 0)
                {
                    throw new TimeoutException("spi write completion flag timeout");
                }
                Thread.Sleep(10);
            }
        }


        public void WriteRead(byte[] address, byte[] writeData, out byte[] readData)
        {
            // Always throws; callers must use separate Write and Read calls.
            throw new NotSupportedException("WriteRead is not supported by this SPI master");
        }
        /// <summary>
        /// Two- and four-byte addresses are read with BitConverter in host byte order; on a
        /// little-endian host {0x12, 0x34} gives 0x3412.
        /// </summary>
        private static int GetRegister(byte[] address)
        {
            int reg = 0;
            if (address.Length == 1)
            {
                reg = address[0];
            }
            else if (address.Length == 2)
            {
                reg = BitConverter.ToUInt16(address, 0);
            }
            else if (address.Length == 4)
            {
                reg = (int)BitConverter.ToUInt32(address, 0);
            }

            return reg;
        }
        private static uint[] GetRegVals(int val, int valSizeBytes, int regLenMax)
        {
            // Shifts the value left so its bytes sit at the top of regLenMax bytes, then emits
            // them most significant first. For 0x3412 with size 2: 0x34120000, bytes
            // {00,00,12,34}, reversed to {34,12,00,00}.
            return BitConverter.GetBytes(val << (regLenMax - valSizeBytes) * 8).Select(x => (uint)x).Take(regLenMax).Reverse().ToArray();
        }
        /// <summary>
        /// The address is sent high byte first in the first two buffer slots, and the last two
        /// slots are zero.
        /// </summary>
        private uint ReadSpiReg(int spiAddress)
        {
            // Initialize to stop
            this.fpgaRegIo.WriteRegisters(
                SpiExecuteAddress,
                ResetFifosMask);

            //Set up the address, data, and control
            this.fpgaRegIo.WriteRegisters(
                SpiAddressBufferAddress,
                new uint[] { (uint)((spiAddress >> 8) & 0xFF), (uint)(spiAddress & 0xFF), 0x00, 0x00 });

            // Start spi transfer
            this.fpgaRegIo.WriteRegisters(
                SpiExecuteAddress,
                ResetFifosMask | StartSpiMask);

            // Fetch data
            return this.fpgaRegIo.ReadRegisters(SpiDataAddress, 1)[0];
        }

        /// <summary>
        /// Same buffer layout as ReadSpiReg, but with a single data byte and no FIFO reset.
        /// </summary>
        private void WriteSpiReg(int spiAddress, byte val)
        {
            // Initialize to stop
            this.fpgaRegIo.WriteRegisters(
                SpiExecuteAddress,
                0);

            //Set up the address, data, and control
            this.fpgaRegIo.WriteRegisters(
                SpiAddressBufferAddress,
                new uint[] { (uint)((spiAddress >> 8) & 0xFF), (uint)(spiAddress & 0xFF), 0x00, 0x00 });

            this.fpgaRegIo.WriteRegisters(SpiDataAddress, val);

            // Start spi transfer
            this.fpgaRegIo.WriteRegisters(
                SpiExecuteAddress,
                StartSpiMask);
        }

        private void SetupSpiClock(double spiClockRateHz)
        {
            // Computes ceil(clock / (2 × rate) − 1). At 200 MHz and 10 MHz this is 9; at 250 MHz
            // and 10 MHz, 11.5 rounds up to 12.
            var rateValue = (uint)Math.Ceiling(((this.DeviceSystemClockHz / (2 * spiClockRateHz)) - 1));
            this.fpgaRegIo.WriteRegisters((uint)((int)HsdacFpgaRegisterMap.AddressBank.SpiMaster +
                HsdacFpgaRegisterMap.SpiMaster.MRate.Address), rateValue);

        }
        private void SetupSpiMode(WireMode wireMode, ClockPolarity cpol, ClockPhase cpha, bool continuousClockEnable, MosiControl mosiControl, bool raldarenSpiReadBitEnable)
        {
            // Every mode field below is changed on this one value, read back from hardware, which
            // is written once at the end.
            var address = (int)HsdacFpgaRegisterMap.AddressBank.SpiMaster + HsdacFpgaRegisterMap.SpiMaster.MMode.Address;

            // Read back the mode register
            uint regVal = this.fpgaRegIo.ReadRegisters((uint)address, 1)[0];

            // Configure wire mode
            regVal &= (byte)(~HsdacFpgaRegisterMap.SpiMaster.MMode.THREE_WIRE.Mask);
            // The three-wire bit is set only for ThreeWire; FourWire clears it.
            regVal |= (byte)(wireMode != WireMode.ThreeWire
                ? 0
                : HsdacFpgaRegisterMap.SpiMaster.MMode.THREE_WIRE.Mask);

            // Continuous Clock
            regVal &= (byte)(~HsdacFpgaRegisterMap.SpiMaster.MMode.CONT_CLK.Mask);
            // Continuous clock sets its bit only when enabled; otherwise the bit is left cleared.
            regVal |= (byte)(!continuousClockEnable
                ? 0
                : HsdacFpgaRegisterMap.SpiMaster.MMode.CONT_CLK.Mask);

            // MOSI control
            regVal &= (byte)(~HsdacFpgaRegisterMap.SpiMaster.MMode.MOSI_CTRL.Mask);
            // The field is cleared first, then one of three codes is shifted into it. An undefined
            // enum value throws before the register is written back.
            switch (mosiControl)
            {
                case MosiControl.ForceZero:
                    regVal |= (byte)(HsdacFpgaRegisterMap.SpiMaster.MMode.MOSI_CTRL.ForceZero << HsdacFpgaRegisterMap.SpiMaster.MMode.MOSI_CTRL.RegOffset);
                    break;
                case MosiControl.LastRdWrData:
                    regVal |= (byte)(HsdacFpgaRegisterMap.SpiMaster.MMode.MOSI_CTRL.OutputLastRdWr << HsdacFpgaRegisterMap.SpiMaster.MMode.MOSI_CTRL.RegOffset);
                    break;
                case MosiControl.Tristate:
                    regVal |= (byte)(HsdacFpgaRegisterMap.SpiMaster.MMode.MOSI_CTRL.Tristate << HsdacFpgaRegisterMap.SpiMaster.MMode.MOSI_CTRL.RegOffset);
                    break;
                default:
                    throw new Exception($"Undefined mosi Control {mosiControl}");
            }

            // Read mode
            regVal &= ~(uint)HsdacFpgaRegisterMap.SpiMaster.MMode.DIS_AUTOREAD.Mask;
            // The sense is inverted: DIS_AUTOREAD is set when RaldarenSpiReadBitEnable is false
            // and cleared when it is true.
            regVal |= (uint)(raldarenSpiReadBitEnable
                ? 0
                : HsdacFpgaRegisterMap.SpiMaster.MMode.DIS_AUTOREAD.Mask);

            // Clock polarity
            regVal &= ~(uint)HsdacFpgaRegisterMap.SpiMaster.MMode.CPOL.Mask;
            // Only ClockPolarity.High sets CPOL.
            regVal |= (uint)(cpol != ClockPolarity.High
                ? 0
                : HsdacFpgaRegisterMap.SpiMaster.MMode.CPOL.Mask);

            // Clock phase
            regVal &= ~(uint)HsdacFpgaRegisterMap.SpiMaster.MMode.CPHA.Mask;
            // Only ClockPhase.TrailingEdge sets CPHA.
            regVal |= (uint)(cpha != ClockPhase.TrailingEdge
                ? 0
                : HsdacFpgaRegisterMap.SpiMaster.MMode.CPHA.Mask);

            // Write back mode register
            this.fpgaRegIo.WriteRegisters((uint)address, regVal);
        }

        /// <summary>
        /// Two chip selects share one GPIO mode register. For csIndex 5, that is register offset 2,
        /// odd field, which is written with 0b11.
        /// </summary>
        private void SetupChipSelect(int csIndex)
        {
            var csBank = csIndex / 2;
            var gpioModeRegOffset = (int)HsdacFpgaRegisterMap.AddressBank.SpiMaster + HsdacFpgaRegisterMap.SpiMaster.GpioMode0011.Address + csBank;
            var modeBitField = csIndex % 2 == 0 ? HsdacFpgaRegisterMap.SpiMaster.GpioMode0011.GPIO_EVEN : HsdacFpgaRegisterMap.SpiMaster.GpioMode0011.GPIO_ODD;

            // Setup GPIO mode
            // Read back the register
            uint regVal = this.fpgaRegIo.ReadRegisters((uint)gpioModeRegOffset, 1)[0];

            // Bitwise operations ( reset and set)
            regVal &= (uint)~modeBitField.Mask;
            regVal |= 0b11u << modeBitField.RegOffset;

            // Write back
            this.fpgaRegIo.WriteRegisters((uint)gpioModeRegOffset, regVal);
        }
        /// <summary>
        /// Eight targets share one register. For csIndex 10, that is MTargets[1], Targets[2];
        /// disabling leaves the field cleared.
        /// </summary>
        private void EnableTarget(int csIndex, bool isEnable)
        {
            var csGroup = csIndex / 8;
            var targetsRegOffset = (int)HsdacFpgaRegisterMap.AddressBank.SpiMaster + HsdacFpgaRegisterMap.SpiMaster.MTargets[csGroup].Address;
            var targetField = HsdacFpgaRegisterMap.SpiMaster.MTargets[csGroup].Targets[csIndex % 8];

            // Read back the register
            uint regVal = this.fpgaRegIo.ReadRegisters((uint)targetsRegOffset, 1)[0];

            // Bitwise operations ( reset and set)
            regVal &= (uint)~targetField.Mask;
            if (isEnable)
            {
                // Writes a single 1 at the field's offset; the other target bits keep the values
                // read back above.
                regVal |= (uint)(1 << targetField.RegOffset);
            }

            // Write back
            this.fpgaRegIo.WriteRegisters((uint)targetsRegOffset, regVal);
        }
        /// <summary>
        /// A read-modify-write, so the other bits in the enable register are kept; only Init calls
        /// this.
        /// </summary>
        private void EnableSpiMaster(bool isEnable)
        {
            var meEnbRegOffset = (int)HsdacFpgaRegisterMap.AddressBank.SpiMaster + HsdacFpgaRegisterMap.SpiMaster.MEnb.Address;
            var bitField = HsdacFpgaRegisterMap.SpiMaster.MEnb.SPI_MASTER_ENABLE;

            // Read back the register
            uint regVal = this.fpgaRegIo.ReadRegisters((uint)meEnbRegOffset, 1)[0];

            // Bitwise operations ( reset and set)
            regVal &= (uint)~bitField.Mask;
            if (isEnable)
            {
                regVal |= (uint)(1 << bitField.RegOffset);
            }

            // Write back
            this.fpgaRegIo.WriteRegisters((uint)meEnbRegOffset, regVal);
        }
    }
}
