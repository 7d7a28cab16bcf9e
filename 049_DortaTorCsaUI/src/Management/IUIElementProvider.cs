namespace DortaTor.Csa.UI.Management
{
    /// <summary>
    /// Provides the element that displays a view.
    /// </summary>
    public interface IUIElementProvider
    {
        /// <summary>
        /// Gets the element to display.
        /// </summary>
        object UIElement { get; }
    }
}
