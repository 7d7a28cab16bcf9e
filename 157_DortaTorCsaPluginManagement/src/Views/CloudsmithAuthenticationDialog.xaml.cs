/*
 * Prompt window offering to open settings, with a checkbox to suppress it in future; after it
 * closes, the caller reads OpenSettings and DoNotShowAgain. It stays on top only while it is the
 * active window.
 */
namespace DortaTor.Csa.PluginManagement.Views
{
    #region using...

    using System;
    using System.Windows;

    #endregion using...

    /// <summary>
    ///     Interaction logic for CloudsmithAuthenticationDialog.xaml
    /// </summary>
    public partial class CloudsmithAuthenticationDialog
    {
        #region Constructors...

        public CloudsmithAuthenticationDialog()
        {
            this.InitializeComponent();
            // On load, brings the window forward and gives keyboard focus to the open-settings
            // button.
            this.Loaded += (s, e) =>
            {
                this.Activate();
                this.Focus();
                this.OpenSettingsButton.Focus();
            };
            // Topmost follows activation, so the dialog does not cover other windows the user
            // switches to.
            this.Activated += (s, e) =>
            {
                this.Topmost = true;
            };
            this.Deactivated += (s, e) =>
            {
                this.Topmost = false;
            };
        }

        /// <summary>
        /// Dropping topmost lets whatever the instructions link opens appear above the dialog.
        /// </summary>
        internal void OnInstructionsLinkOpened(object sender, EventArgs e)
        {
            this.Topmost = false;
        }

        #endregion Constructors...

        #region Properties...

        /// <summary>
        /// An unset (null) checkbox state counts as false.
        /// </summary>
        public bool DoNotShowAgain => this.DoNotShowAgainCheckBox.IsChecked.GetValueOrDefault();
        public bool OpenSettings { get; private set; }

        #endregion Properties...

        #region EventHandlers...

        private void OpenSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            this.OpenSettings = true;
            // Setting DialogResult ends ShowDialog and hands this value back to the caller.
            this.DialogResult = true;
            this.Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.OpenSettings = false;
            this.DialogResult = false;
            this.Close();
        }

        #endregion EventHandlers...
    }
}
