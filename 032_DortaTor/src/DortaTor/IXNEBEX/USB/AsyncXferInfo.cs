namespace DortaTor.IXNEBEX.USB
{
    /// <summary>
    /// Hold info for async transfers
    /// </summary>
    public struct AsyncXferInfo
    {
        /// <summary>
        /// Names the device and endpoint an async transfer belongs to.
        /// </summary>
        public int devNum;
        public int endpoint;
    }
}
