namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Provides Virtualization functionality
    /// </summary>
    public interface IControllerVirtualizer
    {
        /// <summary>
        /// Sets up.
        /// </summary>
        /// <param name="controller">The controller.</param>
        void Setup(IVirtualizableController controller);
    }
}
