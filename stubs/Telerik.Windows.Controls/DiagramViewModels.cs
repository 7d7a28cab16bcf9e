// Stands in for Telerik UI for WPF: the diagram view models (nodes, container nodes, links) and the
// observable graph source that holds them for a diagram to show.
namespace Telerik.Windows.Controls.Diagrams.Extensions.ViewModels
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Diagrams.Core;

    /// <summary>An item of a graph: its content, place and selection.</summary>
    public abstract class ItemViewModelBase : ViewModelBase
    {
        private object content;
        private Point position;
        private bool isSelected;

        public object Content
        {
            get => this.content;
            set => this.Set(ref this.content, value, nameof(this.Content));
        }

        public Point Position
        {
            get => this.position;
            set => this.Set(ref this.position, value, nameof(this.Position));
        }

        public bool IsSelected
        {
            get => this.isSelected;
            set => this.Set(ref this.isSelected, value, nameof(this.IsSelected));
        }

        protected void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                this.OnPropertyChanged(propertyName);
            }
        }
    }

    /// <summary>A node of a graph, shown as a shape of the given size.</summary>
    public class NodeViewModelBase : ItemViewModelBase
    {
        private double width = double.NaN;
        private double height = double.NaN;

        public double Width
        {
            get => this.width;
            set => this.Set(ref this.width, value, nameof(this.Width));
        }

        public double Height
        {
            get => this.height;
            set => this.Set(ref this.height, value, nameof(this.Height));
        }
    }

    /// <summary>A node that holds other nodes, shown as a container shape.</summary>
    public class ContainerNodeViewModelBase<TNode> : NodeViewModelBase, IContainerItem
        where TNode : NodeViewModelBase
    {
        public ObservableCollection<TNode> InternalItems { get; } = new ObservableCollection<TNode>();

        public IEnumerable Items => this.InternalItems;

        public void AddItem(TNode item)
        {
            this.InternalItems.Add(item);
        }

        public bool RemoveItem(TNode item)
        {
            return this.InternalItems.Remove(item);
        }
    }

    /// <summary>A link from one node to another, with a cap at each end.</summary>
    public class LinkViewModelBase<TNode> : ItemViewModelBase, ILink
        where TNode : NodeViewModelBase
    {
        private TNode source;
        private TNode target;
        private CapType sourceCapType = CapType.None;
        private CapType targetCapType = CapType.Arrow1;

        public LinkViewModelBase()
        {
        }

        public LinkViewModelBase(TNode source, TNode target)
        {
            this.source = source;
            this.target = target;
        }

        public TNode Source
        {
            get => this.source;
            set => this.Set(ref this.source, value, nameof(this.Source));
        }

        public TNode Target
        {
            get => this.target;
            set => this.Set(ref this.target, value, nameof(this.Target));
        }

        public CapType SourceCapType
        {
            get => this.sourceCapType;
            set => this.Set(ref this.sourceCapType, value, nameof(this.SourceCapType));
        }

        public CapType TargetCapType
        {
            get => this.targetCapType;
            set => this.Set(ref this.targetCapType, value, nameof(this.TargetCapType));
        }

        object ILink.Source
        {
            get => this.Source;
            set => this.Source = (TNode)value;
        }

        object ILink.Target
        {
            get => this.Target;
            set => this.Target = (TNode)value;
        }
    }

    /// <summary>The nodes and links of a graph, in observable lists that a diagram follows.</summary>
    public class ObservableGraphSourceBase<TNode, TLink> : ViewModelBase, IGraphSource
        where TLink : ILink
    {
        public ObservableCollection<TNode> InternalItems { get; } = new ObservableCollection<TNode>();

        public ObservableCollection<TLink> InternalLinks { get; } = new ObservableCollection<TLink>();

        public IEnumerable Items => this.InternalItems;

        public IEnumerable<ILink> Links => this.InternalLinks.Cast<ILink>();

        public virtual void AddNode(TNode node)
        {
            if (!this.InternalItems.Contains(node))
            {
                this.InternalItems.Add(node);
            }
        }

        public virtual void AddLink(TLink link)
        {
            if (!this.InternalLinks.Contains(link))
            {
                this.InternalLinks.Add(link);
            }
        }

        public virtual bool RemoveItem(TNode node)
        {
            return this.InternalItems.Remove(node);
        }

        public virtual bool RemoveLink(TLink link)
        {
            return this.InternalLinks.Remove(link);
        }

        /// <summary>Removes every link and node.</summary>
        public virtual void Clear()
        {
            this.InternalLinks.Clear();
            this.InternalItems.Clear();
        }
    }
}
