using DortaTor.Csa.Evaluation.Interfaces;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Defines a parameter that internally maintains a collection of
    /// child parameters -- the primary use case of this widget is a 
    /// scenario where the main scalar parameter provides the UI logic
    /// to step through each indexed parameter of the <see cref="IIndexedDeviceParameterCollection"/>.
    /// </summary>
    public interface IPagedDeviceParameter
    {
        /// <summary>
        /// Gets a reference to the internal collection of indexed parameters
        /// </summary>
        IIndexedDeviceParameterCollection Wrappers { get; }

        /// <summary>
        /// Gets the page group for the parameters managed by this parameter
        /// </summary>
        IPageGroupInfo PageGroupInfo { get; }
    }
}
