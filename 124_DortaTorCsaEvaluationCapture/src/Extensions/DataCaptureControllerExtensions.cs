using DortaTor.Csa.Evaluation.Capture.Attributes;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using System.Reflection;

namespace DortaTor.Csa.Evaluation.Capture.Extensions
{
    /// <summary>
    /// Extensions for the <c>IDataCaptureController</c> interface.
    /// </summary>
    public static class DataCaptureControllerExtensions
    {
        /// <summary>
        /// Gets a value indicating if the specified <paramref name="captureController"/>
        /// supports virtual data capture.
        /// </summary>
        /// <param name="captureController">capture controller</param>
        public static bool IsVirtualCaptureSupported(this IDataCaptureController captureController)
        {
            // Proxy types are stripped first, so the attribute is read from the real controller
            // class and not from a generated wrapper.
            return captureController.GetType().StripProxyTypes().GetCustomAttribute<VirtualCaptureSupportedAttribute>() != null;
        }
    }
}
