namespace DortaTor.Csa.UI.Management
{
    /// <summary>
    /// Marks the view model of a work view.
    /// </summary>
    public interface IWorkViewViewModel
    {
    }
}
