// Stands in for Telerik UI for WPF: the docking layout (RadDocking with its split containers, pane groups
// and panes, tool windows and the layout save/load). Panes are kept in plain WPF item collections; the
// saved layout is an XML list of the containers, groups and panes by serialization tag.
namespace Telerik.Windows.Controls.Docking
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public enum DockPosition
    {
        Center,
        Left,
        Top,
        Right,
        Bottom,
    }

    public enum DockState
    {
        DockedLeft,
        DockedBottom,
        DockedRight,
        DockedTop,
        FloatingDockable,
        FloatingOnly,
    }

    /// <summary>The window a floating pane group lives in.</summary>
    public class ToolWindow : ContentControl
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register(
            nameof(Left), typeof(double), typeof(ToolWindow), new PropertyMetadata(0d));

        public static readonly DependencyProperty TopProperty = DependencyProperty.Register(
            nameof(Top), typeof(double), typeof(ToolWindow), new PropertyMetadata(0d));

        public double Left
        {
            get => (double)this.GetValue(LeftProperty);
            set => this.SetValue(LeftProperty, value);
        }

        public double Top
        {
            get => (double)this.GetValue(TopProperty);
            set => this.SetValue(TopProperty, value);
        }
    }

    /// <summary>The header strip of a pane group.</summary>
    public class PaneHeader : ContentControl
    {
    }

    /// <summary>Builds the containers that the docking creates itself.</summary>
    public class DefaultGeneratedItemsFactory
    {
        public virtual ToolWindow CreateToolWindow()
        {
            return new ToolWindow();
        }

        public virtual RadPaneGroup CreatePaneGroup()
        {
            return new RadPaneGroup();
        }
    }

    /// <summary>Panes whose state changes (closed, pinned, floated); Handled cancels a Preview change.</summary>
    public class StateChangeEventArgs : RadRoutedEventArgs
    {
        public StateChangeEventArgs(RoutedEvent routedEvent, object source, IEnumerable<RadPane> panes)
            : base(routedEvent, source)
        {
            this.Panes = panes;
        }

        public IEnumerable<RadPane> Panes { get; }
    }

    public class ActivePangeChangedEventArgs : EventArgs
    {
        public ActivePangeChangedEventArgs(RadPane oldPane, RadPane newPane)
        {
            this.OldPane = oldPane;
            this.NewPane = newPane;
        }

        public RadPane OldPane { get; }

        public RadPane NewPane { get; }
    }

    /// <summary>Finds the docking containers around an element.</summary>
    public static class DockingLogicalTreeHelper
    {
        public static RadSplitContainer GetParentSplitContainer(DependencyObject element)
        {
            return FindParent<RadSplitContainer>(element);
        }

        public static ToolWindow GetParentToolWindow(DependencyObject element)
        {
            return FindParent<ToolWindow>(element);
        }

        internal static RadDocking GetParentDocking(DependencyObject element)
        {
            return FindParent<RadDocking>(element);
        }

        internal static T FindParent<T>(DependencyObject element)
            where T : DependencyObject
        {
            var current = element == null ? null : GetParent(element);
            while (current != null)
            {
                if (current is T found)
                {
                    return found;
                }

                current = GetParent(current);
            }

            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            var parent = LogicalTreeHelper.GetParent(element);
            if (parent == null && element is FrameworkElement frameworkElement)
            {
                parent = frameworkElement.TemplatedParent;
            }

            if (parent == null && (element is Visual))
            {
                parent = VisualTreeHelper.GetParent(element);
            }

            return parent;
        }
    }
}

namespace Telerik.Windows.Controls.Navigation
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>Window settings attached to the docking's tool windows.</summary>
    public static class RadWindowInteropHelper
    {
        /// <summary>
        /// These attached properties only store values in this stub, and nothing reads them to
        /// configure a window.
        /// </summary>
        public static readonly DependencyProperty AllowTransparencyProperty = DependencyProperty.RegisterAttached(
            "AllowTransparency", typeof(bool), typeof(RadWindowInteropHelper), new PropertyMetadata(true));

        public static readonly DependencyProperty ClipMaskCornerRadiusProperty = DependencyProperty.RegisterAttached(
            "ClipMaskCornerRadius", typeof(CornerRadius), typeof(RadWindowInteropHelper), new PropertyMetadata(default(CornerRadius)));

        public static readonly DependencyProperty OpaqueWindowBackgroundProperty = DependencyProperty.RegisterAttached(
            "OpaqueWindowBackground", typeof(Brush), typeof(RadWindowInteropHelper), new PropertyMetadata(null));

        public static bool GetAllowTransparency(DependencyObject element) => (bool)element.GetValue(AllowTransparencyProperty);

        public static void SetAllowTransparency(DependencyObject element, bool value) => element.SetValue(AllowTransparencyProperty, value);

        public static CornerRadius GetClipMaskCornerRadius(DependencyObject element) => (CornerRadius)element.GetValue(ClipMaskCornerRadiusProperty);

        public static void SetClipMaskCornerRadius(DependencyObject element, CornerRadius value) => element.SetValue(ClipMaskCornerRadiusProperty, value);

        public static Brush GetOpaqueWindowBackground(DependencyObject element) => (Brush)element.GetValue(OpaqueWindowBackgroundProperty);

        public static void SetOpaqueWindowBackground(DependencyObject element, Brush value) => element.SetValue(OpaqueWindowBackgroundProperty, value);
    }
}

namespace Telerik.Windows.Controls.TabControl
{
    using System;

    /// <summary>An item that the user dragged to another place among its siblings.</summary>
    public class ItemReorderedEventArgs : EventArgs
    {
        public ItemReorderedEventArgs(object item, int oldIndex, int newIndex)
        {
            this.Item = item;
            this.OldIndex = oldIndex;
            this.NewIndex = newIndex;
        }

        public object Item { get; }

        public int OldIndex { get; }

        public int NewIndex { get; }
    }
}

namespace Telerik.Windows.Controls
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Linq;
    using Telerik.Windows.Controls.Docking;
    using Telerik.Windows.Controls.TabControl;

    /// <summary>The docking host: a document host plus split containers docked around it.</summary>
    public class RadDocking : ItemsControl
    {
        public static readonly DependencyProperty DockStateProperty = DependencyProperty.RegisterAttached(
            "DockState", typeof(DockState), typeof(RadDocking), new PropertyMetadata(DockState.DockedLeft));

        public static readonly DependencyProperty SerializationTagProperty = DependencyProperty.RegisterAttached(
            "SerializationTag", typeof(string), typeof(RadDocking), new PropertyMetadata(null));

        public static readonly DependencyProperty DocumentHostProperty = DependencyProperty.Register(
            nameof(DocumentHost), typeof(object), typeof(RadDocking), new PropertyMetadata(null, OnDocumentHostChanged));

        public static readonly DependencyProperty ActivePaneProperty = DependencyProperty.Register(
            nameof(ActivePane), typeof(RadPane), typeof(RadDocking), new PropertyMetadata(null, OnActivePaneChanged));

        public static readonly DependencyProperty GeneratedItemsFactoryProperty = DependencyProperty.Register(
            nameof(GeneratedItemsFactory), typeof(DefaultGeneratedItemsFactory), typeof(RadDocking), new PropertyMetadata(new DefaultGeneratedItemsFactory()));

        /// <summary>
        /// Nothing in this stub raises PreviewClose or Close, because panes here have no close
        /// handling; the real RadDocking raises both when the user closes a pane, and PreviewClose
        /// lets a handler cancel it.
        /// </summary>
        public static readonly RoutedEvent PreviewCloseEvent = EventManager.RegisterRoutedEvent(
            nameof(PreviewClose), RoutingStrategy.Bubble, typeof(EventHandler<StateChangeEventArgs>), typeof(RadDocking));

        public static readonly RoutedEvent CloseEvent = EventManager.RegisterRoutedEvent(
            nameof(Close), RoutingStrategy.Bubble, typeof(EventHandler<StateChangeEventArgs>), typeof(RadDocking));

        /// <summary>
        /// PaneStateChange is raised here only by RadPane.MakeFloatingDockable, whereas the real
        /// RadDocking raises it for every pane state change, such as pinning, unpinning, docking
        /// and floating.
        /// </summary>
        public static readonly RoutedEvent PaneStateChangeEvent = EventManager.RegisterRoutedEvent(
            nameof(PaneStateChange), RoutingStrategy.Bubble, typeof(EventHandler<RadRoutedEventArgs>), typeof(RadDocking));

        public event EventHandler<ActivePangeChangedEventArgs> ActivePaneChanged;

        public event EventHandler<StateChangeEventArgs> PreviewClose
        {
            add => this.AddHandler(PreviewCloseEvent, value);
            remove => this.RemoveHandler(PreviewCloseEvent, value);
        }

        public event EventHandler<StateChangeEventArgs> Close
        {
            add => this.AddHandler(CloseEvent, value);
            remove => this.RemoveHandler(CloseEvent, value);
        }

        public event EventHandler<RadRoutedEventArgs> PaneStateChange
        {
            add => this.AddHandler(PaneStateChangeEvent, value);
            remove => this.RemoveHandler(PaneStateChangeEvent, value);
        }

        public object DocumentHost
        {
            get => this.GetValue(DocumentHostProperty);
            set => this.SetValue(DocumentHostProperty, value);
        }

        public RadPane ActivePane
        {
            get => (RadPane)this.GetValue(ActivePaneProperty);
            set => this.SetValue(ActivePaneProperty, value);
        }

        public DefaultGeneratedItemsFactory GeneratedItemsFactory
        {
            get => (DefaultGeneratedItemsFactory)this.GetValue(GeneratedItemsFactoryProperty);
            set => this.SetValue(GeneratedItemsFactoryProperty, value);
        }

        /// <summary>The split containers docked around the document host.</summary>
        public IEnumerable<RadSplitContainer> SplitContainers => this.Items.OfType<RadSplitContainer>();

        /// <summary>Every pane of the document host and of the docked containers.</summary>
        public IEnumerable<RadPane> Panes
        {
            get
            {
                var containers = new List<RadSplitContainer>();
                if (this.DocumentHost is RadSplitContainer host)
                {
                    containers.Add(host);
                }

                containers.AddRange(this.SplitContainers);
                return containers.SelectMany(c => c.EnumeratePaneGroups()).SelectMany(g => g.EnumeratePanes()).ToList();
            }
        }

        public static DockState GetDockState(DependencyObject element) => (DockState)element.GetValue(DockStateProperty);

        public static void SetDockState(DependencyObject element, DockState value) => element.SetValue(DockStateProperty, value);

        public static string GetSerializationTag(DependencyObject element) => (string)element.GetValue(SerializationTagProperty);

        public static void SetSerializationTag(DependencyObject element, string value) => element.SetValue(SerializationTagProperty, value);

        /// <summary>Writes the containers, groups and panes (by serialization tag) as XML.</summary>
        public void SaveLayout(Stream destination)
        {
            var root = new XElement("RadDocking");
            if (this.DocumentHost is RadSplitContainer host)
            {
                root.Add(new XElement("DocumentHost", SaveContainer(host)));
            }

            root.Add(new XElement("SplitContainers", this.SplitContainers.Select(SaveContainer)));
            var document = new XDocument(root);
            document.Save(destination);
        }

        /// <summary>
        /// Reads a layout written by SaveLayout: each pane found by its serialization tag moves to the group at
        /// the saved place, and takes the saved hidden state.
        /// </summary>
        public void LoadLayout(Stream source)
        {
            var root = XDocument.Load(source).Root;
            if (root == null || root.Name.LocalName != "RadDocking")
            {
                throw new InvalidDataException("The layout has no RadDocking root element.");
            }

            var panesByTag = this.Panes
                .Where(p => GetSerializationTag(p) != null)
                .GroupBy(GetSerializationTag)
                .ToDictionary(g => g.Key, g => g.First());

            var hostElement = root.Element("DocumentHost")?.Element("RadSplitContainer");
            if (hostElement != null && this.DocumentHost is RadSplitContainer host)
            {
                LoadContainer(host, hostElement, panesByTag);
            }

            foreach (var containerElement in root.Element("SplitContainers")?.Elements("RadSplitContainer") ?? Enumerable.Empty<XElement>())
            {
                var state = (DockState)Enum.Parse(typeof(DockState), (string)containerElement.Attribute("DockState"));
                var container = this.SplitContainers.FirstOrDefault(c => GetDockState(c) == state);
                if (container == null)
                {
                    container = new RadSplitContainer { InitialPosition = state };
                    this.Items.Add(container);
                }

                LoadContainer(container, containerElement, panesByTag);
            }
        }

        private static XElement SaveContainer(RadSplitContainer container)
        {
            return new XElement(
                "RadSplitContainer",
                new XAttribute("DockState", GetDockState(container)),
                container.EnumeratePaneGroups().Select(g => new XElement(
                    "RadPaneGroup",
                    g.EnumeratePanes().Select(p => new XElement(
                        p is RadDocumentPane ? "RadDocumentPane" : "RadPane",
                        new XAttribute("SerializationTag", GetSerializationTag(p) ?? string.Empty),
                        new XAttribute("IsHidden", p.IsHidden),
                        new XAttribute("Header", p.Header?.ToString() ?? string.Empty))))));
        }

        private static void LoadContainer(RadSplitContainer container, XElement containerElement, Dictionary<string, RadPane> panesByTag)
        {
            var groups = container.EnumeratePaneGroups().ToList();
            int groupIndex = 0;
            foreach (var groupElement in containerElement.Elements("RadPaneGroup"))
            {
                RadPaneGroup group;
                if (groupIndex < groups.Count)
                {
                    group = groups[groupIndex];
                }
                else
                {
                    group = new RadPaneGroup();
                    container.Items.Add(group);
                }

                groupIndex++;
                foreach (var paneElement in groupElement.Elements())
                {
                    string tag = (string)paneElement.Attribute("SerializationTag");
                    if (string.IsNullOrEmpty(tag) || !panesByTag.TryGetValue(tag, out var pane))
                    {
                        continue;
                    }

                    if (!ReferenceEquals(pane.PaneGroup, group))
                    {
                        pane.RemoveFromParent();
                        group.Items.Add(pane);
                    }

                    pane.IsHidden = (bool?)paneElement.Attribute("IsHidden") ?? false;
                }
            }
        }

        private static void OnDocumentHostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var docking = (RadDocking)d;
            if (e.OldValue != null)
            {
                docking.RemoveLogicalChild(e.OldValue);
            }

            if (e.NewValue is DependencyObject element && LogicalTreeHelper.GetParent(element) == null)
            {
                docking.AddLogicalChild(e.NewValue);
            }
        }

        private static void OnActivePaneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var docking = (RadDocking)d;
            if (e.OldValue is RadPane oldPane)
            {
                oldPane.IsActive = false;
            }

            if (e.NewValue is RadPane newPane)
            {
                newPane.IsActive = true;
                newPane.IsSelected = true;
            }

            docking.ActivePaneChanged?.Invoke(docking, new ActivePangeChangedEventArgs(e.OldValue as RadPane, e.NewValue as RadPane));
        }
    }

    /// <summary>Holds pane groups (or nested split containers), docked at InitialPosition.</summary>
    public class RadSplitContainer : ItemsControl
    {
        public DockState InitialPosition
        {
            get => RadDocking.GetDockState(this);
            set => RadDocking.SetDockState(this, value);
        }

        /// <summary>The pane groups of this container and of the containers nested in it.</summary>
        public IEnumerable<RadPaneGroup> EnumeratePaneGroups()
        {
            foreach (var item in this.Items)
            {
                if (item is RadPaneGroup group)
                {
                    yield return group;
                }
                else if (item is RadSplitContainer nested)
                {
                    foreach (var nestedGroup in nested.EnumeratePaneGroups())
                    {
                        yield return nestedGroup;
                    }
                }
            }
        }
    }

    /// <summary>A tab group of panes.</summary>
    public class RadPaneGroup : System.Windows.Controls.TabControl
    {
        /// <summary>
        /// In this stub IsContentPreserved is only a stored flag that changes nothing, while in the
        /// real control it keeps the content of unselected tabs alive.
        /// </summary>
        public static readonly DependencyProperty IsContentPreservedProperty = DependencyProperty.Register(
            nameof(IsContentPreserved), typeof(bool), typeof(RadPaneGroup), new PropertyMetadata(false));

        public event EventHandler<ItemReorderedEventArgs> ItemReordered;

        public bool IsContentPreserved
        {
            get => (bool)this.GetValue(IsContentPreservedProperty);
            set => this.SetValue(IsContentPreservedProperty, value);
        }

        public IEnumerable<RadPane> EnumeratePanes()
        {
            return this.Items.OfType<RadPane>().ToList();
        }

        /// <summary>
        /// Adds a pane: Center (or a position that matches the group's own side) puts it among this group's tabs;
        /// another side splits the parent container with a new group on that side.
        /// </summary>
        public void AddItem(RadPane pane, DockPosition dockPosition)
        {
            var container = this.Parent as RadSplitContainer ?? DockingLogicalTreeHelper.GetParentSplitContainer(this);
            if (dockPosition == DockPosition.Center || container == null)
            {
                this.Items.Add(pane);
                return;
            }

            var group = new RadPaneGroup();
            group.Items.Add(pane);
            int index = container.Items.IndexOf(this);
            if (dockPosition == DockPosition.Left || dockPosition == DockPosition.Top)
            {
                container.Items.Insert(index, group);
            }
            else
            {
                container.Items.Insert(index + 1, group);
            }
        }
    }

    /// <summary>A dockable pane: a tab with a title shown when the pane floats or is docked alone.</summary>
    public class RadPane : TabItem
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(object), typeof(RadPane), new PropertyMetadata(null));

        public static readonly DependencyProperty TitleTemplateProperty = DependencyProperty.Register(
            nameof(TitleTemplate), typeof(DataTemplate), typeof(RadPane), new PropertyMetadata(null));

        public static readonly DependencyProperty ContextMenuTemplateProperty = DependencyProperty.Register(
            nameof(ContextMenuTemplate), typeof(DataTemplate), typeof(RadPane), new PropertyMetadata(null));

        public static readonly DependencyProperty CanUserCloseProperty = DependencyProperty.Register(
            nameof(CanUserClose), typeof(bool), typeof(RadPane), new PropertyMetadata(true));

        public static readonly DependencyProperty CanUserPinProperty = DependencyProperty.Register(
            nameof(CanUserPin), typeof(bool), typeof(RadPane), new PropertyMetadata(true));

        public static readonly DependencyProperty CanFloatProperty = DependencyProperty.Register(
            nameof(CanFloat), typeof(bool), typeof(RadPane), new PropertyMetadata(true));

        /// <summary>
        /// IsHidden is only a stored flag in this stub: setting it neither hides the pane nor
        /// removes its tab, unlike the real RadPane, where a hidden pane is no longer shown.
        /// </summary>
        public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.Register(
            nameof(IsHidden), typeof(bool), typeof(RadPane), new PropertyMetadata(false));

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(RadPane), new PropertyMetadata(false));

        private ToolWindow toolWindow;

        public object Title
        {
            get => this.GetValue(TitleProperty);
            set => this.SetValue(TitleProperty, value);
        }

        public DataTemplate TitleTemplate
        {
            get => (DataTemplate)this.GetValue(TitleTemplateProperty);
            set => this.SetValue(TitleTemplateProperty, value);
        }

        public DataTemplate ContextMenuTemplate
        {
            get => (DataTemplate)this.GetValue(ContextMenuTemplateProperty);
            set => this.SetValue(ContextMenuTemplateProperty, value);
        }

        public bool CanUserClose
        {
            get => (bool)this.GetValue(CanUserCloseProperty);
            set => this.SetValue(CanUserCloseProperty, value);
        }

        public bool CanUserPin
        {
            get => (bool)this.GetValue(CanUserPinProperty);
            set => this.SetValue(CanUserPinProperty, value);
        }

        public bool CanFloat
        {
            get => (bool)this.GetValue(CanFloatProperty);
            set => this.SetValue(CanFloatProperty, value);
        }

        public bool IsHidden
        {
            get => (bool)this.GetValue(IsHiddenProperty);
            set => this.SetValue(IsHiddenProperty, value);
        }

        public bool IsActive
        {
            get => (bool)this.GetValue(IsActiveProperty);
            set => this.SetValue(IsActiveProperty, value);
        }

        /// <summary>The group the pane is in, or null.</summary>
        public RadPaneGroup PaneGroup => this.Parent as RadPaneGroup ?? ItemsControl.ItemsControlFromItemContainer(this) as RadPaneGroup;

        /// <summary>True while the pane's group sits in a tool window.</summary>
        public bool IsFloating => this.toolWindow != null && this.PaneGroup != null && ReferenceEquals(this.PaneGroup.Parent, this.toolWindow);

        /// <summary>Takes the pane out of its group.</summary>
        public void RemoveFromParent()
        {
            var group = this.PaneGroup;
            group?.Items.Remove(this);
        }

        /// <summary>Moves the pane into a new group in a new tool window that the docking's factory builds.</summary>
        public void MakeFloatingDockable()
        {
            if (this.IsFloating || !this.CanFloat)
            {
                return;
            }

            var docking = DockingLogicalTreeHelper.GetParentDocking(this);
            var factory = docking?.GeneratedItemsFactory ?? new DefaultGeneratedItemsFactory();
            this.RemoveFromParent();
            var group = factory.CreatePaneGroup();
            group.Items.Add(this);
            // The tool window is built and given the group as content but is never shown or opened
            // anywhere, so a floated pane in this stub is simply absent from the visible layout;
            // the real docking shows the floating pane in its own window.
            this.toolWindow = factory.CreateToolWindow();
            this.toolWindow.Content = group;
            RadDocking.SetDockState(this, DockState.FloatingDockable);
            docking?.RaiseEvent(new RadRoutedEventArgs(RadDocking.PaneStateChangeEvent, this));
        }
    }

    public class RadDocumentPane : RadPane
    {
    }

    /// <summary>Serialization tag of a pane, read and written on the pane itself.</summary>
    public static class RadDockingSerializationExtensions
    {
        public static string GetSerializationTag(this RadPane pane) => RadDocking.GetSerializationTag(pane);

        public static void SetSerializationTag(this RadPane pane, string tag) => RadDocking.SetSerializationTag(pane, tag);
    }
}
