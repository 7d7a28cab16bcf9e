namespace DortaTor.Csa.UI.Management
{
    /// <summary>
    /// Where a tab is docked.
    /// </summary>
    public enum TabDockPosition
    {
        Center,
        Left,
        Top,
        Right,
        Bottom,
        Middle,
        Document,
        DocumentHost,
        ClosableRight,
    }
}
