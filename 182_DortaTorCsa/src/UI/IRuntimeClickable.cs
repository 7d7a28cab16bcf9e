namespace DortaTor.Csa.UI
{
    /// <summary>
    /// When an implementing control is clicked, 'RuntimeClicked' is called and told whether it was a double click.
    /// </summary>
    public interface IRuntimeClickable
    {
        /// <summary>
        /// Called once per click; isDoubleClick tells a double click from a single one.
        /// </summary>
        void RuntimeClicked(bool isDoubleClick);
    }
}
