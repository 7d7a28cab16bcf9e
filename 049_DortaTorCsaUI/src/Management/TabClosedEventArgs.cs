namespace DortaTor.Csa.UI.Management
{
    using System;

    /// <summary>
    /// The tab closed event args.
    /// </summary>
    public class TabClosedEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// The view id.
        /// </summary>
        private string viewId;

        /// <summary>
        /// The type of the view that was removed.
        /// </summary>
        private Type viewType;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TabClosedEventArgs"/> class.
        /// </summary>
        /// <param name="tabView">
        /// The tabview.
        /// </param>
        public TabClosedEventArgs(ITabView tabView)
        {
            // The id and runtime type are captured now so both can still be read after the view is
            // gone; a null tabView throws here.
            this.viewId = tabView.ViewId;
            this.viewType = tabView.GetType();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the view id.
        /// </summary>
        public string ViewId
        {
            get
            {
                return this.viewId;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is work view tab.
        /// </summary>
        public bool IsWorkViewTab
        {
            get
            {
                // The check is on the concrete view type, so a type implementing both interfaces
                // makes both this and IsToolViewTab true.
                return typeof(IWorkView).IsAssignableFrom(this.viewType);
            }
        }

        /// <summary>
        /// Gets a value indicating whether is tool view tab.
        /// </summary>
        public bool IsToolViewTab
        {
            get
            {
                return typeof(IToolView).IsAssignableFrom(this.viewType);
            }
        }

        #endregion
    }
}
