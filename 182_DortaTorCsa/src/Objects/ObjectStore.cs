using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DortaTor.Csa.Interfaces;

namespace DortaTor.Csa.Objects
{
    using StringExtensions = DortaTor.Csa.StringExtensions;

    /// <summary>
    /// Virtual storage for all objects pushed from back end service
    /// </summary>
    public class ObjectStore
    {
        private IObjectNode currentContext;
        private readonly RootNode rootNode;
        /// <summary>
        /// Group 1 is the path before the first ".[n]" segment, group 3 the index digits and group
        /// 4 the rest. For "root.a.[2].b" that is "root.a", "2" and ".b". The lazy first group
        /// stops at the first index, and any later index is resolved when the rebuilt path goes
        /// through the recursive child search.
        /// </summary>
        private readonly Regex regex = new Regex(@"(.*?)(\.\[([0-9]+)\])(.*)", RegexOptions.IgnoreCase);
        /// <summary>
        /// Entries are weak so the cache never keeps a removed node alive; every hit is checked
        /// again before it is returned.
        /// </summary>
        private readonly StringKeyDictionary<WeakReference> pathCache = new StringKeyDictionary<WeakReference>();

        /// <summary>
        /// Create ObjectStore
        /// </summary>
        public ObjectStore()
        {
            rootNode = new RootNode();
            currentContext = rootNode;
        }

        /// <summary>
        /// Current context for object navigation
        /// </summary>
        public IObjectNode CurrentContext { get { return currentContext; } }

        /// <summary>
        /// Root node that tracks all nodes stored by this object store
        /// </summary>
        public IObjectNode RootNode { get { return rootNode; } }

        /// <summary>
        /// Registers an object node as a child of the root
        /// </summary>
        /// <param name="node">node to add</param>
        public void AddAsChild(IObjectNode node)
        {
            rootNode.AddAsChild(node);
        }

        /// <summary>
        /// Registers an object node as a child of the root.  This child node will be mounted under a prefix in the database.
        /// (E.g. let the path be "object", prefix be "debug", and the name of the node be "test".  The resulting path is "object.debug.test."
        /// instead of "object.test"
        /// </summary>
        /// <param name="node">node to add</param>
        /// <param name="prefix">prefix to add this node under</param>
        public void AddAsChild(IObjectNode node, string prefix)
        {
            rootNode.AddAsChild(node, prefix);
        }

        /// <summary>
        /// Clear out any context.  Setting the context to null will reset context to the root node
        /// </summary>
        public void ClearContext()
        {
            currentContext = rootNode;
        }

        /// <summary>
        /// Parses a path to get to the node.  Can be absolute or relative.  Throws if the node can't be found.
        /// </summary>
        /// <param name="objectPath">Absolute or relative path to the node</param>
        /// <returns>Object node based in the object path</returns>
        public IObjectNode GetObject(string objectPath)
        {
            IObjectNode result;
            if (!TryGetObject(objectPath, out result))
            {
                // A null path throws ArgumentNullException from GetAbsPathWrtRoot before this
                // not-found exception can be reached.
                throw new KeyNotFoundException("No object exists at given object path!");
            }
            return result;
        }

        /// <summary>
        /// Gets the shortest path string to a node given the current context
        /// </summary>
        /// <param name="node">The end node</param>
        /// <returns>The shortest path to the node</returns>
        public string GetShortestPath(IObjectNode node)
        {
            string nodePath = node.GetPath();
            string contextPath = currentContext.GetPath();
            // Strips the context path plus the separator after it, if any. With context "root.a" and
            // node "root.a.b.c" the result is "b.c", and a node equal to the context gives an empty
            // string. Any other node keeps its full path.
            return nodePath.Contains(contextPath)
                ? nodePath.Length != contextPath.Length
                    ? nodePath.Substring(contextPath.Length).TrimStart(NodePath.PathSeparatorToken)
                    : string.Empty
                : nodePath;
        }

        /// <summary>
        /// Removes a node from any children lists within the store.  The node must be a node mounted in the store.
        /// If the node is removed this removes both the mounted child and also the instance if it exists.
        /// </summary>
        /// <param name="node">node to remove from the children lists</param>
        public void RemoveFromChildren(IObjectNode node)
        {
            rootNode.RemoveFromChildren(node);
        }

        /// <summary>
        /// Sets the context for object navigation given either an absolute or relative path.  
        /// </summary>
        /// <param name="pathToSet">path to node context for navigation</param>
        public void SetContext(string pathToSet)
        {
            IObjectNode node;
            if (!TryGetObject(pathToSet, out node))
            {
                throw new KeyNotFoundException("No object exists at given object path!");
            }
            // On a failed lookup the exception is thrown before this assignment, so the context is
            // left unchanged.
            currentContext = node;
        }

        /// <summary>
        /// Sets the object navigation context based on an object node
        /// </summary>
        /// <param name="node">node to set the object context to</param>
        public void SetContext(IObjectNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node), @"Can't set context to null object node!");
            }
            currentContext = node;
        }

        /// <summary>
        /// Returns the object at an object path where the object could be an objectNode or a device or instance
        /// </summary>
        /// <param name="objectPath">path to search at</param>
        /// <param name="foundNode">Object if found, otherwise null</param>
        /// <returns>success</returns>
        public bool TryGetObject(string objectPath, out IObjectNode foundNode)
        {
            return TryGetObject(objectPath, out foundNode, this.RootNode);
        }

        /// <summary>
        /// Returns the object at an object path where the object could be an objectNode or a device or instance
        /// </summary>
        /// <param name="objectPath">path to search at</param>
        /// <param name="rootNode">node to search at</param>
        /// <param name="foundNode">Object if found, otherwise null</param>
        /// <returns>success</returns>
        bool TryGetObject(string objectPath, out IObjectNode foundNode, IObjectNode rootNode)
        {
            IObjectNode tmpRootNode = rootNode;
            // Relative paths are turned into absolute ones first, so every comparison below works
            // on full paths.
            string path = GetAbsPathWrtRoot(objectPath);
            string rootNodePath = tmpRootNode.GetPath();
            foundNode = null;

            // This test is an exact, case-sensitive string comparison and runs before the index
            // handling. The other path comparisons below ignore case.
            if (rootNodePath == path)
            {
                foundNode = tmpRootNode;
                return true;
            }
            Match match = regex.Match(path);
            if (match.Success)
            {
                // if index reference is there, then the last node has to be an indexing object node. 
                // Get path of last node and find path you are looking for using indexing number

                int index = 0;
                // The first group is for the actual path of the last node we need.
                string pathWithoutIndex = match.Groups[1].Value;
                IObjectNode tempNodeForIndex = null;
                // if we can't convert the index into an int just go directly
                // to searching for the path without converting the index to a 
                // child name and trying to look up that path.
                if (!int.TryParse(match.Groups[3].Value, out index) || !TryGetObject(pathWithoutIndex, out tempNodeForIndex))
                {
                    return false;
                }

                // Only an indexing node can be addressed with ".[n]". Any other node type gives
                // false.
                if (!(tempNodeForIndex is IIndexingObjectNode indexingParentForIndex))
                {
                    return false;
                }

                try
                {
                    // Only these two exception types from the indexer turn into false. Any other
                    // exception propagates to the caller.
                    var indexedChild = indexingParentForIndex[index];
                    // The index is replaced by the child's name: "root.a.[2].b" with child "x"
                    // becomes "root.a.x.b".
                    string childNameForIndex = indexedChild.Name;
                    // All this does is take the child name and replace the index at its place in the path.
                    path = $"{pathWithoutIndex}.{childNameForIndex}{match.Groups[4].Value}";
                }
                catch (ArgumentNullException)
                {
                    return false;
                }
                catch (ArgumentOutOfRangeException)
                {
                    return false;
                }
            }
            // lets first lock in the path cache to see if we have this already
            lock (pathCache)
            {
                // Every read and write of pathCache is done under this lock.
                pathCache.TryGetValue(path, out var weakRef);
                // A cached node counts only if it is still rooted and its current path matches
                // ignoring case. A renamed or detached node falls through to the tree search.
                foundNode = weakRef?.Target as IObjectNode;
                if (foundNode != null)
                {
                    // Is this node still valid? Its still rooted and the path to this node is the desired path
                    // if it has gone deadon and GC hasn't happened yet this will return non-null but will
                    // not be rooted, so we can then fall to looking this node up.
                    if (foundNode.IsRooted() && StringExtensions.EqualsIgnoreCase(path, foundNode.GetPath()))
                    {
                        return true;
                    }
                    // this node is dead, clean it out  
                    pathCache.Remove(path);
                    // store a fresh reference to the node under this path
                    pathCache[path] = new WeakReference(foundNode);
                }
            }
            // lets get the object path from that object node
            if (rootNode != null && rootNode.Children.Any())
            {
                // The loop runs over a copy of the children list.
                foreach (var child in rootNode.Children.ToList())
                {
                    // A child is searched only when its path is a case-insensitive prefix of the
                    // target. This keeps the search to one branch instead of the whole tree.
                    string nodePath = child.GetPath();
                    // if we find a direct match then we've found the object we want
                    if (StringExtensions.EqualsIgnoreCase(nodePath, path))
                    {
                        foundNode = child;
                        // we want to cache path to direct lookups with no unnecessary traversals
                        lock (pathCache)
                        {
                            // The full requested path is cached, so the next lookup of it skips
                            // the traversal.
                            pathCache[path] = new WeakReference(foundNode);
                        }
                        return true;
                    }
                    // check to see if the path is within the child nodes so we only search the other path if we need to
                    // and so it can exit early
                    if (StringExtensions.StartsWithOrdinal(path, nodePath, true) && TryGetObject(path, out foundNode, child))
                    {
                        // we want to cache these paths to direct lookups with no unnecessary traversals
                        lock (pathCache)
                        {
                            pathCache[path] = new WeakReference(foundNode);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Handles converting the passed in string from a reletive path to a path from the root node 
        /// or data model.
        /// </summary>
        /// <param name="pathToSet">The string value representing the path to set</param>
        /// <returns></returns>
        string GetAbsPathWrtRoot(string pathToSet)
        {
            // Because of this check, TryGetObject throws on a null path instead of returning
            // false.
            if (pathToSet == null)
            {
                throw new ArgumentNullException(nameof(pathToSet), @"Object Path can't be null!");
            }

            // Any path that begins with the root name, ignoring case, is taken as absolute and
            // returned unchanged. All other paths are appended to the current context's path, with
            // a separator unless that path ends in "::".
            if (pathToSet.StartsWith(rootNode.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                return pathToSet;
            }

            string contextPath = currentContext.GetPath();
            string newPath = contextPath.EndsWith(NodePath.RootAppendToken) ? contextPath + pathToSet : contextPath + NodePath.PathSeparatorToken + pathToSet;

            return newPath;
        }
    }

    /// <summary>
    /// Internal root node class used only for child inheritance from base node
    /// </summary>
    internal sealed class RootNode :
        ObjectNode<IObjectNode, IObjectNode>
    {
        /// <summary>
        /// Sets the name of this node
        /// </summary>
        internal RootNode()
        {
            // The root name is fixed and cannot be renamed, so absolute paths built from it keep
            // resolving.
            SetName(NodePath.RootNodeName);
            AllowsRename = false;
        }

        /// <summary>
        /// Used to allow parents to add children
        /// </summary>
        /// <param name="child">Child node to add</param>
        internal void AddAsChild(IObjectNode child)
        {
            AddChild(child);
        }

        /// <summary>
        /// Used to allow parents to add children under a prefix path (e.g. if prefix is "system" the node will be mounted at "root.system.child"
        /// </summary>
        /// <param name="child">Child node to add</param>
        /// <param name="prefix">prefix to use in mounting the new child node</param>
        internal void AddAsChild(IObjectNode child, string prefix)
        {
            AddChild(child, prefix);
        }

        /// <summary>
        /// Allows a parent to remove a child from any mounted children lists within the drop point or any children of the drop point in the datamodel.
        /// This eliminates both the mounted child and actual child if it exists.
        /// </summary>
        /// <param name="node">node to remove</param>
        internal void RemoveFromChildren(IObjectNode node)
        {
            RemoveChild(node);
        }
    }
}
