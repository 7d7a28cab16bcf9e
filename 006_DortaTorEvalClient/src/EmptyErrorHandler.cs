/*
 * Implements IErrorHandler by silently ignoring every ServerException.
 */
using DortaTor.Peitho;

namespace DortaTor.EvalClient
{
    public class EmptyErrorHandler : IErrorHandler
    {
        public void HandleError(ServerException ex) { }
    }
}
