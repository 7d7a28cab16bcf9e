using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// A simple implementation of an evaluation system configuration.
    /// </summary>
    public class SimpleEvalSystemInfo : IEvalSystemInfo
    {
        #region Public Constructors

        public SimpleEvalSystemInfo()
        {
            components = new List<IEvalComponent>();
            connections = new List<EvalConnection>();
        }

        /// <summary>
        /// The lists are kept by reference. Later changes made by the caller show through
        /// Components and Connections. A null list makes the matching getter throw.
        /// </summary>
        public SimpleEvalSystemInfo(List<IEvalComponent> comps, List<EvalConnection> conns)
        {
            components = comps;
            connections = conns;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a collection of all components in the eval system.
        /// </summary>
        /// <value>The components.</value>
        public IEnumerable<IEvalComponent> Components
        {
            // AsReadOnly wraps the list without copying it, so callers cannot cast it back and
            // change it.
            get { return components.AsReadOnly(); }
        }

        /// <summary>
        /// Gets a collection of all connections in the eval system.
        /// </summary>
        /// <value>The connections.</value>
        public IEnumerable<EvalConnection> Connections
        {
            get { return connections.AsReadOnly(); }
        }

        #endregion

        #region Private Fields

        private List<IEvalComponent> components;
        private List<EvalConnection> connections;

        #endregion
    }
}
