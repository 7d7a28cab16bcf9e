using System.Diagnostics.CodeAnalysis;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Preferences;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.App.UI.ViewProviders
{
    /// <summary>
    /// The classed used to resolve the start screen view.
    /// </summary>
    public sealed class StartViewFactory : IContentViewFactory
    {
        #region Fields
        private readonly IGenericFactory factory;
        private readonly UserPreferencesConfiguration preferences;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new factory that is able to resolve the start view provider.
        /// </summary>
        /// <param name="factory">The <see cref="GenericFactory"/> to use.</param>
        /// <param name="preferences">The preferences to use.</param>
        public StartViewFactory(IGenericFactory factory, UserPreferencesConfiguration preferences)
        {
            this.factory = factory;
            this.preferences = preferences;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Resolves the view to use with this object node. 
        /// </summary>
        /// <param name="objectNode">The node to resolve a view for.</param>
        /// <returns>True if this provides supports the view operation for the view, false otherwise.</returns>
        public bool Supports(IObjectNode objectNode)
        {
            // Only the root node gets the start screen; every other node is left to other
            // factories.
            return objectNode.IsRootNode();
        }

        /// <summary>
        /// Checks if this view provider can support a particular view provider.
        /// </summary>
        /// <param name="objectNode">The node to resolve a view for.</param>
        public bool HasView(IObjectNode objectNode)
        {
            return Supports(objectNode);
        }

        /// <summary>
        /// Gets the view from this provider to use with the given node.
        /// </summary>
        /// <param name="objectNode">The node to resolve a view for.</param>
        /// <returns>The object representing the view.</returns>
        public object GetView(IObjectNode objectNode)
        {
            // A view is always resolved by the fixed start view id, whatever node is passed.
            return factory.GetById<IWorkView>(GetStartViewId());
        }

        /// <summary>
        /// Releases the given view.
        /// </summary>
        /// <param name="view">The view to release.</param>
        public void ReleaseView(object view)
        {
            // Only views carrying the start view id are handed back to the factory; anything else,
            // including null, is ignored.
            if (view is IWorkView workView && workView.ViewId == GetStartViewId())
            {
                factory.Release(workView);
            }
        }

        private string GetStartViewId()
        {
            // Both GetView and ReleaseView use this id, so views resolved here are the ones
            // released here.
            return "workview.sidebarstart";
        }
        #endregion
    }
}
