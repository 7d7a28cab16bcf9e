namespace DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels
{
    using System;

    /// <summary>
    /// Represents a page of memory in a device memory map
    /// </summary>
    public class PageItem : ViewModelBase
    {
        /// <summary>
        /// Index and name are fixed at construction. They have no setters and never raise change
        /// notifications.
        /// </summary>
        private int index;
        private string pageName;
        private bool selectedForCopy;

        /// <summary>
        /// Initializes a new instance of the <see cref="PageItem" /> class.
        /// </summary>
        /// <param name="index">The page index.</param>
        /// <param name="name">The name of the page.</param>
        public PageItem(int index, string name)
        {
            this.index = index;
            this.pageName = name;
        }

        /// <summary>
        /// Gets the index.
        /// </summary>
        public int Index
        {
            get
            {
                return this.index;
            }
        }

        /// <summary>
        /// Gets the name of the page.
        /// </summary>
        public string Name
        {
            get
            {
                return this.pageName;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [selected for copy].
        /// </summary>
        public bool SelectedForCopy
        {
            get
            {
                return this.selectedForCopy;
            }

            set
            {
                // A change notification is raised on every assignment, even when the value is
                // unchanged.
                this.selectedForCopy = value;
                this.OnPropertyChanged(() => this.SelectedForCopy);
            }
        }
    }
}
