namespace DortaTor.Csa.UI.Views
{
    /// <summary>
    /// Shows the update status and the actions the <see cref="ViewModels.ApplicationUpdaterViewModel"/> offers.
    /// </summary>
    public partial class ApplicationUpdaterActionsView
    {
        public ApplicationUpdaterActionsView()
        {
            this.InitializeComponent();
        }
    }
}
