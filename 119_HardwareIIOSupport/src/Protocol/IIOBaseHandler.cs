/*
 * Base for protocol handlers that reach the board through a controller's IControllerService. On
 * lock it gets an IControllerServiceProvider from the controller, lets it check its service, and
 * then caches the service and identifier. On unlocking both are cleared, so derived operations
 * have them only between these two points.
 */
namespace Hardware.IIOSupport.Protocol
{
    using System;
    using DortaTor.Csa.Hardware;
    using DortaTor.Csa.WCFServiceUtility.ServiceInterfaces;

    public abstract class IIOBaseHandler : ProtocolHandler
    {
        public IControllerService ControllerService { get; private set; }

        public string ControllerIdentifier { get; private set; }

        protected override void OnLocked()
        {
            // A controller without this interface cannot be used with these handlers, and locking
            // fails with InvalidOperationException.
            if (!this.Controller.TryGetInterface(out IControllerServiceProvider provider))
            {
                throw new InvalidOperationException("The controller does not provide services to connect to the board.");
            }

            provider.CheckControllerService();
            this.ControllerService = provider.ControllerService;
            this.ControllerIdentifier = provider.ControllerIdentifier;
        }

        protected override void OnUnlocking()
        {
            this.ControllerService = null;
            this.ControllerIdentifier = null;
        }
    }
}
