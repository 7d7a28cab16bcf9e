namespace DortaTor.Csa.UI.Dialogs
{
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa.Dialogs;
    using DortaTor.Csa.Exceptions;
    using Microsoft.Win32;

    public sealed class WpfFileDialogService : WpfDialogServiceBase, IFileDialogService
    {
        /// <inheritdoc />
        public bool ShowOpenFileDialog(OpenFileDialogParameters parameters)
        {
            ExceptionHelpers.AssertParameterNotNull(parameters, nameof(parameters));

            var showResult = false;

            var dialog = new OpenFileDialog();

            SetCommonParameters(dialog, parameters);
            dialog.Multiselect = parameters.MultiSelect;

            // Cleared before showing, so a cancelled dialog leaves no paths from an earlier call.
            parameters.ClearFilePaths();

            if (ShowDialog(dialog))
            {
                parameters.FilePath = dialog.FileName;
                // FilePath holds the first selection either way; FilePaths is filled only when
                // multiple selection was allowed.
                if (parameters.MultiSelect)
                {
                    parameters.InitializeFilePaths(dialog.FileNames);
                }

                // This dialog service uses 0 based indexing like WinForms for the FilterIndex parameter.  However,
                // WPF seems to use 1 based indexing.  Therefore, we decrement it once we use it to keep everything
                // consistent.
                parameters.FilterIndex = dialog.FilterIndex - 1;

                showResult = true;
            }

            return showResult;
        }

        /// <inheritdoc />
        public bool ShowSaveFileDialog(SaveFileDialogParameters parameters)
        {
            ExceptionHelpers.AssertParameterNotNull(parameters, nameof(parameters));

            var showResult = false;

            var dialog = new SaveFileDialog();
            
            SetCommonParameters(dialog, parameters);
            dialog.CreatePrompt = parameters.CreatePrompt;
            dialog.OverwritePrompt = parameters.OverwritePrompt;

            if (ShowDialog(dialog))
            {
                parameters.FilePath = dialog.FileName;

                // This dialog service uses 0 based indexing like WinForms for the FilterIndex parameter.  However,
                // WPF seems to use 1 based indexing.  Therefore, we decrement it once we use it to keep everything
                // consistent.
                parameters.FilterIndex = dialog.FilterIndex - 1;

                showResult = true;
            }

            return showResult;
        }

        /// <inheritdoc />
        public bool ShowFolderBrowserDialog(FolderBrowserDialogParameters parameters)
        {
            // Unlike the file dialogs, this one uses a Windows Forms dialog and is shown without
            // the owner window.
            parameters.AssertNotNull(nameof(parameters));

            using (var folderDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderDialog.ShowNewFolderButton = parameters.ShowNewFolderButton;
                folderDialog.SelectedPath = parameters.InitialDirectory;
                folderDialog.Description = parameters.Description;

                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    parameters.FilePath = folderDialog.SelectedPath;
                    return true;
                }

                return false;
            }
        }

        private static void SetCommonParameters(FileDialog dialog, FileDialogParameters parameters)
        {
            dialog.DefaultExt = parameters.DefaultExtension;
            dialog.FileName = parameters.FilePath;

            // This dialog service uses 0 based indexing like WinForms for the FilterIndex parameter.  However,
            // WPF seems to use 1 based indexing.  Therefore, we increment it once here to keep everything consistent.
            dialog.FilterIndex = parameters.FilterIndex + 1;
            
            dialog.InitialDirectory = parameters.InitialDirectory;
            dialog.Title = BuildTitle(parameters);
            dialog.Filter = FormatFilter(parameters);
        }

        private static string FormatFilter(FileDialogParameters parameters)
        {
            // Each entry becomes "Type (ext1; ext2)|ext1; ext2", with entries joined by "|"; no
            // entries gives an empty filter.
            var extensions = parameters.FilterEntries.Select(fe => "{0} ({1})|{1}".FormatInvariant(fe.FileType, string.Join("; ", fe.FileExtensions)));

            return string.Join("|", extensions);
        }

        private static bool ShowDialog(CommonDialog dialog)
        {
            // Without an owner window the dialog is shown unowned rather than failing.
            var owner = Owner;
            bool result;

            if (owner != null)
            {
                // A null result, as when the dialog closes without a choice, counts as cancelled.
                result = dialog.ShowDialog(owner).GetValueOrDefault();
            }
            else
            {
                result = dialog.ShowDialog().GetValueOrDefault();
            }

            return result;
        }
    }
}
