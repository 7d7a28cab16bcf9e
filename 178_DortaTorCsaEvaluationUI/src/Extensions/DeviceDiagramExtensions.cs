namespace DortaTor.Csa.Evaluation.UI.Extensions
{
    using DortaTor.Csa.Evaluation.Devices;
    using DortaTor.Csa.Evaluation.Devices.Interfaces;
    using DortaTor.Csa.Evaluation.UI.Device.Blocks;
    using DortaTor.Csa.Evaluation.UI.Device.Models;
    using DortaTor.Csa.Interfaces;
    using System.Collections.Generic;
    using System.Linq;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Diagrams.Core;

    /// <summary>
    /// Defines extension methods for device diagrams.
    /// </summary>
    public static class DeviceDiagramExtensions
    {
        /// <summary>
        /// Filters blocks by block type.
        /// </summary>
        /// <typeparam name="T">The block type to filter to.</typeparam>
        /// <param name="diagram">The diagram to filter.</param>
        /// <returns>The filtered collection of blocks.</returns>
        public static IEnumerable<T> BlocksOfType<T>(this DeviceDiagram diagram)
            where T : Block
        {
            diagram.AssertNotNull(nameof(diagram));
            // Non-block shapes are skipped, as are blocks not of type T.
            return diagram.Shapes.OfType<BlockShape>().Select(x => x.Block).OfType<T>();
        }

        /// <summary>
        /// Filters block shapes by block type.
        /// </summary>
        /// <typeparam name="T">The block type to filter to.</typeparam>
        /// <param name="diagram">The diagram to filter.</param>
        /// <returns>The filtered collection of block shapes.</returns>
        public static IEnumerable<BlockShape> BlockShapesOfType<T>(this DeviceDiagram diagram)
            where T : Block
        {
            diagram.AssertNotNull(nameof(diagram));
            return diagram.Shapes.OfType<BlockShape>().Where(x => x.Block is T);
        }



        /// <summary>
        /// Gets the connections for shape.
        /// </summary>
        /// <param name="diagram">The diagram.</param>
        /// <param name="shape">The shape.</param>
        /// <returns>The connections that start or end at the shape.</returns>
        public static IEnumerable<RadDiagramConnection> GetConnections(this DeviceDiagram diagram, DeviceDiagramShape shape)
        {
            diagram.AssertNotNull(nameof(diagram));
            shape.AssertNotNull(nameof(shape));

            // Relies on the shape's Equals matching the connection's endpoint objects; connections
            // are counted once even when both ends are this shape.
            return diagram.Connections.OfType<RadDiagramConnection>().Where(c => shape.Equals(c.Source) || shape.Equals(c.Target));
        }

        /// <summary>
        /// Gets the connected shapes.
        /// </summary>
        /// <param name="diagram">The diagram.</param>
        /// <param name="shape">The shape.</param>
        /// <returns>The shapes at the other end of the shape's connections.</returns>
        public static IEnumerable<DeviceDiagramShape> ConnectedShapes(this DeviceDiagram diagram, DeviceDiagramShape shape)
        {
            diagram.AssertNotNull(nameof(diagram));
            shape.AssertNotNull(nameof(shape));

            // A connection looping back to the shape yields the shape itself.
            return diagram.GetConnections(shape).Select(c => shape.Equals(c.Source) ? c.Target : c.Source).OfType<DeviceDiagramShape>();
        }


        /// <summary>
        /// Follows connections through net connectors and returns the block shapes that are not net connectors reached that way, excluding ignoreConnection.
        /// </summary>
        /// <param name="diagram">The diagram to search.</param>
        /// <param name="netConnector">The starting netConnector shape. Must be a shape with block of type NetConnectorBlock.</param>
        /// <param name="visibleOnly">if set to <c>true</c> only return visible blocks.</param>
        /// <param name="ignoreConnection">The connection to exclude.</param>
        /// <returns>The block shapes reached; empty if none found.</returns>
        public static IEnumerable<BlockShape> TraceNetConnectorToBlocks(this DeviceDiagram diagram, BlockShape netConnector, bool visibleOnly, RadDiagramConnection ignoreConnection = null)
        {
            diagram.AssertNotNull(nameof(diagram));
            netConnector.AssertNotNull(nameof(netConnector));
            

            // Loop trough connections
            if (netConnector.Block is NetConnectorBlock)
            {
                // The visited list starts with the origin so it is never traced twice, and a cycle
                // of net connectors ends instead of looping.
                List<BlockShape> netconns = new List<BlockShape>(new[] { netConnector });
                Stack<BlockShape> traceNetConnectorStack = new Stack<BlockShape>(netconns);
                while (traceNetConnectorStack.Count > 0)
                {
                    BlockShape shape = traceNetConnectorStack.Pop();
                    // Get the connections and filter ignoreConnections and disabled connections.
                    IEnumerable<RadDiagramConnection> shapeConnections = diagram.GetConnections(shape).Where(x => !x.Equals(ignoreConnection) && (diagram.IsDesignMode || !DeviceDiagramShapePropertyManager.DashedStyles.Contains(x.Style)));

                    // Determine if the shape at the other end of the connection is a NetConnectorBlock.
                    var connectedShapes = shapeConnections.Select(x => x.Source).Concat(shapeConnections.Select(x => x.Target));
                    // Both ends are taken, so the shape being traced is included too; the visited
                    // check filters it. Blocks that are not connectors are never added to the
                    // visited list, so one reached by several paths is yielded once per path.
                    foreach (BlockShape otherShape in connectedShapes.OfType<BlockShape>().Where(x => !netconns.Contains(x)))
                    {
                        if (otherShape.Block is NetConnectorBlock)
                        {
                            netconns.Add(otherShape);
                            traceNetConnectorStack.Push(otherShape);
                        }
                        else if (!visibleOnly || otherShape.Visibility == System.Windows.Visibility.Visible)
                        {
                            // Results are yielded lazily, so the diagram is read while the caller
                            // enumerates, not when this is called.
                            yield return otherShape;
                        }
                    }
                }
            }
        }
    }
}
