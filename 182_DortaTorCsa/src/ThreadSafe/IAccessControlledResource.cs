namespace DortaTor.Csa.ThreadSafe
{
    /// <summary>
    /// Exposes an object/component to a BusyMonitor pattern
    /// </summary>
    public interface IAccessControlledResource
    {
        /// <summary>
        /// Remains unset until InitAccessControl has been called.
        /// </summary>
        IAccessProvider AccessControl { get; }

        void InitAccessControl(IAccessProvider provider);
    }
}
