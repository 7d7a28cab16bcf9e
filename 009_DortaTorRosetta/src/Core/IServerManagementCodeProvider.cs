/*
 * Appends server setup code to the given builder.
 */
namespace DortaTor.Rosetta.Core
{
    using System.Text;
    using DortaTor.EvalClient;

    public interface IServerManagementCodeProvider
    {
        void WriteServerManagementCode(StringBuilder builder);
    }
}
