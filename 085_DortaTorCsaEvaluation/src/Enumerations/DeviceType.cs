namespace DortaTor.Csa.Evaluation.Enumerations
{
    /// <summary>
    /// Defines whether a device is a chip or an evaluation board
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Chip
        /// </summary>
        Chip,

        /// <summary>
        /// Board
        /// </summary>
        Board
    }
}
