using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Management;
using System.Windows.Controls;

namespace DortaTor.Csa.DeviceApiSupport
{
    /// <summary>
    /// The code-behind class for PlatformAPI tool view.
    /// </summary>
    public partial class PlatformApiLoggerToolView : UserControl, IToolView
    {
        /// <summary>
        /// The name of the tool panel view.
        /// </summary>
        public const string ViewName = "Platform API Logger";

        /// <summary>
        /// Unique identifier for the tool panel view.
        /// </summary>
        public const string ViewIdentifier = "tool.platformapiloggertool";

        private PlatformApiLoggerToolViewModel viewModel;
        private bool isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformApiLoggerToolView"/> class.
        /// </summary>
        /// <param name="viewModel">An instance of <see cref="PlatformApiLoggerToolViewModel"/>. Can not be null.</param>
        public PlatformApiLoggerToolView(PlatformApiLoggerToolViewModel viewModel)
        {
            // Asserts before InitializeComponent so a null view model fails before any XAML
            // bindings are created.
            viewModel.AssertNotNull(nameof(viewModel));
            InitializeComponent();
            this.viewModel = viewModel;
            // The XAML binds script type options, the selected type and both commands against this
            // view model.
            DataContext = viewModel;
        }

        /// <summary>
        /// Gets or sets the context associated with the tool panel view.
        /// </summary>
        public IObjectNode Context
        {
            get => this.viewModel.Context;
            // Context is held only by the view model; the view keeps no copy of its own.
            set => this.viewModel.Context = value;
        }

        /// <inheritdoc />
        public string Header => ViewName;

        /// <summary>
        /// Gets string identifier for the tool panel view.
        /// </summary>
        public string ViewId => ViewIdentifier;

        /// <inheritdoc />
        public void Close()
        {
        }

        /// <inheritdoc />
        public void Open()
        {
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of the managed resources associated with this instance of <see cref="PlatformApiLoggerToolView"/>.
        /// </summary>
        /// <param name="disposing">True when this method is called by another instance of <see cref="System.IDisposable"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Guarding on isDisposed makes repeated Dispose calls a no-op.
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    // The view owns the view model here, so disposing the view also unsubscribes
                    // its monitor and script manager events.
                    this.viewModel?.Dispose();
                    this.viewModel = null;
                    // Clearing DataContext detaches the bindings from the view model that was just
                    // disposed.
                    this.DataContext = null;
                }

                this.isDisposed = true;
            }
        }
    }
}
