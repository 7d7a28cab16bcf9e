namespace DortaTor.Hermes
{
    /// <summary>
    /// Sends a framed request and receives the framed reply held by a buffer wrapper.
    /// </summary>
    public interface IHermesTransport
    {
        /// <summary>
        /// Timeout of a send or receive, in milliseconds.
        /// </summary>
        int Timeout { get; set; }

        void Send(IHermesBufferWrapper bufferWrapper);

        void Receive(IHermesBufferWrapper bufferWrapper);
    }
}
