namespace DortaTor.Csa.UI.Views
{
    using System.ComponentModel;
    using DortaTor.Csa.UI.Enumerations;
    using DortaTor.Csa.UI.ViewModels;

    /// <summary>
    /// Shows a text, RTF or HTML file, e.g. release notes or a licence; when agreement is required,
    /// ShowDialog returns true only if the user agreed.
    /// </summary>
    public partial class FileViewer
    {
        private readonly FileViewerViewModel viewModel;

        public FileViewer(string title, string filePath, FileViewerFileFormat fileFormat, bool requireAgreement)
        {
            this.InitializeComponent();
            this.Title = title;
            this.DataContext = this.viewModel = new FileViewerViewModel(this, filePath, fileFormat, requireAgreement);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.viewModel.RequireAgreement && this.viewModel.UserAgreed)
            {
                this.DialogResult = true;
            }

            base.OnClosing(e);
        }
    }
}
