namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// Simple ienterface to provide read/write capability to either register space or memory space
    /// </summary>
    public interface IFpgaIoSupport
    {
        /// <summary>
        /// Interface to register space
        /// </summary>
        IFpgaRegisterIo FpgaRegisterIo { get; }

        /// <summary>
        /// Interface to memory space
        /// </summary>
        IFpgaMemoryIo FpgaMemoryIo { get; }
    }
}
