using System;


namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// Provides access to a eval system
    /// </summary>
    public interface IEvalSystemManager
    {
        /// <summary>
        /// Raised when the provided system changes; check HasSystem before reading System.
        /// </summary>
        event EventHandler SystemChanged;

        /// <summary>
        /// Gets the provided system.
        /// </summary>
        EvalSystem System { get; }
        bool HasSystem { get; }
    }
}
