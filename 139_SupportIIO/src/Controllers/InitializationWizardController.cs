/*
 * Keeps the IIO attribute parameters of an initialization wizard in line with the device.
 * Initialize picks the chip that owns the attributes, caches the wizard's parameters and turns
 * deferred mode off. When the user changes an attribute parameter, Sync writes its value to
 * hardware. Then the whole attribute wizard is rebuilt from a refreshed IIO context if the chip
 * asks for a full refresh; otherwise every attribute parameter is re-read from hardware. The
 * IsRefreshing flag makes the controller ignore change notifications raised by its own updates.
 */
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Transactions;
using System.Collections.Generic;
using System.Linq;
using System;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Evaluation;
using Hardware.IIOSupport;
using Hardware.IIOSupport.InfoClasses;
using Hardware.IIOSupport.Protocol;
using Support.IIO.Models;
using Support.IIO.Boards;
using Support.IIO.Chips;

namespace Support.IIO.Controllers
{
    public class InitializationWizardController : IWizardController, IHasWizardViewModel
    {
        private WizardViewModel wizardViewModel;
        private IEnumerable<WizardStepParameterViewModel> wizardParameters;
        private bool isRefreshing;
        private object lockObj = new object();
        private IIOCaptureChip chip;

        /// <summary>
        /// The WizardViewModel of the current device.
        /// </summary>
        public WizardViewModel WizardViewModel { get => wizardViewModel; }

        /// <summary>
        /// Whether or not the parameter control list is being refreshed.
        /// </summary>
        public bool IsRefreshing
        {
            get => isRefreshing;
            protected set => isRefreshing = value;
        }

        public virtual void Dispose(WizardViewModel wizard)
        {

        }

        /// <summary>
        /// The wizard action only re-reads all attribute values from hardware.
        /// </summary>
        public virtual bool ExecuteWizardAction(WizardViewModel wizard)
        {
            RefreshParameters();
            return true;
        }

        public virtual void Initialize(WizardViewModel wizard)
        {
            if(wizard.Device is TinyiiodBoard)
            {
                // On TinyIIOd boards, attributes belong to the SystemConfig child. If there is
                // none, chip is null and ParameterDataChanged only re-reads values.
                chip = wizard.Device.Children.OfType<SystemConfig>().FirstOrDefault();
            } 
            else
            {
                // For other devices the device itself is the chip; the cast gives null if it is
                // not an IIOCaptureChip.
                chip = wizard.Device as IIOCaptureChip;
            }
            wizardViewModel = wizard;
            // SelectMany is deferred, so the steps are enumerated again on every refresh rather
            // than copied here.
            wizardParameters = wizardViewModel.Steps.SelectMany(x => x.Parameters);
            wizard.ApplyDeferredMode(false);
        }

        /// <summary>
        /// Handles when a parameter is changed in the Wizard.
        /// </summary>
        /// <param name="wizardParameterVM">The parameter that changed.</param>
        public virtual void ParameterDataChanged(WizardStepParameterViewModel wizardParameterVM)
        {
            // Changes raised while a refresh or Sync is in progress stop here, which keeps a
            // refresh from triggering itself.
            if (!IsRefreshing)
            {
                if (wizardParameterVM.ParameterViewModel.Parameter is IIOAttributeParameter attributeParameter)
                {
                    try
                    {
                        // Sync writes the value and stores the read-back, which can raise another
                        // change notification; the flag turns that one into a no-op.
                        IsRefreshing = true;
                        attributeParameter.Sync();
                    }
                    finally
                    {
                        IsRefreshing = false;
                    }
                }
                // With no chip, or when the chip does not ask for a full refresh, only values are
                // re-read.
                if (chip != null && chip.DoFullInitWizardRefresh)
                {
                    RefreshAttributes();
                } 
                else
                {
                    RefreshParameters();
                }
            }
        }

        /// <summary>
        /// Triggers a workflow to refresh the actual values of the attribute parameters.
        /// </summary>
        public void RefreshParameters()
        {
            // The lock keeps two refreshes from walking the parameters at the same time.
            lock(lockObj)
            {
                try
                {
                    IsRefreshing = true;
                    foreach (var paramViewModel in wizardParameters)
                    {
                        if (paramViewModel.ParameterViewModel.Parameter is IIOAttributeParameter attributeParameter)
                        {
                            // GetData at Hardware level reads the attribute from the device and
                            // stores it at that level.
                            var voltage = attributeParameter.GetData(DeviceDataLevel.Hardware);
                            // Only differing values are pushed. The comparison is ordinal, so
                            // "1000" and "1000.0" count as different.
                            if (!voltage.EqualsOrdinal(attributeParameter.Data))
                            {
                                paramViewModel.SetParameterValue(voltage);
                            }
                        }
                    }
                } catch(Exception e)
                {
                    // Only the stack trace is logged and the error is swallowed, so parameters
                    // after the failing one are not refreshed.
                    TraceLogger.WriteLine($"Failed to refresh attribute parameters: {e.StackTrace}");
                }
                finally
                {
                    IsRefreshing = false;
                }
            }
        }

        /// <summary>
        /// Requires a chip. RefreshContext asks the handler for a new context, which is checked for
        /// errors and for null before the chip rebuilds its attribute wizard from it.
        /// </summary>
        protected virtual void RefreshAttributes()
        {
            var contextHandler = chip.LookupHandler(SupportedIIOHandlers.GetIIOContext) as GetIIOContextHandler;
            contextHandler.RefreshContext = true;
            TransactionManager.ExecuteTransaction(contextHandler);
            contextHandler.TryThrow();
            contextHandler.TryGetResult(out IIOContext newContext);
            newContext.AssertNotNull(nameof(newContext));
            chip.RecreateAttributeWizard(newContext);
        }

        public virtual object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        public virtual bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }
    }
}
