/*
 * Service that shows open, save and folder-browse dialogs, each configured by its own parameters
 * object and reporting the outcome as a bool.
 */
namespace DortaTor.Csa.Dialogs
{
    public interface IFileDialogService
    {
        bool ShowOpenFileDialog(OpenFileDialogParameters parameters);
        bool ShowSaveFileDialog(SaveFileDialogParameters parameters);
        bool ShowFolderBrowserDialog(FolderBrowserDialogParameters parameters);
    }
}
