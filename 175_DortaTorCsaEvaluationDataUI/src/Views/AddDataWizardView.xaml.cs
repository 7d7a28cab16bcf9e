namespace DortaTor.Csa.Evaluation.Data.UI.Views
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;
    using DortaTor.Csa.Evaluation.Data.UI.ViewModels;

    /// <summary>
    /// Interaction logic for AddDataWizardView.xaml
    /// </summary>
    public partial class AddDataWizardView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddDataWizardView"/> class.
        /// </summary>
        public AddDataWizardView()
        {
            // Builds the named controls from the XAML; its named fields stay null until this has run.
            this.InitializeComponent();
        }
    }
}
