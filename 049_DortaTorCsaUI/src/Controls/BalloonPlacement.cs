namespace DortaTor.Csa.UI.Controls
{
    /// <summary>
    /// Where a balloon popup sits relative to its target, and where its callout points.
    /// </summary>
    public enum BalloonPlacement
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        WestPointingRight,
        WestPointingLeft,
        EastPointingRight,
        EastPointingLeft,
    }
}
