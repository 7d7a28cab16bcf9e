using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using DortaTor.Csa.Evaluation.UI.ViewModels;
using DortaTor.Csa.Evaluation.UI.Views;
using DortaTor.Csa.Hardware.Enumerations;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.Transactions;
using DortaTor.Csa.Hardware.UI.ViewModels;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Sessions;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Transactions;

using ControllerManager = DortaTor.Csa.Hardware.ControllerManager;

namespace DortaTor.Csa.Evaluation.UI
{
    /// <summary>
    /// Class that handles the workflow when hardware are missing or have changed.
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public class ControllerRestoreFacilitator : ISessionRequiredAction, IDisposable
    {
        private readonly ISessionWorkspaceManager workspaceManager;
        private readonly NavigateToPathTransaction navigateToPathTransaction;
        private readonly ControllerSessionElement controllerSessionElement;
        private readonly ControllerManager controllerManager;
        private readonly IEvalSystemManager evalSystemManager;
        private readonly List<ControllerRestoreGridItem> controllerRestoreGridItems;

        private AcquireControllerTransaction acquireTransaction;
        private ControllerRestoreViewModel vm;
        private List<IController> attachedControllers;
        private bool dialogIsOpen;
        private bool enabled = true;


        /// <summary>
        /// Class constructor.
        /// </summary>
        public ControllerRestoreFacilitator(ControllerManager controllerManager,
                                            ControllerSessionElement controllerSessionElement,
                                            NavigateToPathTransaction navigateToPathTransaction,
                                            ISessionWorkspaceManager workspaceManager)
        {
            this.controllerManager = controllerManager;
            this.controllerSessionElement = controllerSessionElement;

            evalSystemManager = controllerSessionElement.EvalSystemManager;

            attachedControllers = new List<IController>();
            controllerRestoreGridItems = new List<ControllerRestoreGridItem>();

            this.workspaceManager = workspaceManager;
            this.navigateToPathTransaction = navigateToPathTransaction;
        }



        /// <summary>
        /// Indicates if this facilitator is on or off.
        /// </summary>
        public bool Enabled
        {
            get => enabled;
            set => enabled = value;
        }



        /// <summary>
        /// Dispose-pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }



        /// <summary>
        /// ISessionRequiredAction implementation.
        /// </summary>
        public void Execute()
        {
            if (!enabled)
            {
                return;
            }

            // to respond to controller manager notifications (issueing this in the constructor has issues)
            controllerManager.ControllerListChanged += ControllerListChanged;

            try
            {
                // if all hardware are attached nothing to do!
                if (ReattachAllHardware())
                {
                    return;
                }

                // Is there any software component that is in detached state which also has a 'compatible' controller attached
                BuildGridItemsList();

                // save active workspace, switch to the main
                var workspace = workspaceManager.ActiveWorkspaceElement;
                // Switch to the system view while the dialog is shown. The workspace captured just
                // above is restored afterwards.
                navigateToPathTransaction.Path = "Root::System";
                navigateToPathTransaction.Command.Execute(null);

                // With nothing in the grid there is nothing to ask, so the dialog is skipped but
                // the workspace is still restored.
                if (controllerRestoreGridItems.Any())
                {
                    vm = new ControllerRestoreViewModel(controllerRestoreGridItems, this);
                    if (OpenDialog(vm))
                    {
                        // Passing false means each grid item's Acquire flag decides whether it is
                        // acquired or released.
                        Acquire(false);
                    }
                }

                // restore the user's workspace
                navigateToPathTransaction.Path = workspace;
                navigateToPathTransaction.Command.Execute(null);
            }
            finally
            {
                CleanUp();
            }
        }



        /// <summary>
        /// Dispose-pattern.
        /// </summary>
        /// <param name="disposing">Indicates if this is a call from dispose or the finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                CleanUp();
            }
        }



        /// <summary>
        /// Refreshes the local list of attached controllers
        /// </summary>
        private void RefreshAttachedControllers()
        {
            attachedControllers = controllerManager.ControllerList
                .Where(c => c.AttachmentCategory != ControllerAttachmentCategory.Virtual)
                .ToList();
        }



        /// <summary>
        /// Updates grid items list and if the dialog is open refreshes user interface.
        /// </summary>
        private void RefreshGrids()
        {
            BuildGridItemsList();
            vm.UpdateGridItems(controllerRestoreGridItems);
        }



        /// <summary>
        /// Re-attach hardware that match using existing hardware IDs. If successful, all commands have been restored.
        /// </summary>
        /// <returns>Indicates if all ICommands have been acquired.</returns>
        private bool ReattachAllHardware()
        {
            RefreshAttachedControllers();

            // Work on a copy so a controller claimed by one component can't be handed to a second
            // one in this pass.
            var available = attachedControllers.ToList();
            var softwareComps = evalSystemManager.System
                .Children
                .SelectMany(x => x.Components.OfType<IControllerComponent>())
                .ToList();

            // fix-up needed on the pertinent controller components 
            // after the session loads
            softwareComps.ForEach(c => c.Acquirer.TryUpdateHardwareId(controllerSessionElement[c.GetPath()]));

            // Attempt to aquire the controller using hardware ID
            foreach (var component in softwareComps.Where(c => c.Controller.AttachmentState != ControllerAttachmentState.Attached))
            {
                // First pass matches by hardware ID so that components get back the exact board
                // they had when the session was saved.
                var controller = component.Acquirer.CompatibleControllers.FirstOrDefault(c => available.Contains(c) && c.HardwareId == component.Controller.HardwareId);
                if (controller != null)
                {
                    Acquire(component, controller);
                    available.Remove(controller);
                }
            }

            // attempt to acquire the controller of a component that is not attached without using hardware ID
            foreach (var component in softwareComps.Where(c => c.Controller.AttachmentState != ControllerAttachmentState.Attached))
            {
                // Second pass takes any compatible controller that is still free. It runs after
                // the ID pass so that an exact match is never taken first by a looser one.
                var controller = component.Acquirer.CompatibleControllers.FirstOrDefault(c => available.Contains(c));
                if (controller != null)
                {
                    Acquire(component, controller);
                    available.Remove(controller);
                }
            }

            // test each component to make sure it is attached
            return softwareComps.All(x => x.Controller.AttachmentState == ControllerAttachmentState.Attached);
        }



        /// <summary>
        /// This method will Acquire or Release hardware for the subsystems based on the 
        /// acquire flag state of the grid items u/i element.
        /// </summary>
        /// <param name="aquireAll">Indicates if all controllers should be acquired.</param>
        private void Acquire(bool aquireAll)
        {
            var acquireTransaction = TransactionManager.TransactionBroker.Create<AcquireControllerTransaction>();
            var releaseTransaction = TransactionManager.TransactionBroker.Create<ReleaseControllerTransaction>();

            foreach (var item in vm.ControllerRestoreGridItems)
            {
                var subsystem = evalSystemManager.System
                    .Children
                    .FirstOrDefault(s => s.Name == item.SubsystemName);

                if (subsystem == null)
                {
                    continue;
                }

                var component = subsystem
                    .Components
                    .OfType<IControllerComponent>()
                    .FirstOrDefault(c => c.Controller.ControllerComponentInfo.Name.EqualsIgnoreCase(item.SelectedAvailableHardware?.ControllerComponentName));

                if (component == null)
                {
                    continue;
                }

                // An item is either acquired or released, never both, because of the continue
                // below.
                if (aquireAll || item.Acquire)
                {
                    acquireTransaction.Context = component;
                    acquireTransaction.Controller = item.SelectedAvailableHardware.Controller;
                    TransactionManager.ExecuteTransaction(acquireTransaction);
                    continue;
                }

                if (!item.Acquire)
                {
                    releaseTransaction.Context = component;
                    TransactionManager.ExecuteTransaction(releaseTransaction);
                }
            }
        }



        /// <summary>
        /// Goes through all the software component in the evaluation system setting up the list of items to show to the user
        /// if a software component is missing its hardware or the hardware has changed.
        /// </summary>
        private void BuildGridItemsList()
        {
            // copy the current list and clear
            var notDetachedList = new List<ControllerRestoreGridItem>(controllerRestoreGridItems);
            controllerRestoreGridItems.Clear();

            // go through all sub systems sorted by name
            foreach (var ss in evalSystemManager.System.Children.OrderBy(ss => ss.Name))
            {
                // Only the first controller component of each subsystem gets a grid row.
                var component = ss.Components.OfType<IControllerComponent>().FirstOrDefault();
                if (component == null)
                {
                    continue;
                }

                var compatibleControllers = component.Acquirer.CompatibleControllers.ToList();

                // A subsystem with no compatible controllers gets no row, so the user is never
                // asked about it.
                if (compatibleControllers.Any())
                {
                    // let's for now see if we picked one that was not detached
                    var item = notDetachedList.FirstOrDefault(x => x.SubsystemName == ss.Name);

                    // if found a selected item use its controller for defaults and preceed - else grab the first in the list
                    var selected = item?.SelectedAvailableHardware == null ? component.Controller : item.SelectedAvailableHardware.Controller;

                    var attachedHardwareItems = compatibleControllers
                        .Select(c => new AttachedHardwareItem(c))
                        .ToList();

                    // Reselect by hardware ID. If that ID is gone, fall back to an offline entry,
                    // and leave nothing selected if there is none.
                    var previouslySelected = attachedHardwareItems.FirstOrDefault(x => x.Controller.HardwareId == selected.HardwareId);
                    if (previouslySelected == null)
                    {
                        previouslySelected = attachedHardwareItems.FirstOrDefault(x => x.Controller.AttachmentCategory == ControllerAttachmentCategory.Virtual);
                    }

                    var attachedHardwareItem = previouslySelected;

                    var grid = new ControllerRestoreGridItem(true, true, ss.Name, attachedHardwareItem, attachedHardwareItems);
                    controllerRestoreGridItems.Add(grid);
                }
            }
        }



        /// <summary>
        /// Opens the 'dialog' that lets the user reselect hardware if they want, or accept the hardware selections we have come up with.
        /// </summary>
        /// <param name="controllerRestoreViewModel">The view model to be associated with the dialog.</param>
        /// <returns>System.Boolean.</returns>
        private bool OpenDialog(ControllerRestoreViewModel controllerRestoreViewModel)
        {
            var view = new ControllerRestoreView(controllerRestoreViewModel);
            view.Owner = Application.Current.MainWindow;

            // The flag is true only while the modal ShowDialog call blocks, and
            // ControllerListChanged checks it before touching the grid.
            dialogIsOpen = true;
            // ShowDialog returns null if no result was set, and that is treated the same as a
            // cancel.
            var wentWell = view.ShowDialog() ?? false;
            dialogIsOpen = false;
            return wentWell;
        }



        /// <summary>
        /// Handles situation of controllers arriving or leaving.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event arguments.</param>
        private void ControllerListChanged(object sender, EventArgs e)
        {
            // Changes outside the dialog are ignored; vm stays null until the first dialog opens.
            if (vm != null && dialogIsOpen)
            {
                // notifications that spin a thread off run into cross-thread status.  Using a 'BeginInvoke' seems to
                // work - if this is running in a thread the dispatcher priority will be ignored and the logic will be
                // executed immediately 
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    RefreshGrids();
                }, DispatcherPriority.Background);
            }
        }



        /// <summary>
        /// Performs any necessary clean-up.
        /// </summary>
        private void CleanUp()
        {
            controllerManager.ControllerListChanged -= ControllerListChanged;
            attachedControllers.Clear();
            controllerRestoreGridItems.Clear();
        }



        /// <summary>
        /// Acquires the specified controller on the specified component.
        /// </summary>
        private void Acquire(IControllerComponent component, IController controller)
        {
            if (controller == null)
            {
                return;
            }
            // One transaction object is created lazily and reused for every direct acquire.
            acquireTransaction = acquireTransaction ?? TransactionManager.TransactionBroker.Create<AcquireControllerTransaction>();
            acquireTransaction.Context = component;
            acquireTransaction.Controller = controller;
            TransactionManager.ExecuteTransaction(acquireTransaction);
        }
    }
}
