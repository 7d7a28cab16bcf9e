using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Scripting;

namespace DortaTor.Csa.Evaluation.UI.Interfaces
{
    /// <summary>
    /// Interface for recording device changes.
    /// </summary>
    /// <remarks>
    /// This interface exists to avoid having to reference the full EvaluationSupport project to access device driver objects.
    /// This avoids having to reference all of the evaluation software for executables that only need this minimal functionality.
    /// </remarks>
    public interface IDeviceScriptRecorder : IScriptRecorder
    {
        /// <summary>
        /// Starts recording.
        /// </summary>
        /// <param name="device">The device whose scripts of actions should be recorded.</param>
        void StartRecording(IDevice device);
    }
}
