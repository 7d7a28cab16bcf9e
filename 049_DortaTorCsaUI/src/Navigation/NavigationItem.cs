using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.UI.Navigation
{
    /// <summary>
    /// A navigation item contains a tab with an associated navigation history. Navigation history is being
    /// tracked from the time when the tab was last placed in the navigation panel.
    /// </summary>
    public class NavigationItem
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the NavigationItem class.
        /// </summary>
        /// <param name="tab">The associated tab.</param>
        internal NavigationItem(ITab<IWorkView> tab)
        {
            // Each item starts with an empty history, so navigation is tracked only from when this
            // item is created.
            this.tab = tab;
            this.history = new NavigationHistory();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the history of this item.
        /// </summary>
        public NavigationHistory History
        {
            get
            {
                return this.history;
            }
        }

        /// <summary>
        /// Gets the tab of this item.
        /// </summary>
        public ITab<IWorkView> Tab
        {
            get
            {
                return this.tab;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Assigned only in the constructor; History always returns this same instance.
        /// </summary>
        private NavigationHistory history;
        private ITab<IWorkView> tab;

        #endregion
    }
}
