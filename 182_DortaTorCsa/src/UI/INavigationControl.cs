namespace DortaTor.Csa.UI
{
    using System;

    using DortaTor.Csa.Extensions;

    /// <summary>
    /// The INavigationControl interface is the interface to a left nav tree.
    /// </summary>
    public interface INavigationControl
    {
        /// <summary>The event to signal data changed in this INavigationControl.</summary>
        event EventHandler DataChanged;

        /// <summary>The flag to determine whether the INavigationControl has a view.</summary>
        bool HasView { get; set; }

        /// <summary>The flag to determine whether this INavigationControl is allowed to view.</summary>
        bool IsViewAllowed { get; set; }

        /// <summary>The view name.</summary>
        string GenericViewName { get; set; }

        /// <summary>The weight of the view.</summary>
        int ViewWeight { get; set; }

        /// <summary>Designates whether the view should appear in the toolbar when active.</summary>
        bool HideToolbarContent { get; set; }

        /// <summary>The tree group identifier.</summary>
        string TreeGroupId { get; set; }
    }

    /// <summary>The navigation control class.</summary>
    public class NavigationControl : INavigationControl
    {
        /// <summary>The has view flag.</summary>
        private bool hasView = true;

        /// <summary>The is view allowed flag.</summary>
        private bool isViewAllowed = true;

        /// <summary>The generic view name.</summary>
        private string genericViewName = string.Empty;

        /// <summary>The hide toolbar content flag.</summary>
        private bool hideToolbarContent;

        /// <summary>The tree group identifier.</summary>
        private string treeGroupId = string.Empty;

        /// <summary>The view weight.</summary>
        private int viewWeight = -1;

        /// <summary>Event to signal the left nav tree that it should repopulate.</summary>
        public event EventHandler DataChanged;

        /// <summary>Gets or set whether this has a view component.</summary>
        public bool HasView
        {
            get
            {
                // Defaults are: a view exists and is allowed, the weight is -1, the toolbar
                // content is not hidden, and both strings are empty.
                return this.hasView;
            }

            set
            {
                // Every setter raises DataChanged only on an actual change. Assigning the current
                // value does not ask the tree to repopulate.
                if (this.hasView != value)
                {
                    this.hasView = value;
                    this.OnDataChanged();
                }
            }
        }

        /// <summary>Gets or sets whether view is allowed.</summary>
        public bool IsViewAllowed
        {
            get
            {
                return this.isViewAllowed;
            }

            set
            {
                if (this.isViewAllowed != value)
                {
                    this.isViewAllowed = value;
                    this.OnDataChanged();
                }
            }
        }

        /// <summary>Gets or sets the generic view name.</summary>
        public string GenericViewName
        {
            get
            {
                return this.genericViewName;
            }

            set
            {
                // Compared with EqualsOrdinal against the stored value, which starts as an empty
                // string.
                if (!this.genericViewName.EqualsOrdinal(value))
                {
                    this.genericViewName = value;
                    this.OnDataChanged();
                }
            }
        }

        /// <summary>Gets or sets the weight of this view.</summary>
        public int ViewWeight
        {
            get
            {
                return this.viewWeight;
            }

            set
            {
                if (this.viewWeight != value)
                {
                    // The weight starts at -1. Any different value, including another negative
                    // one, raises DataChanged.
                    this.viewWeight = value;
                    this.OnDataChanged();
                }
            }
        }

        /// <summary>Gets or sets whether the content of this view should appear in the toolbar when active.</summary>
        public bool HideToolbarContent
        {
            get
            {
                return this.hideToolbarContent;
            }

            set
            {
                if (this.hideToolbarContent != value)
                {
                    this.hideToolbarContent = value;
                    this.OnDataChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the tree group identifier.
        /// </summary>
        /// <remarks>
        /// If set, it designates an identifier for a group to which it belongs in one or more tree filtering relationships. Not set, each unique implementation
        /// for the active tree filter will define the behavior of the non-group specified. The intent is to provide an unambiguous option for grouping, but also
        /// to permit more detailed granularity by each tree filter type.                
        /// </remarks>
        public string TreeGroupId
        {
            get
            {
                // An empty identifier means no group is set. Each tree filter then decides how to
                // place this entry.
                return this.treeGroupId;
            }

            set
            {
                if (!this.treeGroupId.EqualsOrdinal(value))
                {
                    this.treeGroupId = value;
                    this.OnDataChanged();
                }
            }
        }

        /// <summary>Notifies data changed.</summary>
        private void OnDataChanged()
        {
            // A new EventArgs is created on every change rather than reusing EventArgs.Empty.
            var args = new EventArgs();
            this.OnDataChanged(args);
        }

        /// <summary>Notifies data changed.</summary>
        /// <param name="args">The event argument.</param>
        private void OnDataChanged(EventArgs args)
        {
            // Raise takes the event field by ref and passes this control as the sender.
            args.Raise(this, ref this.DataChanged);
        }
    }

    /// <summary>The provider of a navigation control.</summary>
    public interface INavigationControlProvider
    {
        INavigationControl NavigationControl { get; }
        /// <summary>
        /// When false, no default navigation button is shown for this provider.
        /// </summary>
        bool ShowDefaultNavigationButton { get; }
    }
}
