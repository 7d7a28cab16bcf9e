using DortaTor.Csa.Evaluation.Devices.Parameters;
using System;

namespace DortaTor.Csa.Evaluation.Devices.Interfaces
{
    /// <summary>
    /// Defines an interface for device parameter management operations
    /// </summary>
    public interface IDeviceParameterManagement
    {
        /// <summary>
        /// Gets the bindings manager for the block
        /// </summary>
        IBindingsManager BindingsManager { get; }

        /// <summary>
        /// Resets every parameter to its default value.
        /// </summary>
        void RestoreParameterDefaults();

        /// <summary>
        /// Resets to default only the parameters for which the filter returns true.
        /// </summary>
        void RestoreParameterDefaults(Func<IDeviceParameter, bool> filter);
    }
}
