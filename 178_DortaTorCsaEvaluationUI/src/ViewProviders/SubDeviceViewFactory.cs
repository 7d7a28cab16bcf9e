/*
 * Serves the device view for devices that have a block diagram: Supports requires an IDevice whose
 * DeviceBlock is set, GetView gets the view named by DeviceView.ViewIdentifier from the generic
 * factory and binds it to the node, and ReleaseView returns it there.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Device;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.Evaluation.UI.ViewProviders
{
    /// <summary>
    /// A <see cref="IContentViewFactory"/> giving the device view (the block diagram of a board or chip) for the
    /// devices of a subsystem.
    /// </summary>
    public sealed class SubDeviceViewFactory : IContentViewFactory
    {
        private readonly IGenericFactory factory;

        public SubDeviceViewFactory(IGenericFactory factory)
        {
            factory.AssertNotNull(nameof(factory));
            this.factory = factory;
        }

        public bool Supports(IObjectNode objectNode)
        {
            // A device without a DeviceBlock has no diagram to draw, so this factory refuses it.
            return objectNode is IDevice device && device.DeviceBlock != null;
        }

        public object GetView(IObjectNode objectNode)
        {
            var view = this.factory.GetById<IObjectNodeView>(DeviceView.ViewIdentifier);
            view.ObjectNode = objectNode;
            return view;
        }

        public void ReleaseView(object view)
        {
            if (view is IObjectNodeView objectNodeView)
            {
                // Only IObjectNodeView instances go back to the factory; any other object is left
                // untouched.
                this.factory.Release(objectNodeView);
            }
        }
    }
}
