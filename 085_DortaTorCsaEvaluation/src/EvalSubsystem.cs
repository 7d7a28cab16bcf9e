using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Enumerations;
using DortaTor.Csa.Events;
using DortaTor.Csa.Objects;
using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// A set of connected evaluation components (a board with its chips, a controller) in the evaluation system.
    /// </summary>
    public class EvalSubsystem : ObjectNode<IObjectNode, IEvalComponent>, IEvalSystemInfo, IEventMediatorProvider
    {
        private readonly List<EvalConnection> connections = new List<EvalConnection>();

        public EvalSubsystem(EventMediator mediator)
        {
            mediator.AssertNotNull(nameof(mediator));
            this.Mediator = mediator;
            this.AllowsRename = true;
        }

        /// <summary>
        /// Makes a subsystem holding the loaded components of a system description (a loader that loads
        /// nothing, and an unknown component, stay as they are) and its connections between their connectors.
        /// A loader that takes access control loads its component with its own, which its chips and parameters share.
        /// </summary>
        public EvalSubsystem(IEvalSystemInfo systemInfo, EventMediator mediator)
            : this(mediator)
        {
            systemInfo.AssertNotNull(nameof(systemInfo));
            var loaded = systemInfo.Components.ToDictionary(c => c, c => c is IEvalComponentLoader loader && !(c is IEvalUnknownComponent) ? Load(loader) ?? c : c);
            foreach (var component in loaded.Values)
            {
                this.AddComponent(component);
            }

            IEvalConnector Loaded(IEvalConnector connector) => loaded.TryGetValue(connector.ParentComponent, out var component) && component != connector.ParentComponent
                ? component.Connectors.First(c => c.InstanceName == connector.InstanceName) : connector;
            foreach (var connection in systemInfo.Connections)
            {
                this.CreateConnection(Loaded(connection.Source), Loaded(connection.Target));
            }
        }

        public event EventHandler<EvalComponentEventArgs> ComponentAdded;

        public event EventHandler<EvalComponentEventArgs> ComponentRemoved;

        public event EventHandler<EvalConnectionEventArgs> ConnectionChanged;

        public EventMediator Mediator { get; }

        public IEnumerable<IEvalComponent> Components => this.Children.ToList().AsReadOnly();

        public IEnumerable<EvalConnection> Connections => this.connections.ToList().AsReadOnly();

        public void AddComponent(IEvalComponent component)
        {
            component.AssertNotNull(nameof(component));
            this.AddChild(component, component.Name);
            new EvalComponentEventArgs(component).Raise(this, ref this.ComponentAdded);
        }

        /// <summary>
        /// Removes a component together with the connections of its connectors.
        /// </summary>
        public void RemoveComponent(IEvalComponent component)
        {
            component.AssertNotNull(nameof(component));
            foreach (var connection in this.connections.Where(c => ReferenceEquals(c.Source.ParentComponent, component) || ReferenceEquals(c.Target.ParentComponent, component)).ToList())
            {
                this.RemoveConnection(connection);
            }

            this.RemoveChild(component);
            new EvalComponentEventArgs(component).Raise(this, ref this.ComponentRemoved);
        }

        public EvalConnection CreateConnection(IEvalConnector source, IEvalConnector target)
        {
            var connection = new EvalConnection(source, target);
            this.AddConnection(connection);
            return connection;
        }

        public void RemoveConnection(EvalConnection connection)
        {
            if (this.connections.Remove(connection))
            {
                new EvalConnectionEventArgs(connection, ConnectionStatus.Removed).Raise(this, ref this.ConnectionChanged);
            }
        }

        /// <summary>
        /// Removes and disposes every component.
        /// </summary>
        public void Clear()
        {
            foreach (var component in this.Children.ToList())
            {
                this.RemoveComponent(component);
                component.Dispose();
            }
        }

        private static IEvalComponent Load(IEvalComponentLoader loader) =>
            loader is ISafeEvalComponentLoader safe ? safe.Load(new AccessProvider(AccessLevel.ReadWrite)) : loader.Load();

        private void AddConnection(EvalConnection connection)
        {
            this.connections.Add(connection);
            new EvalConnectionEventArgs(connection, ConnectionStatus.Added).Raise(this, ref this.ConnectionChanged);
        }
    }
}
