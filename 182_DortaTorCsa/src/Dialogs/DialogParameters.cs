namespace DortaTor.Csa.Dialogs
{
    /// <summary>
    /// Basic configuration for a dialog.
    /// </summary>
    /// <seealso cref="DialogParameters" />
    public abstract class DialogParameters
    {
        #region Fields
        /// <summary>
        /// Starts empty rather than null so a dialog built without a title gets an empty string.
        /// </summary>
        private string title = string.Empty;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the title to show in the dialog
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
        #endregion
    }
}
