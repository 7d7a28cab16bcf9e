/*
 * Keeps two tile collections in step with the controller manager. At construction and on each
 * ControllerListChanged, every tile is disposed and removed. A tile is then built for each
 * non-hidden controller in HardwareId order and goes to the virtual or hardware collection by its
 * attachment category. Each collection ends with one special tile: refresh for hardware, manual
 * add for virtual. The add, refresh and manual-add commands create transactions from the
 * TransactionManager broker and run them synchronously through Run.
 */
namespace DortaTor.Csa.Hardware.UI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using DortaTor.Csa.Factories;
    using DortaTor.Csa.Hardware.Enumerations;
    using DortaTor.Csa.Hardware.UI.Transactions;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Model of the attached hardware panel (AttachedHardwareView): a tile per controller that the
    /// controller manager lists, hardware and virtual subsystems apart, and the commands that the
    /// tiles and the grid run.
    /// </summary>
    public sealed class AttachedHardwareViewModel : DortaTor.Csa.ViewModelBase
    {
        private readonly ControllerManager controllerManager;
        private readonly ITypeFactory<IPlatformUpdaterViewModel> platformUpdaterFactory;
        /// <summary>
        /// Never null, because the setter turns null into an empty list.
        /// </summary>
        private IEnumerable<AttachedHardwareItem> selectedHardwareItems = Enumerable.Empty<AttachedHardwareItem>();
        private string searchedDevice;

        public AttachedHardwareViewModel(ControllerManager controllerManager, DortaTor.Csa.UI.Commands.CommandManager commandManager, ITypeFactory<IPlatformUpdaterViewModel> platformUpdaterFactory)
        {
            controllerManager.AssertNotNull(nameof(controllerManager));
            commandManager.AssertNotNull(nameof(commandManager));

            this.controllerManager = controllerManager;
            // Not null-checked; it is handed to each tile as given.
            this.platformUpdaterFactory = platformUpdaterFactory;

            // Installs the plug-in whose package matched an unknown board's hardware id.
            this.AutoInstallPluginCommand = commandManager["PluginManagement.AutoInstallMatchedIds"];
            this.AddAttachedHardwareCommand = new DelegateCommand(o => this.AddSelectedHardware());
            this.RefreshHardwareCommand = new DelegateCommand(o => Run(TransactionManager.TransactionBroker.Create<RefreshControllersTransaction>()));
            this.ManualAddBoardCommand = new DelegateCommand(o => Run(TransactionManager.TransactionBroker.Create<ManuallyAddSubsystemTransaction>()));

            this.controllerManager.ControllerListChanged += this.ControllerListChanged;
            this.RefreshItems();
        }

        public ObservableCollection<AttachedHardwareItem> AttachedHardwareItems { get; } = new UISafeObservableCollection<AttachedHardwareItem>();

        public ObservableCollection<AttachedHardwareItem> VirtualHardwareItems { get; } = new UISafeObservableCollection<AttachedHardwareItem>();

        public ICommand AutoInstallPluginCommand { get; }

        public ICommand AddAttachedHardwareCommand { get; }

        public ICommand RefreshHardwareCommand { get; }

        public ICommand ManualAddBoardCommand { get; }

        /// <summary>
        /// The tiles and rows selected in the view; the special tiles (add, refresh) are no hardware.
        /// </summary>
        public IEnumerable<AttachedHardwareItem> SelectedHardwareItems
        {
            get => this.selectedHardwareItems;
            set
            {
                // Drops the add and refresh tiles, so AddSelectedHardware only sees tiles that
                // carry a controller. ToList keeps a snapshot instead of the view's live
                // selection.
                this.selectedHardwareItems = (value ?? Enumerable.Empty<AttachedHardwareItem>())
                    .Where(i => !i.IsManuallyAddSystem && !i.IsRefreshAttachedHardware).ToList();
                this.OnPropertyChanged(nameof(this.SelectedHardwareItems));
            }
        }

        public string SearchedDevice
        {
            get => this.searchedDevice;
            set
            {
                this.searchedDevice = value;
                this.OnPropertyChanged(nameof(this.SearchedDevice));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing first means no refresh can rebuild tiles while or after they are
                // disposed.
                this.controllerManager.ControllerListChanged -= this.ControllerListChanged;
                this.ClearItems();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Executes the transaction's command with no parameter and then calls TryThrow on it. All
        /// three delegate commands and the add loop go through here.
        /// </summary>
        private static void Run(Transaction transaction)
        {
            transaction.Command.Execute(null);
            transaction.TryThrow();
        }

        /// <summary>
        /// Each selected board becomes a subsystem of the session (or the one that already holds it).
        /// </summary>
        private void AddSelectedHardware()
        {
            // Each selected tile gets its own AddAttachedHardwareTransaction. If Run throws for
            // one controller, the controllers after it are not added.
            foreach (var item in this.SelectedHardwareItems.ToList())
            {
                var transaction = TransactionManager.TransactionBroker.Create<AddAttachedHardwareTransaction>();
                transaction.Controller = item.Controller;
                Run(transaction);
            }
        }

        private void ControllerListChanged(object sender, EventArgs e)
        {
            this.RefreshItems();
        }

        private void RefreshItems()
        {
            this.ClearItems();
            // Hidden controllers get no tile. Sorting by HardwareId gives the same tile order on
            // every rebuild, whatever order the manager lists them in.
            foreach (var controller in this.controllerManager.ControllerList.Where(c => !c.IsHidden).OrderBy(c => c.HardwareId))
            {
                var item = new AttachedHardwareItem(controller, null, null, this.platformUpdaterFactory);
                (controller.AttachmentCategory == ControllerAttachmentCategory.Virtual ? this.VirtualHardwareItems : this.AttachedHardwareItems).Add(item);
            }

            // Added after the loop so the special tiles always come last. For example, two
            // hardware controllers and one virtual one give three and two tiles.
            this.AttachedHardwareItems.Add(new RefreshAttachedHardwareItem(null, null));
            this.VirtualHardwareItems.Add(new ManuallyAddSubsystemItem(null, null));
        }

        private void ClearItems()
        {
            // Disposes every tile, special ones included, before the collections are emptied. Each
            // refresh therefore builds new tiles rather than reusing the old ones.
            foreach (var item in this.AttachedHardwareItems.Concat(this.VirtualHardwareItems).ToList())
            {
                item.Dispose();
            }

            this.AttachedHardwareItems.Clear();
            this.VirtualHardwareItems.Clear();
        }
    }
}
