using DortaTor.Csa.DeviceApiSupport.Resources;

namespace DortaTor.Csa.DeviceApiSupport.ServerManagers
{
    ///<summary>
    /// Server manager that performs no server operations
    ///</summary>
    public sealed class EmptyServerManager : ServerManagerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyServerManager" /> class.
        /// </summary>
        /// <param name="serverResourceProvider">The server resource provider.</param>
        /// <param name="platformProperties">The platform properties.</param>
        public EmptyServerManager(ServerResourceProviderBase serverResourceProvider, PlatformProperties platformProperties) : base(serverResourceProvider, platformProperties)
        {
        }
        /// <summary>
        /// Always reports success because there is no server to start.
        /// </summary>
        public override bool StartServer()
        {
            return true;
        }
        /// <summary>
        /// Intentionally empty, so the update step in the provider always succeeds at once for this
        /// manager.
        /// </summary>
        public override void UpdateServer()
        {
        }
    }
}
