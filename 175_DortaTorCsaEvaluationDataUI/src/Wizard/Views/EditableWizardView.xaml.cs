namespace DortaTor.Csa.Evaluation.Data.UI.Wizard.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// View to edit wizards.
    /// </summary>
    public partial class EditableWizardView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditableWizardView"/> class.
        /// </summary>
        public EditableWizardView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Opens popup.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">Arguments.</param>
        private void EditWizardPropertiesButton_Click(object sender, RoutedEventArgs e)
        {
            // The popup is declared both closed and collapsed, so opening it must set both
            // properties or it stays invisible.
            this.WizardPropertiesPopup.IsOpen = true;
            this.WizardPropertiesPopup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closes popup.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">Arguments.</param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.ClosePopUp();
        }

        /// <summary>
        /// The close pop up method.
        /// </summary>
        private void ClosePopUp()
        {
            // Closing resets both properties together, returning the popup to the same closed,
            // collapsed state it starts in, so the Edit button can open it again.
            this.WizardPropertiesPopup.IsOpen = false;
            this.WizardPropertiesPopup.Visibility = Visibility.Collapsed;
        }
    }
}
