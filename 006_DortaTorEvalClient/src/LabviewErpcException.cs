/*
 * Server exception whose message is built up front from the remote error record. The code is
 * printed as at least four hex digits, so 42 appears as 0x002A. Unlike ErpcException, the record
 * is not kept, and the text is the Message rather than a ToString override.
 */
namespace DortaTor.EvalClient
{
	using System;

	using DortaTor.EvalClient.EvalClientServerInterface;
	using DortaTor.Peitho;

	public class LabviewErpcException : ServerException
	{
		public LabviewErpcException(int errorCode, Error_t error) : base(errorCode, ToString(error))
		{
		}

		/// <summary>
		/// Static because it runs inside the base constructor call, before the instance exists; a
		/// null record throws here, before the exception is created.
		/// </summary>
		protected static string ToString(Error_t error)
		{
			var errFunc = error.errFunc;
			var errFile = error.errFile;
			var varName = error.varName;
			var errorMessage = error.errormessage;

			var remoteErrorMessage = "Remote procedure call returned non-zero error code." + Environment.NewLine + Environment.NewLine +
			                         $"Error source {error.errSource}, " +
			                         $"Error number 0x{error.errCode:X4}, " +
			                         $"Recovery action {error.newAction}. " +
			                         "In file " + errFile + ", in function " + errFunc + ", " +
			                         $"on line {error.errLine}, " +
			                         "variable name " + varName + ". Error message: " + errorMessage + ".";

			return remoteErrorMessage;
		}
	}
}
