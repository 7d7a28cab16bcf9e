/*
 * Keeps an ordered list of labelled entries, each naming a diagram group, and shows only the
 * chosen entry's group on the diagram, hiding the shapes of the other named groups and giving
 * their connections a hidden style. Assigning SelectedGroupItem marks that entry selected,
 * reapplies visibility and recomputes the 1-based Index, while assigning Index selects the entry
 * at that position, so the two setters call each other until they agree. NumItems and Index feed
 * an "index of count" readout, next to a combo box and an up-down control built in the
 * constructor. Commands add, remove and reorder entries, and Serialize and Deserialize persist the
 * entries and the selected group name as an XML string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Evaluation.UI.Device.Editors;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;
using Application = System.Windows.Application;

namespace DortaTor.Csa.Evaluation.UI.Device.Models
{
    /// <summary>
    /// A selector that changes the displayed group on the page
    /// </summary>
    public sealed class GroupSelectorShape : DeviceDiagramShape
    {
        /// <summary>
        /// Used both as the key in the SerializationInfo and as the name of the XML root element
        /// stored under it.
        /// </summary>
        private const string SerializationNodeName = "GroupSelectorInfo";
        /// <summary>
        /// These static styles are looked up once, when the type is first used; a missing resource
        /// key leaves the field null.
        /// </summary>
        private static readonly Style GroupSelectorStyle = GetStyle("GroupSelectorStyle");
        private static readonly Style ConnectionStyle = GetStyle("DeviceDiagramConnectionStyle");
        private static readonly Style HiddenConnectionStyle = GetStyle("DeviceDiagramHiddenConnectionStyle");

        /// <summary>
        /// This shape owns the backing list, and outside code sees it only through the read-only
        /// wrapper, so every change goes through the methods and commands below.
        /// </summary>
        private readonly ObservableCollection<GroupSelectorItem> items = new ObservableCollection
            <GroupSelectorItem>();

        private readonly ReadOnlyObservableCollection<GroupSelectorItem> readonlyItems;
        private readonly ICommand itemClickCommand;
        private readonly ICommand addItemCommand;
        private readonly ICommand removeItemCommand;
        private readonly ICommand moveItemUpCommand;
        private readonly ICommand moveItemDownCommand;
        /// <summary>
        /// This is the 1-based position of the selected entry, or 0 when nothing is selected,
        /// because IndexOf then returns -1.
        /// </summary>
        private int index;
        private int numItems;
        /// <summary>
        /// These text blocks get their Text only through their styles, and the Index and NumItems
        /// setters refresh them through GetBindingExpression, so those styles must give Text a
        /// binding.
        /// </summary>
        private TextBlock indexTextBlock = new TextBlock { Style = GetStyle("GroupIndexTextblockStyle") };
        private TextBlock countTextBlock = new TextBlock { Style = GetStyle("GroupCountTextblockStyle") };

        private RadNumericUpDown updownSelector = new RadNumericUpDown
            {
                Style = GetStyle("GroupUpDownStyle")
            };

        /// <summary>
        /// This is the default caption; Deserialize overwrites it with any saved value.
        /// </summary>
        private string displayName = "Group Selector";

        /// <summary>
        /// Default constructor
        /// </summary>
        public GroupSelectorShape()
        {
            Height = 60;
            Width = 140;
            Background = new SolidColorBrush(Colors.Transparent);
            readonlyItems = new ReadOnlyObservableCollection<GroupSelectorItem>(items);
            // A new shape starts with three entries that name no group yet.
            items.Add(new GroupSelectorItem(this, "Bank 1"));
            items.Add(new GroupSelectorItem(this, "Bank 2"));
            items.Add(new GroupSelectorItem(this, "Bank 3"));
            // Selects the first entry; while Diagram is still null, only the IsSelected flags and
            // Index change.
            SelectedGroupItem = items[0];

            itemClickCommand = new DelegateCommand(o => ItemClicked(o as GroupSelectorItem));
            addItemCommand = new DelegateCommand(o => AddItem());
            removeItemCommand = new DelegateCommand(o => RemoveItem(o as GroupSelectorItem));
            moveItemUpCommand = new DelegateCommand(o => MoveItemUp(o as GroupSelectorItem));
            moveItemDownCommand = new DelegateCommand(o => MoveItemDown(o as GroupSelectorItem));

            // With the three defaults this yields NumItems 3 and Index 1, shown as "1 of 3".
            NumItems = Items.Count();
            Index = Items.IndexOf(SelectedGroupItem) + 1;

            var panel = new StackPanel()
                {
                    Background = new SolidColorBrush(Colors.Transparent),
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };

            var indexFraction = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 4, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Background = new SolidColorBrush(Colors.Transparent)
                };
            indexFraction.Children.Add(indexTextBlock);
            indexFraction.Children.Add(new TextBlock
                {
                    Text = " of "
                });
            indexFraction.Children.Add(countTextBlock);
            panel.Children.Add(indexFraction);

            panel.Children.Add(new RadComboBox()
                    {
                        ItemsSource = Items,
                        Style = GroupSelectorStyle
                    });
            panel.Children.Add(updownSelector);

            Content = panel;
        }

        /// <summary>
        /// True if simulation is running
        /// </summary>
        public override bool IsRuntimeMode
        {
            get { return base.IsRuntimeMode; }
            set
            {
                // Runtime mode locks the shape: editing, dragging, resizing and rotating are
                // turned off while it runs and back on when it stops.
                base.IsRuntimeMode = value;
                IsEditable = !value;
                IsManipulationEnabled = !value;
                IsDraggingEnabled = !value;
                IsResizingEnabled = !value;
                IsRotationEnabled = !value;
                // The self-assignment reruns the visibility pass so connection styles follow the
                // new mode, since runtime mode hides some connections of the shown group.
                SelectedGroupItem = SelectedGroupItem;
            }
        }

        /// <summary>
        /// Available items to select
        /// </summary>
        public ReadOnlyObservableCollection<GroupSelectorItem> Items
        {
            get { return readonlyItems; }
        }

        /// <summary>
        /// Currently selected GroupSelectorItem
        /// </summary>
        public GroupSelectorItem SelectedGroupItem
        {
            get
            {
                // The selection is not stored separately; it is the first entry whose IsSelected
                // flag is set, or null if none is.
                return items.FirstOrDefault(i => i.IsSelected);
            }
            set
            {
                // ItemClicked only selects this shape in the diagram, and the entry flags and
                // group visibility are changed by UpdateVisibility.
                ItemClicked(value);
                UpdateVisibility(value);
            }
        }

        private void UpdateVisibility(GroupSelectorItem value)
        {
            // Sets IsSelected on exactly the entries equal to value; a null or foreign value
            // clears every flag and leaves no selection.
            items.ForEach(i => i.IsSelected = i.Equals(value));
            // Visibility is touched only once the shape sits in a diagram and value matched an
            // entry, which also means value is not null below.
            if(Diagram != null && SelectedGroupItem != null)
            {
                // Only groups named by some entry are controlled; diagram groups that no entry
                // names keep their current visibility.
                var groupsToHide = Diagram.Groups.Where(g => items.Any(i => i.GroupName == g.Name)).ToList();
                // Every controlled group other than the chosen one has its nested shapes hidden
                // and its connections switched to the hidden style rather than hidden outright.
                groupsToHide.Where(g => g.Name != value.GroupName).ForEach(g => g.GetItemsRecursively().ForEach(i =>
                    {
                        var con = i as RadDiagramConnection;
                        if(con == null)
                        {
                            i.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            con.Style = HiddenConnectionStyle;
                        }
                    }));
                groupsToHide.Where(g => g.Name == value.GroupName).ForEach(g => g.GetItemsRecursively().ForEach(i =>
                {
                    var con = i as RadDiagramConnection;
                    if (con == null)
                    {
                        // Shown items copy this shape's own Visibility, so hiding the selector
                        // also hides the group it displays.
                        i.Visibility = Visibility;
                    }
                    else
                    {
                        con.Style = ConnectionStyle;
                        // At runtime, a connection in the shown group whose source or target shape
                        // holds an InputBlock, an OutputBlock or an IBlockPortMonitor stays
                        // hidden; in design mode every connection of the group is drawn.
                        if(IsRuntimeMode)
                        {
                            var shapes = new[] {con.Source, con.Target}.OfType<BlockShape>();
                            var blocks = shapes.Select(bs => bs.Block).ToList();
                            if(blocks.Any(y => y is InputBlock || y is OutputBlock || y is IBlockPortMonitor))
                            {
                                con.Style = HiddenConnectionStyle;
                            }
                        }
                    }
                }));
            }
            // Recomputed after the flags change; the resulting call into the Index setter finds
            // the position already matching, so the mutual calls stop here.
            Index = Items.IndexOf(SelectedGroupItem) + 1;
            OnPropertyChanged("SelectedGroupItem");
        }

        /// <summary>
        /// The index of the selected item, counting from 1
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                // Expects a value from 1 to the entry count, or 0 when nothing is selected; 0
                // matches only an empty selection, since IndexOf(null) gives -1.
                index = value;
                // Example: with three entries and the first selected, setting Index to 3 finds
                // position 0, not 2, selects the third entry, and UpdateVisibility sets Index to 3
                // again.
                if(Items.IndexOf(SelectedGroupItem) != index - 1)
                {
                    SelectedGroupItem = Items.ElementAt(index - 1);
                }
                OnPropertyChanged("Index");
                indexTextBlock.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
            }
        }

        /// <summary>
        /// The total number of items in the list
        /// </summary>
        public int NumItems
        {
            get
            {
                return numItems;
            }
            set
            {
                numItems = value;
                OnPropertyChanged("NumItems");
                countTextBlock.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
            }
        }

        /// <summary>
        /// The command that controls selecting a group item
        /// </summary>
        public ICommand ItemClickCommand
        {
            get { return itemClickCommand; }
        }

        /// <summary>
        /// The command that controls the behaviour of adding a new item to the collection
        /// </summary>
        public ICommand AddItemCommand
        {
            get { return addItemCommand; }
        }

        /// <summary>
        /// The command that controls the behaviour of removing an item from the collection
        /// </summary>
        public ICommand RemoveItemCommand
        {
            get { return removeItemCommand; }
        }

        /// <summary>
        /// The command that controls the behaviour of moving an item up
        /// </summary>
        public ICommand MoveItemUpCommand
        {
            get { return moveItemUpCommand; }
        }

        /// <summary>
        /// The command that controls the behaviour of moving an item down
        /// </summary>
        public ICommand MoveItemDownCommand
        {
            get { return moveItemDownCommand; }
        }

        /// <summary>
        /// The type used to control property changes for this shape
        /// </summary>
        public override Type PropertiesEditorType
        {
            get { return typeof(GroupSelectorPropertiesEditor); }
        }

        /// <summary>
        /// The display name
        /// </summary>
        public override string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        /// <summary>
        /// The description of this shape
        /// </summary>
        public override string Description
        {
            get { return "A selector that controls the visibility of groups"; }
        }

        /// <summary>
        /// Gets the available groups
        /// </summary>
        public IEnumerable<object> AvailableGroups
        {
            get
            {
                if(Diagram != null && Diagram.Groups != null)
                {
                    // Names are made distinct because several diagram groups can share one name;
                    // the result is null when there is no diagram or group list.
                    return Diagram.Groups.Select(g => g.Name).Distinct().AsEnumerable();
                }
                return null;
            }
        }

        /// <summary>
        /// Serializes <see cref="T:RadDiagramItem"/> properties.
        /// </summary>
        /// <returns>
        /// The serialized properties.
        /// </returns>
        public override SerializationInfo Serialize()
        {
            SerializationInfo serializationInfo = base.Serialize();
            var x = new XElement(SerializationNodeName);
            x.SetAttributeValue("DisplayName", DisplayName);
            // An empty string marks that no entry is selected; on load it matches only an entry
            // whose GroupName is empty.
            x.SetAttributeValue("SelectedGroupName", SelectedGroupItem != null ? SelectedGroupItem.GroupName : string.Empty);
            var xGroups = new XElement("Groups");
            foreach(var group in Items)
            {
                var g = new XElement("Group");
                g.SetAttributeValue("Label", group.Label ?? string.Empty);
                g.SetAttributeValue("Name", group.GroupName ?? string.Empty);
                // The per-entry flag is written too, but Deserialize takes the selection from
                // SelectedGroupName.
                g.SetAttributeValue("IsSelected", group.IsSelected);
                xGroups.Add(g);
            }
            x.Add(xGroups);
            // The whole XML is stored as one string: a GroupSelectorInfo element with DisplayName
            // and SelectedGroupName attributes and a Groups child holding one Group element per
            // entry, in list order.
            serializationInfo[SerializationNodeName] = x.ToString();
            return serializationInfo;
        }

        /// <summary>
        /// Deserializes <see cref="T:RadDiagramItem"/> properties.
        /// </summary>
        /// <param name="info">
        /// The serialized properties.
        /// </param>
        public override void Deserialize(SerializationInfo info)
        {
            base.Deserialize(info);
            // Set Default Name
            if (String.IsNullOrEmpty(Name))
            {
                // A shape loaded without a name gets one from its type name and a new GUID with
                // hyphens turned into underscores, such as GroupSelectorShape_ followed by the
                // GUID digits.
                Name = GetType().Name + "_" + Guid.NewGuid().ToString().Replace("-", "_");
            }

            var xAttr = info[SerializationNodeName] as string;
            if (xAttr == null)
            {
                // Data without this entry leaves the constructor's three default entries and their
                // selection in place.
                return;
            }
            var x = XElement.Parse(xAttr);

            // The current DisplayName is passed as the default value.
            DisplayName = x.AttributeValue("DisplayName", DisplayName);

            var groups = x.Element("Groups");
            if(groups != null)
            {
                // Only a saved Groups element replaces the items; an empty Groups element leaves
                // the list empty, and then no selection is set below.
                items.Clear();
                foreach(var g in groups.Elements("Group"))
                {
                    // A Group without a Label gets one built from items.Count + 1, its 1-based
                    // position, so the third unlabelled group is built from 3.
                    var group = new GroupSelectorItem(this, g.AttributeValue("Label", "{0}".FormatCurrent(items.Count + 1)));
                    group.GroupName = g.AttributeValue("Name", string.Empty);
                    // The saved flag is only provisional, because assigning SelectedGroupItem
                    // below resets every flag to match the chosen entry.
                    group.IsSelected = g.AttributeValue("IsSelected", false);
                    items.Add(group);
                }
            }
            if(items.Any())
            {
                var selectedGroupName = x.AttributeValue("SelectedGroupName", string.Empty);
                // Picks the first entry whose GroupName equals the saved name, otherwise the first
                // entry, so a loaded selector that has entries always has a selection.
                SelectedGroupItem = items.FirstOrDefault(i => i.GroupName == selectedGroupName) ?? items[0];
            }
            NumItems = items.Count();
            // With no entries, SelectedGroupItem is null and Index becomes 0.
            Index = Items.IndexOf(SelectedGroupItem) + 1;
        }

        /// <summary>
        /// Updates the collection with the group's new name
        /// </summary>
        /// <param name="oldname">The old group name</param>
        /// <param name="newname">The new group name</param>
        public void GroupRenamed(string oldname, string newname)
        {
            // Every entry pointing at the old name follows the rename. The visibility pass then
            // reapplies the current selection under the new names, and AvailableGroups is
            // announced as changed so lists of group names refresh.
            items.Where(i => i.GroupName == oldname).ForEach(i => i.GroupName = newname);
            UpdateVisibility(SelectedGroupItem);
            OnPropertyChanged("AvailableGroups");
        }

        /// <summary>
        /// Removes an item from the group selector
        /// </summary>
        /// <param name="item"></param>
        public void RemoveItem(GroupSelectorItem item)
        {
            if(items.Contains(item))
            {
                // Before the selected entry is removed, the selection moves to the first other
                // entry in list order, which reruns visibility for that entry's group. Example:
                // with A, B and C and B selected, removing B selects A and ends at Index 1 with
                // NumItems 2. If it is the only entry, no other is found, and after removal the
                // selection is empty and Index is 0.
                if(Equals(item, SelectedGroupItem))
                {
                    foreach(var i in items)
                    {
                        if(!Equals(i, SelectedGroupItem))
                        {
                            SelectedGroupItem = i;
                            break;
                        }
                    }
                }

                // The removed entry's group is no longer controlled, so all its nested shapes are
                // made visible and its connections get the normal style, whether or not it was
                // selected.
                if(Diagram != null && item != null)
                {
                    Diagram.Groups.Where(g => g.Name == item.GroupName).ForEach(g => g.GetItemsRecursively().ForEach(i =>
                        {
                            var con = i as RadDiagramConnection;
                            if(con == null)
                            {
                                i.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                con.Style = ConnectionStyle;
                            }
                        }));
                }

                // Removal comes after reselection, which reads the selected entry from this list.
                items.Remove(item);
                NumItems = items.Count();
                // The position is recomputed because removing an entry ahead of the selected one
                // shifts it down.
                Index = Items.IndexOf(SelectedGroupItem) + 1;
            }
        }

        private static Style GetStyle(string key)
        {
            // Returns null when the key is missing or the resource is not a Style.
            return Application.Current.TryFindResource(key) as Style;
        }

        /// <summary>
        /// Only brings this shape into the diagram's selection, and only in design mode; the
        /// entry's own flag is not changed here.
        /// </summary>
        private void ItemClicked(GroupSelectorItem item)
        {
            if(item != null)
            {
                var diagram = Diagram as RadDiagram;
                if (diagram != null)
                {
                    if (!IsRuntimeMode)
                    {
                        diagram.SelectedItem = this;
                    }
                }
            }
        }

        private void AddItem()
        {
            // The new entry is labelled from its 1-based position (4 after three entries). It
            // names no group and is not selected, so Index is unchanged.
            items.Add(new GroupSelectorItem(this, "{0}".FormatCurrent(items.Count + 1)));
            NumItems = items.Count();
        }

        private void MoveItemUp(GroupSelectorItem item)
        {
            // An entry not in the list gives -1 and fails this guard, so nothing moves.
            int index = items.IndexOf(item);
            if (index > 0)
            {
                items.Move(index, index - 1);
            }
            // The selected entry may have shifted, so Index is recomputed; for example, moving the
            // selected second entry up makes Index 1.
            Index = Items.IndexOf(SelectedGroupItem) + 1;
        }

        private void MoveItemDown(GroupSelectorItem item)
        {
            int index = items.IndexOf(item);
            // The last entry fails this guard and stays where it is.
            if (index < items.Count - 1)
            {
                items.Move(index, index + 1);
            }
            Index = Items.IndexOf(SelectedGroupItem) + 1;
        }
    }
}
