using DortaTor.Csa.Evaluation.UI.Models;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Scripting;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.Evaluation.UI.ViewProviders
{
    /// <summary>
    /// A <see cref="IContentViewFactory"/> producing <see cref="object"/>
    /// instances for <see cref="Macro"/> and <see cref="IScriptNode"/> instances.
    /// </summary>
    public sealed class ScriptNodeViewFactory : IContentViewFactory
    {
        private readonly IGenericFactory factory;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptNodeViewFactory"/> class.
        /// </summary>
        /// <param name="factory">The generic factory.</param>
        public ScriptNodeViewFactory(IGenericFactory factory)
        {
            factory.AssertNotNull(nameof(factory));
            this.factory = factory;
        }

        /// <summary>
        /// Whether or not this factory explicitly supports the given object.
        /// </summary>
        /// <param name="objectNode">The node.</param>
        /// <returns><see langword="true"/> if supported; otherwise <see langword="false"/>.</returns>
        public bool Supports(IObjectNode objectNode)
        {
            // Macro is tested as well as IScriptNode, so a Macro is supported whether or not it is
            // also a script node.
            return objectNode is Macro || objectNode is IScriptNode;
        }

        /// <summary>
        /// Whether or not this factory explicitly has a view for the given object.
        /// </summary>
        /// <param name="objectNode">The node.</param>
        /// <returns><see langword="true"/> if has view; otherwise <see langword="false"/>.</returns>
        public bool HasView(IObjectNode objectNode)
        {
            return Supports(objectNode);
        }

        /// <summary>
        /// Gets a view for the given node from the factory.
        /// </summary>
        /// <param name="objectNode">The node associated with the view.</param>
        public object GetView(IObjectNode objectNode)
        {
            // A null node gets the macro player view; every other supported node gets the script
            // runner, so Macro takes precedence over IScriptNode.
            var cache = objectNode == null ||objectNode is Macro
                ? factory.GetById<IObjectNodeView>("workview.macroplayer")
                : factory.GetById<IObjectNodeView>("workview.scriptrunner");

            // The node is assigned after retrieval, so a reused view is rebound to the requested
            // node.
            cache.ObjectNode = objectNode;
            return cache;
        }

        /// <summary>
        /// Release the view.
        /// </summary>
        /// <param name="view">The view.</param>
        public void ReleaseView(object view)
        {
            // Views not implementing IObjectNodeView are ignored and not released.
            if (view is IObjectNodeView objectNodeView)
                factory.Release(objectNodeView);
        }
    }
}
