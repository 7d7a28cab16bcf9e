/*
 * Offers a platform-update command only when the assigned controller provides an IPlatformUpdater
 * resource. Assigning a different controller queries it again. The command is set when the
 * resource is found and cleared otherwise, including when the query times out. The command reuses
 * one UpdatePlatformTransaction created in the constructor and points it at the current controller
 * before executing it.
 */
using DortaTor.Csa.DeviceApiSupport.UI.Transactions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UI.ViewModels;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Controls;
using DortaTor.EvalClient;
using System;
using System.Windows.Input;

namespace DortaTor.Csa.DeviceApiSupport
{
    public sealed class PlatformUpdaterViewModel : ViewModelBase, IPlatformUpdaterViewModel
    {
        public PlatformUpdaterViewModel()
        {
            this.updateTransaction = TransactionManager.TransactionBroker.Create<UpdatePlatformTransaction>();
        }

        public IController Controller
        {
            get
            {
                return this.controller;
            }
            set
            {
                // Assigning the same instance again does not query the controller again.
                if (!object.ReferenceEquals(this.controller, value))
                {
                    this.controller = value;
                    this.InitializeFromController();
                }
            }
        }

        public bool HasPlatformUpdateCommand
        {
            get
            {
                return this.PlatformUpdateCommand != null;
            }
        }
        public ICommand PlatformUpdateCommand
        {
            get
            {
                return this.platformUpdateCommand;
            }
            private set
            {
                if (!object.ReferenceEquals(this.platformUpdateCommand, value))
                {
                    this.platformUpdateCommand = value;
                    // Both PlatformUpdateCommand and HasPlatformUpdateCommand are notified.
                    this.OnPropertyChanged("PlatformUpdateCommand");
                    this.OnPropertyChanged("HasPlatformUpdateCommand");
                }
            }
        }

        private void InitializeFromController()
        {
            // A null controller, or one that is not an IControllerResourceProvider, leaves no
            // command.
            IControllerResourceProvider controllerResource = this.controller as IControllerResourceProvider;
            if (controllerResource != null)
            {
                try
                {
                    IPlatformUpdater updaterResource;
                    if (controllerResource.TryGetResourceInterface<IPlatformUpdater>(out updaterResource))
                    {
                        // The command can always execute. It reads this.controller at execution
                        // time, so it targets whatever Controller holds when invoked, and the same
                        // transaction object is reused on every run.
                        this.PlatformUpdateCommand = new Command(this, o => true, o => {
                            this.updateTransaction.Controller = this.controller;
                            this.updateTransaction.Command.Execute(null);
                            });
                    }
                    else
                    {
                        this.PlatformUpdateCommand = null;
                    }
                }
                catch (TimeoutException te)
                {
                    // A timeout while querying the resource is written to the console and handled
                    // as if no updater were available.
                    this.PlatformUpdateCommand = null;
                    Console.WriteLine(te);
                }
            }
            else
            {
                this.PlatformUpdateCommand = null;
            }
        }

        /// <summary>
        /// The transaction is created once per view model and shared by every command built from
        /// any controller.
        /// </summary>
        private readonly UpdatePlatformTransaction updateTransaction;
        private IController controller;
        private ICommand platformUpdateCommand;
    }
}
