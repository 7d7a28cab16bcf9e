namespace DortaTor.Csa.UI.Management
{
    using System;

    /// <summary>
    /// This class defines the state of tabs.
    /// </summary>
    public class TabState : IDisposable
    {
        #region Fields

        /// <summary>
        ///     A value indicating whether the tab state has been disposed of.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The is tab floating value.
        /// </summary>
        private bool isTabFloating;

        /// <summary>
        /// The is tab pinned.
        /// </summary>
        private bool isTabPinned;

        /// <summary>
        /// The tab configuration.
        /// </summary>
        private TabConfiguration tabConfiguration;

        /// <summary>
        /// The tab dock position.
        /// </summary>
        private TabDockPosition tabDockPosition;

        #endregion
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TabState" /> class.
        /// </summary>
        /// <param name="tabDockPosition">
        /// The tab dock position.
        /// </param>
        /// <param name="tabConfiguration">
        /// The tab configuration.
        /// </param>
        public TabState(TabDockPosition tabDockPosition, TabConfiguration tabConfiguration)
        {
            // Floating and pinned start false and no member shown here sets them.
            this.tabDockPosition = tabDockPosition;
            this.tabConfiguration = tabConfiguration;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether is tab floating.
        /// </summary>
        public bool IsTabFloating
        {
            get
            {
                return this.isTabFloating;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is tab pinned.
        /// </summary>
        public bool IsTabPinned
        {
            get
            {
                return this.isTabPinned;
            }
        }

        /// <summary>
        /// Gets the tab configuration.
        /// </summary>
        public TabConfiguration TabConfiguration
        {
            get
            {
                return this.tabConfiguration;
            }
        }

        /// <summary>
        /// Gets the tab dock position.
        /// </summary>
        public TabDockPosition TabDockPosition
        {
            get
            {
                return this.tabDockPosition;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The method is used for graceful disposal of the instance 
        /// by the .Net framework garbage collector.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Only sets the flag; repeat calls change nothing.
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }

        #endregion
    }
}
