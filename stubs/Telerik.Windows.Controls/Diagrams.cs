// Stands in for Telerik UI for WPF: the diagram control (RadDiagram with its shapes, connectors, connections
// and groups). Nothing is drawn; the diagram keeps its items, selection and groups, builds shapes and
// connections for a graph source, routes each connection between its connectors' positions, and saves and
// loads its items as XML through their SerializationInfo.
namespace Telerik.Windows.Controls.Diagrams
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Telerik.Windows.Diagrams.Core;

    /// <summary>The plain outlines a shape can take.</summary>
    public enum CommonShapeType
    {
        RectangleShape,
        RoundedRectangleShape,
        EllipseShape,
        TriangleShape,
        PentagonShape,
        HexagonShape,
        OctagonShape,
    }

    /// <summary>The arrow outlines a shape can take.</summary>
    public enum ArrowShapeType
    {
        Arrow,
        DoubleArrow,
    }

    /// <summary>The items that entered and left a diagram.</summary>
    public class DiagramItemsChangedEventArgs : EventArgs
    {
        public DiagramItemsChangedEventArgs(IEnumerable<object> newItems, IEnumerable<object> oldItems)
        {
            this.NewItems = newItems;
            this.OldItems = oldItems;
        }

        public IEnumerable<object> NewItems { get; }

        public IEnumerable<object> OldItems { get; }
    }

    public static class CommonExtensions
    {
        /// <summary>Places an element at a point of its canvas.</summary>
        public static void SetLocation(this UIElement element, double x, double y)
        {
            Canvas.SetLeft(element, x);
            Canvas.SetTop(element, y);
        }

        public static void SetLocation(this UIElement element, Point location)
        {
            SetLocation(element, location.X, location.Y);
        }
    }

    /// <summary>Base of the diagram's shapes and connections.</summary>
    public abstract class RadDiagramItem : ContentControl, IDiagramItem
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            nameof(Position), typeof(Point), typeof(RadDiagramItem), new FrameworkPropertyMetadata(default(Point), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPositionChanged));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected), typeof(bool), typeof(RadDiagramItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsSelectedChanged));

        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.Register(
            nameof(ZIndex), typeof(int), typeof(RadDiagramItem), new PropertyMetadata(0, OnZIndexChanged));

        public static readonly DependencyProperty AllowDeleteProperty = DependencyProperty.Register(
            nameof(AllowDelete), typeof(bool), typeof(RadDiagramItem), new PropertyMetadata(true));

        public static readonly DependencyProperty AllowCopyProperty = DependencyProperty.Register(
            nameof(AllowCopy), typeof(bool), typeof(RadDiagramItem), new PropertyMetadata(true));

        public static readonly DependencyProperty AllowPasteProperty = DependencyProperty.Register(
            nameof(AllowPaste), typeof(bool), typeof(RadDiagramItem), new PropertyMetadata(true));

        public static readonly DependencyProperty AllowCutProperty = DependencyProperty.Register(
            nameof(AllowCut), typeof(bool), typeof(RadDiagramItem), new PropertyMetadata(true));

        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
            nameof(IsEditable), typeof(bool), typeof(RadDiagramItem), new PropertyMetadata(true));

        public static readonly DependencyProperty IsDraggingEnabledProperty = DependencyProperty.Register(
            nameof(IsDraggingEnabled), typeof(bool), typeof(RadDiagramItem), new PropertyMetadata(true));

        protected RadDiagramItem()
        {
            this.Id = Guid.NewGuid().ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The item's unique name, kept when saved and loaded.</summary>
        public string Id { get; private set; }

        public Point Position
        {
            get => (Point)this.GetValue(PositionProperty);
            set => this.SetValue(PositionProperty, value);
        }

        public double X => this.Position.X;

        public double Y => this.Position.Y;

        public bool IsSelected
        {
            get => (bool)this.GetValue(IsSelectedProperty);
            set => this.SetValue(IsSelectedProperty, value);
        }

        public int ZIndex
        {
            get => (int)this.GetValue(ZIndexProperty);
            set => this.SetValue(ZIndexProperty, value);
        }

        public bool AllowDelete
        {
            get => (bool)this.GetValue(AllowDeleteProperty);
            set => this.SetValue(AllowDeleteProperty, value);
        }

        public bool AllowCopy
        {
            get => (bool)this.GetValue(AllowCopyProperty);
            set => this.SetValue(AllowCopyProperty, value);
        }

        public bool AllowPaste
        {
            get => (bool)this.GetValue(AllowPasteProperty);
            set => this.SetValue(AllowPasteProperty, value);
        }

        public bool AllowCut
        {
            get => (bool)this.GetValue(AllowCutProperty);
            set => this.SetValue(AllowCutProperty, value);
        }

        /// <summary>Whether the user may edit the item's content in place.</summary>
        public bool IsEditable
        {
            get => (bool)this.GetValue(IsEditableProperty);
            set => this.SetValue(IsEditableProperty, value);
        }

        /// <summary>Whether the user may drag the item.</summary>
        public bool IsDraggingEnabled
        {
            get => (bool)this.GetValue(IsDraggingEnabledProperty);
            set => this.SetValue(IsDraggingEnabledProperty, value);
        }

        /// <summary>The diagram the item is in, or null.</summary>
        public IGraph Diagram { get; internal set; }

        public IGroup ParentGroup { get; set; }

        /// <summary>The item's values: its id, place, size, layer and group.</summary>
        public virtual SerializationInfo Serialize()
        {
            var info = new SerializationInfo();
            info["Id"] = this.Id;
            info["Position"] = this.Position.ToString(CultureInfo.InvariantCulture);
            info["Width"] = this.Width;
            info["Height"] = this.Height;
            info["ZIndex"] = this.ZIndex;
            info["Name"] = this.Name;
            info["ParentGroupName"] = this.ParentGroup?.Name;
            return info;
        }

        /// <summary>Takes back the values that Serialize wrote; values may come back as text.</summary>
        public virtual void Deserialize(SerializationInfo info)
        {
            if (info["Id"] is string id && id.Length > 0)
            {
                this.Id = id;
            }

            if (info["Position"] != null)
            {
                this.Position = info["Position"] is Point point ? point : Point.Parse(info["Position"].ToString());
            }

            this.Width = ToDouble(info["Width"], this.Width);
            this.Height = ToDouble(info["Height"], this.Height);
            if (info["ZIndex"] != null)
            {
                this.ZIndex = Convert.ToInt32(info["ZIndex"], CultureInfo.InvariantCulture);
            }

            if (info["Name"] is string name && name.Length > 0)
            {
                this.Name = name;
            }
        }

        internal static double ToDouble(object value, double fallback)
        {
            if (value == null)
            {
                return fallback;
            }

            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return text == "NaN" ? double.NaN : double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : fallback;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPositionChanged(Point oldPosition, Point newPosition)
        {
        }

        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (RadDiagramItem)d;
            item.OnPositionChanged((Point)e.OldValue, (Point)e.NewValue);
            item.OnPropertyChanged(nameof(Position));
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (RadDiagramItem)d;
            item.OnPropertyChanged(nameof(IsSelected));
            (item.Diagram as RadDiagram)?.OnItemSelectionChanged(item, (bool)e.NewValue);
        }

        private static void OnZIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Panel.SetZIndex((UIElement)d, (int)e.NewValue);
        }
    }

    /// <summary>Base of the shapes: connectors, geometry and the editing switches.</summary>
    public abstract class RadDiagramShapeBase : RadDiagramItem, IShape
    {
        /// <summary>Whether a new shape gets the Left, Top, Right and Bottom connectors and the Auto one.</summary>
        public static readonly DependencyProperty UseDefaultConnectorsProperty = DependencyProperty.Register(
            nameof(UseDefaultConnectors), typeof(bool), typeof(RadDiagramShapeBase), new PropertyMetadata(true));

        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register(
            nameof(Geometry), typeof(Geometry), typeof(RadDiagramShapeBase), new PropertyMetadata(null));

        /// <summary>
        /// IsRotationEnabled, IsResizingEnabled, and the editing, dragging and Allow switches of
        /// RadDiagramItem are only stored in this stub, since nothing here takes mouse or keyboard
        /// input. In Telerik they turn the matching user actions on or off.
        /// </summary>
        public static readonly DependencyProperty IsRotationEnabledProperty = DependencyProperty.Register(
            nameof(IsRotationEnabled), typeof(bool), typeof(RadDiagramShapeBase), new PropertyMetadata(true));

        public static readonly DependencyProperty IsResizingEnabledProperty = DependencyProperty.Register(
            nameof(IsResizingEnabled), typeof(bool), typeof(RadDiagramShapeBase), new PropertyMetadata(true));

        protected RadDiagramShapeBase()
        {
            this.Connectors = new ConnectorCollection(this);
            // UseDefaultConnectors is read in the constructor, where it still has its default of
            // true, so every new shape gets these five connectors and setting the property to
            // false later removes none of them. In Telerik, setting it to false leaves a shape
            // without the default connectors.
            if (this.UseDefaultConnectors)
            {
                this.Connectors.Add(new RadDiagramConnector { Name = ConnectorPosition.Left, Offset = new Point(0, 0.5) });
                this.Connectors.Add(new RadDiagramConnector { Name = ConnectorPosition.Top, Offset = new Point(0.5, 0) });
                this.Connectors.Add(new RadDiagramConnector { Name = ConnectorPosition.Right, Offset = new Point(1, 0.5) });
                this.Connectors.Add(new RadDiagramConnector { Name = ConnectorPosition.Bottom, Offset = new Point(0.5, 1) });
                // Auto sits at the shape's centre here, so an end set to Auto (the default for
                // both ends of a connection) always meets the shape at its centre. Telerik instead
                // attaches an Auto end to whichever connector of the shape is closest.
                this.Connectors.Add(new RadDiagramConnector { Name = ConnectorPosition.Auto, Offset = new Point(0.5, 0.5) });
            }
        }

        public bool UseDefaultConnectors
        {
            get => (bool)this.GetValue(UseDefaultConnectorsProperty);
            set => this.SetValue(UseDefaultConnectorsProperty, value);
        }

        public Geometry Geometry
        {
            get => (Geometry)this.GetValue(GeometryProperty);
            set => this.SetValue(GeometryProperty, value);
        }

        public bool IsRotationEnabled
        {
            get => (bool)this.GetValue(IsRotationEnabledProperty);
            set => this.SetValue(IsRotationEnabledProperty, value);
        }

        public bool IsResizingEnabled
        {
            get => (bool)this.GetValue(IsResizingEnabledProperty);
            set => this.SetValue(IsResizingEnabledProperty, value);
        }

        public ConnectorCollection Connectors { get; }

        ICollection<IConnector> IShape.Connectors => this.Connectors;

        /// <summary>Where a connector sits on the diagram: the shape's place plus the offset's share of its size.</summary>
        public Point GetConnectorPoint(string connectorName)
        {
            var connector = this.Connectors.FirstOrDefault(c => c.Name == connectorName);
            var offset = connector?.Offset ?? new Point(0.5, 0.5);
            double width = double.IsNaN(this.Width) ? this.ActualWidth : this.Width;
            double height = double.IsNaN(this.Height) ? this.ActualHeight : this.Height;
            return new Point(this.Position.X + (offset.X * width), this.Position.Y + (offset.Y * height));
        }

        protected override void OnPositionChanged(Point oldPosition, Point newPosition)
        {
            base.OnPositionChanged(oldPosition, newPosition);
            (this.Diagram as RadDiagram)?.UpdateConnections(this);
        }
    }

    /// <summary>The names of the default connectors.</summary>
    public static class ConnectorPosition
    {
        public const string Left = "Left";
        public const string Top = "Top";
        public const string Right = "Right";
        public const string Bottom = "Bottom";
        public const string Auto = "Auto";
    }

    /// <summary>A shape's connectors; each added connector learns its shape.</summary>
    public class ConnectorCollection : Collection<IConnector>
    {
        private readonly IShape shape;

        public ConnectorCollection(IShape shape)
        {
            this.shape = shape;
        }

        protected override void InsertItem(int index, IConnector item)
        {
            if (item is RadDiagramConnector connector)
            {
                connector.Shape = this.shape;
            }

            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, IConnector item)
        {
            if (item is RadDiagramConnector connector)
            {
                connector.Shape = this.shape;
            }

            base.SetItem(index, item);
        }
    }
}

namespace Telerik.Windows.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Xml.Linq;
    using Telerik.Windows.Controls.Diagrams;
    using Telerik.Windows.Diagrams.Core;

    /// <summary>A point on a shape that connections attach to; Offset is a share of the shape's width and height.</summary>
    public class RadDiagramConnector : Control, IConnector
    {
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            nameof(Offset), typeof(Point), typeof(RadDiagramConnector), new PropertyMetadata(default(Point)));

        public Point Offset
        {
            get => (Point)this.GetValue(OffsetProperty);
            set => this.SetValue(OffsetProperty, value);
        }

        public IShape Shape { get; internal set; }
    }

    public class RadDiagramShape : RadDiagramShapeBase
    {
    }

    /// <summary>A shape that holds other items, made from its ItemsSource when the diagram shows a graph source.</summary>
    public class RadDiagramContainerShape : RadDiagramShapeBase, IContainerShape
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(RadDiagramContainerShape), new PropertyMetadata(null, OnItemsSourceChanged));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)this.GetValue(ItemsSourceProperty);
            set => this.SetValue(ItemsSourceProperty, value);
        }

        public IList Items { get; } = new List<object>();

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var container = (RadDiagramContainerShape)d;
            if (e.OldValue is INotifyCollectionChanged oldNotifier)
            {
                oldNotifier.CollectionChanged -= container.OnItemsSourceCollectionChanged;
            }

            if (e.NewValue is INotifyCollectionChanged newNotifier)
            {
                newNotifier.CollectionChanged += container.OnItemsSourceCollectionChanged;
            }

            (container.Diagram as RadDiagram)?.SynchronizeContainer(container);
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            (this.Diagram as RadDiagram)?.SynchronizeContainer(this);
        }
    }

    /// <summary>A line between two shapes' connectors, with a cap at each end.</summary>
    public class RadDiagramConnection : RadDiagramItem, IConnection
    {
        public static readonly DependencyProperty SourceCapTypeProperty = DependencyProperty.Register(
            nameof(SourceCapType), typeof(CapType), typeof(RadDiagramConnection), new PropertyMetadata(CapType.None));

        public static readonly DependencyProperty TargetCapTypeProperty = DependencyProperty.Register(
            nameof(TargetCapType), typeof(CapType), typeof(RadDiagramConnection), new PropertyMetadata(CapType.Arrow1));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            nameof(StrokeThickness), typeof(double), typeof(RadDiagramConnection), new PropertyMetadata(1d));

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            nameof(Stroke), typeof(Brush), typeof(RadDiagramConnection), new PropertyMetadata(null));

        public static readonly DependencyProperty UseFreeConnectorsProperty = DependencyProperty.Register(
            nameof(UseFreeConnectors), typeof(bool), typeof(RadDiagramConnection), new PropertyMetadata(false));

        public static readonly DependencyProperty ConnectionTypeProperty = DependencyProperty.Register(
            nameof(ConnectionType), typeof(ConnectionType), typeof(RadDiagramConnection), new PropertyMetadata(ConnectionType.Polyline));

        private IShape source;
        private IShape target;
        private string sourceConnectorPosition = ConnectorPosition.Auto;
        private string targetConnectorPosition = ConnectorPosition.Auto;
        private Point startPoint;
        private Point endPoint;

        public IShape Source
        {
            get => this.source;
            set
            {
                this.source = value;
                this.Reroute();
                this.OnPropertyChanged(nameof(this.Source));
            }
        }

        public IShape Target
        {
            get => this.target;
            set
            {
                this.target = value;
                this.Reroute();
                this.OnPropertyChanged(nameof(this.Target));
            }
        }

        public string SourceConnectorPosition
        {
            get => this.sourceConnectorPosition;
            set
            {
                this.sourceConnectorPosition = value;
                this.Reroute();
                this.OnPropertyChanged(nameof(this.SourceConnectorPosition));
            }
        }

        public string TargetConnectorPosition
        {
            get => this.targetConnectorPosition;
            set
            {
                this.targetConnectorPosition = value;
                this.Reroute();
                this.OnPropertyChanged(nameof(this.TargetConnectorPosition));
            }
        }

        public Point StartPoint
        {
            get => this.startPoint;
            set
            {
                this.startPoint = value;
                this.OnEndsChanged();
            }
        }

        public Point EndPoint
        {
            get => this.endPoint;
            set
            {
                this.endPoint = value;
                this.OnEndsChanged();
            }
        }

        public CapType SourceCapType
        {
            get => (CapType)this.GetValue(SourceCapTypeProperty);
            set => this.SetValue(SourceCapTypeProperty, value);
        }

        public CapType TargetCapType
        {
            get => (CapType)this.GetValue(TargetCapTypeProperty);
            set => this.SetValue(TargetCapTypeProperty, value);
        }

        public double StrokeThickness
        {
            get => (double)this.GetValue(StrokeThicknessProperty);
            set => this.SetValue(StrokeThicknessProperty, value);
        }

        public Brush Stroke
        {
            get => (Brush)this.GetValue(StrokeProperty);
            set => this.SetValue(StrokeProperty, value);
        }

        /// <summary>Whether the ends may sit anywhere on a shape rather than on its connectors.</summary>
        public bool UseFreeConnectors
        {
            get => (bool)this.GetValue(UseFreeConnectorsProperty);
            set => this.SetValue(UseFreeConnectorsProperty, value);
        }

        /// <summary>
        /// ConnectionType is only stored and saved here; Geometry stays a straight line from
        /// StartPoint to EndPoint for every value, whereas Telerik draws Bezier and Spline
        /// connections as curves.
        /// </summary>
        public ConnectionType ConnectionType
        {
            get => (ConnectionType)this.GetValue(ConnectionTypeProperty);
            set => this.SetValue(ConnectionTypeProperty, value);
        }

        /// <summary>The line from the start point to the end point.</summary>
        public Geometry Geometry => new LineGeometry(this.StartPoint, this.EndPoint);

        public override SerializationInfo Serialize()
        {
            var info = base.Serialize();
            info["SourceId"] = this.Source?.Id;
            info["TargetId"] = this.Target?.Id;
            info["SourceConnectorPosition"] = this.SourceConnectorPosition;
            info["TargetConnectorPosition"] = this.TargetConnectorPosition;
            info["StartPoint"] = this.StartPoint.ToString(CultureInfo.InvariantCulture);
            info["EndPoint"] = this.EndPoint.ToString(CultureInfo.InvariantCulture);
            info["ConnectionType"] = this.ConnectionType;
            return info;
        }

        public override void Deserialize(SerializationInfo info)
        {
            base.Deserialize(info);
            this.sourceConnectorPosition = info["SourceConnectorPosition"] as string ?? ConnectorPosition.Auto;
            this.targetConnectorPosition = info["TargetConnectorPosition"] as string ?? ConnectorPosition.Auto;
            if (info["StartPoint"] != null)
            {
                this.StartPoint = Point.Parse(info["StartPoint"].ToString());
            }

            if (info["EndPoint"] != null)
            {
                this.EndPoint = Point.Parse(info["EndPoint"].ToString());
            }

            if (info["ConnectionType"] != null && Enum.TryParse(info["ConnectionType"].ToString(), out ConnectionType type))
            {
                this.ConnectionType = type;
            }
        }

        /// <summary>Puts the ends on the attached shapes' connectors.</summary>
        internal void Reroute()
        {
            if (this.source is RadDiagramShapeBase sourceShape)
            {
                this.startPoint = sourceShape.GetConnectorPoint(this.sourceConnectorPosition);
            }

            if (this.target is RadDiagramShapeBase targetShape)
            {
                this.endPoint = targetShape.GetConnectorPoint(this.targetConnectorPosition);
            }

            this.OnEndsChanged();
        }

        private void OnEndsChanged()
        {
            this.Position = new Point(Math.Min(this.startPoint.X, this.endPoint.X), Math.Min(this.startPoint.Y, this.endPoint.Y));
            this.OnPropertyChanged(nameof(this.StartPoint));
            this.OnPropertyChanged(nameof(this.EndPoint));
            this.OnPropertyChanged(nameof(this.Geometry));
        }
    }

    /// <summary>
    /// The diagram: its items (shapes and connections), groups and selection. With a GraphSource it shows each
    /// node as a shape and each link as a connection, following the source's changes.
    /// </summary>
    public class RadDiagram : ItemsControl, IGraph
    {
        public static readonly DependencyProperty GraphSourceProperty = DependencyProperty.Register(
            nameof(GraphSource), typeof(IGraphSource), typeof(RadDiagram), new PropertyMetadata(null, OnGraphSourceChanged));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(RadDiagram), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(SelectionChanged), RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadDiagram));

        private readonly Dictionary<object, IDiagramItem> containers = new Dictionary<object, IDiagramItem>();
        private readonly List<DiagramGroup> groups = new List<DiagramGroup>();
        private bool selecting;

        public event EventHandler<DiagramItemsChangedEventArgs> ItemsChanged;

        public event SelectionChangedEventHandler SelectionChanged
        {
            add => this.AddHandler(SelectionChangedEvent, value);
            remove => this.RemoveHandler(SelectionChangedEvent, value);
        }

        public IGraphSource GraphSource
        {
            get => (IGraphSource)this.GetValue(GraphSourceProperty);
            set => this.SetValue(GraphSourceProperty, value);
        }

        public object SelectedItem
        {
            get => this.GetValue(SelectedItemProperty);
            set => this.SetValue(SelectedItemProperty, value);
        }

        /// <summary>The selected items (the shapes and connections, or for a graph source the nodes and links).</summary>
        public IEnumerable<object> SelectedItems => this.Items.OfType<IDiagramItem>().Where(i => i.IsSelected).Select(this.ItemFromContainer).ToList();

        /// <summary>The steps, in pixels, that moved shapes snap to.</summary>
        public int SnapX { get; set; }

        /// <summary>
        /// SnapX and SnapY are only stored in this stub and no shape is moved to a step, whereas
        /// Telerik snaps dragged shapes to these steps when snapping is on.
        /// </summary>
        public int SnapY { get; set; }

        public IEnumerable<IShape> Shapes => this.Items.OfType<IShape>().ToList();

        public IEnumerable<IConnection> Connections => this.Items.OfType<IConnection>().ToList();

        public IEnumerable<IGroup> Groups => this.groups.ToList();

        /// <summary>Puts items into a named group (made when first named).</summary>
        private IGroup Group(string groupName, params IGroupable[] items)
        {
            // Group is private in this stub and is called only by Load and JoinGroup, while
            // Telerik's RadDiagram offers Group publicly so callers can put items into named
            // groups.
            var group = this.groups.FirstOrDefault(g => g.Name == groupName);
            if (group == null)
            {
                group = new DiagramGroup(groupName);
                this.groups.Add(group);
            }

            foreach (var item in items)
            {
                item.ParentGroup?.Items.Remove(item);
                item.ParentGroup = group;
                group.Items.Add(item);
            }

            return group;
        }

        public void Clear()
        {
            this.Items.Clear();
            this.groups.Clear();
            this.containers.Clear();
        }

        /// <summary>The diagram as XML: its groups, then each shape and connection with its type and saved values.</summary>
        public string Save()
        {
            var root = new XElement("RadDiagram");
            root.Add(new XElement("Groups", this.groups.Select(g => new XElement("Group", new XAttribute("Name", g.Name)))));
            root.Add(new XElement("Shapes", this.Shapes.Select(SaveItem)));
            root.Add(new XElement("Connections", this.Connections.Select(SaveItem)));
            return root.ToString();
        }

        /// <summary>Replaces the items with those of XML written by Save; connections find their shapes by id.</summary>
        public void Load(string serializationXml)
        {
            var root = XElement.Parse(serializationXml);
            this.Clear();
            foreach (var groupElement in root.Element("Groups")?.Elements("Group") ?? Enumerable.Empty<XElement>())
            {
                this.Group((string)groupElement.Attribute("Name"));
            }

            var shapesById = new Dictionary<string, IShape>();
            foreach (var shapeElement in root.Element("Shapes")?.Elements() ?? Enumerable.Empty<XElement>())
            {
                var info = ReadInfo(shapeElement);
                var shape = (IShape)CreateItem(shapeElement);
                shape.Deserialize(info);
                shapesById[shape.Id] = shape;
                this.Items.Add(shape);
                this.JoinGroup(shape, info);
            }

            foreach (var connectionElement in root.Element("Connections")?.Elements() ?? Enumerable.Empty<XElement>())
            {
                var info = ReadInfo(connectionElement);
                var connection = (IConnection)CreateItem(connectionElement);
                connection.Deserialize(info);
                string sourceId = info["SourceId"] as string;
                string targetId = info["TargetId"] as string;
                if (sourceId != null && shapesById.TryGetValue(sourceId, out var sourceShape))
                {
                    connection.Source = sourceShape;
                }

                if (targetId != null && shapesById.TryGetValue(targetId, out var targetShape))
                {
                    connection.Target = targetShape;
                }

                this.Items.Add(connection);
                this.JoinGroup(connection, info);
            }
        }

        internal void OnItemSelectionChanged(IDiagramItem item, bool isSelected)
        {
            if (this.selecting)
            {
                return;
            }

            object changed = this.ItemFromContainer(item);
            this.selecting = true;
            try
            {
                this.SelectedItem = isSelected ? changed : this.SelectedItems.FirstOrDefault();
            }
            finally
            {
                this.selecting = false;
            }

            var none = new object[0];
            this.RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, isSelected ? none : new[] { changed }, isSelected ? new[] { changed } : none));
        }

        internal void UpdateConnections(IShape shape)
        {
            foreach (var connection in this.Connections.OfType<RadDiagramConnection>().Where(c => ReferenceEquals(c.Source, shape) || ReferenceEquals(c.Target, shape)))
            {
                connection.Reroute();
            }
        }

        /// <summary>Makes the container shape's items match its ItemsSource.</summary>
        internal void SynchronizeContainer(RadDiagramContainerShape container)
        {
            var wanted = container.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            foreach (var item in container.Items.Cast<object>().Where(i => !wanted.Contains(i)).ToList())
            {
                container.Items.Remove(item);
                this.RemoveNode(item);
            }

            foreach (var item in wanted.Where(i => !container.Items.Contains(i)))
            {
                container.Items.Add(item);
                this.AddNode(item);
            }
        }

        protected virtual IShape GetShapeContainerForItemOverride(object item)
        {
            return new RadDiagramShape();
        }

        protected virtual IContainerShape GetShapeContainerForItemOverride(IContainerItem item)
        {
            return new RadDiagramContainerShape();
        }

        protected virtual IConnection GetConnectionContainerForItemOverride(object item)
        {
            return new RadDiagramConnection();
        }

        protected virtual bool IsItemItsOwnShapeContainerOverride(object item)
        {
            return item is IShape;
        }

        protected virtual bool IsItemItsOwnConnectionContainerOverride(object item)
        {
            return item is IConnection;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            var newItems = e.NewItems?.Cast<object>().ToList() ?? new List<object>();
            var oldItems = e.OldItems?.Cast<object>().ToList() ?? new List<object>();
            foreach (var item in newItems.OfType<RadDiagramItem>())
            {
                item.Diagram = this;
                if (item is RadDiagramContainerShape container)
                {
                    this.SynchronizeContainer(container);
                }
            }

            foreach (var item in oldItems.OfType<RadDiagramItem>())
            {
                item.Diagram = null;
                item.ParentGroup?.Items.Remove(item);
                item.ParentGroup = null;
            }

            this.ItemsChanged?.Invoke(this, new DiagramItemsChangedEventArgs(newItems, oldItems));
        }

        private static XElement SaveItem(IDiagramItem item)
        {
            var element = new XElement(item.GetType().Name, new XAttribute("Type", item.GetType().AssemblyQualifiedName));
            foreach (var pair in item.Serialize().Where(p => p.Value != null))
            {
                element.Add(new XElement("Value", new XAttribute("Name", pair.Key), Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
            }

            return element;
        }

        private static SerializationInfo ReadInfo(XElement element)
        {
            var info = new SerializationInfo();
            foreach (var value in element.Elements("Value"))
            {
                info[(string)value.Attribute("Name")] = value.Value;
            }

            return info;
        }

        private static object CreateItem(XElement element)
        {
            var type = Type.GetType((string)element.Attribute("Type"), true);
            return Activator.CreateInstance(type);
        }

        private static void OnGraphSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var diagram = (RadDiagram)d;
            if (e.OldValue is IGraphSource oldSource)
            {
                if (oldSource.Items is INotifyCollectionChanged oldItems)
                {
                    oldItems.CollectionChanged -= diagram.OnGraphItemsChanged;
                }

                if (oldSource.Links is INotifyCollectionChanged oldLinks)
                {
                    oldLinks.CollectionChanged -= diagram.OnGraphLinksChanged;
                }
            }

            diagram.Clear();
            if (e.NewValue is IGraphSource newSource)
            {
                foreach (var node in newSource.Items?.Cast<object>() ?? Enumerable.Empty<object>())
                {
                    diagram.AddNode(node);
                }

                foreach (var link in newSource.Links ?? Enumerable.Empty<ILink>())
                {
                    diagram.AddLink(link);
                }

                if (newSource.Items is INotifyCollectionChanged newItems)
                {
                    newItems.CollectionChanged += diagram.OnGraphItemsChanged;
                }

                if (newSource.Links is INotifyCollectionChanged newLinks)
                {
                    newLinks.CollectionChanged += diagram.OnGraphLinksChanged;
                }
            }
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var diagram = (RadDiagram)d;
            if (diagram.selecting)
            {
                return;
            }

            diagram.selecting = true;
            try
            {
                var selected = e.NewValue == null ? null : diagram.ContainerFromItem(e.NewValue);
                foreach (var item in diagram.Items.OfType<IDiagramItem>())
                {
                    item.IsSelected = ReferenceEquals(item, selected);
                }
            }
            finally
            {
                diagram.selecting = false;
            }

            var none = new object[0];
            diagram.RaiseEvent(new SelectionChangedEventArgs(
                SelectionChangedEvent,
                e.OldValue == null ? none : new[] { e.OldValue },
                e.NewValue == null ? none : new[] { e.NewValue }));
        }

        private void JoinGroup(IDiagramItem item, SerializationInfo info)
        {
            if (info["ParentGroupName"] is string groupName && groupName.Length > 0)
            {
                this.Group(groupName, item);
            }
        }

        private object ItemFromContainer(IDiagramItem container)
        {
            return this.containers.FirstOrDefault(p => ReferenceEquals(p.Value, container)).Key ?? container;
        }

        private IDiagramItem ContainerFromItem(object item)
        {
            return this.containers.TryGetValue(item, out var container) ? container : item as IDiagramItem;
        }

        private void AddNode(object node)
        {
            if (node == null || this.containers.ContainsKey(node))
            {
                return;
            }

            IShape shape;
            if (this.IsItemItsOwnShapeContainerOverride(node))
            {
                shape = (IShape)node;
            }
            else
            {
                shape = node is IContainerItem containerItem
                    ? this.GetShapeContainerForItemOverride(containerItem)
                    : this.GetShapeContainerForItemOverride(node);
                shape.Content = node;
                if (shape is FrameworkElement element)
                {
                    element.DataContext = node;
                }

                if (node is Telerik.Windows.Controls.Diagrams.Extensions.ViewModels.ItemViewModelBase viewModel)
                {
                    shape.Position = viewModel.Position;
                }
            }

            this.containers[node] = shape;
            this.Items.Add(shape);
        }

        private void RemoveNode(object node)
        {
            if (node != null && this.containers.TryGetValue(node, out var container))
            {
                this.containers.Remove(node);
                this.Items.Remove(container);
            }
        }

        private void AddLink(ILink link)
        {
            if (link == null || this.containers.ContainsKey(link))
            {
                return;
            }

            IConnection connection;
            if (this.IsItemItsOwnConnectionContainerOverride(link))
            {
                connection = (IConnection)link;
            }
            else
            {
                connection = this.GetConnectionContainerForItemOverride(link);
                connection.Content = link;
                if (connection is FrameworkElement element)
                {
                    element.DataContext = link;
                }
            }

            connection.Source = link.Source == null ? null : this.ContainerFromItem(link.Source) as IShape;
            connection.Target = link.Target == null ? null : this.ContainerFromItem(link.Target) as IShape;
            this.containers[link] = connection;
            this.Items.Add(connection);
        }

        private void OnGraphItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var node in this.containers.Keys.Where(k => !(k is ILink)).ToList())
                {
                    this.RemoveNode(node);
                }

                foreach (var node in this.GraphSource?.Items?.Cast<object>() ?? Enumerable.Empty<object>())
                {
                    this.AddNode(node);
                }

                return;
            }

            foreach (var node in e.OldItems?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                this.RemoveNode(node);
            }

            foreach (var node in e.NewItems?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                this.AddNode(node);
            }
        }

        private void OnGraphLinksChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var link in this.containers.Keys.OfType<ILink>().ToList())
                {
                    this.RemoveNode(link);
                }

                foreach (var link in this.GraphSource?.Links ?? Enumerable.Empty<ILink>())
                {
                    this.AddLink(link);
                }

                return;
            }

            foreach (var link in e.OldItems?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                this.RemoveNode(link);
            }

            foreach (var link in e.NewItems?.OfType<ILink>() ?? Enumerable.Empty<ILink>())
            {
                this.AddLink(link);
            }
        }
    }
}
