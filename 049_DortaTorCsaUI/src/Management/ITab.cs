namespace DortaTor.Csa.UI.Management
{
    /// <summary>
    /// A tab of the docking adapter holding one view.
    /// </summary>
    /// <typeparam name="T">The kind of view.</typeparam>
    public interface ITab<out T>
        where T : ITabView
    {
        /// <summary>
        /// Gets or sets the header shown on the tab.
        /// </summary>
        string Header { get; set; }

        /// <summary>
        /// Gets the state the tab was added with.
        /// </summary>
        TabState TabState { get; }

        /// <summary>
        /// Gets the view shown in the tab.
        /// </summary>
        T View { get; }
    }
}
