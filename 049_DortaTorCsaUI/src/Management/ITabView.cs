namespace DortaTor.Csa.UI.Management
{
    /// <summary>
    /// A view shown in a tab of the docking adapter.
    /// </summary>
    public interface ITabView
    {
        /// <summary>
        /// Gets the tab header text.
        /// </summary>
        string Header { get; }

        /// <summary>
        /// Gets the unique identifier of the view.
        /// </summary>
        string ViewId { get; }

        /// <summary>
        /// Called when the view is shown in a tab.
        /// </summary>
        void Open();

        /// <summary>
        /// Called when the tab of the view is closed.
        /// </summary>
        void Close();
    }
}
