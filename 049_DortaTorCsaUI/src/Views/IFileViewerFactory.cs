namespace DortaTor.Csa.UI.Views
{
    /// <summary>
    /// Creates the file viewers that show documents such as plug-in licences.
    /// </summary>
    public interface IFileViewerFactory
    {
        FileViewer Create(string title, string filePath, bool requireAgreement);
    }
}
