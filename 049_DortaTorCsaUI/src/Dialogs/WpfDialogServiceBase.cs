using DortaTor.Csa.Dialogs;
using System.Windows;

namespace DortaTor.Csa.UI.Dialogs
{
    /// <summary>
    /// Base class for WPF dialog services.
    /// </summary>
    public abstract class WpfDialogServiceBase
    {
        private static Window owner;

        /// <summary>
        /// Gets the owner window for centering of the dialog.
        /// </summary>
        protected static Window Owner =>
            owner ?? (owner = Application.Current?.MainWindow);

        /// <summary>
        /// Builds up a correctly formatted title for the dialog.
        /// </summary>
        /// <param name="parameters">Dialog parameters.</param>
        /// <returns>The built dialog's title.</returns>
        protected static string BuildTitle(DialogParameters parameters)
        {
            var title = AssemblyExtensions.EntryAssemblyProductName;
            // A null or empty title gives the product name alone; otherwise "Product - Settings".
            if (!string.IsNullOrEmpty(parameters.Title))
            {
                title = $"{title} - {parameters.Title}";
            }
            return title;
        }
    }
}
