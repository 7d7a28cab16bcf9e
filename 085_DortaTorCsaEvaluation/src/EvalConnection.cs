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

        public IEvalConnector Source { get; private set; }

        public IEvalConnector Target { get; private set; }

        /// <summary>
        /// After a component got new connectors: puts one of them in place of the component's old connector on
        /// the connection, one that connects with the other side as the constructor checks (of the same instance name, if there is
        /// one). False, with the connection unchanged, when none does; a connection that does not touch the
        /// component stays as it is.
        /// </summary>
        public bool TryReplaceConnectors(IEvalComponent component, IEnumerable<IEvalConnector> connectors)
        {
            component.AssertNotNull(nameof(component));
            connectors.AssertNotNull(nameof(connectors));
            var source = ReferenceEquals(this.Source.ParentComponent, component) ? Match(connectors, this.Source, c => c.IsConnectable(this.Target)) : this.Source;
            var target = ReferenceEquals(this.Target.ParentComponent, component) ? Match(connectors, this.Target, c => this.Source.IsConnectable(c)) : this.Target;
            if (source == null || target == null)
            {
                return false;
            }

            this.Source = source;
            this.Target = target;
            return true;
        }

        /// <summary>
        /// Gets whether the connection joins the given connector, on either side.
        /// </summary>
        public bool Joins(IEvalConnector connector) => ReferenceEquals(this.Source, connector) || ReferenceEquals(this.Target, connector);

        private static IEvalConnector Match(IEnumerable<IEvalConnector> connectors, IEvalConnector old, Func<IEvalConnector, bool> connects) =>
            connectors.Where(connects).OrderBy(c => c.InstanceName == old.InstanceName ? 0 : 1).FirstOrDefault();

        public override string ToString() => $"{this.Source.InstanceName} -> {this.Target.InstanceName}";
    }
}
