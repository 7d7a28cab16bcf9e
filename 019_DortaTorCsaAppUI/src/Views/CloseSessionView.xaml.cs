using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using DortaTor.Csa.App.UI.ViewModels;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Utility;

namespace DortaTor.Csa.App.UI.Views
{
    /// <summary>
    /// The view shown when closing a session. This view allows the user to rate the session and enter comments.
    /// </summary>
    public partial class CloseSessionView : Window
    {
        #region Fields
        private CloseSessionViewModel viewModel;
        /// <summary>
        /// Starts true so the user cannot close the window until the view model reports it is
        /// finished.
        /// </summary>
        private bool preventClosing = true;
        #endregion

        #region Constructors
        public CloseSessionView(string sessionName)
        {
            InitializeComponent();
            // Button changes need the native window handle, which only exists once the source is
            // initialized.
            SourceInitialized += OnSourceInitialized;
            DataContext = viewModel = new CloseSessionViewModel(sessionName);
            viewModel.Finished += OnFinished;
            this.SetDefaultWindowPosition();
        }
        #endregion

        #region Properties
        public MessageBoxResult Result { get; private set; }
        public int Rating { get; private set; }
        public string RatingComments { get; private set; }
        #endregion

        #region Implementation methods
        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancels every close request except the one issued from OnFinished.
            e.Cancel = preventClosing;
            base.OnClosing(e);
        }

        private void OnSourceInitialized(object sender, System.EventArgs e)
        {
            // Only run this method once for the source initialization.
            SourceInitialized -= OnSourceInitialized;

            WindowButtonHelper helper = new WindowButtonHelper(this);
            helper.HideMinMaxButtons();
            // The close button is disabled so the dialog can only end through the view model.
            helper.DisableCloseButton();
        }

        private void OnFinished(object sender, EventArgs<MessageBoxResult> e)
        {
            Result = e.Data;
            // Values are copied out before closing because the view model is disposed and dropped
            // in OnClosed.
            Rating = viewModel.Rating;
            RatingComments = viewModel.RatingComments;
            // Must be cleared before DialogResult is set, since setting it closes the dialog;
            // otherwise OnClosing would cancel that close and WPF would reset DialogResult.
            preventClosing = false;
            // OK and Yes count as accepting; any other result sets DialogResult to false.
            DialogResult = e.Data == MessageBoxResult.OK || e.Data == MessageBoxResult.Yes;
            Close();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Add memory management.
            if (viewModel == null)
            {
                return;
            }

            // Unhooked before disposing so the view model holds no reference back to this window.
            viewModel.Finished -= OnFinished;
            viewModel.Dispose();
            viewModel = null;
        }
        #endregion
    }
}
