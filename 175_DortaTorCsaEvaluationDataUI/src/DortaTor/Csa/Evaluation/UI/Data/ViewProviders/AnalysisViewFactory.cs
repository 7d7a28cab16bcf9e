/*
 * Supplies the analysis work view for object nodes. Only IAnalysisNode instances are supported and
 * reported as having a view. GetView resolves a view by the id "workview.analysis" from the
 * injected factory and attaches the node, and ReleaseView hands such views back to the same
 * factory.
 */
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Factories;

namespace DortaTor.Csa.Evaluation.UI.Data.ViewProviders
{
    public sealed class AnalysisViewFactory : IContentViewFactory
    {
        private IGenericFactory factory;

        public AnalysisViewFactory(IGenericFactory factory)
        {
            this.factory = factory;
        }

        public bool Supports(IObjectNode objectNode)
        {
            return objectNode is IAnalysisNode;
        }

        public bool HasView(IObjectNode objectNode)
        {
            return Supports(objectNode);
        }

        public object GetView(IObjectNode objectNode)
        {
            IObjectNodeView view = factory.GetById<IObjectNodeView>("workview.analysis");
            view.ObjectNode = objectNode;

            return view;
        }

        public void ReleaseView(object view)
        {
            // Anything that is not an IObjectNodeView is ignored.
            IObjectNodeView workView = view as IObjectNodeView;

            if (workView != null)
            {
                factory.Release<IObjectNodeView>(workView);
            }
        }
    }
}
