using DortaTor.Csa.UI.Commands;
using DortaTor.Csa.UI.Views;

namespace Board.LegacyQevModules.Views
{
    /// <summary>
    /// The board's view (no part held one): shows LegacyQevModulesViewModel, which it starts for the class id and
    /// part name of the board it is given.
    /// </summary>
    public partial class LegacyQevModulesView : ObjectNodeViewBase
    {
        private readonly LegacyQevModulesViewModel viewModel;

        public LegacyQevModulesView(ReportIssueCommand reportIssueCommand)
        {
            InitializeComponent();
            this.viewModel = new LegacyQevModulesViewModel(reportIssueCommand);
            this.DataContext = this.viewModel;
            this.ObjectNodeChanged += (sender, e) =>
            {
                if (this.ObjectNode is LegacyQevModulesBoard board)
                {
                    this.viewModel.SetClassIdAndName(board.ClassId, board.Info.Name);
                }
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.viewModel.Dispose();
            }
        }
    }
}
