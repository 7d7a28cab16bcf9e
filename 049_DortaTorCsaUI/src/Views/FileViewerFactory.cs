/*
 * Picks the viewer format from the file extension and builds the viewer with it.
 */
namespace DortaTor.Csa.UI.Views
{
    using System;
    using System.IO;
    using DortaTor.Csa.UI.Enumerations;

    /// <summary>
    /// Creates a <see cref="FileViewer"/> whose format follows the file extension: .rtf, .htm/.html, else text.
    /// </summary>
    public class FileViewerFactory : IFileViewerFactory
    {
        public FileViewer Create(string title, string filePath, bool requireAgreement)
        {
            // GetExtension gives null only for a null path; the empty string then falls through to
            // Text.
            var extension = Path.GetExtension(filePath) ?? string.Empty;
            // Case is ignored: Notes.RTF gives Rtf, index.HTM gives Html, and readme.txt or a file
            // with no extension gives Text.
            var format = extension.Equals(".rtf", StringComparison.OrdinalIgnoreCase) ? FileViewerFileFormat.Rtf
                : extension.Equals(".htm", StringComparison.OrdinalIgnoreCase) || extension.Equals(".html", StringComparison.OrdinalIgnoreCase) ? FileViewerFileFormat.Html
                : FileViewerFileFormat.Text;
            return new FileViewer(title, filePath, format, requireAgreement);
        }
    }
}
