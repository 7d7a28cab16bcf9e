/*
 * Feeds a Telerik diagram with one node per subsystem of an evaluation system and one link per
 * connection between component nodes inside a subsystem. Initialize binds a system and transaction
 * broker, subscribes to the system's subsystem added and removed events and builds the graph;
 * Filter rebuilds it for a single subsystem or for all. Each subsystem node's InternalItems
 * collection is watched so removed component nodes take their links with them. These handlers are
 * detached before nodes are cleared, replaced or disposed.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Transactions;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    public class EvalSystemGraphSource : ObservableGraphSourceBase<NodeViewModelBase, EvalComponentLinkViewModel>
    {
        /// <summary>
        /// System whose SubsystemAdded and SubsystemRemoved events are hooked while it is set.
        /// </summary>
        private EvalSystem system;
        /// <summary>
        /// Passed to every subsystem view model created here.
        /// </summary>
        private ITransactionBroker broker;
        /// <summary>
        /// When set, only this subsystem is shown; null shows all of them, and the added-event
        /// handler applies the same test.
        /// </summary>
        private EvalSubsystem singleSubsystemToShow;

        /// <summary>
        /// A null subsystem shows every subsystem again. The graph is cleared and rebuilt, and the
        /// node handlers that are already hooked up are removed first.
        /// </summary>
        public void Filter(EvalSubsystem subsystem)
        {
            singleSubsystemToShow = subsystem;
            ReleaseSubsystemNodes();
            Clear();
            if (system != null)
            {
                InitializeNodes();
            }
        }

        private void ReleaseSubsystemNodes()
        {
            // Only unhooks and disposes the nodes; Clear, called next by both callers, takes them
            // out of the graph.
            foreach (EvalSubsystemViewModel node in InternalItems.OfType<EvalSubsystemViewModel>().ToArray())
            {
                node.InternalItems.CollectionChanged -= SubsystemItemsChanged;
                node.Dispose();
            }
        }

        public void Initialize(EvalSystem evalSystem, ITransactionBroker broker)
        {
            // The broker is stored first because InitializeNodes hands it to every new subsystem
            // node; a null system leaves the graph empty with no events hooked.
            this.broker = broker;
            if (system != null)
            {
                RemoveHandlers();
            }
            ReleaseSubsystemNodes();
            Clear();
            system = evalSystem;
            if (system != null)
            {
                AddHandlers();
                InitializeNodes();
            }
        }

        /// <summary>
        /// Only nodes of subsystems still in the system's children and matching the filter are
        /// found and disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveHandlers();
                if (system != null)
                {
                    // The node shown for each subsystem is looked up in the graph, its handler is
                    // detached and it is disposed.
                    foreach (EvalSubsystem subs in system.Children)
                    {
                        if (singleSubsystemToShow != null && !subs.Equals(singleSubsystemToShow))
                        {
                            continue;
                        }
                        EvalSubsystemViewModel EvalSubsystemViewModel =
                            InternalItems.OfType<EvalSubsystemViewModel>().FirstOrDefault(item => item.Subsystem == subs);
                        if (EvalSubsystemViewModel != null)
                        {
                            EvalSubsystemViewModel.InternalItems.CollectionChanged -= SubsystemItemsChanged;
                            EvalSubsystemViewModel.Dispose();
                        }
                    }
                }
            }
            base.Dispose(disposing);
        }

        private void AddHandlers()
        {
            system.SubsystemAdded += SubsystemAdded;
            system.SubsystemRemoved += SubsystemRemoved;
        }

        private void InitializeNodes()
        {
            // Each subsystem node is added before its links because every link is built from two
            // component nodes of that same subsystem node.
            foreach (EvalSubsystem subs in system.Children)
            {
                if (singleSubsystemToShow != null && !subs.Equals(singleSubsystemToShow))
                {
                    continue;
                }
                EvalSubsystemViewModel EvalSubsystemViewModel = new EvalSubsystemViewModel(subs, broker);
                EvalSubsystemViewModel.InternalItems.CollectionChanged += SubsystemItemsChanged;
                AddNode(EvalSubsystemViewModel);

                foreach (EvalConnection connection in subs.Connections)
                {
                    // First throws InvalidOperationException when either end's component has no
                    // node among the subsystem node's items, which stops building the rest of the
                    // graph.
                    EvalComponentLinkViewModel EvalComponentLinkViewModel = new EvalComponentLinkViewModel(
                        EvalSubsystemViewModel.InternalItems.First(nd => (nd.Component == connection.Source.ParentComponent)),
                        EvalSubsystemViewModel.InternalItems.First(nd => (nd.Component == connection.Target.ParentComponent)), connection);

                    AddLink(EvalComponentLinkViewModel);
                }
            }
        }

        private void SubsystemItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only removals are handled; for each removed node, the links whose source or target
            // is that node are removed and disposed before the node itself.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (NodeViewModelBase node in e.OldItems)
                {
                    // An InvalidCastException while removing one node is ignored and the loop goes
                    // on with the next node.
                    try
                    {
                        EvalComponentLinkViewModel[] linksToRemove = InternalLinks.OfType<EvalComponentLinkViewModel>().Where(lk => lk.Source == node || lk.Target == node).ToArray();
                        for (int index = 0; index < linksToRemove.Length; index++)
                        {
                            RemoveLink(linksToRemove[index]);
                            linksToRemove[index].Dispose();
                        }

                        RemoveItem(node);
                        node.Dispose();
                    }
                    catch (InvalidCastException) { }
                }
            }
        }

        private void RemoveHandlers()
        {
            if (system != null)
            {
                system.SubsystemAdded -= SubsystemAdded;
                system.SubsystemRemoved -= SubsystemRemoved;
            }
        }

        private void SubsystemAdded(object sender, EvalSubsystemEventArgs e)
        {
            // With a filter set, events for other subsystems or carrying no subsystem are ignored.
            if (singleSubsystemToShow != null && (e.Subsystem == null || !e.Subsystem.Equals(singleSubsystemToShow)))
            {
                return;
            }
            EvalSubsystemViewModel EvalSubsystemViewModel = new EvalSubsystemViewModel(e.Subsystem, broker);
            EvalSubsystemViewModel.InternalItems.CollectionChanged += SubsystemItemsChanged;
            AddNode(EvalSubsystemViewModel);

            foreach (EvalConnection connection in e.Subsystem.Connections)
            {
                EvalComponentLinkViewModel EvalComponentLinkViewModel =
                    new EvalComponentLinkViewModel(
                        EvalSubsystemViewModel.InternalItems.First(nd => (nd.Component == connection.Source.ParentComponent)),
                        EvalSubsystemViewModel.InternalItems.First(nd => (nd.Component == connection.Target.ParentComponent)), connection);

                AddLink(EvalComponentLinkViewModel);
            }
        }
        private void SubsystemRemoved(object sender, EvalSubsystemEventArgs e)
        {
            // A subsystem that is not shown, for example because of the filter, has no node here
            // and the event does nothing.
            EvalSubsystemViewModel EvalSubsystemViewModelToRemove =
                InternalItems.OfType<EvalSubsystemViewModel>().FirstOrDefault(
                    item => item.Subsystem == e.Subsystem);
            if (EvalSubsystemViewModelToRemove != null)
            {
                NodeViewModelBase[] itemsToRemove = EvalSubsystemViewModelToRemove.InternalItems.ToArray();
                // Detached before removal so later changes to the node's items no longer reach
                // SubsystemItemsChanged.
                EvalSubsystemViewModelToRemove.InternalItems.CollectionChanged -= SubsystemItemsChanged;

                // Links touching any component node of the subsystem are removed first, then the
                // component nodes, then the subsystem node.
                EvalComponentLinkViewModel[] linksToRemove = InternalLinks.OfType<EvalComponentLinkViewModel>().Where(lk => itemsToRemove.Contains(lk.Source)
                    || itemsToRemove.Contains(lk.Target)).ToArray();
                for (int index = 0; index < linksToRemove.Length; index++)
                {
                    RemoveLink(linksToRemove[index]);
                    linksToRemove[index].Dispose();
                }

                for (int index = 0; index < itemsToRemove.Length; index++)
                {
                    try
                    {
                        RemoveItem(itemsToRemove[index]);
                        itemsToRemove[index].Dispose();
                    }
                    catch (InvalidCastException)
                    { }
                }

                RemoveItem(EvalSubsystemViewModelToRemove);
                EvalSubsystemViewModelToRemove.Dispose();
            }
        }
    }
}
