namespace DortaTor.Csa.UI.Management
{
    using DortaTor.Csa.Objects;

    /// <summary>
    /// Creates the content of a work view for the object nodes it supports.
    /// </summary>
    public interface IContentViewFactory
    {
        /// <summary>
        /// Determines whether the factory has a view for the node.
        /// </summary>
        bool Supports(IObjectNode objectNode);

        /// <summary>
        /// Creates the view content for the node.
        /// </summary>
        object GetView(IObjectNode objectNode);

        /// <summary>
        /// Releases a view this factory created.
        /// </summary>
        void ReleaseView(object view);
    }
}
