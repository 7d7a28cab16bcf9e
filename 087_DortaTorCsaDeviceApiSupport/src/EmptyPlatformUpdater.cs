using DortaTor.EvalClient;

namespace DortaTor.Csa.DeviceApiSupport
{
    /// <summary>
    /// Performs no platform updates
    /// </summary>
    public sealed class EmptyPlatformUpdater : IPlatformUpdater
    {
        #region Private Fields

        /// <summary>
        /// Returned as the restart flag on every update; the parameterless constructor sets it to
        /// false, as nothing is applied.
        /// </summary>
        private readonly bool restartRequired;

        #endregion

        #region Constructors

        public EmptyPlatformUpdater()
            : this(false)
        {
        }

        public EmptyPlatformUpdater(bool restartRequired)
        {
            this.restartRequired = restartRequired;
        }

        #endregion

        #region IPlatformUpdater Methods

        /// <summary>
        /// Applies no update and only reports the restart flag given at construction.
        /// </summary>
        public void UpdatePlatform(IClientWrapper<BasePlatform> clientWrapper, out bool restartRequired)
        {
            restartRequired = this.restartRequired;
        }

        #endregion
    }
}
