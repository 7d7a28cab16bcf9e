/*
 * Builds an ErpcException from the error record read from the server, then clears the server's
 * error state.
 */
namespace DortaTor.EvalClient
{
	using DortaTor.EvalClient.EvalClientServerInterface;
	using DortaTor.Peitho;

	using Error_t = DortaTor.EvalClient.EvalClientServerInterface.Error_t;

	public class ErrorRetriever : IErrorRetriever
	{
		public ServerException RetrieveException(int errorCode, ExecutionContextBase executionContext)
		{
			// Climbs past FeatureSet contexts to the first ancestor that is not one, and the
			// server interface is built on that context.
			while (executionContext is FeatureSet)
			{
				executionContext = ((ChildExecutionContext)executionContext).ParentContext;
			}

			var serverInterface = new EvalClient_server_interface(executionContext);

			Error_t error = new Error_t();

			serverInterface.errors_get(error);
			// Clearing comes after reading, so the record is copied out before the server's error
			// state is reset.
			serverInterface.errors_clear();

			// The code comes from the record, and an exception is returned even when that code is
			// zero.
			return new ErpcException(error?.errCode ?? 0, error);
		}
	}
}
