namespace DortaTor.Csa.Hardware
{
    using System;

    using DortaTor.Csa.Hardware.Interfaces;

    /// <summary>
    /// A base class for all Controller virtualizer implementations
    /// </summary>
    public abstract class ControllerVirtualizerBase : IControllerVirtualizer
    {
        #region Public Methods

        /// <summary>
        /// Sets the controller to virtualizable mode
        /// </summary>
        /// <param name="controller">
        /// The controller to setup as virtualizable
        /// </param>
        /// <exception cref="System.InvalidOperationException">
        /// thrown if this controller is not virtualizable
        /// </exception>
        public abstract void Setup(IVirtualizableController controller);
        #endregion
    }
}
