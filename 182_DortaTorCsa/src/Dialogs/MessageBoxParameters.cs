namespace DortaTor.Csa.Dialogs
{
    /// <summary>
    /// Provides parameters for a standardized messagebox to be shown.
    /// </summary>
    /// <seealso cref="DialogParameters" />
    public sealed class MessageBoxParameters : DialogParameters
    {
        #region Fields
        /// <summary>
        /// Fields are read-only; only Title, inherited from DialogParameters, can change after
        /// construction.
        /// </summary>
        private readonly string text;
        private readonly MessageBoxButton buttons;
        private readonly MessageBoxImage image;
        #endregion
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBoxParameters" /> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="title">The title.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="image">The image.</param>
        public MessageBoxParameters(string text, string title, MessageBoxButton buttons, MessageBoxImage image)
        {
            // Title is set through the base property because its backing field is private there.
            this.Title = title;
            this.text = text;
            this.buttons = buttons;
            this.image = image;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
        {
            get { return this.text; }
        }

        /// <summary>
        /// Gets the buttons to display.
        /// </summary>
        /// <value>
        /// The buttons.
        /// </value>
        public MessageBoxButton Buttons
        {
            get { return this.buttons; }
        }

        /// <summary>
        /// Gets the image to display.
        /// </summary>
        /// <value>
        /// The image.
        /// </value>
        public MessageBoxImage Image
        {
            get { return this.image; }
        }
        #endregion
    }
}
