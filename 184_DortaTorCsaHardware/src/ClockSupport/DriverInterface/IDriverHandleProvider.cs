namespace DortaTor.Csa.Hardware.ClockSupport.DriverInterface
{
    /// <summary>
    /// Supplies the Handle
    /// </summary>
    public interface IDriverHandleProvider
    {
        /// <summary>
        /// Returns low level handle, which can be used for calls to external
        /// drivers.
        /// </summary>
        int LowLevelHandle { get; }
    }

    /// <summary>
    /// Values 0x10 and 0x11 sit apart from the port numbers 0 to 4.
    /// </summary>
    public enum FX2CtlRdy
    {
        Ctl = 0x10,
        Rdy = 0x11
    }

    /// <summary>
    /// GetUsbSpeed casts the raw driver value, so values other than these two can appear unnamed.
    /// </summary>
    public enum UsbSpeed
    {
        Original = 0x00,
        HiSpeed = 0x01
    }
}
