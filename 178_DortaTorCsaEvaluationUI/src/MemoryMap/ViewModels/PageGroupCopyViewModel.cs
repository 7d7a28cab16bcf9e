/*
 * Lets the user pick one page of a page group as the copy source, tick other pages as
 * destinations, and run a command that copies the source page's data into them. The destination
 * list is rebuilt from the group's pages on every read and leaves out the chosen source. Each
 * page's PropertyChanged is subscribed in the constructor and removed in Dispose, so any page
 * change, such as a tick, re-raises SelectedPageDestinations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Events;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels
{
    public class PageGroupCopyViewModel : MemoryMapElementViewModelBase<IMemoryMapElement>
    {
        private PageGroupViewModel pageGroupVM;
        private PageViewModel selectedPageToCopy;
        private IEnumerable<PageViewModel> selectedDestinations;
        private Command pageCopyCommand;

        public PageGroupCopyViewModel(PageGroupViewModel pageGroupVM, EventMediator mediator)
            : base(pageGroupVM.Element, mediator)
        {
            this.pageGroupVM = pageGroupVM;

            this.pageGroupVM.Pages.ToList().ForEach(p => p.PropertyChanged += PageOnPropertyChanged);


            // The command is enabled only when a source is chosen and at least one other page is
            // ticked; for example, with pages 0 to 3, source 1 and page 3 ticked, it can run.
            pageCopyCommand = new Command(this,
                                          o => SelectedPageToCopy != null && PageCopyDestinations.Any(pg => pg.SelectedForCopy),
                                          o => DoPageCopy());
        }

        public Command PageCopyCommand
        {
            get => pageCopyCommand;
        }

        public PageViewModel SelectedPageToCopy
        {
            get => selectedPageToCopy;
            set
            {
                if(selectedPageToCopy != value)
                {
                    selectedPageToCopy = value;
                    OnPropertyChanged(nameof(SelectedPageToCopy));
                    // Changing the source changes which pages PageCopyDestinations yields, so its
                    // listeners are notified too.
                    OnPropertyChanged(nameof(PageCopyDestinations));
                }
            }
        }

        public IEnumerable<PageViewModel> PageCopySources
        {
            get => pageGroupVM.Pages;
        }

        public IEnumerable<PageViewModel> PageCopyDestinations
        {
            get => pageGroupVM.Pages.Where(page => page != SelectedPageToCopy);
        }

        public IEnumerable<PageViewModel> SelectedPageDestinations
        {
            get => selectedDestinations;
            set
            {
                selectedDestinations = value;
                OnPropertyChanged(nameof(SelectedPageDestinations));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (pageGroupVM != null)
                {
                    pageGroupVM.Pages.ToList().ForEach(p => p.PropertyChanged -= PageOnPropertyChanged);
                    pageGroupVM = null;
                }
            }

            base.Dispose(disposing);
        }

        private void PageOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            OnPropertyChanged(nameof(SelectedPageDestinations));
        }

        private void DoPageCopy()
        {
            var selectedPages = new List<PageViewModel>();
            var selectedIndexed = new List<int>();

            // A page that was ticked and then chosen as the source is skipped, because
            // PageCopyDestinations excludes it.
            foreach (var page in PageCopyDestinations)
            {
                if (page.SelectedForCopy)
                {
                    selectedPages.Add(page);
                    selectedIndexed.Add(page.Index);
                }
            }

            SelectedPageDestinations = selectedPages;

            if (SelectedPageDestinations.Count() > 0)
            {
                // Only indices are passed on: with source index 1 and ticked pages 0 and 3,
                // CopyPageData receives 1 and [0, 3].
                pageGroupVM.Group.CopyPageData(SelectedPageToCopy.Index, selectedIndexed);
            }
        }
    }
}
