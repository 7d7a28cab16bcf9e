namespace DortaTor.Csa.UI.Navigation.Interfaces
{
    /// <summary>
    /// Converts object paths to work view ids.
    /// </summary>
    public interface IPathToIdConverter
    {
        string GetId(string path);
    }
}
