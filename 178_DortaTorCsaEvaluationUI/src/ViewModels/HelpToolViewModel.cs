namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    /// <summary>
    /// View model of the help tool view, which lists the help and licence links (each opens in the browser).
    /// </summary>
    public class HelpToolViewModel : ViewModelBase
    {
    }
}
