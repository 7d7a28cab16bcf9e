/*
 * Exposes platform updaters through the plug-in extension system while handing every GetById and
 * Release call to a wrapped factory. Processing an extension does nothing and removing one always
 * reports success, so this class holds no state beyond the wrapped factory, which must not be
 * null.
 */
using DortaTor.Csa.Factories;
using DortaTor.Csa.Plugins.Extensions;

namespace DortaTor.Csa.DeviceApiSupport.Factories
{
    public sealed class PlatformUpdaterExtensionPoint : ExtensionPoint, ITypeFactory<IPlatformUpdater>
    {
        private readonly ITypeFactory<IPlatformUpdater> wrappedFactory;

        public PlatformUpdaterExtensionPoint(ITypeFactory<IPlatformUpdater> wrappedFactory) : base(typeof(IPlatformUpdater))
        {
            wrappedFactory.AssertNotNull("wrappedFactory");
            this.wrappedFactory = wrappedFactory;
        }
        public IPlatformUpdater GetById(string id)
        {
            return this.wrappedFactory.GetById(id);
        }
        public void Release(IPlatformUpdater instance)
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
