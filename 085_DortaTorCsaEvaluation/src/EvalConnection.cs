using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// A connection between the connectors of two components of an evaluation subsystem.
    /// </summary>
    public class EvalConnection
    {
        public EvalConnection(IEvalConnector source, IEvalConnector target)
        {
            source.AssertNotNull(nameof(source));
            target.AssertNotNull(nameof(target));
            if (!source.IsConnectable(target))
            {
                var args = new ConnectorsNotConnectableExceptionArgs(source, target);
                throw new Exception<ConnectorsNotConnectableExceptionArgs>(args, args.Details);
            }

            this.Source = source;
            this.Target = target;
        }

        public IEvalConnector Source { get; }

        public IEvalConnector Target { get; }

        /// <summary>
        /// Gets whether the connection joins the given connector, on either side.
        /// </summary>
        public bool Joins(IEvalConnector connector) => ReferenceEquals(this.Source, connector) || ReferenceEquals(this.Target, connector);

        public override string ToString() => $"{this.Source.InstanceName} -> {this.Target.InstanceName}";
    }
}
