using System;
using DortaTor.IXNEBEX.Interfaces;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8;
using DortaTor.IXNEBEX.HardwareControl;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7
{
    public partial class ADS7V1Driver
    {
        /// <summary>
        /// PMBus-style command codes for the input hot-swap monitor, as used by InputPower_Status
        /// and PowerCycleBoard.
        /// </summary>
        private enum ADM1276_Command // Way to set different options in the chip
        {
            OPERATION = 0x01,   // UCH
            CAPABILITY = 0x19,  // UCH
            READ_VIN = 0x88,    // UWORD - Voltage in
            READ_VOUT = 0x8B,   // UWORD - Voltage out
            READ_IOUT = 0x8C,   // UWORD - Current
            READ_PIN = 0x97,    // UWORD
            POWER_CYCLE = 0xD9, // UNI8  - Power cycle command
        }

        /// <summary>
        /// Readings from InputPower_Status; all three fields are -1 when the I2C read throws.
        /// </summary>
        internal struct ADM1276_Result
        {
            public double input_voltage;
            public double current;
            public double output_voltage;
        }

        internal struct ADM1178_Result
        {
            public double Voltage;
            public double Current;
            public bool ADC_OC;
            public bool ADC_ALERT;
            public bool HS_OC;
            public bool HS_ALERT;
            public bool OFF_STATUS;
            public bool OFF_ALERT;
        }


        /// <summary>
        /// Bits OR-ed into the single command byte sent to the 12 V monitor; the ONCE bits start
        /// one conversion.
        /// </summary>
        [Flags]
        private enum ADM1178_CommandByte
        {
            V_CONT = 0x01, V_ONCE = 0x02, I_CONT = 0x04, I_ONCE = 0x08, VRANGE = 0x10, STATUS_RD = 0x40
        }

        /// <summary>
        /// Filled by ADM1166_ReadADC; the _SENSE fields are currents in amps and the rest are
        /// volts.
        /// </summary>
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

            internal double FPGA_1V0_SENSE;         // Sense resistor output on pin 23 (current)
            internal double FPGA_1V0_MGT_SENSE;     // Sense resistor output on pin 24 (current)
            internal double FPGA_1V8_MGT_SENSE;     // Sense resistor output on pin 25 (current)
            internal double FPGA_1V2_MGT_SENSE;     // Sense resistor output on pin 26 (current)
            internal double FPGA_2V0_SENSE;         // Sense resistor output on pin 27 (current)
            internal double FMC_3V3_SENSE;          // Sense resistor output on pin 28 (current)
            internal double FPGA_1V8_SENSE;         // Sense resistor output on pin 29 (current)
            internal double VCC1V5_SENSE;           // Sense resistor output on pin 30 (current)

            internal double VCC1_VADJ_SENSE;        // Sense resistor feeding into pin 33 (current)
            internal double FMC1_VADJ_SENSE;        // Sense resistor feeding into pin 34 (current)
            internal double VCC2_VADJ_SENSE;        // Sense resistor feeding into pin 35 (current)
            internal double FMC2_VADJ_SENSE;        // Sense resistor feeding into pin 36 (current)

            internal double FPGA_1V8_MGT;           // Power rail on pin 37 (voltage)
            internal double FPGA_2V0;               // Power rail on pin 38 (voltage)
            internal double FMC_3V3;                // Power rail on pin 39 (voltage)
            internal double FPGA_1V2_MGT;           // Power rail on pin 40 (voltage)
        }
    }
}
