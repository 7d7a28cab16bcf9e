/*
 * Start work view that hosts both the start session view and the attached hardware view. It takes
 * each one's view model from its DataContext to build a shared StartViewModel. Header is fixed to
 * Start, and ViewId is whatever id the caller passes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using DortaTor.Csa.App.UI.ViewModels;
using DortaTor.Csa.Hardware.UI.Views;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Utility;

namespace DortaTor.Csa.App.UI.Views
{
    public sealed partial class StartView : UserControl, IWorkView
    {
        #region Constructors
        public StartView(string id, StartSessionView startSessionView, AttachedHardwareView attachedHardwareView)
        {
            // Both views are required because each one is placed into a content presenter and read
            // for its DataContext below.
            startSessionView.AssertNotNull(nameof(startSessionView));
            attachedHardwareView.AssertNotNull(nameof(attachedHardwareView));
            InitializeComponent();

            // Either cast gives null if the DataContext is of another type, and StartViewModel
            // then receives that null.
            var startSessionViewModel = startSessionView.DataContext as StartSessionViewModel;
            var attachedHardwareViewModel = attachedHardwareView.DataContext as Hardware.UI.ViewModels.AttachedHardwareViewModel;
            DataContext = new StartViewModel(startSessionViewModel, attachedHardwareViewModel);

            Header = "Start";
            ViewId = id;
            StartSessionContent.Content = startSessionView;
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
