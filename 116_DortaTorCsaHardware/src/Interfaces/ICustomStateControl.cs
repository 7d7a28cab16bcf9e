namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// Custom state control interface
    /// </summary>
    public interface ICustomStateControl
    {
        /// <summary>
        /// Sets the warning state.
        /// </summary>
        void SetWarningState();

        /// <summary>
        /// Sets the error state.
        /// </summary>
        void SetErrorState();

        /// <summary>
        /// Clears the custom states.
        /// </summary>
        void ClearCustomStates();
    }
}
