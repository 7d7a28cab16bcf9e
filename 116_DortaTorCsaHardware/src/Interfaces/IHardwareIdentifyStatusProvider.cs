namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Provides if hardware has identify function
    /// </summary>
    public interface IHardwareIdentifyStatusProvider
    {
        /// <summary>
        /// Gets a value indicating whether this instance can identify hardware.
        /// </summary>
        /// <value><c>true</c> if this instance can identify hardware; otherwise, <c>false</c>.</value>
        bool CanIdentifyHardware { get; }
    }
}
