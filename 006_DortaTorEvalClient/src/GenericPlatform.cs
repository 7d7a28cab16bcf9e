/*
 * Client platform registered under the type id "generic". It adds nothing to BasePlatform except
 * fixed version strings.
 */
using DortaTor.Peitho;

namespace DortaTor.EvalClient
{
    [Client(ClientTypeId = "generic")]
    public class GenericPlatform
        : BasePlatform
    {
        public GenericPlatform(ExecutionContextBase executionContext, IClientFactory<BaseBoard> boardFactory)
            : base(executionContext, boardFactory)
        { }

        public override string ClientVersion()
        {
            // Both versions are the same constant, so PlatformBuilder's part-by-part version
            // comparison always passes for this platform.
            return "0.0.0";
        }

        public override string ServerVersion()
        {
            return "0.0.0";
        }
    }
}
