using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Events;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Plugins;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// Top level class for an evaluation system.
    /// </summary>
    public sealed class EvalSystem : ObjectNode<IObjectNode, EvalSubsystem>, IEvalSystemInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvalSystem"/> class.
        /// </summary>
        [Obsolete("An EventMediator factory should be supplied")]
        public EvalSystem()
        {
            // This constructor leaves mediatorFactory null. Subsystems then get a new
            // EventMediator built directly, and removal disposes it but releases nothing back to a
            // factory.
            AllowsRename = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EvalSystem"/> class.
        /// </summary>
        /// <param name="mediatorFactory">The event mediator factory.</param>
        public EvalSystem(IGenericFactory mediatorFactory)
        {
            AllowsRename = true;

            this.mediatorFactory = mediatorFactory;
        }

        #region Public Events

        /// <summary>
        /// Both events are raised only after the subsystem has been added to or removed from
        /// Children. Handlers therefore already see the new membership.
        /// </summary>
        public event EventHandler<EvalSubsystemEventArgs> SubsystemAdded;
        public event EventHandler<EvalSubsystemEventArgs> SubsystemRemoved;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a collection of all components in the eval system.
        /// </summary>
        /// <value>The components.</value>
        public IEnumerable<IEvalComponent> Components
        {
            get
            {
                // A new list is built on every get. A returned collection is a snapshot and does
                // not show components added or removed later.
                var result = new List<IEvalComponent>();
                foreach (var subsystem in Children)
                {
                    foreach (var component in subsystem.Children)
                    {
                        result.Add(component);
                    }
                }

                return result.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets a collection of all connections in the eval system.
        /// </summary>
        /// <value>The connections.</value>
        public IEnumerable<EvalConnection> Connections
        {
            get
            {
                // This is a snapshot in the same way as Components. Connections are gathered per
                // subsystem, since no connection spans two subsystems here.
                var result = new List<EvalConnection>();
                foreach (var subsystem in Children)
                {
                    foreach (var connection in subsystem.Connections)
                    {
                        result.Add(connection);
                    }
                }

                return result.AsReadOnly();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a component in a new subsystem
        /// </summary>
        /// <param name="newComponent">The new component.</param>
        public void AddComponent(IEvalComponent newComponent)
        {
            // validate input
            if (newComponent == null)
            {
                throw new ArgumentNullException(nameof(newComponent),
                    $"Parameter {nameof(newComponent)} cannot be null.");
            }

            // The new subsystem must be the last child when the next line runs, so nothing may add
            // a child in between.
            CreateAndAddSubsystemAsChild();

            // Add component to new subsystem
            Children.Last().AddComponent(newComponent);
        }

        public void AddComponent(IEvalComponent newComponent, IEvalConnector newConnector,
            IEvalComponent existingComponent, IEvalConnector existingConnector)
        {
            // validate input
            if (newComponent == null)
            {
                throw new ArgumentNullException(nameof(newComponent),
                    $"Parameter {nameof(newComponent)} cannot be null.");
            }
            else if (newConnector == null)
            {
                throw new ArgumentNullException(nameof(newConnector),
                    $"Parameter {nameof(newConnector)} cannot be null.");
            }
            else if (existingComponent == null)
            {
                throw new ArgumentNullException(nameof(existingComponent),
                    $"Parameter {nameof(existingComponent)} cannot be null.");
            }
            else if (existingConnector == null)
            {
                throw new ArgumentNullException(nameof(existingConnector),
                    $"Parameter {nameof(existingConnector)} cannot be null.");
            }
            else
            {
                // The cast throws InvalidCastException if the parent is not an EvalSubsystem. If
                // that subsystem belongs to another system, the call does nothing and does not
                // throw.
                var existingSubsystem = (EvalSubsystem) existingComponent.Parent;
                if (Children.Contains(existingSubsystem))
                {
                    // The connection is created before the new component joins the subsystem.
                    existingSubsystem.CreateConnection(existingConnector, newConnector);
                    existingSubsystem.AddComponent(newComponent);
                }
            }
        }

        /// <summary>
        /// Clears this instance of all subsystems, components, and connections.
        /// </summary>
        public void Clear()
        {
            // ToList takes a copy first, because RemoveSubsystem changes Children while it is
            // being walked.
            Children.ToList().ForEach(RemoveSubsystem);
        }

        /// <summary>
        /// Creates and adds a subsystem to the evaluation system, based off the given configuration.
        /// </summary>
        /// <param name="systemInfo">The subsystem's configuration.</param>
        /// <returns>The added subsystem.</returns>
        public EvalSubsystem CreateSubsystem(IEvalSystemInfo systemInfo)
        {
            // validate input
            if (systemInfo == null)
            {
                throw new ArgumentNullException(nameof(systemInfo),
                    $"Parameter {nameof(systemInfo)} cannot be null.");
            }

            // Measures construction plus AddChild. The result is passed on as the creation time
            // for every plugin usage metric of this subsystem.
            var timer = DateTime.Now;
            var subsystem = mediatorFactory == null
                ? new EvalSubsystem(systemInfo, new EventMediator())
                : new EvalSubsystem(systemInfo, mediatorFactory.Create<EventMediator>());

            // add the subsystem to the eval system
            AddChild(subsystem, "Subsystem");
            var e = new EvalSubsystemEventArgs(subsystem);
            OnSubsystemAdded(e, DateTime.Now.Subtract(timer));

            return subsystem;
        }

        /// <summary>
        /// Removes the component from the evaluation system.
        /// </summary>
        /// <param name="component">The component to be removed from the evaluation system.</param>
        public void RemoveComponent(IEvalComponent component)
        {
            var found = false;
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component),
                    $"Parameter {nameof(component)} cannot be null.");
            }

            // find subsystem's parent
            foreach (var sub in Children)
            {
                if (sub.Children.Contains(component))
                {
                    sub.RemoveComponent(component);
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                throw new InvalidOperationException("The given component was not found in the evaluation system.");
            }
        }

        /// <summary>
        /// Removes the subsystem from the evaluation system.
        /// </summary>
        /// <param name="subsystem">The subsystem to be removed from the evaluation system.</param>
        public void RemoveSubsystem(EvalSubsystem subsystem)
        {
            // validate input
            if (subsystem == null)
            {
                throw new ArgumentNullException(nameof(subsystem), $"Parameter {nameof(subsystem)} can not be null.");
            }

            // remove the subsystem from the eval system
            if (Children.Contains(subsystem))
            {
                // Order matters: clear contents, detach, dispose and release the mediator, then
                // raise SubsystemRemoved. Handlers get a detached subsystem whose mediator is
                // already disposed.
                subsystem.Clear();

                RemoveChild(subsystem);

                // Dispose of event mediator
                subsystem.RunIfType<IEventMediatorProvider>(p =>
                {
                    p.Mediator.Dispose();

                    mediatorFactory?.Release(p.Mediator);
                });

                var e = new EvalSubsystemEventArgs(subsystem);
                OnSubsystemRemoved(e);
            }
            else
            {
                throw new InvalidOperationException("The given subsystem was not found in the evaluation system.");
            }

            // This runs once per removed subsystem, so Clear forces one full collection for each
            // subsystem.
            GC.Collect();
        }

        #endregion

        #region Private Methods

        private void CreateAndAddSubsystemAsChild()
        {
            var timer = DateTime.Now;
            var subsystem = mediatorFactory == null
                ? new EvalSubsystem(new EventMediator())
                : new EvalSubsystem(mediatorFactory.Create<EventMediator>());

            // Add subsystem to eval system
            AddChild(subsystem, "Subsystem");

            // This is the subsystem just added, so CreateAndAddSubsystemAsChild must not let
            // another child be appended first.
            var e = new EvalSubsystemEventArgs(Children.Last());
            OnSubsystemAdded(e, DateTime.Now.Subtract(timer));
        }

        private void OnSubsystemAdded(EvalSubsystemEventArgs e, TimeSpan timeToCreate)
        {
            // Captured once, when the subsystem is added. Plugin artefacts added later are never
            // counted. Every entry gets the same creation time.
            pluginUsageMetrics[e.Subsystem] = e.Subsystem.Children.OfType<IPluginArtefact>()
                .Where(p => !PluginUtility.IsCoreDependency(p.SourcePlugin?.PluginId))
                .Select(p => new PluginUsageMetric(p.SourcePlugin, timeToCreate)).ToList();

            // raise the SubsystemAdded event
            e.Raise(this, ref SubsystemAdded);
        }

        private void OnSubsystemRemoved(EvalSubsystemEventArgs e)
        {
            // Metrics are logged only once, on removal, and the entry is dropped. A removed
            // subsystem is then no longer held by the dictionary.
            if (pluginUsageMetrics.TryGetValue(e.Subsystem, out var metrics))
            {
                metrics.ForEach(UsageLogger.LogUsage);
                pluginUsageMetrics.Remove(e.Subsystem);
            }

            // raise the SubsystemRemoved event
            e.Raise(this, ref SubsystemRemoved);
        }

        #endregion

        #region Private Fields

        private readonly IGenericFactory mediatorFactory;
        /// <summary>
        /// Keyed by subsystem instance, and filled on add. Each key lives until that subsystem is
        /// removed.
        /// </summary>
        private readonly Dictionary<EvalSubsystem, List<PluginUsageMetric>> pluginUsageMetrics = new Dictionary<EvalSubsystem, List<PluginUsageMetric>>();

        #endregion
    }
}
