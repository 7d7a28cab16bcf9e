namespace DortaTor.Csa.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;

    using DortaTor.Csa.Events;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.Plugins;
    using DortaTor.Csa.Plugins.Extensions;

    /// <summary>
    /// Object node extensions.
    /// </summary>
    public static class ObjectNodeExtensions
    {
        /// <summary>
        /// Returns the next empty name in sequence.
        /// </summary>
        /// <param name="node">The node whose parent to search for a unique name.</param>
        /// <param name="prefix">The prefix of the empty name.</param>
        /// <returns>A unique name.</returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the object node is null || prefix is null or empty.
        /// </exception>
        public static String GenerateUniqueName(this IObjectNode node, String prefix)
        {
            // The node's current parent is used. A node without a parent gets the prefix back
            // unchanged.
            ExceptionHelpers.AssertParameterNotNull(node, "node");

            return node.GenerateUniqueName(node.Parent, prefix);
        }

        /// <summary>
        /// Returns the next empty name in sequence.
        /// </summary>
        /// <param name="node">The node whose parent to search for a unique name.</param>
        /// <param name="parent">The parent node to search for a unique name.</param>
        /// <param name="prefix">The prefix of the empty name.</param>
        /// <returns>A unique name.</returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the object node is null || prefix is null or empty.
        /// </exception>
        public static String GenerateUniqueName(this IObjectNode node, IObjectNode parent, String prefix)
        {
            ExceptionHelpers.AssertParameterNotNull(node, "node");

            if (String.IsNullOrEmpty(prefix))
            {
                throw new ArgumentNullException("prefix", "Prefix for the given node can't be null");
            }

            // The first free name wins, trying the prefix, then prefix_1, prefix_2 and so on. For
            // example, "Item" with siblings "Item" and "Item_1" gives "Item_2".
            String name = prefix;
            int suffix = 1;
            // When a parent is given, the bare name "Subsystem" is never returned even without a
            // clash: it becomes "Subsystem_1" at the least.
            while ((parent != null) && (parent.Children.Any(n => name.EqualsOrdinal(n.Name, true)) || (name == "Subsystem" && !name.Contains(NodePath.NamePrefix))))
            {
                name = prefix + NodePath.NamePrefix + (suffix++).ToString(CultureInfo.InvariantCulture);
            }

            return name;
        }

        /// <summary>
        /// Determines whether the node is a root node or not.
        /// </summary>
        /// <param name="node">The object node.</param>
        /// <returns>
        /// Returns true if the object node is root node.
        /// </returns>
        public static bool IsRootNode(this IObjectNode node)
        {
            // Only a RootNode counts as root, not just any node that has no parent.
            return node is RootNode;
        }

        /// <summary>
        /// Gets the .Net path of this node by concatenation all it's parent's names
        /// using dot separator.
        /// </summary>
        /// <param name="node">The node to get the path for.</param>
        /// <returns>The path the given node.</returns>
        public static String GetPath(this IObjectNode node)
        {
            ExceptionHelpers.AssertParameterNotNull(node, "node");

            // For a root "Root" with child "System" and grandchild "A", the path is
            // "Root::System.A".
            var builder = new StringBuilder();

            GetPath(node, builder);

            return builder.ToString();
        }

        /// <summary>
        /// Gets the path name of this node.
        /// </summary>
        /// <param name="node">The node to get the path for.</param>
        /// <returns>The path name of the node.</returns>
        public static string GetPathName(this IObjectNode node)
        {
            if (node == null)
            {
                // A null node gives a placeholder text instead of throwing, so the result can be
                // used directly in messages.
                return "??Null??";
            }

            return node.Name;
        }

        /// <summary>
        /// Returns whether the given node's plugin can be determined, this method go up the tree until the plugin of the node is found.
        /// </summary>
        /// <param name="node">The node to determine the plugin for.</param>
        /// <param name="plugin">
        /// [out] If successful, contains the <see cref="IPlugin"/> associated with this node (could be null).
        /// </param>
        /// <param name="filter">Plugin filter.</param>
        /// <returns>true if the plugin was found; otherwise false.</returns>
        public static bool TryGetPlugin(this IObjectNode node, out IPlugin plugin, String filter = "")
        {
            // An empty filter matches every extension id, because every string contains the empty
            // string.
            filter = string.IsNullOrWhiteSpace(filter) ? string.Empty : filter;

            // The walk goes up the tree and stops before the root node, so the root's own plugin
            // is never looked up.
            while (node != null && !node.IsRootNode())
            {
                // At each level, a plugin the artefact carries itself takes precedence over a
                // repository lookup.
                if ((plugin = (node as IPluginArtefact)?.SourcePlugin) != null)
                {
                    return true;
                }

                var nodeType = CommonExtensions.StripProxyTypes(node.GetType());
                // Without a repository instance the result is null and the walk moves on to the
                // parent.
                plugin = PluginRepository.Instance?.FindPlugin(x => x.Extensions.Any(ext => ext.IsImplemention(nodeType) && ext.ExtensionId.Contains(filter)));
                if (plugin != null)
                {
                    return true;
                }

                node = node.Parent;
            }

            plugin = null;

            return false;
        }

        /// <summary>
        /// Gets the plugins.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>List of plugin</returns>
        public static IEnumerable<IPlugin> GetPlugins(this IObjectNode node)
        {
            // The node is not used: every plugin in the repository is returned.
            return PluginRepository.Instance.FindPlugins(p => true);
        }

        /// <summary>
        /// Returns a path to the folder containing the assembly associated with the node's plugin, this method go up the tree until the plugin of the node is found.
        /// </summary>
        /// <param name="node">The node to determine the plugin for.</param>
        /// <param name="filter">Plugin filter.</param>
        /// <returns>A path to folder for the plugin containing the associated assembly.</returns>
        public static string GetPluginDir(this IObjectNode node, String filter = "")
        {
            if (node == null)
            {
                // A null node falls back to the folder of the assembly that defines IObjectNode.
                return Path.GetDirectoryName(typeof(IObjectNode).Assembly.Location);
            }

            // Without a plugin, the folder of the node's own assembly is used. Otherwise, the
            // folder of the plugin's ExtensionsPath is used.
            return !node.TryGetPlugin(out var plugin, filter) ? Path.GetDirectoryName(CommonExtensions.StripProxyTypes(node.GetType()).Assembly.Location) : Path.GetDirectoryName(plugin.ExtensionsPath);
        }

        /// <summary>
        /// Checks if the node has children.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True if the node has children; otherwise false.</returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the node is null.
        /// </exception>
        public static Boolean HasChildren(this IObjectNode node)
        {
            ExceptionHelpers.AssertParameterNotNull(node, "node");

            return node.Children.Any();
        }

        /// <summary>
        /// Returns the first parent node of the given type.
        /// </summary>
        /// <param name="node">The node to start the search in.</param>
        /// <typeparam name="T">Type of the node to find.</typeparam>
        /// <returns>First Parent Node Matching The Type or null if node not found</returns>
        public static T FirstParentOfType<T>(this IObjectNode node)
            where T : class
        {
            var currentNode = node;

            while (currentNode != null)
            {
                // The search starts at the parent, so the node itself is never returned even when
                // it is a T.
                currentNode = currentNode.Parent;
                if (currentNode is T result)
                {
                    return result;
                }
            }

            return default;
        }

        /// <summary>
        /// Determines whether the object node is rooted or not.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>
        /// True if the object node is rooted or not; Otherwise false.
        /// </returns>
        public static Boolean IsRooted(this IObjectNode node)
        {
            IObjectNode currentNode = node;

            while (currentNode != null)
            {
                // Only ancestors are checked, so a RootNode on its own is not rooted.
                currentNode = currentNode.Parent;

                if (currentNode is RootNode)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Attempts to return the mediator associated with the given node (ascends up the node tree if necessary to find one).
        /// </summary>
        /// <param name="node">The node to start from.</param>
        /// <returns>The mediator if one is found; otherwise returns null.</returns>
        public static EventMediator GetMediator(this IObjectNode node)
        {
            node.AssertNotNull(nameof(node));

            // Unlike TryGetPlugin, the node itself and the root are checked as well. If no
            // provider is found up to the top, the result is null.
            var mediatorProvider = node as IEventMediatorProvider;

            while ((mediatorProvider == null) && (node.Parent != null))
            {
                node = node.Parent;
                mediatorProvider = node as IEventMediatorProvider;
            }

            return mediatorProvider?.Mediator;
        }

        /// <summary>
        /// Returns all subnodes of the given node and it's children of the given hint path.
        /// </summary>
        /// <param name="node">The ancestor node</param>
        /// <param name="hintPath">channelname = e.g. Channel_A</param>
        /// <returns>List of node of the given hintname.</returns>
        public static IEnumerable<T> GetSubNodesOfType<T>(this IObjectNode node, String hintPath)
        {
            node.AssertNotNull(nameof(node));
            hintPath.AssertNotNull(nameof(hintPath));

            // Direct matches come first, then each child's subtree in turn. For example, children
            // A (with child a1) and B give A, B, a1. An empty hint matches every node. Because the
            // query is lazy, each enumeration walks the tree as it is at that moment.
            return node.Children.Where(n => GetPath(n).EndsWith(hintPath)).OfType<T>().Concat(node.Children.SelectMany(child => GetSubNodesOfType<T>(child, hintPath)));
        }

        /// <summary>
        /// Returns all subnodes of the given node and it's children.
        /// </summary>
        /// <param name="node">The ancestor node</param>
        /// <returns>List of the sub nodes of the given type.</returns>
        public static IEnumerable<T> GetSubNodesOfType<T>(this IObjectNode node)
        {
            return node.GetSubNodesOfType<T>(string.Empty);
        }

        /// <summary>
        /// Gets the path of a node by recursively appending to the pathBuilder.
        /// </summary>
        /// <param name="node">The node to get the path for</param>
        /// <param name="pathBuilder">String builder to append nodes to .</param>
        private static void GetPath(IObjectNode node, StringBuilder pathBuilder)
        {
            if (node.Parent != null)
            {
                ObjectNodeExtensions.GetPath(node.Parent, pathBuilder);
                // No separator is added right after "::", so the first level below the top follows
                // it directly.
                if (pathBuilder[pathBuilder.Length - 1] != NodePath.PathTerminatorToken)
                {
                    pathBuilder.Append(NodePath.PathSeparatorToken);
                }

                pathBuilder.Append(node.Name);
            }
            else
            {
                // Any node without a parent is written as the top of the path with "::" appended,
                // whether or not it is a RootNode.
                pathBuilder.Append(node.Name + NodePath.RootAppendToken);
            }
        }
    }
}
