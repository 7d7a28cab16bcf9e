using System.Numerics;

namespace DortaTor.Csa.Hardware.VirtualSupport
{
    /// <summary>
    /// Abstracts a virtual/mock controller's GPIO capabilities
    /// </summary>
    internal interface IVirtualControllerState
    {
        /// <summary>
        /// Width of the GPIO port
        /// </summary>
        int PortWidth 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Reads the GPIO state at the given index as one arbitrary-width value.
        /// </summary>
        BigInteger GetGpioState(int index);

        void SetGpioState(int index, BigInteger data);

        void ClearGpios();

        /// <summary>
        /// Lets a mock record that a reset happened.
        /// </summary>
        bool WasReset { get; set; }
    }
}
