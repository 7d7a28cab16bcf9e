/*
 * Sidebar start work view that shows only the attached hardware panel. Its StartViewModel is built
 * from the given session view model and the hardware view's view model. Open and Close are empty,
 * so hosting and releasing need no extra steps.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using DortaTor.Csa.App.UI.ViewModels;
using DortaTor.Csa.Hardware.UI.Views;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.App.UI.Views
{
    public partial class SidebarStartView : UserControl, IWorkView
    {
        #region Constructors
        public SidebarStartView(string id, StartSessionViewModel startSessionViewModel, AttachedHardwareView attachedHardwareView)
        {
            attachedHardwareView.AssertNotNull(nameof(attachedHardwareView));
            InitializeComponent();

            // The as cast yields null when the DataContext is not an AttachedHardwareViewModel,
            // and that null is passed on to StartViewModel.
            var attachedHardwareViewModel = attachedHardwareView.DataContext as Hardware.UI.ViewModels.AttachedHardwareViewModel;
            DataContext = new StartViewModel(startSessionViewModel, attachedHardwareViewModel);

            Header = "Start";
            ViewId = id;
            AttachedHardwareContent.Content = attachedHardwareView;
        }
        #endregion

        #region Properties
        public string Header { get; private set; }
        public string ViewId { get; private set; }
        #endregion

        #region Methods
        public void Open()
        {
        }

        public void Close()
        {
        }
        #endregion
    }
}
