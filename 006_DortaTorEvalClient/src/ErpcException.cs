/*
 * Server exception that keeps the remote error record from a failed remote procedure call;
 * ToString adds the record's source, code, recovery action, file, function, line, variable and
 * message to the fixed base message.
 */
namespace DortaTor.EvalClient
{
	using System;

	using DortaTor.EvalClient.EvalClientServerInterface;
	using DortaTor.Peitho;

	public class ErpcException : ServerException
	{
		/// <summary>
		/// errorCode goes to the base exception, while ToString prints the record's own errCode.
		/// </summary>
		public ErpcException(int errorCode, Error_t error) : base(errorCode, "Remote procedure call returned non-zero error code.")
		{
			this.RemoteError = error;
		}

		public Error_t RemoteError { get; }

		public override string ToString()
		{
			string errFunc = RemoteError.errFunc;
			string errFile = RemoteError.errFile;
			string varName = RemoteError.varName;
			string errorMessage = RemoteError.errormessage;

			string remoteErrorMessage =
				this.Message + Environment.NewLine + Environment.NewLine +
				$"Error source {RemoteError.errSource}, " +
				$"Error number {RemoteError.errCode}, " +
				$"Recovery action {RemoteError.newAction}. " +
				"In file " + errFile + ", in function " + errFunc + ", " +
				$"on line {RemoteError.errLine}, " +
				"variable name " + varName + ". Error message: " + errorMessage + ".";

			return remoteErrorMessage;
		}
	}
}
