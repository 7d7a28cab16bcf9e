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
    /// The ids under which Rosetta names this interface's calls: those of the Common service it inherits.
    /// </summary>
    internal enum _EvalClient_server_interface_ids : int
    {
        kplatform_identify_id = _Common_ids.kplatform_identify_id,
        kboard_identify_id = _Common_ids.kboard_identify_id,
        kerrors_get_id = _Common_ids.kerrors_get_id,
        kerrors_clear_id = _Common_ids.kerrors_clear_id,
    }
}
