namespace DortaTor.Csa.Evaluation.Data.UI.Wizard.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using Dialogs;
    using DortaTor.Csa.UI.Management;
    using DortaTor.Csa.Evaluation.Wizard.ViewModels;
    using DortaTor.Csa.Evaluation.Wizard;
    using Wizard.ViewModels;
    using DortaTor.Csa.Evaluation.Chips.CustomNodes;

    /// <summary>
    /// User Control View for nodes.
    /// </summary>
    public partial class WizardNodeView : UserControl, IObjectNodeView, IDisposable, IWizardView
    {
        private readonly IMessageBoxService messageBoxService;
        private readonly IFileDialogService fileDialogService;

        private Objects.IObjectNode objectNode;
        private WizardNodeViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardNodeView"/> class.
        /// </summary>
        /// <param name="messageBoxService"> The message box service.</param>
        /// <param name="fileDialogService"> The file dialog service.</param>
        public WizardNodeView(IMessageBoxService messageBoxService, IFileDialogService fileDialogService)
        {
            this.messageBoxService = messageBoxService;
            this.fileDialogService = fileDialogService;

            this.Header = "Wizard Node";
            this.ViewId = "workview.wizardnode";

            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the object node.
        /// </summary>
        public Objects.IObjectNode ObjectNode
        {
            get { return this.objectNode; }
            set
            {
                // Assigning the same node again does nothing, so the current view model is kept
                // and ContextChanged is not raised.
                if (this.objectNode == value)
                {
                    return;
                }
                this.objectNode = value;

                // Rebuilding before raising ContextChanged lets handlers that read
                // WizardViewModels see the list for the new node rather than the old one.
                this.InitializeViewModel(this.objectNode);

                this.OnContextChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Event handler for context changes.
        /// </summary>
        public event EventHandler<EventArgs> ContextChanged;

        /// <summary>
        /// Gets the header.
        /// </summary>
        public string Header { get; }

        /// <summary>
        /// Gets the view identifier.
        /// </summary>
        public string ViewId { get; }

        /// <summary>
        /// Gets the wizard view models.
        /// </summary>
        public IEnumerable<WizardViewModel> WizardViewModels => 
            this.viewModel?.WizardList?.Select(w => w.WizardViewModel) ?? Enumerable.Empty<WizardViewModel>();

        /// <summary>
        /// Release resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called when the view is opened.
        /// </summary>
        public void Open()
        {
        }

        /// <summary>
        /// Called when the view is closed.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Release resources.
        /// </summary>
        /// <param name="disposing">Invoked explicitly when disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // There is no finalizer-only work; only the managed view model needs releasing.
            if (!disposing)
            {
                return;
            }

            this.ReleaseViewModel();

            // Clearing the field means a later assignment of the same node counts as a change and
            // builds a fresh view model.
            this.objectNode = null;
        }

        /// <summary>
        /// Initializes view model from model.
        /// </summary>
        /// <param name="node">Object node.</param>
        private void InitializeViewModel(Objects.IObjectNode node)
        {
            // The previous view model is disposed before a new one is made, so each node change
            // holds at most one live view model.
            this.ReleaseViewModel();

            // Any node that is not a WizardNode, including null, leaves the view with no view
            // model and an empty wizard list.
            if (node is WizardNode wizardNode )
            {
                this.viewModel = new WizardNodeViewModel(wizardNode, this.messageBoxService, this.fileDialogService);
            }
            else
            {
                this.viewModel = null;
            }

            // Binding to null clears the bindings when the node is not a WizardNode.
            this.DataContext = this.viewModel;
        }

        private void OnContextChanged(EventArgs e)
        {
            // The event field is passed by reference so the extension can read the current handler
            // list at the moment of raising.
            EventArgsExtensions.Raise(e, this, ref this.ContextChanged);
        }

        private void ReleaseViewModel()
        {
            if (this.viewModel != null)
            {
                this.viewModel.Dispose();
                this.viewModel = null;
            }

            // DataContext is cleared even when no view model existed, so bindings never point at a
            // disposed instance.
            this.DataContext = null;
        }
    }
}
