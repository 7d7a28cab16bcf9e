namespace DortaTor.Csa.UI.Management
{
    using DortaTor.Csa.Objects;

    /// <summary>
    /// A view that displays several object nodes, one at a time.
    /// </summary>
    public interface ICompositeObjectNodeView
    {
        /// <summary>
        /// Determines whether the view can display the node.
        /// </summary>
        bool SupportsNode(IObjectNode node);

        /// <summary>
        /// Displays the node.
        /// </summary>
        void DisplayNode(IObjectNode node);

        /// <summary>
        /// Gets the node being displayed, or null.
        /// </summary>
        IObjectNode GetCurrentNode();
    }
}
