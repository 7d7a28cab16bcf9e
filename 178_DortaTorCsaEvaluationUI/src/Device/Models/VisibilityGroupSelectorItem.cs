/*
 * Represents one named group in a VisibilityGroupSelectorBlock and keeps its name unique among the
 * block's items. It exposes a boolean parameter whose key is derived from the block's display name
 * and the group name. Setting GroupName regenerates that key and notifies the owning block.
 */
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    public sealed class VisibilityGroupSelectorItem : ViewModelBase
    {
        private const string DefaultGroupName = "Group";

        private readonly Evaluation.UI.Device.Blocks.VisibilityGroupSelectorBlock groupSelector;

        private readonly VisibilityGroupParameter backingParameter = new VisibilityGroupParameter(string.Empty);

        private string groupName;

        public VisibilityGroupSelectorItem(Evaluation.UI.Device.Blocks.VisibilityGroupSelectorBlock selector, string groupName)
        {
            ValidationExtensions.AssertNotNull(selector, nameof(selector));
            
            this.groupSelector = selector;
            // VisibilityParameter must exist before GroupName is set, because the setter calls
            // GenerateKeys, which writes its Key.
            this.VisibilityParameter = new DeviceParameterKeyValuePair<bool>("key", this.backingParameter);
            this.GroupName = groupName;
        }

        public string GroupName
        {
            get => this.groupName;
            set
            {
                // A null or empty name becomes "Group", and the result is then made distinct from
                // every other item's name by EnsureUniqueUsingUnderscoreCount.
                string input = string.IsNullOrEmpty(value) ? DefaultGroupName : value;
                IEnumerable<string> existing = this.groupSelector.Items.Where(i => !i.Equals(this)).Select(i => i.GroupName);
                input = StringExtensions.EnsureUniqueUsingUnderscoreCount(input, existing, true);

                // Notification, key regeneration and the block callback happen only when the final
                // unique name actually differs from the current one.
                if (this.groupName != input)
                {
                    this.groupName = input;
                    this.OnPropertyChanged("GroupName");

                    this.GenerateKeys();

                    this.groupSelector.ItemNameChanged(this);
                }
            }
        }

        public DeviceParameterKeyValuePair<bool> VisibilityParameter { get; private set; }

        internal void GenerateKeys()
        {
            // The key has the form DisplayName:GroupName, for example "Selector:Group", and is
            // also copied to the backing parameter's Name.
            this.VisibilityParameter.Key = StringExtensions.FormatCurrent("{0}:{1}", this.groupSelector.DisplayName, this.groupName);
            this.backingParameter.Name = this.VisibilityParameter.Key;
        }
    }
}
