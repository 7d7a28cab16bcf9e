/*
 * Carries a connection and its status to event handlers; both values are set once at construction
 * and are read-only afterwards.
 */
using System;
using DortaTor.Csa.Evaluation.Enumerations;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// Provides data for the events of an <see cref="EvalConnection"/> implementation.
    /// </summary>
    public class EvalConnectionEventArgs : EventArgs
    {
        private EvalConnection connection;
        private ConnectionStatus connectionStatus;

        /// <summary>
        /// Neither argument is checked, so handlers may receive a null connection.
        /// </summary>
        public EvalConnectionEventArgs(EvalConnection connection, ConnectionStatus connectionStatus)
        {
            this.connection = connection;
            this.connectionStatus = connectionStatus;
        }

        public EvalConnection Connection => connection;

        public ConnectionStatus ConnectionStatus => connectionStatus;
    }
}
