/*
 * Resolves, for an object node, the controllers that feed it and the protocol handlers those
 * controllers supply, then runs or configures those handlers. ResolveControllerComponents walks
 * breadth-first upstream from the node through parent connections and parent nodes.
 * ResolveControllers turns that output into controller and source-connector pairs, with attached
 * non-virtual controllers first. The lookup and execute methods pick the first pair whose handler
 * manager supports the handler id and initialise that handler with the node and target. Configure
 * does a similar upstream walk to collect configurators and applies them to a handler, controller
 * configurators first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Config;

namespace DortaTor.Csa.Hardware
{
    public static class HandlerResolverExtension
    {
        public static bool TryExecuteHandler<TResult>(this IObjectNode node, string handlerId, out TResult result)
        {
            return node.TryExecuteHandler(handlerId, null, null, out result);
        }

        /// <summary>
        /// Returns true only when a handler is found, the property string (if any) applies, and
        /// TryGetResult yields a TResult. An InvalidDataException from the property string gives
        /// false, but exceptions raised by the transaction itself are not caught here.
        /// </summary>
        public static bool TryExecuteHandler<TResult>(this IObjectNode node, string handlerId, string props, IEvalConnector target, out TResult result)
        {
            result = default(TResult);

            ProtocolHandler handler;
            if (node.TryLookupHandler(handlerId, target, out handler))
            {
                // Check if we need to configure the call through a bag of properties
                if (!string.IsNullOrEmpty(props))
                {
                    try
                    {
                        handler.SetScriptableProperties(props);
                    }
                    catch (InvalidDataException)
                    {
                        return false;
                    }
                }

                // Execute
                TransactionManager.ExecuteTransaction(handler);

                // Get result
                if(handler.TryGetResult(out result))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Throwing counterpart of TryLookupHandler. A null node or a null or empty id fails the
        /// assertions, no resolved controller throws with the node's path, and no supporting
        /// controller throws "not supported". The first supporting controller in ResolveControllers
        /// order wins, so an attached, non-virtual controller beats others that also support the
        /// id.
        /// </summary>
        public static ProtocolHandler LookupHandler(this IObjectNode node, string handlerId, IEvalConnector target = null)
        {
            ExceptionHelpers.AssertParameterNotNull(node, "node");
            ExceptionHelpers.AssertStringNotNullOrEmpty(handlerId, "handlerId");

            var resolvedControllers = node.ResolveControllers(target);
            if (!resolvedControllers.Any())
            {
                throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Controller could not be resolved through for " + node.GetPathName());
            }

            // In case of multiple resolved controllers, do the lookup in a sequence
            foreach (var resolvedController in resolvedControllers)
            {
                if (resolvedController.Key.ProtocolHandlerManager.IsHandlerSupported(handlerId, resolvedController.Value))
                {
                    var handler = resolvedController.Key.ProtocolHandlerManager.GetHandler(handlerId, resolvedController.Value);
                    handler.InitContext(node, target);
                    return handler;
                }
            }

            throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), String.Format("Handler {0} is not supported!", handlerId));
        }

        public static bool TryLookupHandler(this IObjectNode node, string handlerId, out ProtocolHandler handler)
        {
            return node.TryLookupHandler(handlerId, null, out handler);
        }

        /// <summary>
        /// Same search as LookupHandler, but any exception from resolution, GetHandler or
        /// InitContext is swallowed and reported as false with a null handler.
        /// </summary>
        public static bool TryLookupHandler(this IObjectNode node, string handlerId, IEvalConnector target, out ProtocolHandler handler)
        {
            handler = null;

            try
            {
                if (node == null || String.IsNullOrWhiteSpace(handlerId))
                    return false;

                var resolvedControllers = node.ResolveControllers(target);
                if (!resolvedControllers.Any())
                {
                    return false;
                }

                foreach (var resolvedController in resolvedControllers)
                {
                    if (resolvedController.Key.ProtocolHandlerManager.IsHandlerSupported(handlerId, resolvedController.Value))
                    {
                        handler = resolvedController.Key.ProtocolHandlerManager.GetHandler(handlerId, resolvedController.Value);
                        handler.InitContext(node, target);
                        break;
                    }
                }
            }
            catch
            {
                handler = null;
            }

            return handler == null ? false : true;
        }

        /// <summary>
        /// With no resolved pair, FirstOrDefault returns a default KeyValuePair, so both the
        /// controller and source come back null rather than throwing.
        /// </summary>
        public static IController ResolveController(this IObjectNode node, IEvalConnector target, out IEvalConnector source)
        {
            var resolved = node.ResolveControllers(target).FirstOrDefault();
            source = resolved.Value;
            return resolved.Key;
        }

        /// <summary>
        /// A null controller and a thrown exception both end in false with both outputs null; only
        /// the exception is logged.
        /// </summary>
        public static bool TryResolveController(this IObjectNode node, IEvalConnector target, out IEvalConnector source, out IController result)
        {
            try
            {
                result = node.ResolveController(target, out source);
                if (result != null)
                    return true;
            }
            catch (Exception)
            {
                TraceLogger.WriteLine("Error: Could not resolve controller for node " + node.Name + ". Controller may not be instantiated yet!");
            }

            result = null;
            source = null;
            return false;
        }

        public static IEnumerable<KeyValuePair<IController, IEvalConnector>> ResolveControllers(this IObjectNode node, IEvalConnector target)
        {
            // OrderBy is a stable sort with key 0 for controllers that are Attached and not
            // Virtual and key 1 otherwise. For traversal order [virtual V, attached real R,
            // detached D], the result is [R, V, D].
            return node.ResolveControllerComponents(target).Select(kv => new KeyValuePair<IController, IEvalConnector>(kv.Key.Controller, kv.Value)).OrderBy(kv => kv.Key.AttachmentState == ControllerAttachmentState.Attached && kv.Key.AttachmentCategory != ControllerAttachmentCategory.Virtual ? 0 : 1);
        }

        /// <summary>
        /// This is an iterator, so the whole walk runs lazily and is repeated each time the result
        /// is enumerated.
        /// </summary>
        public static IEnumerable<KeyValuePair<IControllerComponent, IEvalConnector>> ResolveControllerComponents(this IObjectNode node, IEvalConnector target)
        {
            // Each queue entry holds the node to visit, the connector on it through which upstream
            // sources are sought, and the connector by which it was reached.
            Queue<Tuple<IObjectNode, IEvalConnector, IEvalConnector>> controllers = new Queue<Tuple<IObjectNode, IEvalConnector, IEvalConnector>>();
            // The start node gets target as its source too. A caller-supplied Target-direction
            // connector therefore keeps the start node itself from being reported, while a null
            // target lets it be reported.
            var source = target;
            
            controllers.Enqueue(new Tuple<IObjectNode, IEvalConnector, IEvalConnector>(node, target, source));

            while (controllers.Any())
            {
                var item = controllers.Dequeue();

                var currentNode = item.Item1;
                var currentTarget = item.Item2;
                var currentSource = item.Item3;

                // A controller component is reported only when reached with no source connector or
                // a Source-direction one (the default direction).
                if (currentNode is IControllerComponent controllerComponent)
                    if (currentSource == null || currentSource.Direction == ConnectorDirection.Source)
                        yield return new KeyValuePair<IControllerComponent, IEvalConnector>(controllerComponent, currentSource);
                                                                                   
                var evalComp = currentNode as EvalComponentBase;

                if (evalComp != null && evalComp.Parent != null)
                {
                    var queuedBefore = controllers.Count;
                    // Without a target, a Target-direction connector is chosen, preferring one
                    // that some parent connection points into. With unconnected A and connected B,
                    // A gets key 1 and B gets key 0, so B is used.
                    if (currentTarget == null)
                        currentTarget = evalComp.Connectors.Where(c => c.Direction == ConnectorDirection.Target).OrderBy(c => !evalComp.Parent.Connections.Any(ctn => ctn.Target == c) ? 1 : 0).FirstOrDefault();

                    // Each parent connection ending at that connector queues its source component.
                    // The entry is seeded with that component's first Target connector for the
                    // next hop, and with the connection's source connector, which decides on
                    // dequeue whether the component is reported.
                    evalComp.Parent.Connections.Where(c =>
                        evalComp.Connectors.Contains(c.Target) &&
                        c.Target == currentTarget &&
                        c.Source.ParentComponent != null).ForEach(connection =>
                        {
                            var sourceComponent = connection.Source.ParentComponent;
                            controllers.Enqueue(new Tuple<IObjectNode, IEvalConnector, IEvalConnector>(sourceComponent, sourceComponent.Connectors.FirstOrDefault(c => c.Direction == ConnectorDirection.Target), connection.Source));
                        });

                    // If this node queued anything, the parent is skipped for this node. The check
                    // covers only what this node added.
                    if (controllers.Count > queuedBefore)
                        continue;
                }

                // When no upstream connection was queued, the walk climbs to the parent, keeping
                // the current target and source, and stops at an EvalSubsystem or the root.
                if (currentNode.Parent != null && !(currentNode.Parent is EvalSubsystem))
                    controllers.Enqueue(new Tuple<IObjectNode, IEvalConnector, IEvalConnector>(currentNode.Parent, currentTarget, currentSource));
            }
        }
        
        /// <summary>
        /// Returns true when no controller with a source connector resolves through the board's
        /// first Target connector, or when the board has no IHardwareInfo or an empty
        /// Compatibility. Otherwise it returns whether any comma-separated Compatibility entry
        /// contains the controller's instance id.
        /// </summary>
        public static bool IsHardwareCompatible(this IEvalComponent board)
        {
            // Check controller compatibility

            IEvalConnector source;

            var conn = board.Connectors.FirstOrDefault(c => c.Direction == ConnectorDirection.Target);

            var controller = board.ResolveController(conn, out source);
            if (controller != null && source != null)
            {
                var cinfo = controller.ControllerComponentInfo;

                // instance id of the controller
                var sourceId = cinfo.ComponentId.Split('.').Last();

                var info = board.Info as IHardwareInfo;
                return info == null || String.IsNullOrEmpty(info.Compatibility) || info.Compatibility.Split(',').Any(id => id.Contains(sourceId));
            }
            return true;
        }

        /// <summary>
        /// Collects configurators from the node and its upstream chain, then calls Configure on
        /// each non-null one with toConfig. Nodes that are not IConfigurator add null entries,
        /// which the final filter drops.
        /// </summary>
        internal static void Configure(this IObjectNode context, IEvalConnector target, ProtocolHandler toConfig)
        {
            List<IConfigurator> configurators = new List<IConfigurator>();

            Queue<Tuple<IObjectNode, IEvalConnector>> components = new Queue<Tuple<IObjectNode, IEvalConnector>>();
            components.Enqueue(new Tuple<IObjectNode, IEvalConnector>(context, target));

            while (components.Any())
            {
                var item = components.Dequeue();

                var currentNode = item.Item1;
                var currentTarget = item.Item2;

                var configurator = currentNode as IConfigurator;
                var evalComp = currentNode as EvalComponentBase;

                // A node that is not a component adds itself and climbs to its parent. Component
                // nodes never climb to their parent; they only follow connections.
                if (evalComp == null)
                {
                    configurators.Add(configurator);

                    if (currentNode.Parent != null)
                        components.Enqueue(new Tuple<IObjectNode, IEvalConnector>(currentNode.Parent, currentTarget));
                    continue;
                }

                var hwComponent = evalComp.Info as IHardwareInfo;
                // Controller hardware is inserted at the front, so controllers configure before
                // everything else. Among several controllers, the last one reached runs first.
                if (hwComponent != null && hwComponent.Usage == HardwareUsage.Controller)
                    configurators.Insert(0, configurator);
                else
                {
                    // Only non-controller components default a null target to their first Target
                    // connector.
                    if (currentTarget == null)
                        currentTarget = evalComp.Connectors.FirstOrDefault(c => c.Direction == ConnectorDirection.Target);

                    configurators.Add(configurator);
                }

                evalComp.Parent?.Connections.Where(c =>
                    evalComp.Connectors.Contains(c.Target) &&
                    c.Target == currentTarget).ForEach(connection =>
                        {
                            var source = connection.Source.ParentComponent;
                            var sourceCon = connection.Source;

                            var sourceComponent = source as IControllerComponent;

                            // A source is followed unless it is a controller component whose
                            // controller's AttachmentState equals the enum's default value. Its
                            // first Target connector becomes the next target.
                            if (source != null &&
                                (sourceComponent == null
                                || sourceComponent.Controller.AttachmentState != default(ControllerAttachmentState)))
                            {
                                var sourceTarget = source.Connectors.FirstOrDefault(pc => pc.Direction == ConnectorDirection.Target);
                                components.Enqueue(new Tuple<IObjectNode, IEvalConnector>(source, sourceTarget));
                            }
                        });
            }

            foreach (var ii in configurators.Where(c => c != null))
            {
                ii.Configure(toConfig);
            }
        }
    }
}
