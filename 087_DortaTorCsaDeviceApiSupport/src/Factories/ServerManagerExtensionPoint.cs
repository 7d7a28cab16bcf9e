/*
 * Exposes server managers through the plug-in extension system, forwarding every request to a
 * wrapped IServerManagerFactory. GetById passes the manager ID together with the resource provider
 * and platform properties, so the wrapped factory builds a manager for that specific connection;
 * extension processing and removal keep no state here.
 */
using DortaTor.Csa.Factories;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.DeviceApiSupport.Resources;
using DortaTor.Csa.DeviceApiSupport.ServerManagers;

namespace DortaTor.Csa.DeviceApiSupport.Factories
{
    public sealed class ServerManagerExtensionPoint : ExtensionPoint, IServerManagerFactory
    {
        private readonly IServerManagerFactory wrappedFactory;

        public ServerManagerExtensionPoint(IServerManagerFactory wrappedFactory) : base(typeof(ServerManagerBase))
        {
            wrappedFactory.AssertNotNull("wrappedFactory");
            this.wrappedFactory = wrappedFactory;
        }
        public ServerManagerBase GetById(string id, ServerResourceProviderBase serverResourceProvider, PlatformProperties platformProperties)
        {
            return this.wrappedFactory.GetById(id, serverResourceProvider, platformProperties);
        }
        public void Release(ServerManagerBase instance)
        {
            this.wrappedFactory.Release(instance);
        }
        protected override void DoProcess(Extension extension)
        {
        }
        protected override bool DoRemoveExtension(Extension extension)
        {
            return true;
        }
    }
}
