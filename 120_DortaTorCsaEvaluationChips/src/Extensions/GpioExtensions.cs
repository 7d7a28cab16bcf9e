/*
 * Builds a GpioPort from the port definition at a given index. Each pin's direction and mode
 * become bit masks in which bit i stands for the i-th pin in definition order. Pin names are
 * collected in that same order, so a name's array position matches its mask bit. The port's
 * initial data comes from an optional string parsed into a BigInteger, and zero is used when that
 * string is absent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Device.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Gpio;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.Chips.Extensions
{
    public static class GpioExtensions
    {
        public static GpioPort MaterializeGpioPort(this GpioPortDefinitions definitions, int index, IDevice parent)
        {
            var names = new List<string>();
            int i = 0;
            string name = definitions.PortDefinition[index].Name ?? string.Empty;
            string id = definitions.PortDefinition[index].UniqueId ?? string.Empty;
            BigInteger data = definitions.PortDefinition[index].Data == null ? BigInteger.Zero : GetData(definitions.PortDefinition[index].Data);
            BigInteger directionMask = BigInteger.Zero;
            BigInteger readMask = BigInteger.Zero;
            BigInteger writeMask = BigInteger.Zero;

            names.Clear();

            ValidationExtensions.AssertNotNull(definitions, "definitions");
            ValidationExtensions.AssertNotNull(parent, "parent");
            ValidationExtensions.AssertNotNull(index, "index");

            foreach (var p in definitions.PortDefinition[index].Pins)
            {
                names.Add(p.Name);
                switch (p.Direction)
                {
                    case PinDirection.Output:
                    case PinDirection.OutputOpenDrainPullDown:
                    case PinDirection.OutputOpenDrainPullUp:
                        // Only the three output kinds set a direction bit, and any other direction
                        // leaves the bit at 0. Example: pins Output, then any non-output
                        // direction, then OutputOpenDrainPullUp give directionMask 0b101 = 5.
                        directionMask = directionMask | BigInteger.One << i;
                        break;
                        
                    default:
                        break;
                }

                // A Read pin sets its bit in readMask and a Write pin sets it in writeMask; any
                // other mode sets neither, so that pin's bit stays 0 in both masks.
                switch (p.PinMode)
                {
                    case PinMode.Read:
                        readMask = readMask | (BigInteger.One << i);
                        break;
                    case PinMode.Write:
                        writeMask = writeMask | BigInteger.One << i;
                        break;
                }

                i++;
            }

            return new GpioPort(parent, index, name, id, readMask, writeMask, names.ToArray())
            {
                Direction = directionMask,
                Data = data
            };
        }

        #region Private Methods
        private static BigInteger GetData(string gpioData)
        {
            // A '0' is inserted after the first two characters before the string is handed to
            // ParseNumber, so "0x80" becomes "0x080".
            return gpioData.Insert(2, "0").ParseNumber<BigInteger>();
        }
        #endregion

    }
}
