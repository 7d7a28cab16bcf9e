/*
 * Adds a new-folder button flag and description text to the file dialog parameters.
 */
namespace DortaTor.Csa.Dialogs
{
    public class FolderBrowserDialogParameters : FileDialogParameters
    {
        public bool ShowNewFolderButton { get; set; }
        public string Description { get; set; }
    }
}
