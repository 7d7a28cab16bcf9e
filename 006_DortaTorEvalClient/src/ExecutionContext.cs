namespace DortaTor.EvalClient
{
	using System.Net;

	using DortaTor.Peitho;

	public class ExecutionContext : RootExecutionContext
	{
		/// <summary>Initializes a new instance of the <see cref="ExecutionContext" /> class.</summary>
		public ExecutionContext(IPEndPoint ipEndPoint) : base(ipEndPoint)
		{
		}

		/// <summary>
		/// Builds a root context from an existing one instead of from an endpoint.
		/// </summary>
		public ExecutionContext(ExecutionContextBase copyFrom) : base(copyFrom)
		{
		}
	}
}
