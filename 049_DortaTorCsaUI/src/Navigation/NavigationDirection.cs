namespace DortaTor.Csa.UI.Navigation
{
    /// <summary>
    /// The direction of a move through the navigation history.
    /// </summary>
    public enum NavigationDirection
    {
        Back,
        Forward,
    }
}
