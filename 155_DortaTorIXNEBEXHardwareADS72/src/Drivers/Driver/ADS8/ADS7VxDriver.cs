/*
 * Turns raw 16-bit monitor codes into volts for twelve carrier supplies. Each converter class
 * applies one linear formula. PowerSupplies pairs every supply with a converter and a value,
 * fetches all raw codes in one GetCarrierVoltages call in Update and keeps them in readVals. The
 * per-supply properties and GetAllPowerSupplyValues both index readVals in the order
 * allPowerSupplies is built, from REG_3P3V at 0 to VINB_12V at 11.
 */
using DortaTor.IXNEBEX.HardwareControl;
using DortaTor.IXNEBEX.Interfaces;
using System;
using System.Collections.Generic;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8
{
	internal class ADM1178ConverterVrange26p35 : IConverter
	{
		public double Convert(ushort readData)
		{
			// Code 1865 gives ≈11.998.
			return 0.00643310546875 * readData;
		}
	}

	internal class ADM1276ConverterVrange20p0 : IConverter
	{
		public double Convert(ushort readData)
		{
			// Code 2304 gives 0.005208 * 2304.5 ≈ 12.00.
			return 0.005208 * (readData + 0.5);
		}
	}

	internal class ADM1293ConverterVrange1p2 : IConverter
	{
		public double Convert(ushort readData)
		{
			// Code 3332 gives 0.0003 * 3332.5 ≈ 0.99975.
			return 0.0003 * (readData + 0.5);
		}
	}

	internal class ADM1293ConverterVrange7p4 : IConverter
	{
		public double Convert(ushort readData)
		{
			// Code 1833 gives 0.0018 * 1833.5 ≈ 3.300.
			return 0.0018 * (readData + 0.5);
		}
	}
}
namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8
{
    public class PowerSupplies
    {
        DeviceController csaUsb;

        /// <summary>
        /// Holds the last raw codes, one per supply in list order. It starts as twelve zeros, so
        /// getters convert zero codes until Update runs.
        /// </summary>
        ushort[] readVals;

        PowerSupply reg3p3v;
        PowerSupply reg2p5v;
        PowerSupply vccint1p0v;
        PowerSupply mgtavcc1p0v;
        PowerSupply mgtavtt1p2v;
        PowerSupply mgtvccaux1p8v;
        PowerSupply vcco1p2v;
        PowerSupply vcco1p8v;
        PowerSupply fmc1p8v;
        PowerSupply fmc3p3v;
        PowerSupply vina12v;
        PowerSupply vinb12v;

        List<PowerSupply> allPowerSupplies;

        public PowerSupplies(DeviceController csaUsb)
        {
            this.csaUsb = csaUsb;
            readVals = new ushort[12];

            reg3p3v = new PowerSupply("REG_3P3V", new ADM1293ConverterVrange7p4(), 3.3);
            reg2p5v = new PowerSupply("REG_2P5V", new ADM1293ConverterVrange7p4(), 2.5);
            vccint1p0v = new PowerSupply("VCCINT_1P0V", new ADM1293ConverterVrange1p2(), 1.0);
            mgtavcc1p0v = new PowerSupply("MGTAVCC_1P0V", new ADM1293ConverterVrange1p2(), 1.0);
            mgtavtt1p2v = new PowerSupply("MGTAVTT_1P2V", new ADM1293ConverterVrange7p4(), 1.2);
            mgtvccaux1p8v = new PowerSupply("MGTVCCAUX_1P8V", new ADM1293ConverterVrange7p4(), 1.8);
            vcco1p2v = new PowerSupply("VCCO_1P2V", new ADM1293ConverterVrange7p4(), 1.2);
            vcco1p8v = new PowerSupply("VCCO_1P8V", new ADM1293ConverterVrange7p4(), 1.8);
            fmc1p8v = new PowerSupply("FMC_1P8V", new ADM1293ConverterVrange7p4(), 1.8);
            fmc3p3v = new PowerSupply("FMC_3P3V", new ADM1293ConverterVrange7p4(), 3.3);
            vina12v = new PowerSupply("VINA_12V", new ADM1178ConverterVrange26p35(), 12.0);
            vinb12v = new PowerSupply("VINB_12V", new ADM1276ConverterVrange20p0(), 12.0);

            // This order fixes each supply's index into readVals, and it must match both the
            // property getters and the order of codes returned by the device.
            allPowerSupplies = new List<PowerSupply>() { reg3p3v, reg2p5v, vccint1p0v, mgtavcc1p0v, mgtavtt1p2v, mgtvccaux1p8v, vcco1p2v, vcco1p8v, fmc1p8v, fmc3p3v, vina12v, vinb12v };
        }

        public double REG3P3V
        {
            // Getters do not touch the device; they convert whatever Update last stored.
            get { return reg3p3v.CalcValue(readVals[0]); }
        }

        public double REG2P5V
        {
            get { return reg2p5v.CalcValue(readVals[1]); }
        }

        public double VCCINT1P0V
        {
            get { return vccint1p0v.CalcValue(readVals[2]); }
        }

        public double MGTAVCC1P0V
        {
            get { return mgtavcc1p0v.CalcValue(readVals[3]); }
        }

        public double MGTAVTT1P2V
        {
            get { return mgtavtt1p2v.CalcValue(readVals[4]); }
        }

        public double MGTVCCAUX1P8V
        {
            get { return mgtvccaux1p8v.CalcValue(readVals[5]); }
        }

        public double VCCO1P2V
        {
            get { return vcco1p2v.CalcValue(readVals[6]); }
        }

        public double VCCO1P8V
        {
            get { return vcco1p8v.CalcValue(readVals[7]); }
        }

        public double FMC1P8V
        {
            get { return fmc1p8v.CalcValue(readVals[8]); }
        }

        public double FMC3P3V
        {
            get { return fmc3p3v.CalcValue(readVals[9]); }
        }

        public double VINA12V
        {
            get { return vina12v.CalcValue(readVals[10]); }
        }

        public double VINB12V
        {
            get { return vinb12v.CalcValue(readVals[11]); }
        }

        public void Update()
        {
            // Read ALL voltages from the carrier power supplies that are on FMC1 and two individual power supplies
            try
            {
                // Any exception is replaced by one with a fixed message, so the original cause is
                // not carried along.
                readVals = csaUsb.GetCarrierVoltages();
            }
            catch
            {
                throw new Exception("Error getting carrier voltages");
            }

            // A null result becomes zeros sized to the list, twelve entries. A non-null array is
            // kept as returned, and the getters need at least twelve entries in it.
            if (readVals == null)
                readVals = new ushort[allPowerSupplies.Count];
        }

        public PowerSupply[] GetAllPowerSupplyValues(bool updateFirst)
        {
            if (updateFirst)
                Update();

            int index = 0;
            foreach (PowerSupply psu in allPowerSupplies)
            {
                // The value CalcValue returns is not kept here. The same PowerSupply objects are
                // returned afterwards, in list order.
                psu.CalcValue(readVals[index]);
                index++;
            }

            return allPowerSupplies.ToArray();
        }
    }
}
