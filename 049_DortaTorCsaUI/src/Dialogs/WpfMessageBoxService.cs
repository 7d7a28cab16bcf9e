/*
 * Shows the application's own MessageBox view modally for the given parameters and returns the
 * result that view holds once the dialog closes; null parameters are rejected first.
 */
namespace DortaTor.Csa.UI.Dialogs
{
    using DortaTor.Csa.Dialogs;
    using DortaTor.Csa.Exceptions;
    using DortaTor.Csa.UI.Views;

    public sealed class WpfMessageBoxService : WpfDialogServiceBase, IMessageBoxService
    {
        /// <inheritdoc />
        public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters)
        {
            ExceptionHelpers.AssertParameterNotNull(parameters, nameof(parameters));

            var messageBox = new MessageBox(parameters);

            messageBox.ShowDialog();

            return messageBox.Result;
        }
    }
}
