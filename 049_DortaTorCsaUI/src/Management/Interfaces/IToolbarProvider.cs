namespace DortaTor.Csa.UI.Management.Interfaces
{
    using System.Windows;

    /// <summary>
    /// A view that brings its own toolbar, shown above it in the work view.
    /// </summary>
    public interface IToolbarProvider
    {
        /// <summary>
        /// Gets the toolbar, or null.
        /// </summary>
        UIElement Toolbar { get; }
    }
}
