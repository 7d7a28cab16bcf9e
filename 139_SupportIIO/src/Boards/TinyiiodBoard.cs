/*
 * Manages an IIO evaluation board: it creates four boolean state parameters, makes sure an
 * initialization wizard exists, and can turn that wizard into a firmware-selection wizard or a
 * system-configuration wizard. Firmware is flashed by running the FirmwareLoad protocol handler as
 * a transaction. When an IIO context lists a device named "system_config", the board finds or
 * creates a SystemConfig child chip and initializes it from the context. It then copies that
 * chip's init wizard steps into its own init wizard. The chip found or created is kept in a field,
 * so RecreateSystemConfig only works after HandleSystemConfigFoundInContext has stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.Loader;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.PluginSupport;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;

using Hardware.IIOSupport;
using Hardware.IIOSupport.Protocol;
using Support.IIO.Controllers;
using Hardware.IIOSupport.InfoClasses;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;

namespace Support.IIO.Boards
{
    /// <summary>
    ///   <para>chip generic to TinyiiodBoard.</para>
    /// </summary>
    public class TinyiiodBoard : BoardBase
    {
        /// <summary>
        /// Obtained from PluginSupport in the first constructor and used by InitializeParameters to
        /// create the board's boolean parameters.
        /// </summary>
        private VirtualParameterSupport parameterSupport;
        private BindingSupport bindingSupport;
        private IMessageBoxService messageBox;
        /// <summary>
        /// Kept in addition to being passed to the base class, so HandleSystemConfigFoundInContext
        /// can create a SystemConfig chip on demand.
        /// </summary>
        IChipFactory chipFactory;
        // member variables needed to properly react when the IIO context is changed via tinyiiod-firmware download
        bool isSystemConfigHandled = false;
        /// <summary>
        /// Holds the SystemConfig chip found or created by HandleSystemConfigFoundInContext; it
        /// stays null until a context containing "system_config" has been handled.
        /// </summary>
        SystemConfig systemConfigChip = null;


        // constructors

        /// <summary>
        ///  <para> Creates a new TinyiiodBoard. </para>
        ///  </summary>
        ///
        public TinyiiodBoard(IChipFactory chipFactory)
            : base(chipFactory)
        {
            this.chipFactory = chipFactory;
            parameterSupport = PluginSupport.GetParameterSupport(this);
            bindingSupport = PluginSupport.GetBindingSupport(this);
        }

        /// <summary>
        /// Chains to the first constructor so that parameter and binding support are set up before
        /// the message box service is stored.
        /// </summary>
        public TinyiiodBoard(IChipFactory chipFactory, IMessageBoxService msgBox)
         : this(chipFactory)
        {
            this.messageBox = msgBox;
        }

        /// <summary>
        /// An interface through which messages boxes can be used to inform the user.
        /// </summary>
        public IMessageBoxService MessageBox
        {
            get { return messageBox; }
        }

        /// <summary>
        /// When set to true, HandleSystemConfigFoundInContext skips finding and creating the chip
        /// and returns true; nothing in this class sets it itself.
        /// </summary>
        public bool IsHandledSystemConfig
        {
            get { return isSystemConfigHandled; }
            set { isSystemConfigHandled = value; }
        }


        // methods and functions

        /// <summary>
        /// Creates the boolean parameters of the device.
        /// </summary>
        protected override void InitializeParameters()
        {
            this.parameterSupport.CreateBooleanParameter("IsInitialized", false);
            this.parameterSupport.CreateBooleanParameter("firmwarematch", false);
            this.parameterSupport.CreateBooleanParameter("firmwarenonstandard", false);
            this.parameterSupport.CreateBooleanParameter("genericinitialized", false);
            // Called after all four parameters exist, so the refresh sees every one of them.
            this.InternalParameterBindings.RefreshBindings();
        }

        protected override void GenerateWizards()
        {
            // Checks for an existing init wizard first, so repeated calls never add a second one.
            var initWizard = this.Wizards.Any(w => w.IsInitializationWizard);

            if (!initWizard)
            {
                Wizard wizard = new Wizard("initwizard", "System Config", 300, WizardNavigationSequence.Random, true)
                {
                    ShowInitSubmitButton = true,
                };
                // Uses the same label that DoHandleSystemConfig sets, so the button reads the same
                // before and after a SystemConfig is found.
                wizard.SubmitButton.Label = "Reconfigure System";
                this.AddWizard(wizard);
            }
        }

        /// <summary>
        /// Each tuple pairs a device parameter with its description; for example, two tuples give
        /// one "Firmware Select" step with two parameters.
        /// </summary>
        protected virtual void CreateFirmwareWizard(Func<string> firmwareFileSelector, params (IDeviceParameter parameter, string description)[] firmwareSelectParameters)
        {
            // With null or no parameters, only a log line is written and the existing wizards are
            // left untouched.
            if (firmwareSelectParameters is null || !firmwareSelectParameters.Any())
            {
                TraceLogger.WriteLine($"Could not create the firmware wizard. No Firmware select parameters were provided.");
                return;
            }
            // Builds each wizard parameter from the device parameter's unique id, the given
            // description and the widget's text; the sequence is evaluated lazily, at the ToArray
            // call below.
            var wizardSelectParameters = firmwareSelectParameters.Select(p => new WizardStepParameter(p.parameter.UniqueId, p.description, p.parameter.Widget.ToString(), false, "3"));

            // Reuses the board's init wizard when one exists; only when there is none is a new
            // wizard created, with its own id.
            var firmware = this.Wizards.FirstOrDefault(w => w.IsInitializationWizard);
            if (firmware is null)
            {
                firmware = new Wizard("tinyiioFirmwareWizard", "Firmware Config", 300, WizardNavigationSequence.Random, true)
                {
                    ShowInitSubmitButton = true
                };
            }
            else
            {
                firmware.Title = "Firmware Config";
                // Old steps are removed and the old controller is disposed with its view model
                // before the new controller replaces it below.
                firmware.Steps.Clear();
                firmware.Controller.Dispose(firmware.GetWizardViewModel());
            }

            firmware.Steps.Add(new WizardStep(
              "Firmware Select", StepExpandedPreference.Expanded, string.Empty,
              wizardSelectParameters.ToArray()
        ));

            firmware.Controller = new FirmwareWizardController(firmwareFileSelector);

            this.AddWizard(firmware);
            InternalParameterBindings.RefreshBindings();
        }

        /// <summary>
        /// Keeps whatever firmware path the handler already has and sets only ForceReload; the
        /// return value is true when the transaction finished without an exception, and e receives
        /// its ErrorCause either way.
        /// </summary>
        internal bool TryFlashFirmware(bool forceLoad, out Exception e)
        {
            ProtocolHandler transaction = this.LookupHandler(SupportedIIOHandlers.FirmwareLoad);
            transaction.TryConfigure<FirmwareLoadHandler>(
              h => h.ForceReload = forceLoad
            );
            TransactionManager.ExecuteTransaction(transaction);
            e = transaction.ErrorCause;
            return !transaction.HasException;
        }

        /// <summary>
        /// Like the overload above, but also sets the firmware path on the handler before running
        /// the transaction.
        /// </summary>
        internal bool TryFlashFirmware(string firmwarePath, bool forceLoad, out Exception e)
        {
            ProtocolHandler transaction = this.LookupHandler(SupportedIIOHandlers.FirmwareLoad);
            transaction.TryConfigure<FirmwareLoadHandler>(
              h => h.FirmwarePath = firmwarePath,
              h => h.ForceReload = forceLoad
            );
            TransactionManager.ExecuteTransaction(transaction);
            e = transaction.ErrorCause;
            return !transaction.HasException;
        }

        /// <summary>
        /// Removes the initialization wizard if the wizard contains no steps.
        /// </summary>
        public virtual void RemoveUnusedInitWizard()
        {
            var initWizard = this.Wizards.FirstOrDefault(w => w.IsInitializationWizard);
            // An init wizard that still has steps is kept, as is the case where no init wizard
            // exists.
            if (initWizard is not null && !initWizard.Steps.Any())
            {
                this.RemoveWizard(initWizard.Id);
            }
        }

        /// <summary>
        /// Passes the chip stored by an earlier HandleSystemConfigFoundInContext call, so it must
        /// run after one that found or created the chip.
        /// </summary>
        public void RecreateSystemConfig(IIOContext context)
        {
            DoHandleSystemConfig(this.systemConfigChip, context);
        }

        public bool HandleSystemConfigFoundInContext()
        {
            Transaction getContextInformation =
              this.LookupHandler(SupportedIIOHandlers.GetIIOContext);
            // TryThrow lets transaction errors escape as exceptions, so this method returns false
            // only when handling the context fails.
            TransactionManager.ExecuteTransaction(getContextInformation);
            getContextInformation.TryThrow();
            getContextInformation.TryGetResult<IIOContext>(out var contextInformation);
            // Guards against a transaction that produced no IIOContext result before the context
            // is used.
            contextInformation.AssertNotNull(nameof(contextInformation));

            if (!HandleSystemConfigFoundInContext(contextInformation))
            {
                TraceLogger.WriteLine("SystemConfig device found in the Context " + contextInformation.Uri + " but failed to handle it properly!");
                return false;
            }

            return true;
        }

        public virtual bool HandleSystemConfigFoundInContext(IIOContext context)
        {
            bool retVal = true;

            // Ordinal, case-sensitive match; a context without a "system_config" device returns
            // true and changes nothing.
            if (context.Devices.Any(d => d.Name.EqualsOrdinal("system_config")))
            {
                if (!this.isSystemConfigHandled)
                {
                    // Prefers an existing SystemConfig child, so handling the same context again
                    // does not add a second chip.
                    systemConfigChip = this.ChildDevices.OfType<SystemConfig>().FirstOrDefault();

                    if (systemConfigChip is not null)
                    {
                        TraceLogger.WriteLine("Found existing SystemConfig chip for " + this.Name);
                    }
                    else
                    {
                        // instantiate the subchip from the component repository and add it as child of ourselves
                        ChipBase systemConfigComponent = this.chipFactory.GetChip("Support.IIO.SystemConfig");
                        // The as-cast yields null if the factory's chip is not a SystemConfig,
                        // which leads to the error branch further down.
                        systemConfigChip = systemConfigComponent as SystemConfig;
                        this.AddChild(systemConfigComponent);
                    }

                    if (systemConfigChip is not null)
                    {
                        try
                        {
                            // Any exception from initializing the chip or rebuilding the wizard is
                            // logged and reported as false instead of propagating.
                            DoHandleSystemConfig(systemConfigChip, context);
                        }
                        catch (Exception e)
                        {
                            TraceLogger.WriteLine($"Error in HandleSystemConfigFoundInContext: {e}");
                            retVal = false;
                        }
                    }
                    else
                    {
                        TraceLogger.WriteLine("Could not create a SystemConfig chip! Not found in the component repository!");
                        retVal = false;
                    }
                }
            }

            return retVal;
        }

        protected virtual void DoHandleSystemConfig(SystemConfig configChip, IIOContext context)
        {
            // Initializes the chip first, so its init wizard has steps to copy.
            configChip.Initialize(context);

            // We no longer need the generic init wizard, but it can be used for SystemConfig!
            List<WizardStep> wizardStep = configChip.Wizards.FirstOrDefault(w => w.IsInitializationWizard).Steps;
            // Expects the board to already own an init wizard, as GenerateWizards ensures.
            Wizard initWizard = this.Wizards.FirstOrDefault(w => w.IsInitializationWizard);
            initWizard.Title = "System Config";
            // Clearing before AddRange keeps steps from piling up when this runs again through
            // RecreateSystemConfig.
            initWizard.Steps.Clear();
            // The controller is replaced only once; the new controller is initialized with the
            // previous controller's view model.
            if (initWizard.Controller is not SystemConfigWizardController)
            {
                WizardViewModel oldViewModel = initWizard.GetWizardViewModel();
                initWizard.Controller = new SystemConfigWizardController();
                initWizard.Controller.Initialize(oldViewModel);
            }
            initWizard.ShowInitSubmitButton = true;
            initWizard.SubmitButton.Label = "Reconfigure System";
            initWizard.Steps.AddRange(wizardStep);

            // Removes any parameter with this id from every copied step, leaving the "Reconfigure
            // System" submit button as the control for that action.
            initWizard.Steps.ForEach(s => s.ParametersList.RemoveAll(p => p.Id == "virtual-parameter-reconfigure_system_button"));
            // Refreshes the wizard's view models after its steps have changed.
            initWizard.UpdateWizardViewModels();
        }
    }
}
