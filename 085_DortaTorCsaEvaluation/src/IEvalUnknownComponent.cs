/*
 * A loader whose connectors are made by copying another connector with a chosen direction, and
 * whose name and description can be set.
 */
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation
{
    public interface IEvalUnknownComponent : IEvalComponentLoader
    {

        IEvalConnector MakeConnector(IEvalConnector connToCopy,
            ConnectorDirection direction);

        void SetInfoName(string name);
        void SetInfoDescription(string desc);

    }
}
