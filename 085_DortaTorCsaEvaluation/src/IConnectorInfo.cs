namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// The purpose of IConnectorInfo is to describe the kind
    /// of connection type a connector of a specific type can handle
    /// </summary>
    public interface IConnectorInfo
    {
        /// <summary>
        /// Describes which connection type a connector of this type can handle.
        /// </summary>
        string ConnectorTypeId {get;}
        string Description {get;}
        string Name {get;}
    }
}
