using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace DortaTor.Csa.UI.Rad.Behaviors
{
    public class EmptyTextFilteringBehaviour : FilteringBehavior
    {
        /// <summary>
        /// A blank or whitespace search returns every item instead of filtering, so an empty box
        /// shows the full list.
        /// </summary>
        public override IEnumerable<object> FindMatchingItems(string searchText,
            IList items,
            IEnumerable<object> escapedItems,
            string textSearchPath,
            TextSearchMode textSearchMode)
        {
            return string.IsNullOrWhiteSpace(searchText)
            ? items.OfType<object>()
            : base.FindMatchingItems(searchText, items, escapedItems, textSearchPath, textSearchMode);
        }
    }
}
