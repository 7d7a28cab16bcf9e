using System;

namespace DortaTor.Csa.UI
{
    public interface INavigationControl {

        /// <summary>
        /// Each view should clear up any links to views no longer relevant.
        /// </summary>
        event EventHandler DataChanged;

        /// <summary>
        /// Among the links that DataChanged asks views to clear.
        /// </summary>
        bool HasView { get; set; }
        bool IsViewAllowed { get; }
        string GenericViewName { get;  }
        /// <summary>
        /// Used to order views.
        /// </summary>
        int ViewWeight { get; }

		bool HideToolbarContent { get; set; }
        string TreeGroupId { get; set; }
    }

    public interface INavigationControlProvider
    {
        INavigationControl NavigationControl { get; }
        /// <summary>
        /// When false, no default navigation button is shown for this provider.
        /// </summary>
        bool ShowDefaultNavigationButton { get; }
    }
}
