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
namespace DortaTor.EvalClient.EvalClientServerInterface
{
    /// <summary>
    /// These values identify each method on the wire. They must match the server's numbering.
    /// </summary>
    internal enum _EvalClient_server_interface_ids : int
    {
        kplatform_identify_id = 1,
        kboard_identify_id = 2,
        kerrors_get_id = 3,
        kerrors_clear_id = 4,
    }
}
