/*
 * Drives stepping through a diagram block's ordered sub-devices with previous, current and next
 * links. A working list starts as a copy of the block's sequence, and SetCurrent derives the
 * neighbours of the current item from it. Commands call SelectItem, which resolves the target
 * node, runs a navigate transaction and then moves the current item. Items with a visibility
 * parameter on the device are added to or removed from the working list as their visibility
 * changes, keeping the block's order.
 */
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.UI.Device.Blocks;
using DortaTor.Csa.Evaluation.UI.Device.Models;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI.Controls;
using DortaTor.Csa.UI.Transactions;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Transaction = DortaTor.Csa.Transactions.Transaction;
using TransactionManager = DortaTor.Csa.Transactions.TransactionManager;

namespace DortaTor.Csa.Evaluation.UI.Device.ViewModels
{
    public class SubDeviceSequenceNavigatorViewModel : ViewModelBase
    {
        /// <summary>
        /// Working list that shrinks and grows as items change visibility; block.SubDeviceSequence
        /// keeps the full order used to place reinserted items.
        /// </summary>
        private readonly ObservableCollection<SubDeviceSequenceItem> sequence;

        private DiagramDeviceBlock block;
        private IObjectNode node;
        private SubDeviceSequenceItem previous;
        private SubDeviceSequenceItem current;
        private SubDeviceSequenceItem next;

        /// <summary>
        /// Created on the first successful SelectItem and reused afterwards.
        /// </summary>
        private NavigateToPathTransaction navigator;

        public SubDeviceSequenceNavigatorViewModel(DiagramDeviceBlock block, IObjectNode node)
        {
            block.AssertNotNull(nameof(block));
            node.AssertNotNull(nameof(node));

            this.block = block;
            this.node = node;
            // Starts with every item of the block; nothing is filtered here.
            this.sequence = new ObservableCollection<SubDeviceSequenceItem>(block.SubDeviceSequence);

            Sequence = new ReadOnlyObservableCollection<SubDeviceSequenceItem>(sequence);
            DeviceName = node.Name;

            NavigatePreviousCommand = new Command(this, o => HasPreviousSubDevice, o => { SelectItem(previous); });
            // Never executable; it only gives the current label a command to bind to.
            NavigateCurrentCommand = new Command(this, o => false, o => { });
            NavigateNextCommand = new Command(this, o => HasNextSubDevice, o => { SelectItem(next); });
            // Passing null makes SelectItem target the device node itself.
            NavigateToDeviceCommand = new Command(this, o => HasCurrentSubDevice, o => { SelectItem(null); });

            BindItemVisibilityParameters();

            // No sub-device is current at first, so the first list item is offered as next.
            SetCurrent(null);
        }

        public ReadOnlyObservableCollection<SubDeviceSequenceItem> Sequence { get; }
        public Command NavigatePreviousCommand { get; private set; }
        public Command NavigateCurrentCommand { get; private set; }
        public Command NavigateNextCommand { get; private set; }
        public Command NavigateToDeviceCommand { get; private set; }

        public string DeviceName { get; private set; }

        public string PreviousText
        {
            get { return previous?.Label; }
        }

        public string CurrentText
        {
            get { return current?.Label; }
        }

        public string NextText
        {
            get { return next?.Label; }
        }

        public bool HasPreviousSubDevice
        {
            get { return previous != null; }
        }

        public bool HasCurrentSubDevice
        {
            get { return current != null; }
        }

        public bool HasNextSubDevice
        {
            get { return next != null; }
        }

        /// <summary>
        /// With a non-null item, previous and next are its neighbours in the working list: for
        /// [A,B,C] and B they are A and C, and for A previous is null. An item missing from the
        /// list gets the last item as previous and no next.
        /// </summary>
        public void SetCurrent(SubDeviceSequenceItem item)
        {
            current = item;

            if (item == null)
            {
                previous = null;
                next = sequence.FirstOrDefault();
            }
            else
            {
                previous = sequence.TakeWhile(x => x != item).LastOrDefault();
                next = sequence.SkipWhile(x => x != item).Skip(1).FirstOrDefault();
            }

            // All six derived properties read the three fields, so each one is announced.
            OnPropertyChanged("PreviousText");
            OnPropertyChanged("HasPreviousSubDevice");
            OnPropertyChanged("CurrentText");
            OnPropertyChanged("HasCurrentSubDevice");
            OnPropertyChanged("NextText");
            OnPropertyChanged("HasNextSubDevice");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers come off before the parameters are cleared, so any change the clearing
                // raises no longer reaches OnItemPropertyChanged.
                sequence.ForEach(s => s.PropertyChanged -= OnItemPropertyChanged);
                sequence.ForEach(s => s.SetVisibilityParameter(null));
                sequence.Clear();

                this.block = null;
                this.node = null;
                this.navigator = null;

                NavigatePreviousCommand?.Dispose();
                NavigatePreviousCommand = null;

                NavigateCurrentCommand?.Dispose();
                NavigateCurrentCommand = null;

                NavigateNextCommand?.Dispose();
                NavigateNextCommand = null;

                NavigateToDeviceCommand?.Dispose();
                NavigateToDeviceCommand = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// An item with a null or empty SubDeviceId, or a null item, targets the device node.
        /// Otherwise the target is the first child ISubDeviceNode named by the id. If no child
        /// matches, nothing happens and the current item stays as it is.
        /// </summary>
        private void SelectItem(SubDeviceSequenceItem item)
        {
            var target = !string.IsNullOrEmpty(item?.SubDeviceId)
                ? node.Children.OfType<ISubDeviceNode>().FirstOrDefault(x => x.Name == item.SubDeviceId)
                : node;

            if (target != null)
            {
                navigator = navigator ?? TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
                navigator.Context = target;
                TransactionManager.ExecuteTransaction(navigator);
                // The current item moves only after the transaction has run.
                SetCurrent(item);
            }
        }

        private void BindItemVisibilityParameters()
        {
            // Only device nodes have parameters, so for any other node no item is hooked.
            var device = node as IDevice;

            if (device == null)
            {
                return;
            }

            IDeviceParameter<bool> parameter;

            // The list is copied because the handler is attached before SetVisibilityParameter,
            // which may change the working list while this loop runs.
            foreach (var item in this.Sequence.Where(s => !string.IsNullOrEmpty(s.VisibilityParameterId)).ToList())
            {
                if (device.TryGetParameter(item.VisibilityParameterId, true, out parameter))
                {
                    item.PropertyChanged += OnItemPropertyChanged;
                    item.SetVisibilityParameter(parameter);
                }
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var item = sender as SubDeviceSequenceItem;

            if (item != null && item.IsVisible && !sequence.Contains(item))
            {
                // The insert position is the number of visible items that precede the item in the
                // full sequence, so the visible list keeps the full order.
                var index = block.SubDeviceSequence.Contains(item)
                    ? block.SubDeviceSequence.TakeWhile(x => x != item).Count(x => sequence.Contains(x))
                    : -1;

                // Worked example: full [A,B,C], visible [A,C], B becomes visible; A precedes it
                // and is visible, so the index is 1, giving [A,B,C]. Items not in the block get -1
                // and are not inserted.
                if (index >= 0)
                {
                    sequence.Insert(Math.Min(index, sequence.Count), item);
                }

                // Recomputes the neighbours, since the inserted item may now sit next to the
                // current one.
                SetCurrent(current);
            }
            else if (item != null && !item.IsVisible && sequence.Contains(item))
            {
                sequence.Remove(item);

                if (item.Equals(current))
                {
                    // Previous was computed before this removal, so it is still the item before
                    // the hidden one. A null previous returns to the device node.
                    SelectItem(previous);
                }
                else
                {
                    SetCurrent(current);
                }
            }
        }
    }
}
