/*
 * Presents and edits a device block's sub-device sequence for binding. A private item list is
 * exposed read-only through Items, and each add, move or remove command changes that list and then
 * assigns it back to the owner's DeviceBlock.SubDeviceSequence. The owner's PropertyChanged drives
 * refreshes: a Diagram change reloads the list from the block, and a SelectedDevice change
 * recomputes the offered parameters and sub-device names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Controls;
using Telerik.Windows.Controls.Diagrams;

namespace DeviceViewDesigner.ViewModels
{
    public class SubDeviceSequenceItemsViewModel : ViewModelBase
    {
        private DeviceViewDesignerViewModel owner;
        private readonly ObservableCollection<SubDeviceSequenceItem> items = new ObservableCollection<SubDeviceSequenceItem>();
        private SubDeviceSequenceItem selectedItem;
        private IEnumerable<DeviceParameterKeyValuePair> availableDeviceParameters;

        /// <summary>
        /// All four commands are always executable; the handlers ignore arguments they cannot
        /// apply.
        /// </summary>
        public SubDeviceSequenceItemsViewModel(DeviceViewDesignerViewModel owner)
        {
            owner.AssertNotNull(nameof(owner));

            this.owner = owner;
            this.owner.PropertyChanged += OwnerOnPropertyChanged;
            Items = new ReadOnlyObservableCollection<SubDeviceSequenceItem>(items);
            AddItemCommand = new Command(this, o => true, AddItem);
            MoveItemUpCommand = new Command(this, o => true, MoveItemUp);
            MoveItemDownCommand = new Command(this, o => true, MoveItemDown);
            RemoveItemCommand = new Command(this, o => true, RemoveItem);
        }

        public bool DeviceHasSubDevices { get; private set; }
        /// <summary>
        /// Has no field of its own: reads and writes go straight to the owner's DeviceBlock, and
        /// the event fires only when the value actually changes.
        /// </summary>
        public bool IsSubDeviceNavigationEnabled
        {
            get
            {
                return owner.DeviceBlock.IsSubDeviceNavigationEnabled;
            }

            set
            {
                if (owner.DeviceBlock.IsSubDeviceNavigationEnabled != value)
                {
                    owner.DeviceBlock.IsSubDeviceNavigationEnabled = value;
                    OnPropertyChanged(() => IsSubDeviceNavigationEnabled);
                }
            }
        }
        public ReadOnlyObservableCollection<SubDeviceSequenceItem> Items { get; }

        public SubDeviceSequenceItem SelectedItem
        {
            get
            {
                return selectedItem;
            }

            set
            {
                if (selectedItem != value)
                {
                    selectedItem = value;
                    OnPropertyChanged(() => SelectedItem);
                }
            }
        }

        public IEnumerable<string> SubDeviceIds { get; private set; }
        public Command AddItemCommand { get; private set; }
        public Command MoveItemUpCommand { get; private set; }
        public Command MoveItemDownCommand { get; private set; }
        public Command RemoveItemCommand { get; private set; }

        public IEnumerable<DeviceParameterKeyValuePair> AvailableDeviceParameters
        {
            get
            {
                return availableDeviceParameters;
            }

            private set
            {
                if (availableDeviceParameters != value)
                {
                    availableDeviceParameters = value;
                    OnPropertyChanged(() => AvailableDeviceParameters);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooking stops later owner changes from reaching this disposed instance and
                // stops the owner's event from keeping it alive.
                if (owner != null)
                {
                    owner.PropertyChanged -= OwnerOnPropertyChanged;
                    owner = null;
                }

                items.Clear();
                AddItemCommand?.Dispose();
                AddItemCommand = null;
                MoveItemUpCommand?.Dispose();
                MoveItemUpCommand = null;
                MoveItemDownCommand?.Dispose();
                MoveItemDownCommand = null;
                RemoveItemCommand?.Dispose();
                RemoveItemCommand = null;
                AvailableDeviceParameters = null;
                SelectedItem = null;
            }

            base.Dispose(disposing);
        }

        private void AddItem(object o)
        {
            // Each new item goes at the end with the fixed id text and an empty second value.
            items.Add(new SubDeviceSequenceItem("id goes here", string.Empty));
            owner.DeviceBlock.SubDeviceSequence = items;
        }

        private void MoveItemUp(object o)
        {
            // IndexOf yields -1 when the argument is not an item here, so such calls do nothing;
            // e.g. [A,B,C] with C gives index 2 and becomes [A,C,B], while A at index 0 stays put.
            var index = items.IndexOf(o as SubDeviceSequenceItem);
            if (index > 0)
            {
                items.Move(index, index - 1);
                owner.DeviceBlock.SubDeviceSequence = items;
            }
        }

        private void MoveItemDown(object o)
        {
            var index = items.IndexOf(o as SubDeviceSequenceItem);
            // The upper bound keeps the last item in place; for [A,B,C], B at index 1 gives
            // [A,C,B], and C at index 2 is left alone.
            if (index >= 0 && index < items.Count - 1)
            {
                items.Move(index, index + 1);
                owner.DeviceBlock.SubDeviceSequence = items;
            }
        }

        private void RemoveItem(object o)
        {
            // The block is updated only when something was actually removed.
            if (items.Remove(o as SubDeviceSequenceItem))
            {
                owner.DeviceBlock.SubDeviceSequence = items;
            }
        }

        private void OwnerOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName.EqualsIgnoreCase("Diagram"))
            {
                // Reassigning the current value through the setter changes nothing and raises
                // nothing, so the explicit notification below is what refreshes bindings after a
                // diagram change.
                IsSubDeviceNavigationEnabled = owner.DeviceBlock.IsSubDeviceNavigationEnabled;
                OnPropertyChanged(() => IsSubDeviceNavigationEnabled);
                // Clearing first keeps the reloaded sequence from being appended to the old items.
                items.Clear();
                owner.DeviceBlock.SubDeviceSequence.ForEach(item => items.Add(item));
            }

            if (args.PropertyName.EqualsIgnoreCase("SelectedDevice"))
            {
                // Keeps the first parameter for each distinct Value, so parameters sharing a value
                // appear once; with no selected device or device the result is null.
                AvailableDeviceParameters = owner.SelectedDevice?.Device?.GetDeviceParameters<bool>(true).GroupBy(p => p.Value).Select(g => g.First());
                // Any device that is not an IObjectNode, including none, gives an empty list, so
                // DeviceHasSubDevices becomes false.
                SubDeviceIds = owner.SelectedDevice?.Device is IObjectNode ? (owner.SelectedDevice?.Device).Children.OfType<ISubDeviceNode>().Select(c=>c.Name) : Enumerable.Empty<string>();
                DeviceHasSubDevices = SubDeviceIds.Any();
                // Both properties have private setters that raise nothing, so their notifications
                // are raised here by hand.
                OnPropertyChanged(()=>DeviceHasSubDevices);
                OnPropertyChanged(() => SubDeviceIds);
            }
        }
    }
}
