namespace DortaTor.Csa.Evaluation.UI.Views
{
    using System.Windows.Controls;
    using DortaTor.Csa.Dialogs;
    using DortaTor.Csa.Evaluation.UI.ViewModels;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.UI.Management;

    /// <summary>
    /// Interaction logic for FirmwareProgrammerToolView.xaml
    /// </summary>
    public partial class FirmwareProgrammerToolView : UserControl, IToolView, IContextAware
    {
        public const string ViewName = "Firmware Programmer";
        public const string ViewIdentifier = "tool.firmwareprogrammertool";

        private readonly ProgrammerToolViewModel programmerToolViewModel;

        public FirmwareProgrammerToolView(IFileDialogService fileDialogService)
        {
            this.InitializeComponent();
            // The view model is created once and lives as long as the view. Close and Open leave
            // it in place, and Context passes through to it.
            this.programmerToolViewModel = new ProgrammerToolViewModel(fileDialogService, "FirmwareLoad", "FirmwarePath");
            this.DataContext = this.programmerToolViewModel;
        }

        /// <summary>
        /// Gets or sets the context of the view.  The properties and actions displayed are based on the Context.
        /// </summary>
        public IObjectNode Context
        {
            get
            {
                return this.programmerToolViewModel.Context;
            }

            set
            {
                // The context is assigned before CanLoadImage is read, so visibility reflects the
                // new context.
                this.programmerToolViewModel.Context = value;
                // Exactly one of the two elements is visible. The placeholder text shows when the
                // context cannot load an image.
                this.NoDeviceSelected.Visibility = this.programmerToolViewModel.CanLoadImage
                    ? System.Windows.Visibility.Collapsed
                    : System.Windows.Visibility.Visible;
                this.ProgrammerViewMainGrid.Visibility = this.programmerToolViewModel.CanLoadImage
                    ? System.Windows.Visibility.Visible
                    : System.Windows.Visibility.Collapsed;
            }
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
        /// Performs the Close operations on the Programmer Tool view
        /// </summary>
        public void Close()
        {
            // No cleanup is needed for this view, in the future, if we
            // find that we need to unsubscribe to events or clean up any threads,
            // we can do it here.
        }

        /// <summary>
        /// Performs the open operation for the Programmer Tool view
        /// </summary>
        public void Open()
        {
            // No initialization is needed for this view, in the future, if we
            // find that we need any initialization, we can do it here.
        }
    }
}
