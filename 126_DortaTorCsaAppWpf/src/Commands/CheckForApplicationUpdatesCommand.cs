namespace DortaTor.Csa.App.Wpf
{
    using DortaTor.Csa.UI.Commands;
    using DortaTor.Csa.UI.ViewModels;

    /// <summary>
    /// The "Application.CheckForApplicationUpdatesCommand": asks the application updater for a newer version.
    /// </summary>
    public sealed class CheckForApplicationUpdatesCommand : CommandBase
    {
        private readonly ApplicationUpdaterViewModel updaterViewModel;

        public CheckForApplicationUpdatesCommand(ApplicationUpdaterViewModel updaterViewModel)
        {
            updaterViewModel.AssertNotNull(nameof(updaterViewModel));
            this.updaterViewModel = updaterViewModel;
        }

        // A check already running blocks another one.
        public override bool CanExecute(object parameter) => this.updaterViewModel.CheckForUpdateCommand.CanExecute(parameter);

        public override void Execute(object parameter)
        {
            this.updaterViewModel.CheckForUpdateCommand.Execute(parameter);
        }
    }
}
