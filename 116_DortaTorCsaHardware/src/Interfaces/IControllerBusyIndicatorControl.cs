namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Controller BusyIndicator control interface
    /// </summary>
    /// <seealso cref="IControllerResourceProvider" />
    public interface IControllerBusyIndicatorControl : IControllerResourceProvider
    {
        /// <summary>
        /// Gets the busy indicator handle.
        /// </summary>
        /// <value>The busy indicator handle.</value>
        ControllerBusyIndicatorHandle BusyIndicatorHandle { get; }
    }
}
