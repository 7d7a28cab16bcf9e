/*
 * Hosts the FPGA programmer tool panel, backed by a FpgaProgrammerToolViewModel that it creates
 * and keeps. The host sets the selected object through Context, which passes it to the view model.
 * After each set, the view shows either the programming grid or a "no device selected" element,
 * depending on the view model's CanLoadImage.
 */
using System.Windows;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    /// <summary>
    ///     This class handles the input form to allow DUT's to load FPGA Binaries.
    /// </summary>
    public sealed partial class FpgaProgrammerToolView : IToolView, IContextAware
    {
        public const string ViewName = "FPGA Programmer";
        public const string ViewIdentifier = "tool.fpgaprogrammertool";

        private readonly FpgaProgrammerToolViewModel programmerToolViewModel;

        public FpgaProgrammerToolView(IFileDialogService fileDialogService)
        {
            InitializeComponent();
            programmerToolViewModel = new FpgaProgrammerToolViewModel(fileDialogService);
            DataContext = programmerToolViewModel;
        }

        public IObjectNode Context
        {
            get { return programmerToolViewModel.Context; }

            set
            {
                // The view model must get the new context first, because CanLoadImage is read
                // right after and is expected to reflect the new selection.
                programmerToolViewModel.Context = value;
                // The two visibilities are always opposite, so only one of the two elements is
                // shown at a time.
                NoDeviceSelected.Visibility = programmerToolViewModel.CanLoadImage ? Visibility.Collapsed : Visibility.Visible;
                ProgrammerViewMainGrid.Visibility = programmerToolViewModel.CanLoadImage ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string Header
        {
            get { return ViewName; }
        }

        public string ViewId
        {
            get { return ViewIdentifier; }
        }

        public void Close()
        {
        }

        public void Open()
        {
        }
    }
}
