/*
 * Reads and then clears the server's error record through the given context, returning a
 * LabviewErpcException only when the record's code is non-zero and null otherwise.
 */
namespace DortaTor.EvalClient
{
	using DortaTor.EvalClient.EvalClientServerInterface;
	using DortaTor.Peitho;

	using Error_t = DortaTor.EvalClient.EvalClientServerInterface.Error_t;

	public class LabviewErrorRetriever : IErrorRetriever
	{
		public ServerException RetrieveException(int errorCode, ExecutionContextBase executionContext)
		{
			ServerException exception = null;
			// Unlike ErrorRetriever, the context is used as given, without climbing past
			// FeatureSet contexts.
			var serverInterface = new EvalClient_server_interface(executionContext);

			Error_t error = new Error_t();

			serverInterface.errors_get(error);
			serverInterface.errors_clear();

			if (error.errCode != 0)
			{
				exception = new LabviewErpcException(error.errCode, error);
			}

			return exception;
		}
	}
}
