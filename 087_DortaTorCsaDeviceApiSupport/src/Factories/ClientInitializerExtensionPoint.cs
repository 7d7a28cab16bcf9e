/*
 * Exposes client initializers through the plug-in extension system while handing every lookup and
 * release to a wrapped factory. GetById and Release pass straight through, and extension
 * processing and removal keep no state here, so the wrapped factory alone decides which
 * initializer an ID yields.
 */
using DortaTor.Csa.Factories;
using DortaTor.Csa.Plugins.Extensions;

namespace DortaTor.Csa.DeviceApiSupport.Factories
{
    public sealed class ClientInitializerExtensionPoint : ExtensionPoint, ITypeFactory<IClientInitializer>
    {
        private readonly ITypeFactory<IClientInitializer> wrappedFactory;

        public ClientInitializerExtensionPoint(ITypeFactory<IClientInitializer> wrappedFactory) : base(typeof(IClientInitializer))
        {
            wrappedFactory.AssertNotNull("wrappedFactory");
            this.wrappedFactory = wrappedFactory;
        }
        public IClientInitializer GetById(string id)
        {
            return this.wrappedFactory.GetById(id);
        }
        public void Release(IClientInitializer instance)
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
