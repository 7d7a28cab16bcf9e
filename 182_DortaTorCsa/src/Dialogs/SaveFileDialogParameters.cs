namespace DortaTor.Csa.Dialogs
{
    /// <summary>
    /// Configurable attributes for tweaking the behavior of a save file dialog.
    /// </summary>
    public sealed class SaveFileDialogParameters : FileDialogParameters
    {
        #region Fields
        private bool createPrompt;
        /// <summary>
        /// Overwrite warnings are on by default; create prompts are off.
        /// </summary>
        private bool overwritePrompt = true;
        #endregion
        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether the dialog box prompts the user for permission to create a file if the user specifies a file that does not exist.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the user will be prompted; otherwise, <c>false</c> to not prompt the user for file creation.
        /// </value>
        public bool CreatePrompt
        {
            get { return this.createPrompt; }
            set { this.createPrompt = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Save As dialog box displays a warning if the user specifies the name of a file that already exists.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the user will be prompted if the file already exists; otherwise, <c>false</c> to not prompt the user.
        /// </value>
        public bool OverwritePrompt
        {
            get { return this.overwritePrompt; }
            set { this.overwritePrompt = value; }
        }
        #endregion
    }
}
