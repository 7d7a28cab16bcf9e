/*
 * Maps EvalSystem nodes to the system work view: Supports accepts only EvalSystem, GetView asks
 * the generic factory for the view with id "workview.system", and ReleaseView hands an IWorkView
 * back to that factory.
 */
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.Evaluation.UI.ViewProviders
{
    /// <summary>
    /// A <see cref="IContentViewFactory"/> giving the system view ("workview.system") for the <see cref="EvalSystem"/>.
    /// </summary>
    public sealed class EvalSystemViewFactory : IContentViewFactory
    {
        private readonly IGenericFactory factory;

        public EvalSystemViewFactory(IGenericFactory factory)
        {
            factory.AssertNotNull(nameof(factory));
            this.factory = factory;
        }

        public bool Supports(IObjectNode objectNode)
        {
            return objectNode is EvalSystem;
        }

        public object GetView(IObjectNode objectNode)
        {
            // The objectNode argument goes unused; the view is not bound to a node.
            return this.factory.GetById<IWorkView>("workview.system");
        }

        public void ReleaseView(object view)
        {
            if (view is IWorkView workView)
            {
                this.factory.Release(workView);
            }
        }
    }
}
