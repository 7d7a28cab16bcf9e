using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Dialogs
{
    /// <summary>
    /// Represents a single type of file to support in a dialog.  
    /// Assists the "Filter" aspect required by a dialog.
    /// </summary>
    public class FilterEntry
    {
        #region Fields
        private string fileType;
        private IEnumerable<string> fileExtensions;
        #endregion

        #region Private Constructors
        /// <summary>
        /// Private so entries are only built through Create.
        /// </summary>
        private FilterEntry(string fileType, IEnumerable<string> fileExtensions)
        {
            this.fileType = fileType;
            // The array from Create is stored as given, not copied.
            this.fileExtensions = fileExtensions;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the file type.
        /// </summary>
        /// <value>
        /// The type of the file.
        /// </value>
        public string FileType
        {
            get
            {
                return fileType;
            }
        }

        /// <summary>
        /// Gets the file extensions.
        /// </summary>
        /// <value>
        /// The file extensions.
        /// </value>
        public IEnumerable<string> FileExtensions
        {
            get
            {
                return this.fileExtensions;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates the specified file type.
        /// </summary>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="fileExtensions">The file extensions.</param>
        /// <returns>FilterEntry.</returns>
        public static FilterEntry Create(string fileType, params string[] fileExtensions)
        {
            // With no extensions, params supplies an empty array, so FileExtensions is never null
            // from this path.
            return new FilterEntry(fileType, fileExtensions);
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>A <see cref="string" /> that represents this instance.</returns>
        public override string ToString()
        {
            // For example, ("Text Files", "*.txt") gives "Text Files(*.txt)"; several extensions
            // are joined with ", ".
            return fileType + "(" + string.Join(", ", FileExtensions ?? Enumerable.Empty<string>()) + ")";
        }
        #endregion
    }
}
