namespace DortaTor.Csa.UI.Views
{
    using System;
    using System.ComponentModel;
    using Csa.Dialogs;
    using Csa.Extensions;
    using UI.Utility;
    using UI.ViewModels;
    using EventArgs = System.EventArgs;

    /// <summary>
    /// The message box class.
    /// </summary>
    /// <seealso cref="System.Windows.Window" />
    public partial class MessageBox
    {
        /// <summary>
        /// Starts true so any close request (Alt+F4, system menu) is cancelled until the view model
        /// reports an answer.
        /// </summary>
        private bool preventClosing = true;

        private MessageBoxViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBox"/> class.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <exception cref="ArgumentNullException">parameters</exception>
        public MessageBox(MessageBoxParameters parameters)
        {
            parameters.AssertNotNull(nameof(parameters));

            this.InitializeComponent();
            this.SourceInitialized += this.OnSourceInitialized;

            this.DataContext = this.viewModel = new MessageBoxViewModel(parameters);
            this.viewModel.Finished += this.OnFinished;

            this.SetDefaultWindowPosition();
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        /// <summary>
        /// Called when the window is about to close.
        /// </summary>
        /// <param name="e">An <see cref="CancelEventArgs" /> that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancel is set before calling the base, so Closing handlers run by the base already
            // see the cancelled state.
            e.Cancel = this.preventClosing;
            base.OnClosing(e);
        }

        /// <summary>
        /// Called when [source initialized].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSourceInitialized(object sender, EventArgs e)
        {
            // Unsubscribes at once, since the window handle is needed only once, to change the
            // caption buttons.
            this.SourceInitialized -= this.OnSourceInitialized;

            var windowHelper = new WindowButtonHelper(this);
            windowHelper.HideMinMaxButtons();
            // The close button is disabled because an answer is required. OnClosing still covers
            // other ways of closing the window.
            windowHelper.DisableCloseButton();
        }

        /// <summary>
        /// Called when the view model has finished.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data holding the chosen result.</param>
        private void OnFinished(object sender, Csa.EventArgs<MessageBoxResult> e)
        {
            this.Result = e.Data;
            // Must be cleared before DialogResult is set, since setting it closes the dialog;
            // otherwise OnClosing would cancel that close and WPF would reset DialogResult.
            this.preventClosing = false;
            // Only Ok and Yes count as success. Any other result gives ShowDialog a false
            // DialogResult, while Result keeps the exact answer.
            this.DialogResult = e.Data == MessageBoxResult.Ok || e.Data == MessageBoxResult.Yes;
            this.Close();
        }

        /// <summary>
        /// Called when [closed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnClosed(object sender, EventArgs e)
        {
            // The null check makes a repeated call harmless, because the view model is disposed
            // only once.
            if (this.viewModel != null)
            {
                this.viewModel.Finished -= this.OnFinished;
                this.viewModel.Dispose();
                this.viewModel = null;
            }
        }
    }
}
