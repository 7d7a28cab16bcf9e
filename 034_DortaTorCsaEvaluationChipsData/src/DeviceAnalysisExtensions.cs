using System;
using System.Linq;
using System.Xml.Linq;

using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;

namespace DortaTor.Csa.Evaluation.Chips.Data
{
    /// <summary>
    /// Device Analysis extensions
    /// </summary>
    public static class DeviceAnalysisExtensions
    {
        /// <summary>
        /// Adds and initializes the analysis objects for multiple analysis nodes.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="addChild">
        /// Method to add the analysis node to the component tree. Typically this is <see cref="IObjectNode.AddChild(IObjectNode)"/>.
        /// </param>
        /// <param name="analyzerFactory">The analyzer factory.</param>
        /// <param name="analysisNodes">
        /// The analysis nodes. The property key value of "DataAnalysisNodeId" on each node will be used to set the custom name
        /// of the node.
        /// </param>
        public static void AddAnalysisNodes(this IDevice device, Action<IObjectNode> addChild, IAnalyzerFactory analyzerFactory, params AnalysisNode[] analysisNodes)
        {
            device.AssertNotNull(nameof(device));
            addChild.AssertNotNull(nameof(addChild));
            analyzerFactory.AssertNotNull(nameof(analyzerFactory));
            analysisNodes.AssertNotNull(nameof(analysisNodes));

            foreach (var node in analysisNodes)
            {
                // Nodes created here are never the default node, and they start with no capture
                // devices.
                var n = new DataAnalysisNode(new DataAnalysisNodeDependencies(analyzerFactory, false, node));
                // The node's NodeId becomes its displayed custom name.
                n.SetCustomNodeName(node.NodeId);
                // Analyzers are initialized before the node is attached, so the tree never holds a
                // node without its analyzers.
                n.InitializeAnalyzers(node.Analyzers);
                addChild(n);
            }
        }

        /// <summary>
        /// Adds and initializes the analysis objects for multiple analysis nodes.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="addChild">
        /// Method to add the analysis node to the component tree. Typically this is <see cref="IObjectNode.AddChild(IObjectNode)"/>.
        /// </param>
        /// <param name="analyzerFactory">The analyzer factory.</param>
        /// <param name="analysisNodesElement">
        /// The analysis nodes. The property key value of "DataAnalysisNodeId" on each node will be used to set the custom name
        /// of the node.
        /// </param>
        public static void AddAnalysisNodes(this IDevice device, Action<IObjectNode> addChild, IAnalyzerFactory analyzerFactory, XElement analysisNodesElement)
        {
            device.AssertNotNull(nameof(device));
            addChild.AssertNotNull(nameof(addChild));
            analyzerFactory.AssertNotNull(nameof(analyzerFactory));
            analysisNodesElement.AssertNotNull(nameof(analysisNodesElement));

            // Namespaces are stripped so that "AnalysisNode" and "Analyzers" match by local name,
            // whatever namespace the source XML used.
            var nodes = analysisNodesElement.StripNamespace().Elements("AnalysisNode").Select(n =>
            {
                // The Analyzers element is given the schema namespace again, because
                // deserialization into AnalysisNode expects its content in that namespace.
                n.Element("Analyzers").SetNamespace("DortaTor/Csa/Evaluation/Chips/Standard/StandardMemoryChip.xsd");
                return n.DeserializeFromXElement<AnalysisNode>();
            }).ToArray();
            // Materializing with ToArray completes all deserialization before any node is added.
            AddAnalysisNodes(device, addChild, analyzerFactory, nodes);
        }
    }
}
