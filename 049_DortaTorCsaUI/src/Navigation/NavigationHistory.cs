using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.UI.Navigation
{
    /// <summary>
    /// An instance of this class is used to track the navigation of a tab. It provides a history of tab locations and
    /// supports both backwards and forward navigation.
    /// </summary>
    public class NavigationHistory
    {
        #region Constructors

        /// <summary>
        /// Starts with no history in either direction.
        /// </summary>
        public NavigationHistory()
        {
            this.backHistory = new Stack<string>();
            this.forwardHistory = new Stack<string>();
            this.currentPath = string.Empty;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the back history path enumerable.
        /// </summary>
        public IEnumerable<string> BackHistory
        {
            // Enumerates the most recent entry first. It is the live stack, so it reflects later
            // navigation.
            get
            {
                return this.backHistory;
            }
        }

        /// <summary>
        /// Gets the current path.
        /// </summary>
        public string CurrentPath
        {
            get
            {
                return this.currentPath;
            }
        }

        /// <summary>
        /// Gets the forward history path enumerable.
        /// </summary>
        public IEnumerable<string> ForwardHistory
        {
            get
            {
                // Same order and liveness as BackHistory.
                return this.forwardHistory;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Advances current navigation history.
        /// </summary>
        /// <param name="path">The new location.</param>
        internal void Advance(string path)
        {
            // The path being left becomes the newest back entry; a new item's empty path is no
            // place to go back to. A new navigation discards the forward branch.
            if (!string.IsNullOrEmpty(this.currentPath))
            {
                this.backHistory.Push(this.currentPath);
            }

            this.currentPath = path;
            this.forwardHistory.Clear();
        }

        /// <summary>
        /// Advances current navigation history in a given direction.
        /// </summary>
        /// <param name="count">The number of items to advance.</param>
        /// <param name="direction">The direction.</param>
        internal void Advance(int count, NavigationDirection direction)
        {
            // A count of 0 is a no-op. A count larger than the available history, or a negative
            // one, throws before anything moves.
            if ((count > this.backHistory.Count && direction == NavigationDirection.Back) 
                || (count > this.forwardHistory.Count && direction == NavigationDirection.Forward) || count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Parameter count is out of range.");
            }

            if (direction == NavigationDirection.Back)
            {
                // Example: back history B, A (newest first) and current C; Advance(2, Back) leaves
                // current A and forward history B, C.
                for (int index = 0; index < count; index++)
                {
                    this.forwardHistory.Push(this.currentPath);
                    this.currentPath = this.backHistory.Pop();
                }
            }

            if (direction == NavigationDirection.Forward)
            {
                for (int index = 0; index < count; index++)
                {
                    this.backHistory.Push(this.currentPath);
                    this.currentPath = this.forwardHistory.Pop();
                }
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A clone of this navigation history.</returns>
        internal NavigationHistory Clone()
        {
            // The clone gets its own stacks, so navigating either instance leaves the other
            // unchanged.
            var clone = new NavigationHistory();

            clone.currentPath = this.currentPath;

            foreach (string item in this.backHistory.Reverse())
            {
                clone.backHistory.Push(item);
            }

            foreach (string item in this.forwardHistory.Reverse())
            {
                clone.forwardHistory.Push(item);
            }

            return clone;
        }
#endregion

#region Fields

        private Stack<string> backHistory;
        private string currentPath;
        private Stack<string> forwardHistory;

        #endregion
    }
}
