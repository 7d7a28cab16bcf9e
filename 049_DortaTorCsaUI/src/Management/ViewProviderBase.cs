namespace DortaTor.Csa.UI.Management
{
    using DortaTor.Csa.Objects;

    /// <summary>
    /// Base class for the view providers.
    /// </summary>
    public abstract class ViewProviderBase
    {
        /// <summary>
        /// Determines whether a particular object node is supported.
        /// </summary>
        /// <param name="objectNode">
        /// The object node.
        /// </param>
        /// <returns>
        /// True, if supported.
        /// </returns>
        public abstract bool Supports(IObjectNode objectNode);

        /// <summary>
        /// Gets a view for the object node.
        /// </summary>
        /// <param name="objectNode">
        /// The object node.
        /// </param>
        /// <returns>
        /// The view.
        /// </returns>
        public abstract IWorkView GetView(IObjectNode objectNode);
    }
}
