/*
 * A directional connector owned by a component, which can be cloned and checked for compatibility
 * with another connector.
 */
namespace DortaTor.Csa.Evaluation
{
    public interface IEvalConnector
    {
        ConnectorDirection Direction { get; }
        IConnectorInfo Info { get; }
        string InstanceName { get; }
        IEvalComponent ParentComponent { get; }
        IEvalConnector Clone();
        bool IsConnectable(IEvalConnector other);
    }
}
