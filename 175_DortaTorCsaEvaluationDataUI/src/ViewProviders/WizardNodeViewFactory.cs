/*
 * Provides views for wizard nodes only, and HasView gives the same answer as Supports. GetView
 * resolves a view from the generic factory by the "workview.wizardnode" id and binds the node to
 * it. ReleaseView returns such views to the same factory.
 */
using DortaTor.Csa.Evaluation.Chips.CustomNodes;
using DortaTor.Csa.Factories;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.Evaluation.Data.UI.Views;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewProviders
{
    public sealed class WizardNodeViewFactory : IContentViewFactory
    {
        private readonly IGenericFactory factory;

        public WizardNodeViewFactory(IGenericFactory factory)
        {
            this.factory = factory;
        }

        public bool Supports(Objects.IObjectNode objectNode)
        {
            return objectNode is WizardNode;
        }

        public bool HasView(Objects.IObjectNode objectNode)
        {
            return this.Supports(objectNode);
        }

        public object GetView(Objects.IObjectNode objectNode)
        {
            var view = this.factory.GetById<IObjectNodeView>("workview.wizardnode");
            view.ObjectNode = objectNode;
            return view;
        }

        public void ReleaseView(object view)
        {
            // Objects that are not object-node views are ignored and never passed to the factory.
            if (view is IObjectNodeView objectNodeView)
            {
                this.factory.Release(objectNodeView);
            }
        }
    }
}
