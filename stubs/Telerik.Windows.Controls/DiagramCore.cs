// Stands in for Telerik UI for WPF: the diagram core (item, shape, connection and group contracts, cap and
// connection kinds, and the key/value bag that items serialize to).
namespace Telerik.Windows.Diagrams.Core
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    public enum CapType
    {
        None,
        Arrow1,
        Arrow1Filled,
        Arrow2,
        Arrow2Filled,
        Arrow3,
        Arrow4,
        Arrow4Filled,
        Arrow5,
        Arrow5Filled,
        Arrow6,
        Arrow6Filled,
    }

    public enum ConnectionType
    {
        Polyline,
        Bezier,
        Spline,
    }

    /// <summary>The saved form of a diagram item: named values; a missing name reads as null.</summary>
    public class SerializationInfo : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object this[string name]
        {
            get => this.values.TryGetValue(name, out var value) ? value : null;
            set => this.values[name] = value;
        }

        public IEnumerable<string> Keys => this.values.Keys;

        public bool ContainsKey(string name) => this.values.ContainsKey(name);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => this.values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }

    public interface ISerializable
    {
        SerializationInfo Serialize();

        void Deserialize(SerializationInfo info);
    }

    /// <summary>Something that can belong to a group: an item or another group.</summary>
    public interface IGroupable
    {
        IGroup ParentGroup { get; set; }

        Visibility Visibility { get; set; }
    }

    public interface IGroup : IGroupable
    {
        string Name { get; }

        IList<IGroupable> Items { get; }
    }

    public interface IDiagramItem : ISerializable, IGroupable, INotifyPropertyChanged
    {
        string Id { get; }

        Point Position { get; set; }

        bool IsSelected { get; set; }

        object Content { get; set; }
    }

    public interface IConnector
    {
        string Name { get; }

        Point Offset { get; }

        IShape Shape { get; }
    }

    public interface IShape : IDiagramItem
    {
        ICollection<IConnector> Connectors { get; }

        double Width { get; set; }

        double Height { get; set; }
    }

    public interface IContainerShape : IShape
    {
        IEnumerable ItemsSource { get; set; }

        IList Items { get; }
    }

    public interface IConnection : IDiagramItem
    {
        IShape Source { get; set; }

        IShape Target { get; set; }

        string SourceConnectorPosition { get; set; }

        string TargetConnectorPosition { get; set; }

        Point StartPoint { get; set; }

        Point EndPoint { get; set; }

        CapType SourceCapType { get; set; }

        CapType TargetCapType { get; set; }
    }

    /// <summary>The items of a diagram.</summary>
    public interface IGraph
    {
        IEnumerable<IShape> Shapes { get; }

        IEnumerable<IConnection> Connections { get; }

        IEnumerable<IGroup> Groups { get; }
    }

    /// <summary>A node whose own items are shown inside its container shape.</summary>
    public interface IContainerItem
    {
        IEnumerable Items { get; }
    }

    /// <summary>A link between two nodes of a graph source.</summary>
    public interface ILink
    {
        object Source { get; set; }

        object Target { get; set; }
    }

    /// <summary>Nodes and links that a diagram shows as shapes and connections.</summary>
    public interface IGraphSource
    {
        IEnumerable Items { get; }

        IEnumerable<ILink> Links { get; }
    }

    /// <summary>A named group of diagram items; showing or hiding the group shows or hides its items.</summary>
    public class DiagramGroup : IGroup
    {
        private Visibility visibility = Visibility.Visible;

        public DiagramGroup(string name)
        {
            this.Name = name;
        }

        public string Name { get; }

        public IList<IGroupable> Items { get; } = new List<IGroupable>();

        public IGroup ParentGroup { get; set; }

        public Visibility Visibility
        {
            get => this.visibility;
            set
            {
                this.visibility = value;
                foreach (var item in this.Items)
                {
                    item.Visibility = value;
                }
            }
        }
    }

    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                collection.Add(item);
            }
        }
    }

    public static class GroupExtensions
    {
        /// <summary>The items of a group and of the groups nested in it.</summary>
        public static IEnumerable<IGroupable> GetItemsRecursively(this IGroup group)
        {
            foreach (var item in group.Items.ToList())
            {
                yield return item;
                if (item is IGroup nested)
                {
                    foreach (var nestedItem in nested.GetItemsRecursively())
                    {
                        yield return nestedItem;
                    }
                }
            }
        }
    }
}
