/*
 * Settings window for usage logging whose closing is tied to the view model's Finished event in
 * both directions. When the view model finishes, the window closes itself. When the user closes
 * the window, the closing handler runs OkCommand with true instead.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using DortaTor.Csa.App.UI.ViewModels;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Controls;
using Telerik.Windows.Controls;

namespace DortaTor.Csa.App.UI.Views
{    
    public partial class UsageLoggingSettingsView : Window
    {
        #region Fields
        private readonly UsageLoggingSettingsViewModel viewModel;
        /// <summary>
        /// Set once closing has begun, so a Finished event raised during that close does not call
        /// Close again.
        /// </summary>
        private bool isClosing;
        #endregion

        #region Constructors
        public UsageLoggingSettingsView(UsageLoggingSettingsViewModel viewModel)
        {
            viewModel.AssertNotNull(nameof(viewModel));
            InitializeComponent();
            isClosing = false;

            Title = RuntimeEnvironment.ApplicationProductName + ": Application Usage Logging";
            DataContext = this.viewModel = viewModel;
            this.viewModel.Finished += OnFinished;
        }
        #endregion

        #region Implementation methods
        private void OnFinished(object sender, EventArgs e)
        {
            // Unsubscribed first so the handler runs at most once.
            viewModel.Finished -= OnFinished;
            if (!isClosing)
            {
                Close();
            }
        }

        #region Event handlers
        private void UsageLoggingViewClosing(object sender, CancelEventArgs e)
        {
            isClosing = true;
            viewModel?.OkCommand.Execute(true);
        }
        #endregion

        #endregion
    }
}
