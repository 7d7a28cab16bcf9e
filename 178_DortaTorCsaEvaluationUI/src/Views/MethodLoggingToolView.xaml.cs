/*
 * WPF tool view for logging output that binds a MethodLoggingViewModel as its data context, has a
 * clear button truncate that model's log, and reports fixed header and id constants.
 */
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.Evaluation.UI.Views
{
    public partial class MethodLoggingToolView : IToolView
    {
        public const string                       ViewName       = "Logging Output";
        public const string                       ViewIdentifier = "tool.logoutput";

        public MethodLoggingToolView(MethodLoggingViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;

            // The handler captures the constructor argument, so it keeps truncating that model
            // even if DataContext is later replaced.
            this.ClearButton.Click += (sender, args) => viewModel.TruncateLog();
        }

        #region Implementation of IView

        public string Header => ViewName;

        public string ViewId => ViewIdentifier;

        /// <summary>
        /// Open and Close do nothing, so showing or hiding the view leaves the log unchanged.
        /// </summary>
        public void Open()
        {
        }

        public void Close()
        {
        }

        #endregion
    }
}
