using System.Collections.Generic;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Plugins.Extensions;

namespace DortaTor.Csa.Hardware.Extensions
{
    /// <summary>
    /// Virtualizer Extension Point
    /// </summary>
    public class VirtualizerExtensionPoint : ExtensionPoint
    {
        /// <summary>
        /// Keyed by ExtensionId. Adding an id that is already present is handled by
        /// StringKeyDictionary.Add.
        /// </summary>
        private readonly StringKeyDictionary<Extension> virtualizers = new StringKeyDictionary<Extension>();

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualizerExtensionPoint"/> class.
        /// </summary>
        /// <param name="factory">The factory.</param>
        public VirtualizerExtensionPoint(IGenericFactory factory) : base(typeof(IControllerVirtualizer))
        {
            factory.AssertNotNull("factory");
            this.factory = factory;
        }

        private IGenericFactory factory { get; }

        /// <summary>
        /// Sets up the specified controller.
        /// </summary>
        /// <param name="controller">The controller.</param>
        public void Setup(IVirtualizableController controller)
        {
            // A new virtualizer is fetched from the factory by id on every Setup call, and each
            // registered one is applied to the controller.
            virtualizers.ForEach(v => factory.GetById<IControllerVirtualizer>(v.Key).Setup(controller));
        }

        /// <summary>
        /// Processes the specified extension.
        /// </summary>
        /// <param name="extension">The extension.</param>
        protected override void DoProcess(Extension extension)
        {
            // Only the id is used later. Setup creates instances through the factory, not from the
            // stored extension.
            virtualizers.Add(extension.ExtensionId, extension);
        }

        /// <summary>
        /// Does the remove extension.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        protected override bool DoRemoveExtension(Extension extension)
        {
            return virtualizers.Remove(extension.ExtensionId);
        }
    }
}
