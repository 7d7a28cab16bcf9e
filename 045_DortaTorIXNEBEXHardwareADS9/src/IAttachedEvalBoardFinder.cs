namespace DortaTor.IXNEBEX.Hardware.ADS9
{
    /// <summary>
    /// Interface to find attached eval boards. Low level interface that
    /// provides the attached board information.
    /// </summary>
    public interface IAttachedEvalBoardFinder
    {
        /// <summary>
        /// collection of attached and open eval boards.
        /// </summary>
        string[] AttachedEvalBoards { get; }
    }
}
