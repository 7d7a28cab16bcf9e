/*
 * Shows a settings view model in a window owned by the main window, and closes that window when
 * the view model raises EditComplete. The bool carried by the event becomes the DialogResult. If
 * the window closes any other way, the closing handler runs the view model's cancel command and
 * reports false. The view-model constructors and the ViewModel setter subscribe the handler. It is
 * removed when the view model is replaced and when the window closes.
 */
using DortaTor.Csa.Extensions;
using DortaTor.Csa.UI.Interfaces;
using DortaTor.Csa.UI.ViewModels;
using System;
using System.Windows;

namespace DortaTor.Csa.Evaluation.UI.Settings.Views
{
    /// <summary>
    ///     Interaction logic for FluentSettingsView.xaml
    /// </summary>
    public partial class FluentSettingsView : ISettingsView
    {
        private SettingsViewModel viewmodel;

        public FluentSettingsView()
        {
            InitializeComponent();
            this.SetDefaultWindowPosition();
            Height = 720;
            Width = 900;
        }

        public FluentSettingsView(SettingsViewModel settingsViewModel)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Title = Application.Current.MainWindow?.Title + " : Settings";
            DataContext = viewmodel = settingsViewModel;
            viewmodel.EditComplete += ViewmodelOnEditComplete;
            this.SetDefaultWindowPosition();
        }

        /// <summary>
        /// The chained constructor runs first, so the given height and width are applied after the
        /// default positioning.
        /// </summary>
        public FluentSettingsView(SettingsViewModel settingsViewModel, double height, double width) : this(settingsViewModel)
        {
            Height = height;
            Width = width;
        }

        public SettingsViewModel ViewModel
        {
            get => viewmodel;
            set
            {
                if (viewmodel == value)
                {
                    return;
                }

                if (viewmodel != null)
                {
                    viewmodel.EditComplete -= ViewmodelOnEditComplete;
                }

                viewmodel = value;
                // The previous view model is unsubscribed, so its EditComplete can no longer close
                // this window.
                viewmodel.EditComplete += ViewmodelOnEditComplete;
                DataContext = viewmodel;
                Owner = Application.Current.MainWindow;
                Title = Application.Current.MainWindow?.Title + " : Settings";
            }
        }

        private void ViewmodelOnEditComplete(object sender, EventArgs<bool> args)
        {
            // Setting a result here also tells the closing handler that the edit ended through the
            // view model, so it skips the cancel path.
            DialogResult = args.Data;

            Close();
        }

        private void SettingsViewOnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Unsubscribing first means that a late EditComplete from this view model cannot act
            // on a window that is closing.
            viewmodel.EditComplete -= ViewmodelOnEditComplete;
            // When there is no result, EditComplete never fired, for example when the user closes
            // the window directly. In that case the pending edit is cancelled and the outcome is
            // set to false.
            if (!DialogResult.HasValue)
            {
                viewmodel.CancelEditCommand.Execute(null);
                DialogResult = false;
            }
            Application.Current.MainWindow?.Focus();
        }
    }
}
