/*
 * Runs the platform update inside a progress action so the user sees a status label while it
 * works. The delegate creates an AsyncUpdatePlatformTransaction through the transaction broker,
 * hands it this transaction's Controller, executes its command, and calls TryThrow on it. Any
 * exception is traced and then reported in an error message box on the application's UI thread.
 * DoInvoke itself neither returns nor throws an update failure; the message box is the user's only
 * sign of one.
 */
using System;
using System.Diagnostics;

using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Services;

namespace DortaTor.Csa.DeviceApiSupport.UI.Transactions
{
    public sealed class UpdatePlatformTransaction : Transaction
    {
        private IController controller;
        private IProgressIndicatorService progressIndicatorService;
        private IMessageBoxService messageBoxService;

        public UpdatePlatformTransaction(IProgressIndicatorService progressIndicatorService, IMessageBoxService messageBoxService)
        {
            progressIndicatorService.AssertNotNull(nameof(progressIndicatorService));
            this.progressIndicatorService = progressIndicatorService;
            this.messageBoxService = messageBoxService;
        }

        public IController Controller
        {
            get
            {
                return controller;
            }

            set
            {
                if(controller != value)
                {
                    controller = value;
                }
            }
        }

        protected override void DoInvoke()
        {
            progressIndicatorService.StartProgressAction(delegate(ProgressIndicator pi)
            {
                pi.Label = "Updating platform files.  This may take a while...";
                // The label stays fixed for the whole run, since nothing here reports partial
                // progress.
                pi.IsUpdatingIndicator = false;

                try
                {
                    AsyncUpdatePlatformTransaction transaction = TransactionManager.TransactionBroker.Create<AsyncUpdatePlatformTransaction>();
                    // Controller is read when the delegate runs, so the controller in use is
                    // whichever one is set at that moment.
                    transaction.Controller = Controller;
                    // A failed update is traced and shown to the user.
                    transaction.Command.Execute(null);
                    transaction.TryThrow();
                }
                catch(Exception x)
                {
                    // The trace records the whole exception, while the user sees only the
                    // innermost message from GetBaseException.
                    Trace.WriteLine(x);
                    // The message box is a window, so it is shown on the UI thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => messageBoxService.ShowMessageBox(new MessageBoxParameters($"Updating the platform files failed: {x.GetBaseException().Message}", "Platform Update", MessageBoxButton.OK, MessageBoxImage.Error)));
                }
            });
        }
    }
}
