/*
 * Status-bar icon that mirrors a PluginUpdateNotificationViewModel. Whenever the view model raises
 * PropertyChanged, it copies Status and HasError into Message and HasError, and each of those
 * raises its own change event only when the value differs. Disposing unhooks the view model
 * handler, so the view stops updating and is no longer held by the view model.
 */
namespace DortaTor.Csa.PluginManagement.Views
{
    #region using...

    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.PluginManagement.ViewModels;

    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    #endregion using...

    /// <summary>
    ///     Interaction logic for PluginUpdateNotificationView.xaml
    /// </summary>
    public partial class PluginUpdateNotificationView : IStatusBarIcon
    {
        #region Fields...

        /// <summary>
        /// Start as null and false and change only through the view model handler.
        /// </summary>
        private string message;
        private bool hasError;
        private readonly PluginUpdateNotificationViewModel viewModel;

        #endregion Fields...

        #region Constructors...

        public PluginUpdateNotificationView(PluginUpdateNotificationViewModel viewmodel)
        {
            viewmodel.AssertNotNull(nameof(viewmodel), null);
            this.InitializeComponent();
            this.DataContext = this.viewModel = viewmodel;
            // Released in Dispose; until then the view model keeps this view alive and updating.
            this.viewModel.PropertyChanged += this.ViewModelOnPropertyChanged;
        }

        #endregion Constructors...

        #region Properties...

        #region IStatusBarIcon...

        public event EventHandler<EventArgs<string>> MessageChanged;
        public event EventHandler<EventArgs<bool>> HasErrorChanged;

        public string Message
        {
            get { return this.message; }
            private set
            {
                // Comparing first keeps repeated view model notifications from raising duplicate
                // events; strings compare by value.
                if (this.message != value)
                {
                    this.message = value;
                    new EventArgs<string>(value).Raise(this, ref this.MessageChanged);
                }
            }
        }

        public bool HasError
        {
            get { return this.hasError; }
            private set
            {
                if (this.hasError != value)
                {
                    this.hasError = value;
                    new EventArgs<bool>(value).Raise(this, ref this.HasErrorChanged);
                }
            }
        }

        #endregion IStatusBarIcon...

        #endregion Properties...

        #region Methods...

        #region Dispose...

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Unhooks whatever the disposing flag, since only a managed event subscription is
            // released.
            this.viewModel.PropertyChanged -= this.ViewModelOnPropertyChanged;
        }

		#endregion Dispose...

		/// <summary>
		/// Any property change refreshes both values, whichever property was named; unchanged
		/// values raise nothing because of the setter checks.
		/// </summary>
		private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // update status bar
            this.Message = this.viewModel.Status;
            this.HasError = this.viewModel.HasError;
        }

        #endregion Methods...
    }
}
