using System;

namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Holds the transport timeout; a null MilliTimeout leaves it unset, and WithTimeout scopes are
    /// meant to be disposed in reverse order of creation.
    /// </summary>
    public interface ITransportSettings
    {
        /// <summary>
        /// This is the default transport timeout in milliseconds.
        /// </summary>
        int? MilliTimeout { get; set; }

        /// <summary>
        /// Use this function to apply a temporary timeout value.
        /// Use in a using block to release the timeout value after the using block falls out of scope.
        /// You can use this function multiple times to nest your timeout values.
        /// </summary>
        IDisposable WithTimeout(int milliTimeout);

        /// <summary>
        /// Resets the transport settings to default values, as favored by the driver.
        /// </summary>
        void ResetToDefaults();
    }
}
