namespace DortaTor.Csa.Hardware.Interfaces
{
    /// <summary>
    /// ControllerDetach interface
    /// </summary>
    public interface IControllerDetach
    {
        /// <summary>
        /// Forces the detach.
        /// </summary>
        void ForceDetach();
    }
}
