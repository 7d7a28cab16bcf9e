/*
 * Looks up protocol handlers by name for a given evaluation connector, either directly, through a
 * try-pattern out parameter, or as a support check.
 */
using DortaTor.Csa.Evaluation;

namespace DortaTor.Csa.Hardware.Interfaces
{
    public interface IProtocolHandlerManager
    {
        ProtocolHandler GetHandler(string handlerName, IEvalConnector source);

        bool TryGetHandler(string handlerName, IEvalConnector source, out ProtocolHandler handler);

        bool IsHandlerSupported(string handlerName, IEvalConnector source);
    }
}
