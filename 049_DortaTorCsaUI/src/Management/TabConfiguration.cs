namespace DortaTor.Csa.UI.Management
{
    /// <summary>
    ///     Specifies how the UI should behave based on some properties of the tab.
    /// </summary>
    public class TabConfiguration
    {
        /// <summary>
        ///     The value indicating whether the tab can be closed by the user.
        /// </summary>
        private bool canUserClose;

        /// <summary>
        ///     The value indicating whether the tab can float.
        /// </summary>
        private bool canUserFloat;

        /// <summary>
        ///     The value indicating whether the tab can be pinned.
        /// </summary>
        private bool canUserPin;

        /// <summary>
        ///     The value indicating whether to hide the tab.
        /// </summary>
        private bool isTabHidden;

        /// <summary>
        ///     Initializes a new instance of the <see cref="TabConfiguration" /> class.
        /// </summary>
        /// <param name="canUserPin">
        ///     The value indicating whether the tab can be pinned.
        /// </param>
        /// <param name="canUserFloat">
        ///     The value indicating whether the tab can float.
        /// </param>
        /// <param name="canUserClose">
        ///     The value indicating whether the tab can be closed by the user.
        /// </param>
        /// <param name="isTabHidden">
        ///     The value indicating whether to hide the tab.
        /// </param>
        public TabConfiguration(bool canUserPin, bool canUserFloat, bool canUserClose, bool isTabHidden)
        {
            // Argument order is pin, float, close, hidden. Values are fixed at construction and
            // cannot change.
            this.canUserPin = canUserPin;
            this.canUserFloat = canUserFloat;
            this.canUserClose = canUserClose;
            this.isTabHidden = isTabHidden;
        }

        /// <summary>
        ///     Gets a value indicating whether the tab can be closed by the user.
        /// </summary>
        public bool CanUserClose
        {
            get
            {
                return this.canUserClose;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the tab can float.
        /// </summary>
        public bool CanUserFloat
        {
            get
            {
                return this.canUserFloat;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the tab can be pinned.
        /// </summary>
        public bool CanUserPin
        {
            get
            {
                return this.canUserPin;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether to hide the tab.
        /// </summary>
        public bool IsTabHidden
        {
            get
            {
                return this.isTabHidden;
            }
        }
    }
}
