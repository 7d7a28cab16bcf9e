// ReSharper disable once CheckNamespace

namespace DortaTor.Csa.UI.Views
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using Csa.Enumerations;
    using Csa.Extensions;
    using UI.Utility;
    using UI.ViewModels;

    /// <summary>
    /// The report issue view class.
    /// </summary>
    /// <seealso cref="System.Windows.Window" />
    public partial class ReportIssueView
    {
        private ReportIssueViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportIssueView"/> class.
        /// </summary>
        public ReportIssueView()
        {
            this.InitializeComponent();
            this.SourceInitialized += this.OnSourceInitialized;

            this.DataContext = this.viewModel = new ReportIssueViewModel();
            this.viewModel.Finished += this.OnFinished;

            this.SetDefaultWindowPosition();
            // Defaults to Cancel, so closing the window in any way that skips OnFinished reports
            // no format.
            this.Result = ReportIssueFormat.Cancel;
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        public ReportIssueFormat Result { get; private set; }

        /// <summary>
        /// Called when the window is about to close.
        /// </summary>
        /// <param name="e">An <see cref="CancelEventArgs" /> that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// Called when [source initialized].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSourceInitialized(object sender, EventArgs e)
        {
            // Unsubscribes once the handle exists; the caption buttons need to be set up only
            // once.
            this.SourceInitialized -= this.OnSourceInitialized;

            var windowHelper = new WindowButtonHelper(this);
            // The close button stays enabled here, so the user can dismiss the report form without
            // picking a format.
            windowHelper.HideMinMaxButtons();
        }

        /// <summary>
        /// Called when the view model has finished.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data holding the chosen report format.</param>
        private void OnFinished(object sender, Csa.EventArgs<ReportIssueFormat> e)
        {
            // Any chosen format other than Cancel means success for ShowDialog, and the chosen
            // format is kept in Result.
            this.DialogResult = e.Data != ReportIssueFormat.Cancel;
            this.Result = e.Data;
            // Unlike the message box, closing is not blocked, so the close button and Alt+F4 also
            // end the dialog, with Result left as Cancel.
            this.Close();
        }

        /// <summary>
        /// Called when [closed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnClosed(object sender, EventArgs e)
        {
            if (this.viewModel != null)
            {
                // Detaches before disposing, so the disposed view model keeps no reference to this
                // window.
                this.viewModel.Finished -= this.OnFinished;
                this.viewModel.Dispose();
                this.viewModel = null;
            }
        }
    }
}
