/*
 * Holds one named supply reading. CalcValue turns a raw 16-bit sample into a double through the
 * supplied IConverter, stores it in Value and returns it. KnownValue is fixed at construction, and
 * Value stays 0 until CalcValue runs.
 */
using System;

namespace DortaTor.IXNEBEX.Hardware.ADS72.Drivers.Driver.ADS8
{
    public class PowerSupply
    {
        private IConverter converter;

        public PowerSupply(string name, IConverter converter, double knownValue)
        {
            this.Name = name;
            this.converter = converter;
            this.KnownValue = knownValue;
        }

        public string Name { get; private set; }

        public double KnownValue { get; private set; }

        public double Value { get; private set; }

        public double CalcValue(UInt16 rawVal)
        {
            return this.Value = this.converter.Convert(rawVal);
        }
    }

    public interface IConverter
    {
        double Convert(UInt16 readData);
    }
}
