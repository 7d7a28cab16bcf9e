using System;
using DortaTor.Csa.Dialogs;

namespace DortaTor.Csa.Tests
{
    /// <summary>
    /// The host's dialogs where the job tested opens none: each one that opens fails the test.
    /// </summary>
    internal sealed class NoDialogs : IMessageBoxService, IFileDialogService
    {
        public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => throw new InvalidOperationException("no dialog in a test");

        public bool ShowOpenFileDialog(OpenFileDialogParameters parameters) => throw new InvalidOperationException("no dialog in a test");

        public bool ShowSaveFileDialog(SaveFileDialogParameters parameters) => throw new InvalidOperationException("no dialog in a test");

        public bool ShowFolderBrowserDialog(FolderBrowserDialogParameters parameters) => throw new InvalidOperationException("no dialog in a test");
    }
}
