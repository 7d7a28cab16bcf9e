/*
 * Shows a modal prompt dialog bound to a short-lived view model and hands back the typed text only
 * when the dialog is accepted.
 */
namespace DortaTor.Csa.UI.Dialogs
{
    using Csa.Dialogs;
    using UI.ViewModels;
    using UI.Views;

    public class WpfPromptService : WpfDialogServiceBase, IPromptService
    {
        public PromptResult ShowPrompt(string label, string prompt)
        {
            // Starts as a declined result, so cancelling or closing the dialog returns
            // DialogResult false with no Message.
            PromptResult promptResult = new PromptResult { DialogResult = false };
            using (var promptVm = new PromptViewModel())
            {
                promptVm.Label = label;
                promptVm.PromptMessage = prompt;
                var promptView = new PromptDialog(promptVm);
                var result = promptView.ShowDialog();
                if (result.GetValueOrDefault())
                {
                    promptResult.Message = promptVm.UserInput;
                    promptResult.DialogResult = result;
                }
            }

            return promptResult;
        }
    }
}
