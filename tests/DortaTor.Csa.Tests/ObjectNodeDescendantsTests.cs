/*
 * Checks change notification from a descendants view and path lookup in an object store. Both
 * tests use a small node type that only sets its name and adds children.
 */
using DortaTor.Csa.Objects;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class ObjectNodeDescendantsTests
    {
        /// <summary>
        /// Opens up ObjectNode's protected naming and child-adding members so the tests can build
        /// trees.
        /// </summary>
        internal sealed class Node : ObjectNode<IObjectNode, IObjectNode>
        {
            public Node(string name)
            {
                this.SetName(name);
            }

            public void Add(Node child) => this.AddChild(child);
        }

        [Fact]
        public void AChildAddedToAnIncludedAncestorIsAnnouncedOnce()
        {
            var root = new Node("root");
            // The true flag keeps the root itself in the view, which is why the count afterwards
            // is 2.
            using (var descendants = new ObjectNodeDescendants(root, true))
            {
                var changes = 0;
                descendants.CollectionChanged += (sender, e) => changes++;

                root.Add(new Node("child"));

                Assert.Equal(1, changes);
                Assert.Equal(2, System.Linq.Enumerable.Count(descendants));
            }
        }
    }

    public sealed class ObjectStoreTests
    {
        [Fact]
        public void RelativeAndShortestPathsAreFoundFromTheContext()
        {
            var store = new ObjectStore();
            var system = new ObjectNodeDescendantsTests.Node("System");
            var board = new ObjectNodeDescendantsTests.Node("Board");
            system.Add(board);
            store.AddAsChild(system);

            // With no context, the shortest path still leads back to the same board. After
            // SetContext, the bare name resolves relative to System.
            Assert.Same(board, store.GetObject(store.GetShortestPath(board)));
            store.SetContext(system);
            Assert.Same(board, store.GetObject("Board"));
            Assert.Same(board, store.GetObject(store.GetShortestPath(board)));
        }
    }
}
