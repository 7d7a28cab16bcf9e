using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Classes;

namespace DortaTor.Csa.Validation
{
    /// <summary>
    /// Validates GroupEnumeratorList values.
    /// </summary>
    /// <typeparam name="TData">
    /// The data type of the validator.
    /// </typeparam>
    public sealed class GroupEnumerationValidator<TData> : EnumerationValidator<TData>
    {
        private readonly Dictionary<string, List<EnumerationElement<TData>>> elementgroups = new Dictionary<string, List<EnumerationElement<TData>>>();
        private string groupname = null;

        /// <summary>
        /// Gets or sets the name of the EnumerationElement group to set elements from.
        /// </summary>
        /// <value>
        /// The name of the group of elements to enumerate.
        /// </value>
        public string Group
        {
            get
            {
                return groupname;
            }

            set
            {
                // Unknown names throw even when null is passed, so a group must be registered
                // through AddElementGroup before it can be selected.
                if (!this.elementgroups.ContainsKey(value))
                {
                    throw new System.ArgumentException("Validator does not contain elements for group \"{0}\"".FormatCurrent(value));
                }

                // Reselecting the current group is a no-op, so the element list is not rebuilt or
                // reset without need.
                if (value != groupname)
                {
                    groupname = value;
                    this.SetElements(this.elementgroups[value]);
                }
            }
        }


        /// <summary>
        /// Adds elements to an enumeration group
        /// </summary>
        /// <param name="group"></param>
        /// <param name="items"></param>
        public void AddElementGroup(string group, IEnumerable<EnumerationElement<TData>> items)
        {
            // Dictionary.Add throws on a duplicate group name, and ToList snapshots the items so
            // later changes to the source sequence do not alter the group.
            this.elementgroups.Add(group, items.ToList());

            // The first group added becomes the active one automatically; later groups only
            // register until Group is set explicitly.
            if (groupname == null)
            {
                Group = group;
            }
        }
    }
}
