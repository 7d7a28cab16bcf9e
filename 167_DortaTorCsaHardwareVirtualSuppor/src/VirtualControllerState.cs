/*
 * Holds virtual GPIO values per index as BigInteger, with zero returned for any index that was
 * never set or has been cleared. PortWidth defaults to 8 and WasReset is a plain flag; this object
 * is what TryGetInterface hands out for IVirtualControllerState.
 */
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using System.Collections.Generic;
using System.Numerics;

namespace DortaTor.Csa.Hardware.VirtualSupport {
    internal class VirtualControllerState : IVirtualControllerState {

        private readonly Dictionary<int, BigInteger> gpioStates = new Dictionary<int, BigInteger>();

        public int PortWidth { get; set; } = 8;

        public bool WasReset { get; set; }

        public void ClearGpios() {
            gpioStates.Clear();
        }

        public BigInteger GetGpioState(int index) {
            if (!gpioStates.TryGetValue(index, out BigInteger state)) {
                return BigInteger.Zero;
            }
            return state;
        }

        /// <summary>
        /// Overwrites any earlier value at the same index.
        /// </summary>
        public void SetGpioState(int index, BigInteger data) {
            gpioStates[index] = data;
        }
    }
}
