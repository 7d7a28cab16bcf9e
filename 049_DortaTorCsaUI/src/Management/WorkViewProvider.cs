namespace DortaTor.Csa.UI.Management
{
    using System.Collections.Generic;
    using System.Linq;

    using DortaTor.Csa.Objects;

    /// <summary>
    /// Provider for the <see cref="WorkView"/>.
    /// </summary>
    public class WorkViewProvider : ViewProviderBase
    {
        /// <summary>
        /// The content view factories
        /// </summary>
        private IEnumerable<IContentViewFactory> contentFactories;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkViewProvider"/> class.
        /// </summary>
        /// <param name="contentFactories">
        /// The content Factories.
        /// </param>
        public WorkViewProvider(IEnumerable<IContentViewFactory> contentFactories)
        {
            // The sequence is not copied and is enumerated on every call, so a lazy source is
            // re-evaluated each time.
            this.contentFactories = contentFactories;
        }

        /// <summary>
        /// Determines whether a particular object node is supported.
        /// </summary>
        /// <param name="objectNode">
        /// The object node.
        /// </param>
        /// <returns>
        /// True, if supported.
        /// </returns>
        public override bool Supports(IObjectNode objectNode)
        {
            return this.contentFactories.Any(f => f.Supports(objectNode));
        }

        /// <summary>
        /// Gets a view for the object node.
        /// </summary>
        /// <param name="objectNode">
        /// The object node.
        /// </param>
        /// <returns>
        /// The <see cref="IWorkView"/>.
        /// </returns>
        public override IWorkView GetView(IObjectNode objectNode)
        {
            // The first supporting factory wins, so factory order matters. If none supports the
            // node, the proxy receives null, so callers check Supports first.
            var contentFactory = this.contentFactories.FirstOrDefault(f => f.Supports(objectNode));
            return new WorkViewProxy(objectNode, contentFactory);
        }
    }
}
