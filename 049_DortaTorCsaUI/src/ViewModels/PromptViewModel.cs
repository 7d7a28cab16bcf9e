/*
 * Holds a prompt's label, message and the user's typed input for binding.
 */
namespace DortaTor.Csa.UI.ViewModels
{
    public class PromptViewModel : ViewModelBase
    {
        public string UserInput { get; set; }
        public string Label { get; set; }
        public string PromptMessage { get; set; }
    }
}
