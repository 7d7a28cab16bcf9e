using System.Diagnostics;
using DortaTor.Csa.UI.Commands;

namespace DortaTor.Csa.App.UI.Commands
{
    /// <summary>
    /// Opens the file, folder or web address given as the parameter with the program the shell assigns to it.
    /// </summary>
    public sealed class OpenInShellCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return !string.IsNullOrWhiteSpace(parameter as string);
        }

        public override void Execute(object parameter)
        {
            if (this.CanExecute(parameter))
            {
                Process.Start(new ProcessStartInfo((string)parameter) { UseShellExecute = true })?.Dispose();
            }
        }
    }
}
