using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// Represents the summary information about an eval system
    /// </summary>
    public interface IEvalSystemInfo
    {
        /// <summary>
        /// The components and the connections between them that make up an eval system.
        /// </summary>
        IEnumerable<IEvalComponent> Components { get; }
        IEnumerable<EvalConnection> Connections { get; }
    }
}
