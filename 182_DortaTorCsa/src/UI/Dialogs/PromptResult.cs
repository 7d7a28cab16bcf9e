/*
 * Pairs a message string with a nullable bool dialog result.
 */
namespace DortaTor.Csa.UI.Dialogs
{
    public class PromptResult
    {
        public string Message { get; set; }
        public bool? DialogResult { get; set; }
    }
}
