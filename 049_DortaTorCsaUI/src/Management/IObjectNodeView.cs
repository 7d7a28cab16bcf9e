namespace DortaTor.Csa.UI.Management
{
    using DortaTor.Csa.Objects;

    /// <summary>
    /// A view that displays one object node.
    /// </summary>
    public interface IObjectNodeView
    {
        /// <summary>
        /// Gets or sets the displayed object node.
        /// </summary>
        IObjectNode ObjectNode { get; set; }
    }
}
