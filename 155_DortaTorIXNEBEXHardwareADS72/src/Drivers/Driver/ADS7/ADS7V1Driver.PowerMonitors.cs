/*
 * Reads the ADS7 V1 board's power rails and switches its supplies off over I2C bus zero, using
 * three monitor devices. ADM1166 access goes through ADM1166_ReadRegister and
 * ADM1166_WriteRegister, which send one transaction per byte to address 0x34. ADM1166_ReadADC runs
 * a fixed sequence of register writes, polled scans and two-byte reads, and scales the raw codes
 * against 0xFFF into the voltages and sense currents of an ADM1166_ADC_Results struct.
 * InputPower_Status and PowerCycleBoard use ADM1276_Command codes at 0x10<<1. FMC12P0V_Status
 * triggers a conversion at 57<<1 and then reads a status byte. None of these methods use fields of
 * their own.
 */
using System;
using DortaTor.IXNEBEX.Interfaces;
using System.Diagnostics;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8;
using DortaTor.IXNEBEX.HardwareControl;
using System.Threading;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7
{
    //=============================================================================================================
    //=============================================================================================================
    /// <summary> Interface to the ADS7 PID Control board (USBFX2LP based) </summary>
    //=============================================================================================================
    public partial class ADS7V1Driver
    {
    //=============================================================================================================
    #region ----- ADM1166 Specific -----

        internal bool ADM1166_VerifyManufactuerID()
        {
            // The first call sends 0xF4 with no bytes read back, and the second reads one byte
            // from that pointer. The method returns true only when that byte equals 0x41.
            CsaUsb.I2cWriteRead(I2cBus.Zero, 0x34, 0, false, 0xF4);      // ID register
            byte[] result = CsaUsb.I2cWriteRead(I2cBus.Zero, 0x34, 1, false, null);          // read value
            if (result[0] != 0x41)
                return false;

            return true;
        }

        /// <summary>
        /// Only switches a supply off: enabled=true throws before any I2C traffic. PDO 1 to 4
        /// selects register 0x07, 0x0F, 0x17 or 0x1F, a step of 8. Because enabled is false past
        /// the guard, the byte written is 0x0F every time. In a build without DEBUG the Assert does
        /// nothing, so a PDO outside 1 to 4 leaves PDORegister at 0.
        /// </summary>
        internal void ADM1166_EnableSupply(int PDO, bool enabled)
        {
            if (enabled == true)
                throw new Exception("EnableSupply() can only be used to turn off supplies, use EnableFMCSupply to turn on");

            // Turn off power supplies 1-4
            byte PDORegister = 0;
            Debug.Assert(PDO >= 1 && PDO <= 4);
            switch (PDO)
            {
                case 1: PDORegister = 0x07; break;
                case 2: PDORegister = 0x0F; break;
                case 3: PDORegister = 0x17; break;
                case 4: PDORegister = 0x1F; break;
            }

            // Write into the Auxiliary Polarity Register
            byte enabledValue = (byte)(0x0F | (enabled ? 0x30 : 0x00));
            // Register byte and value go out in one write, with nothing read back.
            CsaUsb.I2cWriteRead(I2cBus.Zero, 0x34, 0, false, PDORegister, enabledValue);
        }

        /// <summary>
        /// Builds one snapshot in two phases. First, with selector value 1 written to the devices
        /// at 0x26&lt;&lt;1 and 0x4D and registers 0x80 and 0x81 cleared, it runs one scan and
        /// reads the result registers from 0xA0 up to 0xB6. Then it rewrites the channel registers
        /// and, for selector bits 1 to 7, runs a single scan per bit and rereads 0xB4 and 0xB6.
        /// Those two registers therefore yield a different rail on each pass. The struct is filled
        /// in place and returned by value.
        /// </summary>
        internal ADM1166_ADC_Results ADM1166_ReadADC()
        {
            ADM1166_ADC_Results results = new ADM1166_ADC_Results();
            
            // Each of the four bytes from 0xF4 onward is a separate read, and the returned array
            // is not kept.
            ADM1166_ReadRegister(0xF4, 4);      // Read 4 bytes

            // Registers 0x05, 0x0D, 0x15 and 0x1D, eight apart, all receive 0x02 before the scan
            // setup.
            ADM1166_WriteRegister(0x05, 0x02);

            ADM1166_WriteRegister(0x0D, 0x02);
            ADM1166_WriteRegister(0x15, 0x02);
            ADM1166_WriteRegister(0x1D, 0x02);
            // Selector value 1 (bit 0) goes to both devices before the first scan; the loop below
            // writes bits 1 to 7 to the same two addresses.
            CsaUsb.I2cWriteRead(I2cBus.Zero, (uint)0x26 << 1, 0, false, 1);
            CsaUsb.I2cWriteRead(I2cBus.Zero, 0x4D, 0, false, 1);
            
            ADM1166_WriteRegister(0x80, 0);  // Supply 1...8 multiplexer is byte 0
            ADM1166_WriteRegister(0x81, 0);  // No supplies 9...12
            // Write to ADC control register, select ADC mode for 16 values, one scan, Continuously scan
            ADM1166_WriteRegister(0x82, 0x01);
            // Wait to complete conversion
            int scanCount = 0;
            // Each poll is a full I2C read of 0x82, and the loop only exits once bit 0 reads back
            // as 0.
            while ((ADM1166_ReadRegister(0x82, 1)[0] & 0x01) == 0x01)
            {
                scanCount++;
            }
            ADM1166_WriteRegister(0x82, 0x08);  // Turn off continuous scan

            byte[] buffer = null;

            buffer = ADM1166_ReadRegister(0xA0, 2);
            // Each result spans two registers, high byte first: code = (buffer[0] << 8) |
            // buffer[1], scaled so 0xFFF gives 2.048. For example, bytes 0x08, 0x00 give 2048 /
            // 4095 * 2.048 ≈ 1.024.
            results.FMC1_VADJ = ((double)(((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048;

            buffer = ADM1166_ReadRegister(0xA2, 2);
            results.VCC1_VADJ = ((double)(((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048;

            buffer = ADM1166_ReadRegister(0xA4, 2);
            results.FMC2_VADJ = ((double)(((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048;

            buffer = ADM1166_ReadRegister(0xA6, 2);
            results.VCC2_VADJ = ((double)(((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048;

            buffer = ADM1166_ReadRegister(0xA8, 2);
            // This rail adds an offset: code 0 reads 6.0 and code 0xFFF reads 8.4 + 6 = 14.4.
            results.VIN_12V = ((double)(((buffer[0] << 8) | buffer[1])) / 0xFFF) * 8.4 + 6;

            buffer = ADM1166_ReadRegister(0xAE, 2);
            results.FPGA_1V0_MGT = ((double)(((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048;

            buffer = ADM1166_ReadRegister(0xB0, 2);
            results.FPGA_1V0 = ((double)(((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048;

            buffer = ADM1166_ReadRegister(0xB2, 2);
            // The extra division by 0.688474 turns code 0x800 (≈1.024) into ≈1.487.
            results.FPGA_1V8 = ((double)(((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048 / .688474;



            // Pin 23
            buffer = ADM1166_ReadRegister(0xB4, 2);
            // Current comes from the drop below 2.048, as (2.048 - v) / 80 / 1e-3. For v = 1.968
            // the drop of 0.08 gives 0.08 / 80 / 0.001 = 1.0. Code 0xFFF gives 0.
            results.FPGA_1V0_SENSE = (2.048 - ((double)(((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048) / (50 * 1.6) / 1.0e-3;

            // Pin 33
            buffer = ADM1166_ReadRegister(0xB6, 2);
            // Same form with divisor 160 instead of 80, so a drop of 0.16 gives 1.0.
            results.VCC1_VADJ_SENSE = (2.048 - ((double)(((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048) / (1.6*100) / 1.0e-3;

            ADM1166_WriteRegister(0x82, 0x00);     // Turn off 16-channel Continuous scan
            ADM1166_WriteRegister(0x80, 0xFF);     // Enable (1->8) first 8 voltages
            ADM1166_WriteRegister(0x81, 0x03);     // Enable (1->12) new 12 voltages

            // Pass i writes 1 << i to both devices, so i = 1 sends 0x02 and i = 7 sends 0x80; bit
            // 0 was covered by the first scan. Each pass writes 0x13 to 0x82, waits for bit 0 to
            // clear and reads 0xB4 and 0xB6. The switch on i picks the field each reading lands
            // in.
            for (uint i = 1; i < 8; ++i)
            {
                CsaUsb.I2cWriteRead(I2cBus.Zero, (uint)0x26 << 1, 0, false, (byte)(1 << ((int)i)));
                CsaUsb.I2cWriteRead(I2cBus.Zero, 0x4D, 0, false, (byte)(1 << ((int)i)));

                ADM1166_WriteRegister(0x82, 0x13);  // Single scan all channels
                // Wait to complete conversion
                do
                {
                } while ((ADM1166_ReadRegister(0x82, 1)[0] & 0x01) == 0x01);

                buffer = ADM1166_ReadRegister(0xB4, 2);
                switch (i)
                {
                    // All seven 0xB4 readings use divisor 50 * 3.2 = 160, so a 0.16 drop below
                    // 2.048 gives 1.0.
                    case 1: results.FPGA_1V0_MGT_SENSE = (2.048 - (((double)((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048) / (50 * 3.2) / 1.0e-3; break;// Pin 24
                    case 2: results.FPGA_1V8_MGT_SENSE = (2.048 - (((double)((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048) / (50 * 3.2) / 1.0e-3; break;// Pin 25
                    case 3: results.FPGA_1V2_MGT_SENSE = (2.048 - (((double)((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048) / (50 * 3.2) / 1.0e-3; break;// Pin 26
                    case 4: results.FPGA_2V0_SENSE = (2.048 - (((double)((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048) / (50 * 3.2) / 1.0e-3; break;// Pin 27
                    case 5: results.FMC_3V3_SENSE = (2.048 - (((double)((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048) / (50 * 3.2) / 1.0e-3; break;// Pin 28
                    case 6: results.FPGA_1V8_SENSE = (2.048 - (((double)((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048) / (50 * 3.2) / 1.0e-3; break;// Pin 29
                    case 7: results.VCC1V5_SENSE = (2.048 - (((double)((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048) / (50 * 3.2) / 1.0e-3; break;// Pin 30
                }

                // In passes 1 to 3, 0xB6 gives sense currents with the same divisor 160; passes 4
                // to 7 store plain voltages.
                buffer = ADM1166_ReadRegister(0xB6, 2);
                switch (i)
                {
                    case 1: results.FMC1_VADJ_SENSE = (2.048 - (((double)((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048) / (50 * 3.2) / 1.0e-3; break;// Pin 34
                    case 2: results.VCC2_VADJ_SENSE = (2.048 - (((double)((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048) / (50 * 3.2) / 1.0e-3; break;// Pin 35
                    case 3: results.FMC2_VADJ_SENSE = (2.048 - (((double)((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048) / (50 * 3.2) / 1.0e-3; break;// Pin 36
                    case 4: results.FPGA_1V8_MGT = (((double)((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048; break;// Pin 37
                    case 5: results.FPGA_2V0 = (((double)((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048; break;// Pin 38
                    // The extra 5/3 factor makes code 0xFFF read ≈3.413 instead of 2.048.
                    case 6: results.FMC_3V3 = (((double)((buffer[0] << 8) | buffer[1])) / 0xFFF) * (5.0 / 3.0) * 2.048; break;//  Pin 39
                    case 7: results.FPGA_1V2_MGT = (((double)((buffer[0] << 8) | buffer[1])) / 0xFFF) * 2.048; break;// Pin 40
                }
            }
            return results;
        }

        /// <summary>
        /// Reads count consecutive registers starting at register, one I2C read per byte at
        /// register + i. The array keeps that order, and callers use element 0 as the high byte. A
        /// count of 0 returns an empty array with no traffic.
        /// </summary>
        private byte[] ADM1166_ReadRegister(int register, int count)
        {
            byte[] buffer = new byte[count];
            for (int i = 0; i < count; ++i )
            {
                byte[] result = CsaUsb.I2cWriteRead(I2cBus.Zero, 0x34, 1, false, (byte)(register + i));          // read value
                buffer[i] = result[0];
            }
            return buffer;
        }

        private void ADM1166_WriteRegister(int register, byte value)
        {
            CsaUsb.I2cWriteRead(I2cBus.Zero, 0x34, 0, false, (byte)register, value);
        }

        #endregion

    //=============================================================================================================
    //=============================================================================================================
    #region ----- ADM1186-2 Specific Power Monitor -----

        internal ADM1276_Result InputPower_Status()
        {
            // Any exception from the three reads or the arithmetic returns a result with all three
            // fields set to -1, instead of propagating.
            try
            {
                byte[] buffer = null;
                // Each read returns two bytes, low byte first: the code is buffer[1] << 8 |
                // buffer[0].
                buffer = CsaUsb.I2cWriteRead(I2cBus.Zero, ((uint)0x10 << 1), 2, true, (byte)ADM1276_Command.READ_VIN);
                byte[] buffer2 = CsaUsb.I2cWriteRead(I2cBus.Zero, ((uint)0x10 << 1), 2, true, (byte)ADM1276_Command.READ_VOUT);
                byte[] buffer3 = CsaUsb.I2cWriteRead(I2cBus.Zero, ((uint)0x10 << 1), 2, true, (byte)ADM1276_Command.READ_IOUT);

                ADM1276_Result result = new ADM1276_Result();
                // Voltage = 5.208e-3 * (code + 0.5), so code 2304 gives ≈12.00.
                result.input_voltage = 5.208e-3 * ((buffer[1] << 8 | buffer[0]) + 0.5);
                result.output_voltage = 5.208e-3 * ((buffer2[1] << 8 | buffer2[0]) + 0.5);
                // The current code is centred at 2048: code 2048 gives 0, and code 2148 gives 100
                // * 12.4e-6 = 1.24e-3, divided by 1e-3 to 1.24. Codes below 2048 come out
                // negative.
                double I_result = 12.4E-6 * ((buffer3[1] << 8 | buffer3[0]) - 2048.0);
                result.current = I_result / (1.0e-3);

                return result;
            }
            catch (Exception)
            {
                return new ADM1276_Result() { input_voltage = -1, output_voltage = -1, current = -1 };
            }
        }

        internal void PowerCycleBoard()
        {
            // Sends only the POWER_CYCLE command byte, with no data and no reply.
            CsaUsb.I2cWriteRead(I2cBus.Zero, ((uint)0x10 << 1), 0, false, (byte)ADM1276_Command.POWER_CYCLE);
        }
        #endregion


    //=============================================================================================================
    //=============================================================================================================
    #region ----- ADM1178 12V Power Monitor Chip -----

        internal ADM1178_Result FMC12P0V_Status()
        {
            ADM1178_Result result = new ADM1178_Result();

            // 57 << 1 is 114 (0x72), which fits the byte.
            byte address = (57) << 1;         // We must shift due to how OpenCores I2C master works
            // V_ONCE | I_ONCE is 0x0A. The three result bytes are read in a separate transaction
            // that sends nothing.
            CsaUsb.I2cWriteRead(I2cBus.Zero, address, 0, false, (byte)(ADM1178_CommandByte.V_ONCE | ADM1178_CommandByte.I_ONCE));
            byte[] buffer = CsaUsb.I2cWriteRead(I2cBus.Zero, address, 3, false, null);

            // Both values are 12-bit. The voltage takes byte 0 as its upper eight bits and the
            // high nibble of byte 2, so byte 0 = 0x74 with high nibble 9 gives 0x749 = 1865, and
            // 1865 * 0.00643310546875 ≈ 11.998.
            result.Voltage = 0.00643310546875 * (((uint)buffer[0] << 4) | ((uint)buffer[2] >> 4));
            // Current uses byte 1 and the low nibble of byte 2. After the 0.008 offset, a small
            // code would go negative and is clamped: code 0 gives -0.008, clamped to 0, and code
            // 100 gives ≈0.0566.
            result.Current = Math.Max(0, 2.583984375E-5 * (((uint)buffer[1] << 4) | ((uint)buffer[2] & 0x0F)) / 0.04 - 0.008);
            
            // 0x40 equals the STATUS_RD flag value. The following one-byte read returns the status
            // bits that bits 0 to 5 below map onto.
            CsaUsb.I2cWriteRead(I2cBus.Zero, address, 0, false, 0x40);

            buffer = CsaUsb.I2cWriteRead(I2cBus.Zero, address, 1, false, null);
            result.ADC_OC = ((buffer[0] & 0x01) > 0);
            result.ADC_ALERT = ((buffer[0] & 0x02) > 0);
            result.HS_OC = ((buffer[0] & 0x04) > 0);
            result.HS_ALERT = ((buffer[0] & 0x08) > 0);
            result.OFF_STATUS = ((buffer[0] & 0x10) > 0);
            result.OFF_ALERT = ((buffer[0] & 0x20) > 0);

            return result;
        }
        #endregion
    }
}
