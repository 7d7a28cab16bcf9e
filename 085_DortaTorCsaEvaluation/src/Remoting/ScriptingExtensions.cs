using System.Linq;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation.Remoting
{
    /// <summary>
    /// Extension methods to better enable remoting functionality.
    /// </summary>
    public static class ScriptingExtensions
    {
        private static readonly string PathDelimitter = '\\'.ToString();
        private static readonly string ImmediatePath = $".{PathDelimitter}";

        /// <summary>
        /// Gets the scripting path of the given node.
        /// </summary>
        /// <param name="node"> The node whose path is built. </param>
        /// <returns> The path of the node from the root node. </returns>
        public static string GetScriptingPath(this IObjectNode node)
        {
            node.AssertNotNull(nameof(node));
            System.Text.StringBuilder path = new System.Text.StringBuilder(string.Empty);
            // Walks up to the root and prepends each name; the root's own name is never included.
            // Root→A→B gives "\A\B", and the root alone gives "\".
            while (node != null && !node.IsRootNode())
            {
                path.Insert(0, PathDelimitter + node.GetPathName());
                node = node.Parent;
            }

            return path.Length == 0 ? @"\" : path.ToString();
        }

        /// <summary>
        /// Gets the context path of an entry of a device list: the text in the entry's last parentheses, as in
        /// "AD9208 Board (\System\Subsystem_1\AD9208 Board)", else the whole entry.
        /// </summary>
        public static string ParseContext(this string deviceEntry)
        {
            deviceEntry.AssertNotNull(nameof(deviceEntry));
            var open = deviceEntry.LastIndexOf('(');
            var close = deviceEntry.LastIndexOf(')');
            return open >= 0 && close > open ? deviceEntry.Substring(open + 1, close - open - 1) : deviceEntry;
        }

        /// <summary>
        /// Get a node for the given relative path from the given starting point.
        /// </summary>
        /// <param name="node"> The node that starting point for the node retrieval. </param>
        /// <param name="relativePath"> The path to use in retrieving the node. </param>
        /// <returns> An IObjectNode at the specified relative path from the given node. </returns>
        public static IObjectNode GetRelativeNode(this IObjectNode node, string relativePath)
        {
            node.AssertNotNull(nameof(node));

            string path = relativePath;
            // A leading "\" starts from the nearest RootNode. A leading ".\" is stripped and the
            // search starts at node.
            if (path.StartsWithOrdinal(PathDelimitter))
            {
                path = path.Substring(PathDelimitter.Length);
                node = !(node is RootNode) ? node.FirstParentOfType<RootNode>() : node;
            }
            else if (path.StartsWithOrdinal(ImmediatePath))
            {
                path = path.Substring(ImmediatePath.Length);
            }
            
            // Empty segments are dropped, so "A\\B" equals "A\B", and an empty path returns the
            // start node.
            string[] parts = path.Split(new[] { PathDelimitter }, System.StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < parts.Length; i++)
            {
                var part = parts[i];
                // Names match case-insensitively, and the first matching child wins. ".." above
                // the root leaves node null and throws.
                node = part == ".." ? node.Parent : node.Children.FirstOrDefault(c => c.GetPathName().EqualsOrdinal(part, true));
                if(node == null)
                {
                    throw new System.InvalidOperationException($"\"{relativePath}\" is not a valid path.");
                }
            }

            return node;
        }
    }
}
