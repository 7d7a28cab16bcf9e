/*
 * Fetches all eleven rail readings in two user commands, one returning current codes and one
 * returning voltage codes, and converts each pair into a PowerResult keyed by PsuName. Index i of
 * both arrays belongs to (PsuName)i. The scale factor applied depends on which group of names that
 * rail falls in.
 */
using System;
using DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8;
using System.Collections.Generic;
using System.Diagnostics;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS7
{
    public partial class ADS7V2Driver
    {
        //======================================================================================
        // READ ALL POWER MONITORING VALUES
        //======================================================================================
        internal Dictionary<PsuName, PowerResult> GetPowerMonitoringValues()
        {
            uint readingCount = 11;
            Dictionary<PsuName, PowerResult> values = new Dictionary<PsuName, PowerResult>((int)readingCount);

            uint returnValue;
            ushort[] currentValues;
            returnValue = (uint)CsaUsb.ExecuteUserCommandU16(0xF8000015, null, null, (int)readingCount, out currentValues);
            // A failed command is only traced. A missing or short array is replaced by zeros so
            // the loop can still index it, and most rails then read 0.
            if (returnValue != 0)
            {
                Trace.WriteLine("Error while reading currents");
                if (currentValues == null || currentValues.Length < readingCount)
                    currentValues = new ushort[readingCount];
            }

            ushort[] voltageValues;
            returnValue = (uint)CsaUsb.ExecuteUserCommandU16(0xF8000016, null, null, (int)readingCount, out voltageValues);
            if (returnValue != 0)
            {
                Trace.WriteLine("Error while reading voltages");
                if (voltageValues == null || voltageValues.Length < readingCount)
                    voltageValues = new ushort[readingCount];
            }

            for (uint i = 0; i < readingCount; i++)
            {
                // The 16-bit code is reinterpreted as signed, so 0xFFFF becomes -1; the current
                // formulas below depend on that sign.
                short currentVal = (short)currentValues[i];

                double voltVal = 0;
                switch ((PsuName)i)
                {
                    case PsuName.FPGA_1V0:
                    case PsuName.FPGA_1V0_MGT:
                        // Math.Pow(10, k) only multiplies the code by 1, 10 or 100. Here code 3332
                        // gives ≈1.000. In the next group code 1833 gives ≈3.301, and VIN_12V code
                        // 2304 gives ≈12.00.
                        voltVal = 0.00030012004801920766 * (voltageValues[i] * Math.Pow(10, 0));
                        break;
                    case PsuName.VCC3V3:
                    case PsuName.FPGA_1V8:
                    case PsuName.VCC1V5:
                    case PsuName.FMC_3V3:
                    case PsuName.FMC_1V8:
                    case PsuName.FPGA_2V0:
                    case PsuName.FPGA_1V2_MGT:
                        voltVal = 0.00018008283810552856 * (voltageValues[i] * Math.Pow(10, 1));
                        break;
                    case PsuName.VIN_12V:
                        voltVal = 5.2086046148236886E-5 * (voltageValues[i] * Math.Pow(10, 2));
                        break;
                    case PsuName.FMC_12V:
                        // This is the same factor as the ADM1178 voltage in ADS7V1Driver, so code
                        // 1865 gives ≈11.998.
                        voltVal = 0.00643310546875 * voltageValues[i];
                        break;
                }

                double currVal = 0;
                switch ((PsuName)i)
                {
                    case PsuName.FPGA_1V0:
                    case PsuName.VCC1V5:
                    case PsuName.FMC_3V3:
                    case PsuName.FMC_1V8:
                        // These factors are negative, so a negative signed code yields a positive
                        // current and a positive code is clamped to 0. For example, code -800
                        // gives 0.000125 * 80000 ≈ 10.01.
                        currVal = Math.Max(0, -0.00012509382036527395 * (currentVal * Math.Pow(10, 2)));
                        break;
                    case PsuName.VCC3V3:
                        currVal = Math.Max(0, -8.339588024351597E-6 * (currentVal * Math.Pow(10, 2)));
                        break;
                    case PsuName.FPGA_1V8:
                    case PsuName.FPGA_1V0_MGT:
                    case PsuName.FPGA_2V0:
                    case PsuName.FPGA_1V2_MGT:
                        currVal = Math.Max(0, -1.6679176048703194E-5 * (currentVal * Math.Pow(10, 2)));
                        break;
                    case PsuName.VIN_12V:
                        // VIN_12V and FMC_12V are not clamped. VIN_12V subtracts 20475 from ten
                        // times the code, so code 2148 gives 1005 * 0.00124 ≈ 1.245, and codes of
                        // 2047 or less go negative.
                        currVal = 0.0012391573729863693 * ((currentVal * Math.Pow(10, 1)) - 20475);
                        break;
                    case PsuName.FMC_12V:
                        currVal = 2.583984375E-2 * currentVal / 80.0;
                        break;
                }

                // Indices 0 to 10 each map to a distinct PsuName, so Add never meets a duplicate
                // key here.
                values.Add((PsuName)i, new PowerResult { Voltage = voltVal, Current = currVal });
            }

            return values;
        }
    }
}
