namespace DortaTor.Csa.Evaluation.Capture.Interfaces
{
    /// <summary>
    /// Factory interface for creating and <c>IDataCaptureController</c>
    /// </summary>
    public interface IDataCaptureControllerFactory
    {
        /// <summary>
        /// Create a new <c>IDataCaptureController</c> instance
        /// </summary>
        /// <returns>new <c>IDataCaptureController</c> instance</returns>
        IDataCaptureController Create();
    }
}
