namespace DortaTor.Csa.UI.Management
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.UI.Management.Interfaces;

    /// <summary>
    /// View for managing the primary work area of the main window.
    /// </summary>
    internal partial class WorkView : IContextAware, IDisposable
    {
        /// <summary>
        /// The context.
        /// </summary>
        private IObjectNode context;

        /// <summary>
        /// The disposed flag.
        /// </summary> 
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkView"/> class.
        /// </summary>
        public WorkView()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkView"/> class.
        /// </summary>
        /// <param name="content">
        /// The content.
        /// </param>
        public WorkView(object content)
        {
            // The named controls exist only after InitializeComponent.
            this.InitializeComponent();

            // Content is set first because the Context getter and setter forward to it. The
            // self-assignment below pushes the content's context back into it and into the field.
            this.MainContentControl.Content = content;

            // this forces the toolbar to be resolved based on the context of the object node view and not the whole Command system
            this.Context = this.Context; 

            var toolbarProvider = content as IToolbarProvider;
            this.ToobarContentControl.Content = toolbarProvider?.Toolbar;
            // The toolbar row collapses when the content provides no toolbar.
            this.ToobarContentControl.Visibility = toolbarProvider == null ? Visibility.Collapsed : Visibility.Visible;
            // The DataContext is captured once here, so later changes on the content are not
            // reflected.
            this.ContentDataContext = (content as UserControl)?.DataContext;
        }

        /// <summary>
        /// Gets the content DataContext
        /// </summary>
        public object ContentDataContext { get; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        public IObjectNode Context
        {
            get
            {
                // The content's own context wins; the field is used only when the content is not
                // IContextAware.
                var contentControl = this.MainContentControl?.Content as IContextAware;
                return contentControl == null ? this.context : contentControl.Context;
            }

            set
            {
                if (this.MainContentControl?.Content is IContextAware contentControl)
                {
                    contentControl.Context = value;
                }

                this.context = value;
            }
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose implementation without finalizer.
        /// </summary>
        /// <param name="disposing">true when called from Dispose() constructor</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing, and a false argument releases nothing.
            if (disposing && !this.disposed)
            {
                // dispose of resources
                this.MainContentControl.Content = null;
                this.ToobarContentControl.Content = null;
                // The content is cleared first, so this only clears the field and does not reset
                // the old content's context.
                this.Context = null;
                this.disposed = true;
            }
        }

        private void ToobarContentControl_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (((ContentControl)sender).Content is ContentControl content)
            {
                if (content.Content is StackPanel stackPanel)
                {
                    var visibilities = stackPanel.GetChildrenOfType<Grid>().Select(grid => grid.Visibility);
                    // The splitter hides when no Grid in the toolbar panel is visible, including
                    // when there are no Grids at all. It is only re-evaluated when the DataContext
                    // changes.
                    this.MainContentSplitter.Visibility = visibilities.All(grid => grid != Visibility.Visible) ?
                        Visibility.Collapsed : Visibility.Visible;
                }
            }
        }
    }
}
