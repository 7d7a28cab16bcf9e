namespace DortaTor.Csa.App.Wpf
{
    using DortaTor.Csa.UI.Commands;

    /// <summary>
    /// Stands under a command name whose job is off in this installation (application updates, usage-logging
    /// options), so that looking the name up still succeeds: it can never execute and does nothing.
    /// </summary>
    public sealed class EmptyCommand : CommandBase
    {
        public override bool CanExecute(object parameter) => false;

        public override void Execute(object parameter)
        {
        }
    }
}
