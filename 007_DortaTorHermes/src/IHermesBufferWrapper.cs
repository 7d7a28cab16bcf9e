namespace DortaTor.Hermes
{
    /// <summary>
    /// A message buffer with a cursor: the cursor is the length of a message being written, or the
    /// position of the next read in a received one.
    /// </summary>
    public interface IHermesBufferWrapper
    {
        byte[] Buffer { get; }

        uint Cursor { get; }

        /// <summary>
        /// Moves the cursor back to the start of the buffer.
        /// </summary>
        void Clear();

        /// <summary>
        /// Makes room for count more bytes after the cursor, growing the buffer when needed; false
        /// when that would pass the largest size allowed.
        /// </summary>
        bool SafeToAdvance(uint count);
    }
}
