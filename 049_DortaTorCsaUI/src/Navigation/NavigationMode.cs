namespace DortaTor.Csa.UI.Navigation
{
    /// <summary>
    /// Where a navigation shows its view.
    /// </summary>
    public enum NavigationMode
    {
        /// <summary>In a new docked tab.</summary>
        NewTab,

        /// <summary>In place of the view of the current tab.</summary>
        CurrentTab,

        /// <summary>In a new tab of a floating window.</summary>
        NewFloatingTab,
    }
}
