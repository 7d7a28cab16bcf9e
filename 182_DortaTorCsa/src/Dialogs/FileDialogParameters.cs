using System.Collections.Generic;

namespace DortaTor.Csa.Dialogs
{
    /// <summary>
    /// Basic configuration for a file dialog.
    /// </summary>
    /// <seealso cref="DialogParameters"/>
    public abstract class FileDialogParameters : DialogParameters
    {
        #region Fields
        /// <summary>
        /// String fields default to empty, not null; FilterIndex defaults to zero.
        /// </summary>
        private string defaultExtension = string.Empty;
        private string filePath = string.Empty;
        private int filterIndex;
        private string initialDirectory = string.Empty;
        /// <summary>
        /// The list is created once and exposed without a setter, so callers add entries to it in
        /// place.
        /// </summary>
        private List<FilterEntry> filterEntries = new List<FilterEntry>();
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the default extension used by a dialog.
        /// </summary>
        /// <value>
        /// The default extension.
        /// </value>
        public string DefaultExtension
        {
            get
            {
                return defaultExtension;
            }
            set
            {
                defaultExtension = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the file to select.
        /// </summary>
        /// <value>
        /// The full path of the file(name)
        /// </value>
        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                filePath = value;
            }
        }

        /// <summary>
        /// Gets or sets the preselected filter
        /// </summary>
        /// <value>
        /// The index of the filter.
        /// </value>
        public int FilterIndex
        {
            get
            {
                return filterIndex;
            }
            set
            {
                filterIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the initial directory that will have its contents show.
        /// </summary>
        /// <value>
        /// The initial directory.
        /// </value>
        public string InitialDirectory
        {
            get
            {
                return initialDirectory;
            }
            set
            {
                initialDirectory = value;
            }
        }
        /// <summary>
        /// Gets the filter entries.
        /// </summary>
        public IList<FilterEntry> FilterEntries
        {
            get
            {
                // Returns the live list; changes through this reference change the parameters
                // directly.
                return filterEntries;
            }
        }
        #endregion
    }
}
