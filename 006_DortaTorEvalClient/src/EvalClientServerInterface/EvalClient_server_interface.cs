using DortaTor.EvalClient.Standard;
using DortaTor.Peitho;
namespace DortaTor.EvalClient.EvalClientServerInterface
{
    /// <summary>
    /// The server's common service (identify, errors) as the platform, the boards and the error
    /// retrievers call it; its calls are those of the generated Standard client.
    /// </summary>
    public class EvalClient_server_interface : Common
    {
        public EvalClient_server_interface(ExecutionContextBase executionContext) : base(executionContext)
        {
        }
    }
}
