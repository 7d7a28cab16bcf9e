using System.Linq.Expressions;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    /// <summary>
    /// A view model that represents an item in the group selector
    /// </summary>
    public sealed class GroupSelectorItem : ViewModelBase
    {
		private string label;
		private bool isSelected;
    	private string groupName;

	    /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">The shape that contains this item</param>
        /// <param name="label">The text to display on this item</param>
        public GroupSelectorItem(GroupSelectorShape parent, string label)
        {
            Parent = parent;
            // Writes the field directly, so no change notification is raised during construction.
            this.label = label;
        }

        /// <summary>
        /// The parent shape containing the item
        /// </summary>
        public GroupSelectorShape Parent{get;private set;}

        /// <summary>
        /// The string displayed as the item in the selector
        /// </summary>
        public string Label
        {
            get{return label;}
            set
            {
                label = value;
                OnPropertyChanged(() => Label);
            }
        }

        /// <summary>
        /// True if this item is selected
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set 
            {
                // Setting this flag does not clear other items' flags; only the shape's
                // UpdateVisibility keeps exactly one selected.
                isSelected = value;
                OnPropertyChanged(() => IsSelected);
            }
        }

        /// <summary>
        /// The name of the group that this item shows
        /// </summary>
        public string GroupName
        {
        	get { return groupName; }
        	set
        	{ 
        		// Changing this alone does not refresh group visibility; the shape does that when
        		// a selection is made or a group is renamed.
        		groupName = value;
                OnPropertyChanged(() => GroupName);
        	}
        }
    }
}
