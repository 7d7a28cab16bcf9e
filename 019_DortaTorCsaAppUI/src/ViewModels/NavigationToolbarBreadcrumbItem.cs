using System.Collections.ObjectModel;

namespace DortaTor.Csa.App.UI.ViewModels
{
    /// <summary>
    /// This is breadcrumb item that the navigation toolbar uses i.e.  Start -> System - > Chip
    /// </summary>
    public class NavigationToolbarBreadcrumbItem
    {
       
        /// <summary>
        /// Header for this breadcrumb item
        /// </summary>
        private readonly string header;

        /// <summary>
        /// Path of the breadcrumb item
        /// </summary>
        private readonly string path;

        /// <summary>
        /// Childrenof this breadcrumb item
        /// </summary>
        private readonly ObservableCollection<NavigationToolbarBreadcrumbItem> children;

        /// <summary>
        /// Children starts empty; the toolbar fills it from viewable object nodes.
        /// </summary>
        public NavigationToolbarBreadcrumbItem(string header, string path)
        {
            this.header = header;
            this.path = path;
            this.children = new ObservableCollection<NavigationToolbarBreadcrumbItem>();
        }

        public string Header
        {
            get { return header; }
        }

        public string Path
        {
            get { return path; }
        }

        /// <summary>
        /// Returned directly, so callers add and remove children in place; the toolbar wraps it
        /// read-only for binding.
        /// </summary>
        public ObservableCollection<NavigationToolbarBreadcrumbItem> Children
        {
            get { return children; }
        }


    }
}
