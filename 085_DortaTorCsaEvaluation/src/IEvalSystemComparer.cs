namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// Provides a method to compare two 
    /// information sources to determine if they
    /// are a match.
    /// </summary>
    public interface IEvalSystemComparer
    {
        /// <summary>
        /// Returns true when the software description matches the detected hardware description.
        /// </summary>
        bool IsMatch(IEvalSystemInfo softwareInfo, IEvalSystemInfo hardwareInfo);
    }
}
