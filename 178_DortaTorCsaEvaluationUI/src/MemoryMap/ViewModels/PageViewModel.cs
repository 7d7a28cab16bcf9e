/*
 * Wraps one page for display, passing its index and name through and adding a SelectedForCopy flag
 * that the copy view model reads.
 */
using System;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels
{
    public class PageViewModel : ViewModelBase, IPage
    {
        private IPage page;
        private bool selectedForCopy;

        public PageViewModel(IPage page)
        {
            this.page = page;
        }

        /// <summary>
        /// Once Dispose clears the wrapped page, Index reads 0 and Name reads null.
        /// </summary>
        public int Index => page?.Index ?? 0;

        public string Name => page?.Name;

        public bool SelectedForCopy
        {
            get => selectedForCopy;
            set
            {
                selectedForCopy = value;
                OnPropertyChanged(nameof(SelectedForCopy));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                page = null;
            }
            base.Dispose(disposing);
        }
    }
}
