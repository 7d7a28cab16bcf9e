/*
 * Wraps an ApplicationUpdaterViewModel as a status-bar button. The button's content is bound to
 * StatusMessage, and a click runs ShowActionsCommand. The view model's property-change
 * notifications become the IStatusBarIcon events MessageChanged and HasErrorChanged. Message and
 * HasError read the view model on every access, so they show its current state.
 */
namespace DortaTor.Csa.App.Wpf
{
    using System;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows.Data;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.UI.ViewModels;

    /// <summary>
    /// Status-bar icon of the application updater: shows the update status and opens the update actions when
    /// clicked.
    /// </summary>
    public class ApplicationUpdateIcon : Button, IStatusBarIcon
    {
        private readonly ApplicationUpdaterViewModel viewModel;

        public ApplicationUpdateIcon(ApplicationUpdaterViewModel viewModel)
        {
            viewModel.AssertNotNull(nameof(viewModel));
            this.viewModel = viewModel;
            this.DataContext = viewModel;
            this.SetBinding(ContentProperty, new Binding(nameof(ApplicationUpdaterViewModel.StatusMessage)));
            this.Command = viewModel.ShowActionsCommand;
            viewModel.PropertyChanged += this.OnViewModelPropertyChanged;
        }

        public event EventHandler<EventArgs<string>> MessageChanged;

        public event EventHandler<EventArgs<bool>> HasErrorChanged;

        public string Message => this.viewModel.StatusMessage;

        public bool HasError => this.viewModel.InErrorState;

        /// <summary>
        /// Only the StatusMessage and InErrorState names are forwarded, and all others are ignored.
        /// Each raised event carries the value read from the view model at that moment, since
        /// PropertyChangedEventArgs holds only the name.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ApplicationUpdaterViewModel.StatusMessage))
            {
                this.MessageChanged?.Invoke(this, new EventArgs<string>(this.Message));
            }
            else if (e.PropertyName == nameof(ApplicationUpdaterViewModel.InErrorState))
            {
                this.HasErrorChanged?.Invoke(this, new EventArgs<bool>(this.HasError));
            }
        }
    }
}
