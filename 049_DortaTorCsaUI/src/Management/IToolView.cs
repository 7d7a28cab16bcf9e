namespace DortaTor.Csa.UI.Management
{
    /// <summary>
    /// A tool view, docked beside the work area and created by id through the <see cref="ToolViewStore"/>.
    /// </summary>
    public interface IToolView : ITabView
    {
    }
}
