using DortaTor.IXNEBEX.Interfaces.Enumerations;

namespace DortaTor.IXNEBEX.Interfaces
{
    #region Delegates       
        /// <summary>
        /// Event handler raised whenever the <see cref="PlayStatus"/> changes.
        /// </summary>
        /// <param name="newStatus">The new <see cref="PlayStatus"/>.</param>
        public delegate void PlayStatusEventHandler(PlayStatus newStatus);
    #endregion Delegates
}
