/*
 * Presents the controllers that a controller acquirer reports as compatible, and lets the user
 * acquire one, release the current one, or refresh the list. The constructor wires the acquire and
 * release transactions to the same acquirer, subscribes to the acquirer's list-changed event and
 * the controller's attachment event, and builds the list once. UpdateAvailableControllersList is
 * the single place that rebuilds the item list, picks the selection and decides whether to fall
 * back to working without hardware. Both event handlers marshal their work onto the UI dispatcher.
 * Dispose must run to drop both subscriptions and dispose the hardware items this view model
 * created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.ViewModels;
using DortaTor.Csa.Hardware.UI.Transactions;
using DortaTor.Csa.Transactions;

using Telerik.Windows.Controls;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    public class ControllerAcquirerViewModel : ViewModelBase
    {
        /// <summary>
        /// Items owned by this view model: each one is created in UpdateAvailableControllersList
        /// and disposed on the next rebuild or in Dispose.
        /// </summary>
        private ObservableCollection<AttachedHardwareItem> availableControllers;
        /// <summary>
        /// Item for the controller that is both acquired and attached as
        /// ControllerAcquirer.Controller, or null when there is none; it is also held at index 0 of
        /// availableControllers.
        /// </summary>
        private AttachedHardwareItem currentController;
        private AttachedHardwareItem selectedControllerItem;
        private DelegateCommand acquireControllerCommand;
        private AcquireControllerTransaction acquireControllerTransaction;
        private DelegateCommand releaseControllerCommand;
        private ReleaseControllerTransaction releaseControllerTransaction;
        private DelegateCommand updateControllersList;
        /// <summary>
        /// True when the user works without a controller; it hides selection through
        /// IsSelectionAvailable.
        /// </summary>
        private bool workWithoutHardware;

        public ControllerAcquirerViewModel(IControllerAcquirer acquirer, ITransactionBroker broker)
        {
            ControllerAcquirer = acquirer;
            // Both transactions come from the broker once and are reused for every command
            // execution.
            this.acquireControllerTransaction = broker.Create<AcquireControllerTransaction>();
            this.acquireControllerTransaction.ControllerAcquirer = this.ControllerAcquirer;
            this.releaseControllerTransaction = broker.Create<ReleaseControllerTransaction>();
            this.releaseControllerTransaction.ControllerAcquirer = this.ControllerAcquirer;
            // These subscriptions are removed in Dispose; without that, the acquirer keeps this
            // view model alive and keeps calling it.
            ControllerAcquirer.CompatibleControllerListChanged += this.CompatibleControllerListChanged;
            ControllerAcquirer.Controller.AttachmentStateChanged += this.AttachmentChanged;
            availableControllers = new ObservableCollection<AttachedHardwareItem>();
            // Starts in no-hardware mode unless the acquirer's controller is already attached.
            this.workWithoutHardware = ControllerAcquirer.Controller.AttachmentState != ControllerAttachmentState.Attached;
            UpdateAvailableControllersList();
        }

        public ICommand AcquireControllerCommand
        {
            get
            {
                if (acquireControllerCommand == null)
                {
                    acquireControllerCommand = new DelegateCommand(
                      o =>
                      {
                          // Nothing happens without a selection; otherwise the current controller
                          // is released before the selected one is acquired, so at most one
                          // acquisition is requested at a time.
                          if (SelectedControllerItem != null)
                          {
                              this.releaseControllerTransaction.Command.Execute(null);
                              this.acquireControllerTransaction.Controller = this.selectedControllerItem.Controller;
                              this.acquireControllerTransaction.ControllerAcquirer = this.ControllerAcquirer;
                              this.acquireControllerTransaction.Command.Execute(null);
                          }
                      });
                }

                return acquireControllerCommand;
            }
        }

        public ICommand ReleaseControllerCommand
        {
            get
            {
                if (releaseControllerCommand == null)
                {
                    releaseControllerCommand = new DelegateCommand(
                      o =>
                      {
                          // The acquirer is assigned again before each run, as in the acquire
                          // command.
                          this.releaseControllerTransaction.ControllerAcquirer = this.ControllerAcquirer;
                          releaseControllerTransaction.Command.Execute(null);
                      });
                }

                return releaseControllerCommand;
            }
        }

        public ICommand UpdateControllersList
        {
            get
            {
                if (updateControllersList == null)
                {
                    updateControllersList = new DelegateCommand(
                      o =>
                      {
                          UpdateAvailableControllersList();
                      });
                }

                return updateControllersList;
            }
        }

        public IController Controller
        {
            get
            {
                return ControllerAcquirer.Controller;
            }
        }

        public IControllerAcquirer ControllerAcquirer { get; private set; }

        public AttachedHardwareItem SelectedControllerItem
        {
            get
            {
                return this.selectedControllerItem;
            }

            set
            {
                this.selectedControllerItem = value;
                this.OnPropertyChanged(nameof(SelectedControllerItem));
                this.OnPropertyChanged(nameof(this.HasSelectedControllerItem));
            }
        }

        public ReadOnlyObservableCollection<AttachedHardwareItem> AvailableControllers
        {
            get
            {
                // Each read wraps the same backing collection in a new read-only view, so bindings
                // still see later changes to the items.
                return new ReadOnlyObservableCollection<AttachedHardwareItem>(this.availableControllers);
            }
        }

        public bool HasAvailableControllers
        {
            get
            {
                return this.availableControllers.Any();
            }
        }

        public bool IsSelectionAvailable
        {
            get
            {
                // Selection is offered only when at least one item exists and no-hardware mode is
                // off.
                return this.HasAvailableControllers && !this.workWithoutHardware;
            }
        }

        public bool HasSelectedControllerItem
        {
            get
            {
                return this.selectedControllerItem != null;
            }
        }

        public bool WorkWithoutHardware
        {
            get
            {
                return this.workWithoutHardware;
            }

            set
            {
                this.workWithoutHardware = value;
                OnPropertyChanged(nameof(WorkWithoutHardware));
                // IsSelectionAvailable depends on this flag, so its change is raised here too.
                OnPropertyChanged(nameof(IsSelectionAvailable));
            }
        }

        public void UpdateAvailableControllersList()
        {
            // Snapshot of the compatible controllers, taken before the old items are disposed and
            // the collection is cleared.
            List<IController> ctrlList = new List<IController>(ControllerAcquirer.CompatibleControllers);

            foreach (var ctrl in availableControllers)
            {
                ctrl.Dispose();
            }

            // The backing field is cleared without notification; the property setter at the end
            // raises the change once the new list is built.
            this.selectedControllerItem = null;
            this.availableControllers.Clear();
            this.currentController = null;
            foreach (IController ctrl in ctrlList)
            {
                // Free controllers are listed as not acquired. An acquired controller is listed
                // only when it is this acquirer's attached controller; controllers acquired
                // elsewhere are left out.
                if (!ControllerAcquirer.IsControllerAcquired(ctrl))
                {
                    AttachedHardwareItem item = new AttachedHardwareItem(ctrl);
                    item.IsAcquired = false;
                    availableControllers.Add(item);
                    item.CheckExactMatch(this.ControllerAcquirer);
                }
                else
                {
                    if ((this.Controller.HardwareId == ctrl.HardwareId) &&
                      (this.Controller.AttachmentState == ControllerAttachmentState.Attached))
                    {
                        this.currentController = new AttachedHardwareItem(ctrl);
                        this.currentController.IsAcquired = true;
                    }
                }
            }

            if (this.currentController != null)
            {
                // The current controller goes first so the default selection below picks it.
                // Example: compatible A (acquired and attached here), B (free), C (acquired
                // elsewhere) gives the list [A, B] with A selected.
                this.availableControllers.Insert(0, this.currentController);
            }

            OnPropertyChanged("AvailableControllers");
            OnPropertyChanged("HasAvailableControllers");
            // An empty list forces no-hardware mode, and that setter raises IsSelectionAvailable.
            // A non-empty list never turns the mode off here, so IsSelectionAvailable is raised
            // directly.
            if (availableControllers.Count <= 0)
            {
                this.WorkWithoutHardware = true;
            }
            else
            {
                OnPropertyChanged(nameof(this.IsSelectionAvailable));
            }

            // Selects the first item, or null when the list is empty, and raises the selection
            // notifications.
            SelectedControllerItem = this.availableControllers.FirstOrDefault();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    ControllerAcquirer.CompatibleControllerListChanged -= this.CompatibleControllerListChanged;
                    ControllerAcquirer.Controller.AttachmentStateChanged -= this.AttachmentChanged;
                    // The current controller is disposed on its own and then skipped in the loop,
                    // so it is not disposed twice.
                    if (this.currentController != null)
                    {
                        this.currentController.Dispose();
                    }

                    foreach (var item in this.availableControllers)
                    {
                        if (item != this.currentController)
                        {
                            item.Dispose();
                        }
                    }
                }
            }
            finally
            {
                // Runs even if unsubscribing or disposing an item throws, so base cleanup still
                // happens.
                this.currentController = null;
                base.Dispose(disposing);
            }
        }

        private void CompatibleControllerListChanged(object sender, EventArgs e)
        {
            // The list change can arrive off the UI thread, so the rebuild is queued on the
            // dispatcher. When no WPF application exists, the event is ignored.
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(UpdateAvailableControllersList));
            }
        }

        private void AttachmentChanged(object sender, AttachmentEventArgs e)
        {
            // Only a new attachment matters here: it leaves no-hardware mode. A detach does not
            // switch it back on.
            if (e.EventState == ControllerAttachmentState.Attached)
            {
                if (this.WorkWithoutHardware)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { this.WorkWithoutHardware = false; }));
                }
            }
        }
    }
}
