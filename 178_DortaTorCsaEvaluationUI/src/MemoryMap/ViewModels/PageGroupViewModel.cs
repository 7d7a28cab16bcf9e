using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;
using DortaTor.Csa.Events;

namespace DortaTor.Csa.Evaluation.UI.MemoryMap.ViewModels
{
    public sealed class PageGroupViewModel : MemoryMapElementViewModelBase<PageGroup>
    {
        private PageGroup group;

        /// <summary>
        /// Built once from the group's pages in their order; a page's position here is used as the
        /// group's page index.
        /// </summary>
        private List<PageViewModel> pages;
        private PageViewModel selectedPage;
        private PageGroupCopyViewModel pageCopyVM;
        /// <summary>
        /// Page groups start selected.
        /// </summary>
        private bool isSelected = true;

        public PageGroupViewModel(PageGroup pageGroup, EventMediator mediator)
            : base(pageGroup, mediator)
        {
            this.group = pageGroup;

            pages = pageGroup.Pages.Select(p => new PageViewModel(p)).ToList();
            // ActivePageIndex must be within the page list or construction throws.
            selectedPage = pages[group.ActivePageIndex];
        }

        /// <summary>
        /// Event to signal that the group's index has changed.
        /// </summary>
        public event EventHandler SelectedActivePageChanged;

        /// <summary>
        /// True is the current page group is selected (but perhaps not active).
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// Returns the original PageGroup (which is also a MemoryMapElement)
        /// </summary>
        public PageGroup Group
        {
            get => group;
        }

        /// <summary>
        /// Returns the name of the page group.
        /// </summary>
        public string PageGroupName
        {
            get => Element.Name;
        }

        /// <summary>
        /// Returns the name of the page group plus a colon for the UI presentation.
        /// </summary>
        public string PageGroupNameLabel
        {
            get => Element.Name + ":";
        }


        /// <summary>
        ///  Returns the selected page.
        /// </summary>
        public PageViewModel SelectedActivePage
        {
            get => selectedPage;
            set
            {
                if(selectedPage != value)
                {
                    selectedPage = value;
                    // The event is raised before the property notification so paged parameters
                    // have already switched index and refreshed when bound views react.
                    OnSelectedActivePageChanged(new EventArgs());
                    OnPropertyChanged(nameof(SelectedActivePage));
                }
            }
        }

        /// <summary>
        /// Returns all pages in the page group as an ordered enumerable.
        /// </summary>
        public IEnumerable<PageViewModel> Pages
        {
            // Callers get a read-only view so the list cannot be changed from outside.
            get => pages.AsReadOnly();
        }

        public PageGroupCopyViewModel PageCopyVM
        {
            get
            {
                // Created on first use; its page subscriptions live until it is disposed.
                if (pageCopyVM == null)
                {
                    pageCopyVM = new PageGroupCopyViewModel(this, Mediator);
                }

                return pageCopyVM;
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(pages != null)
                {
                    // The pages are disposed here, so they must not be used after the group is
                    // disposed.
                    pages.ForEach(p => p.Dispose());
                    pages = null;
                }
        
                group = null;
            }
            base.Dispose(disposing);
        }
        
        private void OnSelectedActivePageChanged(EventArgs e) => e.Raise(this, ref SelectedActivePageChanged);
    }
}
