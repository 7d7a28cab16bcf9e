using DortaTor.EvalClient;

namespace DortaTor.Csa.DeviceApiSupport
{
    /// <summary>
    /// Performs no platform action
    /// </summary>
    public sealed class EmptyClientInitializer : IClientInitializer
    {
        #region IClientInitializer Implementation

        /// <summary>
        /// Performs no platform action
        /// </summary>
        /// <param name="clientWrapper">Client wrapper containing the connected <see cref="BasePlatform"/></param>
        public void InitializeClient(IClientWrapper<object> clientWrapper)
        {
        }

        #endregion
    }
}
