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
        /// Controls named in the XAML are declared here so InitializeComponent can wire them; none
        /// is used in this file, hence the CA1823 suppression on each.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal RadToggleButton collapseControlBtn;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal DortaTor.Csa.UI.Rad.Controls.AceFluentExpander addDataExpander;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal RadButton browseAceFilePathButton;
        
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal RadWatermarkTextBox AceFilePathInputBox;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal RadWatermarkTextBox datasetOverrideInputBox;
        
        /// <summary>
        /// Each upload area has its own error icon and balloon popup, so a failure in the
        /// captured-file path and one in the generic-file path are shown apart.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Button AceUploadErrorIcon;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal DortaTor.Csa.UI.Rad.Controls.Views.BalloonPopup AceUploadErrorPopup;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal RadButton addAceDataButton;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal DortaTor.Csa.UI.Rad.Controls.AceFluentExpander genericDataExpander;

        /// <summary>
        /// The complex checkbox and its option combo box belong to the generic data section and
        /// describe how a generic file's samples are read.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.CheckBox complexCheckbox;
        
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal RadComboBox complexOptionComboBox;
        
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal RadButton browseGenericFileButton;
        
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal RadWatermarkTextBox GenericFilePathInputBox;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal RadWatermarkTextBox genericDataSetNameTxtbox;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal RadWatermarkTextBox genericSampleFreqTxtbox;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Button GenericUploadErrorIcon;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal DortaTor.Csa.UI.Rad.Controls.Views.BalloonPopup GenericUploadErrorPopup;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal RadButton addGenericDataButton;

        /// <summary>
        /// One button clears all data, shared by both upload sections.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal RadButton clearAllDataButton;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddDataWizardView"/> class.
        /// </summary>
        public AddDataWizardView()
        {
            // Builds the named controls from the XAML; the fields above stay null until this has
            // run.
            this.InitializeComponent();
        }
    }
}
