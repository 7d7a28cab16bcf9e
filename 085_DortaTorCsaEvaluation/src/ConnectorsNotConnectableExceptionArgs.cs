/*
 * Holds the detail text for an exception raised when two connectors cannot be joined. The
 * parameterless constructor keeps a fixed default text, and the two-connector constructor replaces
 * it with one that names both connectors' directions.
 */
using System;

using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// Exception args for two connectors that are not connectable.
    /// </summary>
    [Serializable]
    public class ConnectorsNotConnectableExceptionArgs : ExceptionArgs
    {
        #region Public Properties

        public override string Details
        {
            get 
            { 
                return msg; 
            }
        }

        #endregion

        #region Public Methods

        public ConnectorsNotConnectableExceptionArgs()
        {
        }

        public ConnectorsNotConnectableExceptionArgs(IEvalConnector connector1, IEvalConnector connector2)
        {
            // Both connectors are dereferenced here, so passing null for either one throws
            // NullReferenceException before any message is built.
            msg = "Connectors are not connectable. connector1.Direction = " + connector1.Direction.ToString() + "; connector2.Direction = " + connector2.Direction.ToString();
        }

        #endregion

        #region Private Fields

        private string msg = "Connectors are not connectable.";

        #endregion
    }
}
