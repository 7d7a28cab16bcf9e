using System.Collections.Generic;

namespace DortaTor.Csa.Dialogs
{
    /// <summary>
    /// Configurable attributes for tweaking the behavior of an open file dialog.
    /// </summary>
    /// <seealso cref="FileDialogParameters"/>
    public class OpenFileDialogParameters : FileDialogParameters
    {
        #region Fields
        /// <summary>
        /// Exposed only as IEnumerable so callers change it through ClearFilePaths and
        /// InitializeFilePaths.
        /// </summary>
        private List<string> filePaths = new List<string>();
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the file paths.
        /// </summary>
        /// <value>
        /// The file paths.
        /// </value>
        public IEnumerable<string> FilePaths
        {
            get
            {
                return filePaths;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Clears the file paths.
        /// </summary>
        public void ClearFilePaths()
        {
            filePaths.Clear();
        }

        /// <summary>
        /// Initializes the specified file paths.
        /// </summary>
        /// <param name="filePaths">The file paths.</param>
        public void InitializeFilePaths(IEnumerable<string> filePaths)
        {
            // Clear runs before AddRange, so a null argument leaves the list empty before AddRange
            // throws.
            this.filePaths.Clear();
            this.filePaths.AddRange(filePaths);
        }
        #endregion

        #region Private Fields
        private bool multiSelect;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether the user can select more than one file.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [multi select]; otherwise, <c>false</c>.
        /// </value>
        public bool MultiSelect
        {
            get
            {
                return multiSelect;
            }
            set
            {
                multiSelect = value;
            }
        }
        #endregion
    }
}
