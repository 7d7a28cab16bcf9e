/*
 * Checks that components in an evaluation subsystem are told when a connection on one of their
 * connectors is made or removed, and only while they are in the subsystem. It also checks that a
 * component factory over a type container returns components by ID and passes back for release
 * only the components it handed out. Two doubles support the first test. One is a connector that
 * accepts any partner of the other direction. The other is a board that owns one connector and
 * records each connection-change callback it receives.
 */
using System;
using System.Collections.Generic;
using DortaTor.Csa.Events;
using Xunit;

namespace DortaTor.Csa.Evaluation.Tests
{
    public class SubsystemTests
    {
        /// <summary>
        /// Connector double: Info is null and the instance name is the direction's name. Clone
        /// copies only the direction, so the clone has no ParentComponent. IsConnectable accepts
        /// any connector whose direction differs, so Source pairs with Target.
        /// </summary>
        private sealed class Connector : IEvalConnector
        {
            public Connector(ConnectorDirection direction) => this.Direction = direction;

            public ConnectorDirection Direction { get; }

            public IConnectorInfo Info => null;

            public string InstanceName => this.Direction.ToString();

            public IEvalComponent ParentComponent { get; set; }

            public IEvalConnector Clone() => new Connector(this.Direction);

            public bool IsConnectable(IEvalConnector other) => other.Direction != this.Direction;
        }

        /// <summary>
        /// One-connector component: the constructor names it, allows renaming, gives the base its
        /// single connector and then points that connector's ParentComponent back at this board.
        /// </summary>
        private sealed class Board : EvalComponentBase
        {
            public Board(string name, Connector connector)
                : base(null)
            {
                this.SetName(name);
                this.AllowsRename = true;
                this.SetConnectors(new[] { connector });
                connector.ParentComponent = this;
            }

            public List<Tuple<IEvalConnector, IEvalConnector>> Changes { get; } = new List<Tuple<IEvalConnector, IEvalConnector>>();

            protected override void InitializeParameters()
            {
            }

            protected override void GenerateWizards()
            {
            }

            /// <summary>
            /// Appends each callback as (own connector, other end) in arrival order, so the tests
            /// can count one entry per connect and one per disconnect.
            /// </summary>
            protected override void OnConnectionChanged(IEvalConnector local, IEvalConnector connected)
            {
                this.Changes.Add(Tuple.Create(local, connected));
            }
        }

        [Fact]
        public void BoardsHearTheConnectionsOfTheirConnectorsWhileInTheSubsystem()
        {
            var aOut = new Connector(ConnectorDirection.Source);
            var bIn = new Connector(ConnectorDirection.Target);
            var a = new Board("A", aOut);
            var b = new Board("B", bIn);
            var other = new Board("C", new Connector(ConnectorDirection.Target));
            var subsystem = new EvalSubsystem(new EventMediator());
            subsystem.AddComponent(a);
            subsystem.AddComponent(b);
            subsystem.AddComponent(other);

            var connection = subsystem.CreateConnection(aOut, bIn);
            subsystem.RemoveConnection(connection);

            // One create plus one remove gives two identical entries on each end, each tuple
            // local-first: A sees (aOut, bIn) twice and B sees (bIn, aOut) twice.
            Assert.Equal(new[] { Tuple.Create<IEvalConnector, IEvalConnector>(aOut, bIn), Tuple.Create<IEvalConnector, IEvalConnector>(aOut, bIn) }, a.Changes);
            Assert.Equal(new[] { Tuple.Create<IEvalConnector, IEvalConnector>(bIn, aOut), Tuple.Create<IEvalConnector, IEvalConnector>(bIn, aOut) }, b.Changes);
            // C is in the subsystem but on neither end of the connection, so nothing reaches it.
            Assert.Empty(other.Changes);

            // After B leaves the subsystem, a new connection is heard only by A: B stays at 2
            // entries while A goes from 2 to 3.
            subsystem.RemoveComponent(b);
            subsystem.CreateConnection(aOut, bIn);

            Assert.Equal(2, b.Changes.Count);
            Assert.Equal(3, a.Changes.Count);
        }

        [Fact]
        public void TheComponentFactoryHandsOutComponentsByIdAndReleasesOnlyThoseItHandedOut()
        {
            var boards = new Boards();
            var factory = new EvalComponentFactory(boards);

            // The Boards double builds a board named after any ID that starts with "board-", so
            // "board-a" comes back with that name.
            Assert.True(factory.TryGetById("board-a", out var a));
            Assert.Equal("board-a", a.Name);
            // An ID the container does not know gives no component rather than an exception.
            Assert.False(factory.TryGetById("unknown", out var none));
            Assert.Null(none);

            // This board came from the test, not from the factory, so releasing it does not reach
            // the container.
            factory.Release(new Board("other", new Connector(ConnectorDirection.Source)));
            Assert.Empty(boards.Released);
            // The second release of the same instance does not reach the container again, so
            // Released holds a exactly once.
            factory.Release(a);
            factory.Release(a);
            Assert.Same(a, Assert.Single(boards.Released));
        }

        /// <summary>
        /// Container double: GetById throws KeyNotFoundException for an ID without the "board-"
        /// prefix, which the factory reports as false with a null component. Release only records
        /// the instance.
        /// </summary>
        private sealed class Boards : Factories.ITypeFactory<IEvalComponent>
        {
            public List<IEvalComponent> Released { get; } = new List<IEvalComponent>();

            public IEvalComponent GetById(string id) =>
                id.StartsWith("board-", StringComparison.Ordinal) ? new Board(id, new Connector(ConnectorDirection.Source)) : throw new KeyNotFoundException(id);

            public void Release(IEvalComponent instance) => this.Released.Add(instance);
        }
    }
}
