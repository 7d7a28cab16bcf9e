using DortaTor.Csa.Hardware.Enumerations;

namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Provides information about the hardware
    /// </summary>
    public interface IHardwareInfo
    {
        /// <summary>
        /// Gets the board evaluation kind.
        /// </summary>
        /// <value>The board evaluation kind.</value>
        HardwareUsage Usage { get; }

        /// <summary>
        /// Gets the hardware identifier.
        /// </summary>
        /// <value>The hardware identifier.</value>
        string HardwareId { get; }

        /// <summary>
        /// Gets the compatibility.
        /// </summary>
        /// <value>The compatibility.</value>
        string Compatibility { get; }
    }
}
