using System;
using System.Diagnostics;

using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Services;

namespace DortaTor.Csa.DeviceApiSupport.UI.Transactions
{
    /// <summary>
    /// Runs the platform update inside a progress action so the user sees a label while it works.
    /// </summary>
    public sealed class UpdatePlatformTransaction : Transaction
    {
        private IController controller;
        private IProgressIndicatorService progressIndicatorService;

        public UpdatePlatformTransaction(IProgressIndicatorService progressIndicatorService)
        {
            progressIndicatorService.AssertNotNull(nameof(progressIndicatorService));
            this.progressIndicatorService = progressIndicatorService;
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
                // Turned off here, so the indicator does not show measured progress for this work.
                pi.IsUpdatingIndicator = false;

                try
                {
                    AsyncUpdatePlatformTransaction transaction = TransactionManager.TransactionBroker.Create<AsyncUpdatePlatformTransaction>();
                    transaction.Controller = Controller;
                    // Failures are only traced, never shown; the caller sees this transaction as
                    // finished even when the update threw.
                    transaction.Command.Execute(null);
                }
                catch(Exception x)
                {
                    Trace.WriteLine(x);
                }
            });
        }
    }
}
