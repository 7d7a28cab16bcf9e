using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Interfaces
{
    /// <summary>
    /// Allows controls to provide the group a page belongs to if there is more than one page in a group
    /// e.g.) there is 1 hardware page with multiple software pages underneath like the BF7xx devices,
    /// then the hardware page's name should be returned through the property PageGroupName to the parent control.
    /// e.g.) there is 1 software page with multiple hardware pages associated with it like the ADAU1761 devices,
    /// then the software page's name should be returned through the property PageGroupName to the parent control.
    /// </summary>
    public interface IPageGroupInfo
    {
        /// <summary>
        /// A page belongs to a group, return the name of the group.
        /// </summary>
        string PageGroupName { get; }

        /// <summary>
        /// A page belongs to a group, return the number of pages in the group.
        /// </summary>
        int PageGroupPageCount { get; }

        /// <summary>
        /// A page belongs to a group, return the page names of all of the pages in the group.
        /// </summary>
        IEnumerable<string> PageGroupPageNames { get; }
    }
}
