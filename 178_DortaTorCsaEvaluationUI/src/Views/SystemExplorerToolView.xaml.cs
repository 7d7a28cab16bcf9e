namespace DortaTor.Csa.Evaluation.UI.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using DortaTor.Csa.Evaluation.UI.Controls;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.UI.Extensions;
    using DortaTor.Csa.UI.Management;
    using DortaTor.Csa.UI.Navigation;
    using DortaTor.Csa.UI.Navigation.Interfaces;
    using DortaTor.Csa.Utilities;
    using System.Linq;

    /// <summary>
    /// Interaction logic for SystemExplorerToolView.xaml
    /// </summary>
    public partial class SystemExplorerToolView : UserControl, IToolView, IDisposable
    {
        public const string ViewName = "System Explorer";
        public const string ViewIdentifier = "ace.treeview";

        private readonly EvaluationTreeView evalTreeView;

        public SystemExplorerToolView(INavigationResolver navigationResolver, ObjectStore objectStore, NavigationService navigationService)
        {
            this.InitializeComponent();

            // The tree view is built in code because it needs injected services that XAML cannot
            // supply.
            this.evalTreeView = new EvaluationTreeView(navigationResolver, objectStore, navigationService);
            this.SystemExplorer.Content = this.evalTreeView;
        }

        /// <summary>
        /// Gets the Header of the view.
        /// </summary>
        public string Header => ViewName;

        /// <summary>
        /// Gets identifier for view.
        /// </summary>
        public string ViewId => ViewIdentifier;

        /// <summary>
        /// Performs the open operations on the tool view
        /// </summary>
        public void Open()
        {
        }

        /// <summary>
        /// Performs the close operation on the tool view.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Performs the dispose operation on the view.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected virtual Dispose method.
        /// </summary>
        /// <param name="disposing">A flag that determines if the function can dispose of the managed resource.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Invokes a function to expand all the nodes in the evaluation tree view
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> associated with the event.</param>
        private void ExpandAllSolutionButtonClick(object sender, RoutedEventArgs e)
        {
            // Only items that are TreeViewItem containers are affected; data items of any other
            // type are skipped. Each item's expansion is queued on the dispatcher instead of
            // running inside the click handler.
            this.evalTreeView.Items.OfType<TreeViewItem>().ForEach(evalTreeViewItem =>
            {
                DispatcherUtility.BeginInvoke(new Action(() =>
                {
                    evalTreeViewItem.ExpandAll();
                    // The item itself is expanded as well as its descendants.
                    evalTreeViewItem.IsExpanded = true;
                }));
            });
        }

        /// <summary>
        /// Invokes a function to collapse all the nodes in the evaluation tree view
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> associated with the event.</param>
        private void CollapseAllSolutionButtonClick(object sender, RoutedEventArgs e)
        {
            // Mirrors the expand handler: each top-level container is collapsed, then the item
            // itself is closed.
            this.evalTreeView.Items.OfType<TreeViewItem>().ForEach(evalTreeViewItem =>
            {
                DispatcherUtility.BeginInvoke(new Action(() =>
                {
                    evalTreeViewItem.CollapseAll();
                    evalTreeViewItem.IsExpanded = false;
                }));
            });
        }
    }
}
