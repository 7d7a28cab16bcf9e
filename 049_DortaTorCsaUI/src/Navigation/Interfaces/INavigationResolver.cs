namespace DortaTor.Csa.UI.Navigation.Interfaces
{
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.UI.Management;

    /// <summary>
    /// Maps object paths to work views and back.
    /// </summary>
    public interface INavigationResolver
    {
        /// <summary>
        /// Determines whether the object at the path has a view.
        /// </summary>
        bool IsViewable(string path);

        /// <summary>
        /// Gets the work view of the object at the path.
        /// </summary>
        IWorkView Resolve(string path);

        /// <summary>
        /// Gets the object node a work view displays, or null.
        /// </summary>
        IObjectNode Resolve(IWorkView workView);
    }
}
