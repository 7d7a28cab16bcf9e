namespace DortaTor.Csa.UI.Controls
{
    /// <summary>
    /// Shows an element while the bound text holds something, and collapses it while it is null or empty.
    /// </summary>
    public class NonEmptyStringToVisibilityConverter : EmptyStringToVisibilityConverter
    {
        protected override bool IsVisibleWhenEmpty => false;
    }
}
