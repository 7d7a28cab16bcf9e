/*
 * Gives any IMemoryMap node the memory-map view: GetView fetches an IObjectNodeView by the id
 * "workview.fluentmemorymap" from the generic factory and binds it to the node, and ReleaseView
 * returns such a view to the same factory.
 */
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.Evaluation.UI.ViewProviders
{
    /// <summary>
    /// A <see cref="IContentViewFactory"/> giving the memory-map view ("workview.fluentmemorymap") for a memory map.
    /// </summary>
    public sealed class MemoryMapViewFactory : IContentViewFactory
    {
        private readonly IGenericFactory factory;

        public MemoryMapViewFactory(IGenericFactory factory)
        {
            factory.AssertNotNull(nameof(factory));
            this.factory = factory;
        }

        public bool Supports(IObjectNode objectNode)
        {
            return objectNode is IMemoryMap;
        }

        public object GetView(IObjectNode objectNode)
        {
            var view = this.factory.GetById<IObjectNodeView>("workview.fluentmemorymap");
            // The view learns which memory map to show only through this assignment.
            view.ObjectNode = objectNode;
            return view;
        }

        public void ReleaseView(object view)
        {
            // Anything that is not an IObjectNodeView is ignored and not released.
            if (view is IObjectNodeView objectNodeView)
            {
                this.factory.Release(objectNodeView);
            }
        }
    }
}
