using System.Net;
using DortaTor.Hermes;
using DortaTor.Hermes.Transports;
using DortaTor.Peitho;

namespace DortaTor.EvalClient
{
    /// <summary>
    /// Gives a generated feature set the client and transport that its calls go through. This
    /// version's execution contexts name the server only by its IPEndPoint, so the transport is a
    /// TCP connection to that endpoint, opened on first use with the context's timeout, or a null
    /// transport when the address is IPAddress.None (no server to connect to).
    /// </summary>
    public abstract class ConnectedFeatureSet : FeatureSet
    {
        private IHermesTransport transport;

        protected ConnectedFeatureSet(ExecutionContextBase executionContext) : base(executionContext)
        {
        }

        protected readonly HermesClient client = new HermesClient(new HermesBufferManager(1024u, 1073741824u, 60));

        protected IHermesTransport Transport
        {
            get
            {
                if (transport == null)
                {
                    transport = IPEndPoint.Address.Equals(IPAddress.None)
                        ? new HermesNullTransport(new HermesClient(new HermesBufferManager(1024u, 1073741824u, 60)), 60)
                        : Transports.CreateDefaultTcpTransport(IPEndPoint.Address + ":" + IPEndPoint.Port);
                    if (Timeout_ms.HasValue)
                    {
                        transport.Timeout = Timeout_ms.Value;
                    }
                }
                return transport;
            }
        }
    }
}
