namespace DortaTor.Csa.Evaluation.UI.Device.Blocks.Enumerations
{
    /// <summary>
    /// Different types of backgrounds the block can have
    /// </summary>
    public enum BlockBackgrounds
    {
        /// <summary>
        /// No background
        /// </summary>
        None,

        /// <summary>
        /// Default background
        /// </summary>
        Default,

        /// <summary>
        /// Rectangular background
        /// </summary>
        Rectangular,

        /// <summary>
        /// Polygon background
        /// </summary>
        Polygon
    }
}
