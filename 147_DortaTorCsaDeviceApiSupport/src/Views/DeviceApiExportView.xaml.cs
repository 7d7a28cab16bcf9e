using DortaTor.Csa.DeviceApiSupport.ViewModels;
using System.Windows;

namespace DortaTor.Csa.DeviceApiSupport.Views
{
    /// <summary>
    /// The dialog that asks which languages a stopped recording is generated in; its Generate
    /// button hands the window to <see cref="DeviceApiExportViewModel.GenerateCommand"/>, which closes it.
    /// </summary>
    public partial class DeviceApiExportView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceApiExportView"/> class.
        /// </summary>
        /// <param name="viewModel">The export view model. Cannot be null.</param>
        public DeviceApiExportView(DeviceApiExportViewModel viewModel)
        {
            viewModel.AssertNotNull(nameof(viewModel));
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
