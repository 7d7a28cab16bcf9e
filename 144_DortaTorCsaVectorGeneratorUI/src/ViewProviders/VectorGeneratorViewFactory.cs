namespace DortaTor.Csa.VectorGenerator.UI.ViewProviders
{
    using DortaTor.Csa.UI.Management;
    using Exceptions;
    using Factories;
    using Objects;

    /// <summary>
    /// Represents a view factory for the VectorGenerator.
    /// </summary>
    public class VectorGeneratorViewFactory : IContentViewFactory
    {
        /// <summary>
        /// The generic factory used to create views.
        /// </summary>
        private IGenericFactory factory;

        /// <summary>
        /// Initializes a new instance of the <see cref="VectorGeneratorViewFactory"/> class.
        /// </summary>
        /// <param name="factory">The factory that will be used to create views.</param>
        public VectorGeneratorViewFactory(IGenericFactory factory)
        {
            // A null factory is rejected here, so GetView and ReleaseView never need to check it.
            ExceptionHelpers.AssertParameterNotNull(factory, nameof(factory));
            this.factory = factory;
        }

        /// <summary>
        /// Returns the view for the specified object node.
        /// </summary>
        /// <param name="objectNode">The object node for which to return a view.</param>
        /// <returns>The view for the specified object node, or <see langword="null"/> if no view is found.</returns>
        public object GetView(IObjectNode objectNode)
        {
            // The view is resolved by registration id, so whatever is registered under this id
            // must implement IObjectNodeView. GetView does not call Supports itself, so any node
            // it is given is assigned to the view.
            IObjectNodeView view = this.factory.GetById<IObjectNodeView>("workview.vectorgenerator");
            view.ObjectNode = objectNode;
            return view;
        }

        /// <summary>
        /// Determines whether the factory supports the specified object node.
        /// </summary>
        /// <param name="objectNode">The object node to test.</param>
        /// <returns><see langword="true"/> if the specified object node is supported; otherwise, <see langword="false"/>.</returns>
        public bool HasView(IObjectNode objectNode)
        {
            return this.Supports(objectNode);
        }

        /// <summary>
        /// Releases the specified view.
        /// </summary>
        /// <param name="view">The view to release.</param>
        public void ReleaseView(object view)
        {
            // Objects that are not IObjectNodeView, including null, are ignored, so releasing them
            // does nothing.
            IObjectNodeView objectNodeView = view as IObjectNodeView;
            if (objectNodeView != null)
            {
                this.factory.Release(objectNodeView);
            }
        }

        /// <summary>
        /// Determines whether the factory supports the specified object node.
        /// </summary>
        /// <param name="objectNode">The object node to test.</param>
        /// <returns><see langword="true"/> if the specified object node is supported; otherwise, <see langword="false"/>.</returns>
        public bool Supports(IObjectNode objectNode)
        {
            // Only VectorGeneratorSubSystem nodes and their subclasses qualify; a null node yields
            // false.
            return objectNode is VectorGeneratorSubSystem;
        }
    }
}
