/*
 * Keeps an ordered list of named visibility groups and one selected group, and sets each item's
 * visibility parameter to true only for the selected one. The groups are either edited by the user
 * through the four commands, or, once VisibilityGroup is bound to a device parameter with an
 * enumeration validator, renamed and resized to match that validator's display names. The user's
 * list is snapshotted when that binding is made and restored when it is removed. GroupNumberLimit,
 * when bound, caps how many leading items count as visible, and selection is reconciled after
 * every collection, binding or value change. Serialization writes the group names and the selected
 * name to XML, and deserialization rebuilds the items from them.
 */
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Validation;
using DortaTor.Csa.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;

namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
    public sealed partial class VisibilityGroupSelectorBlock : Devices.Block
    {
        /// <summary>
        /// The only mutable list of groups; Items wraps it read-only, so changes go through this
        /// class, whose CollectionChanged handler raises removal and NumItems notifications.
        /// </summary>
        private readonly ObservableCollection<VisibilityGroupSelectorItem> items = new ObservableCollection<VisibilityGroupSelectorItem>();
        private readonly ReadOnlyObservableCollection<VisibilityGroupSelectorItem> readonlyItems;
        private readonly Devices.BlockProperty<int> visibilityGroup;
        private readonly Devices.BlockProperty<int> groupNumberLimit;
        private VisibilityGroupSelectorItem selectedItem;
        /// <summary>
        /// Empty until VisibilityGroup is first bound to a parameter; the unbinding branch of
        /// PropertyBindingChanged refills items from these two lists.
        /// </summary>
        private List<VisibilityGroupSelectorItem> userDefinedItems = new List<VisibilityGroupSelectorItem>();
        private List<string> userDefinedNames = new List<string>();

        /// <summary>
        /// Raised once for each item that leaves the collection by Remove or Replace; Clear gives a
        /// Reset with no OldItems, and Move is excluded, so neither raises it.
        /// </summary>
        public event EventHandler<EventArgs<VisibilityGroupSelectorItem>> VisibilityGroupRemoved;
        public event EventHandler VisibilityBindingKeysChanged;

        public VisibilityGroupSelectorBlock()
        {
            visibilityGroup = AddProperty<int>(nameof(VisibilityGroup), 0);
            groupNumberLimit = AddProperty<int>(nameof(GroupNumberLimit), 0);
            readonlyItems = new ReadOnlyObservableCollection<VisibilityGroupSelectorItem>(items);

            DisplayName = "Group Selector";

            PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(DisplayName))
                {
                    items.ForEach(i => i.GenerateKeys());
                    OnBindingKeysChanged();
                }
            };

                // These three unnamed groups are added before the CollectionChanged handler is
                // attached, so their adds raise no selection or NumItems work.
                Enumerable.Range(1, 3).ForEach(a =>
                {
                    items.Add(new VisibilityGroupSelectorItem(this, string.Empty));
                });

            items.CollectionChanged += (sender, args) =>
            {
                if (args.OldItems != null && args.Action != NotifyCollectionChangedAction.Move)
                {
                    args.OldItems.OfType<VisibilityGroupSelectorItem>().Select(i => new EventArgs<VisibilityGroupSelectorItem>(i)).ForEach(a => a.Raise(this, ref VisibilityGroupRemoved));
                }

                // Re-assigning the number re-selects by position: if the selected item was
                // removed, IndexOf gives -1, the getter reports 1, and the first visible item
                // becomes selected.
                SelectedItemNumber = SelectedItemNumber;
                OnPropertyChanged(nameof(NumItems)); 
            };

            SelectedItem = items[0];

            AddItemCommand = new Command(this, o => true, o => AddItem());
            RemoveItemCommand = new Command(this, o => true, o => RemoveItem(o as VisibilityGroupSelectorItem));
            MoveItemUpCommand = new Command(this, o => true, o => MoveItem(o as VisibilityGroupSelectorItem, -1));
            MoveItemDownCommand = new Command(this, o => true, o => MoveItem(o as VisibilityGroupSelectorItem, 1));
        }

        /// <summary>
        /// The groups count as user-defined when VisibilityGroup has no bound parameter or is bound
        /// to the parameter named "-none-".
        /// </summary>
        public bool GroupsDefinedByUser
        {
            get { return visibilityGroup.BindToDeviceParameter == null || visibilityGroup.BindToDeviceParameter.Name == "-none-"; }
        }

        public bool ParameterDefinedGroups
        {
            get { return !GroupsDefinedByUser; }
        }

        public Devices.BlockProperty<int> VisibilityGroup
        {
            get { return visibilityGroup; }
        }

        public Devices.BlockProperty<int> GroupNumberLimit
        {
            get { return groupNumberLimit; }
        }

        public ReadOnlyObservableCollection<VisibilityGroupSelectorItem> Items
        {
            get { return readonlyItems; }
        }

        /// <summary>
        /// Take returns every item when NumItems exceeds the count and none when it is zero or
        /// negative.
        /// </summary>
        public IEnumerable<VisibilityGroupSelectorItem> VisibleItems
        {
            get { return items.Take(NumItems); }
        }

        public override string BlockCategory
        {
            get { return "Common Blocks"; }
        }

        public override string Description
        {
            get { return "A selector that controls the visibility of groups"; }
        }
        
        public override double DefaultHeight
        {
            get { return 60; }
        }

        public override double DefaultWidth
        {
            get { return 140; }
        }

        public override Type PropertiesEditorType
        {
            get { return typeof(VisibilityGroupSelectorPropertiesEditor); }
        }

        public override Type RuntimeEditorType
        {
            get { return null; }
        }

        public VisibilityGroupSelectorItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // The setter also runs when the same item is assigned but is no longer visible, so
                // "SelectedItem = SelectedItem" elsewhere forces a re-check after the list or the
                // limit changes.
                if (!Equals(value, selectedItem) || !VisibleItems.Contains(value))
                {
                    if (!VisibleItems.Contains(value))
                    {
                        // Falls back to the first item of the whole list, not of VisibleItems, and
                        // to null only when the list is empty; assigning null lands here too.
                        selectedItem = items.Count > 0 ? items[0] : null;
                    }
                    else
                    {
                        selectedItem = value;
                    }

                    items.ForEach(i =>
                    {
                        // Items beyond the limit are set to false as well, so at most the selected
                        // item is visible.
                        i.VisibilityParameter.Value.Data = i.Equals(selectedItem);
                    });

                    if (!GroupsDefinedByUser)
                    {
                        var validator = visibilityGroup.BindToDeviceParameter.Validator as EnumerationValidator<int>;

                        if (validator != null)
                        {
                            // In parameter mode the selection is pushed to the parameter: the
                            // element whose display name equals the group name sets its value, the
                            // last one winning if several match and nothing changing if none does.
                            validator.Elements
                                .Where(x => x.DisplayName == selectedItem.GroupName)
                                .ForEach(x => { visibilityGroup.Data = x.Value; });
                        }
                    }

                    OnPropertyChanged(nameof(SelectedItem));
                    OnPropertyChanged(nameof(SelectedItemNumber));
                }
            }
        }

        public int SelectedItemNumber
        {
            // One-based; for visible items [A, B, C], selecting C gives 3, and an item outside
            // them gives IndexOf -1, reported as 1.
            get { return Math.Max(0, VisibleItems.ToList().IndexOf(SelectedItem)) + 1;}
            set
            {
                // Out-of-range numbers are ignored; with three visible items, 0 and 4 leave the
                // selection as it is.
                int t = value - 1;

                if (t >= 0 && t < VisibleItems.Count())
                {
                    SelectedItem = VisibleItems.ElementAt(t);
                }
            }
        }

        public int NumItems
        {
            get
            {
                // With a binding the limit's value is returned as it stands, even above
                // items.Count, in which case VisibleItems holds every item.
                if (!groupNumberLimit.HasBinding)
                {
                    return items.Count;
                }

                return groupNumberLimit.Data;
            }
        }

        public ICommand AddItemCommand { get; private set; }
        public ICommand RemoveItemCommand { get; private set; }
        public ICommand MoveItemUpCommand { get; private set; }
        public ICommand MoveItemDownCommand { get; private set; }

        internal void ItemNameChanged(VisibilityGroupSelectorItem item)
        {
            OnBindingKeysChanged();
        }

        protected override void DoCalculateOutputs()
        {
        }

        protected override void SerializeBlockInformation(XElement info)
        {
            if (info == null)
            {
                return;
            }

            // Every item is written, including those beyond the limit, and the selection is stored
            // by name, or as an empty string when none is selected.
            info.SetAttributeValue("UserDefinedGroups", GroupsDefinedByUser);

            var groups = new XElement("Groups");

            foreach (var item in Items)
            {
                var group = new XElement("Group");
                group.SetAttributeValue("Name", item.GroupName);
                groups.Add(group);
            }

            info.Add(groups);

            info.SetAttributeValue("SelectedGroupName", SelectedItem != null ? SelectedItem.GroupName : string.Empty);
            }

        protected override void DeserializeBlockInformation(XElement info)
        {
            // Clear raises a Reset, so the old items raise no VisibilityGroupRemoved here.
            items.Clear();

            var groups = info.Element("Groups");

            if (groups != null)
            {
                foreach (var group in groups.Elements("Group"))
                {
                    items.Add(new VisibilityGroupSelectorItem(this, group.AttributeValue<string>("Name", string.Empty)));
                }
            }

            // The first item with the stored name is selected; if none matches, null reaches the
            // setter, which falls back to the first item.
            SelectedItem = items.FirstOrDefault(i => i.GroupName == info.AttributeValue<string>("SelectedGroupName", string.Empty));
        }

        protected override void PropertyBindingChanged(Devices.BlockProperty blockProperty)
        {
            if (visibilityGroup.Equals(blockProperty))
            {
                // Binding renames items by position and adds or removes items to match the
                // validator; with A, B, C, D and validator names X, Y, the first two become X and
                // Y and C and D are removed, each raising VisibilityGroupRemoved.
                if (!GroupsDefinedByUser)
                {
                    // The user's items and their names are snapshotted before the names are
                    // overwritten, so that unbinding can restore this list.
                    userDefinedItems = items.ToList();
                    userDefinedNames = items.Select(i => i.GroupName).ToList();
                    var validator = visibilityGroup.BindToDeviceParameter.Validator as EnumerationValidator<int>;
                    // Without an enumeration validator the snapshot is still taken but the items
                    // are left unchanged.
                    var validatorElements = validator == null ? null : validator.Elements.ToList();

                    if (validatorElements != null)
                    {
                        for (int i = 0; i < validatorElements.Count; i++)
                        {
                            if (i < items.Count)
                            {
                                items[i].GroupName = validatorElements[i].DisplayName;
                            }
                            else
                            {
                                items.Add(new VisibilityGroupSelectorItem(this, validatorElements[i].DisplayName));
                            }
                        }

                        // ToList copies the tail first, because removing from items while
                        // enumerating Skip over it would change the collection mid-enumeration.
                        items.Skip(validatorElements.Count).ToList().ForEach(x => items.Remove(x));
                    }
                }
                else
                {
                    // The snapshotted objects themselves are put back, so items created during
                    // binding are dropped and the user's originals return.
                    items.Clear();
                    // The names are put back while the list is empty, so none is made unique
                    // against a parameter name still held by another item.
                    userDefinedItems.ForEach((i, item) => item.GroupName = userDefinedNames[i]);
                    userDefinedItems.ForEach(items.Add);
                }

                // The selection is re-checked first, then PropertyValueChanged reads the
                // parameter's current value back and selects the item whose name it maps to.
                SelectedItem = SelectedItem;
                OnBindingKeysChanged();
                OnPropertyChanged(nameof(GroupsDefinedByUser));
                OnPropertyChanged(nameof(VisibleItems));
                PropertyValueChanged(visibilityGroup);
                OnPropertyChanged(nameof(NumItems));
            }
            else if (groupNumberLimit.Equals(blockProperty))
            {
                // Items past the new limit are made invisible before the selection is re-checked,
                // which moves a selection past the limit to the first item.
                items.Skip(NumItems).ForEach(x =>
                {
                    x.VisibilityParameter.Value.Data = false;
                });

                SelectedItem = SelectedItem;
                OnPropertyChanged(nameof(NumItems));
                OnPropertyChanged(nameof(VisibleItems));
                PropertyValueChanged(visibilityGroup);
                OnBindingKeysChanged();
            }
        }

        /// <summary>
        /// Parameter value to selection: the first validator element with that value gives a name,
        /// and the first item with that name, ignoring case, is selected; with no match the
        /// selection stays.
        /// </summary>
        protected override void PropertyValueChanged(Devices.BlockProperty blockProperty)
        {
            if (visibilityGroup.Equals(blockProperty) && !GroupsDefinedByUser)
            {
                var validator = visibilityGroup.BindToDeviceParameter.Validator as EnumerationValidator<int>;

                if (validator != null)
                {
                    var test = visibilityGroup.Data;
                    var name = validator.Elements.Where(x => x.Value == test).Select(x => x.DisplayName).FirstOrDefault();
                    var visItem = items.FirstOrDefault(x => x.GroupName.Equals(name, StringComparison.OrdinalIgnoreCase));

                    if (visItem != null)
                    {
                        SelectedItem = visItem;
                    }
                }
            }
            else if (groupNumberLimit.Equals(blockProperty))
            {
                // Same handling as for a binding change, without calling PropertyValueChanged for
                // VisibilityGroup.
                items.Skip(NumItems).ForEach(x =>
                {
                    x.VisibilityParameter.Value.Data = false;
                });

                SelectedItem = SelectedItem;
                OnPropertyChanged(nameof(NumItems));
                OnPropertyChanged(nameof(VisibleItems));
                OnBindingKeysChanged();
            }
        }

        private void AddItem()
        {
            // A new group starts with an empty name, as the first three do.
            items.Add(new VisibilityGroupSelectorItem(this, string.Empty));
            // The CollectionChanged handler notifies only NumItems, so VisibleItems is notified
            // here and in the other command methods.
            OnPropertyChanged(nameof(VisibleItems));
        }

        private void RemoveItem(VisibilityGroupSelectorItem item)
        {
            if (item != null)
            {
                items.Remove(item);
                OnPropertyChanged(nameof(VisibleItems));
            }
        }

        private void MoveItem(VisibilityGroupSelectorItem item, int delta)
        {
            // A null or absent item gives -1 and fails the bounds test, as does moving the first
            // item up or the last one down, since newIndex would be -1 or items.Count.
            var oldIndex = items.IndexOf(item);
            var newIndex = oldIndex + delta;

            if (newIndex != oldIndex && oldIndex >= 0 && newIndex >= 0 && oldIndex < items.Count && newIndex < items.Count)
            {
                items.Move(oldIndex, newIndex);
                OnPropertyChanged(nameof(VisibleItems));
            }
         }

        private void OnBindingKeysChanged()
        {
            EventArgs.Empty.Raise(this, ref VisibilityBindingKeysChanged);
        }
    }
}
