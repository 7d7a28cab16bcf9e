using System.IO;

namespace DortaTor.Hermes.Transports
{
    /// <summary>
    /// A transport with nothing behind it, for working without hardware: each request is answered
    /// at once by the given client with an empty reply (every value zero, every string empty),
    /// framed through a memory stream like any other transport.
    /// </summary>
    public class HermesNullTransport : HermesTransport
    {
        private readonly HermesClient client;
        private readonly MemoryStream stream = new MemoryStream();

        public HermesNullTransport(HermesClient client, int timeout)
        {
            this.client = client;
            Timeout = timeout;
        }

        public override int Timeout { get; set; }

        protected override bool IsReady => true;

        protected override Stream GetStream() => stream;

        protected override ErpcStatus DoSend(IHermesBufferWrapper bufferWrapper, Stream stream)
        {
            if (bufferWrapper.Cursor == 0)
            {
                return ErpcStatus.kErpcStatus_InvalidArgument;
            }
            // Only the answer to the latest request is kept; a oneway request's answer is never read.
            stream.SetLength(0);
            client.BuildEmptyReply(bufferWrapper);
            var status = base.DoSend(client.Buffer, stream);
            stream.Position = 0;
            return status;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                stream.Dispose();
            }
        }
    }
}
