using DortaTor.Csa.Objects;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public sealed class ObjectNodeDescendantsTests
    {
        private sealed class Node : ObjectNode<IObjectNode, IObjectNode>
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
}
