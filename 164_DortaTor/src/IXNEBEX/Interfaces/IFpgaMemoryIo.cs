namespace DortaTor.IXNEBEX.Interfaces
{
    /// <summary>
    /// This interface represents a method to read or write large buffers into the Hardware and allows specialized implemenations
    /// to modify, perhaps in a decorator context, the IXNEBEX Controller to allow it to do read or write actions in a way that
    /// make sense for the IXNEBEX hardware used.
    /// 
    /// NOTE: This should NOT be the space where read/clear cycles are performed as it could very feasibly be a Read only location.
    /// As such, these should be done in another interface.
    /// </summary>
    public interface IFpgaMemoryIo
    {
        /// <summary>
        /// Prevent reads or anyone writing to this interface.  Useful for multiple actions.
        /// 
        /// NOTE: Does not prevent access by others that access the interface directly
        /// </summary>
        /// <returns>True if the lock is obtained or false if not</returns>
        bool Lock();

        /// <summary>
        /// Allow reads or writes to continue
        /// </summary>
        void Unlock();

        /// <summary>
        /// Writes the data to device memory
        /// </summary>
        /// <param name="startAddress">Starting address to write to</param>
        /// <param name="data">Data to write</param>
        void WriteMemory(uint startAddress, params uint[] data);

        /// <summary>
        /// Reads the specified number of clock cycles from the device
        /// </summary>
        /// <param name="startAddress">Starting address to read from</param>
        /// <param name="count">Number of clock cycles to read</param>
        /// <returns>The values read from the device</returns>
        uint[] ReadMemory(uint startAddress, uint count);

    }
}
