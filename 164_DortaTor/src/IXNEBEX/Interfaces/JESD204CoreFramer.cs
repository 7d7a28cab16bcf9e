using System;


namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Abstract base class for physical framer operation with a JESD204 interface.
    /// </summary>
    public abstract class JESD204CoreFramer
    {
        #region Type Definitions

        /// <summary>
        /// Represents the last known sync pin state.
        /// </summary>
        public enum eSyncState { High, Low, Toggling, Unknown };

        #endregion   // Type Definitions

        #region Internal APIs

        /// <summary>
        /// Stores the framer's physical location.
        /// </summary>
        protected internal int framerIndex = 0;

        /// <summary>
        /// The constructor of the framer class.
        /// </summary>
        protected JESD204CoreFramer()
        {
        }

        #endregion   // Internal APIs

        #region Abstract Methods

        /// <summary>
        /// Gets the state SYNC line in for the framer.
        /// </summary>
        public abstract eSyncState SyncState { get; }

        /// <summary>
        /// Indicates whether the Framer is enabled or disabled.
        /// </summary>
        public abstract bool IsEnabled { get; }

        #endregion   // Abstract methods
    }
}
