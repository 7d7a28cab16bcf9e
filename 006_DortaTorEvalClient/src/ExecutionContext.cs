namespace DortaTor.EvalClient
{
	using System.Net;

	using DortaTor.Hermes;
	using DortaTor.Hermes.Transports;
	using DortaTor.Peitho;

	public class ExecutionContext : RootExecutionContext
	{
		/// <summary>Initializes a new instance of the <see cref="ExecutionContext" /> class.</summary>
		public ExecutionContext(IPEndPoint ipEndPoint) : base(ipEndPoint)
		{
		}

		/// <summary>Initializes a new instance of the <see cref="ExecutionContext" /> class over an open transport.</summary>
		public ExecutionContext(IHermesTransport transport) : base(transport)
		{
		}

		/// <summary>
		/// Builds a root context from an existing one instead of from an endpoint.
		/// </summary>
		public ExecutionContext(ExecutionContextBase copyFrom) : base(copyFrom)
		{
		}

		/// <summary>
		/// A context made from an endpoint opens its transport on first use, with its timeout: a
		/// null transport when the address is IPAddress.None (no server to connect to), else a TCP
		/// connection to the endpoint.
		/// </summary>
		public override IHermesTransport Transport
		{
			get
			{
				if (base.Transport == null && this.IPEndPoint != null)
				{
					base.Transport = this.IPEndPoint.Address.Equals(IPAddress.None)
						? new HermesNullTransport(new HermesClient(this.BufferManager), 60)
						: Transports.CreateDefaultTcpTransport(this.IPEndPoint.Address + ":" + this.IPEndPoint.Port);
					if (this.Timeout_ms.HasValue)
					{
						base.Transport.Timeout = this.Timeout_ms.Value;
					}
				}
				return base.Transport;
			}

			set
			{
				base.Transport = value;
			}
		}
	}
}
