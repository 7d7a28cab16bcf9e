using DortaTor.Csa.UI.Dialogs;
using System.Linq;

namespace DortaTor.Csa.Dialogs
{
    /// <summary>
    /// Service that shows a dialog that prompts for a value from the user.
    /// </summary>
    public interface IPromptService
    { 
        /// <summary>
        /// Shows the prompt.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="prompt">The prompt.</param>
        /// <returns>The <see cref="PromptResult"/>.</returns>
        PromptResult ShowPrompt(string label, string prompt);
    }
}
