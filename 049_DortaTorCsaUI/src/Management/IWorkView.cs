namespace DortaTor.Csa.UI.Management
{
    /// <summary>
    /// A view of the work area, resolved for an object node by the <see cref="ViewStore"/>.
    /// </summary>
    public interface IWorkView : ITabView
    {
    }
}
