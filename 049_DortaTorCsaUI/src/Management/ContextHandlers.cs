namespace DortaTor.Csa.UI.Management
{
    using DortaTor.Csa.Objects;

    /// <summary>
    /// Handles a request to navigate to a sub-component of a node.
    /// </summary>
    public delegate void NavigateToContextHandler(object sender, IObjectNode parentNode, string componentId);

    /// <summary>
    /// Handles a request to make a sub-component of a node the current context.
    /// </summary>
    public delegate void SetContextHandler(object sender, IObjectNode parentNode, string componentId);
}
