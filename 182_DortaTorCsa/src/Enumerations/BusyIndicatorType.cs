namespace DortaTor.Csa.Enumerations
{
    /// <summary>
    /// The types of busy indicator.
    /// </summary>
    public enum BusyIndicatorType
    {
        /// <summary>
        /// The DortaTor.Csa.UI.Controls.AceFluentIndicator.
        /// </summary>
        AceFluentIndicator
    }
}
