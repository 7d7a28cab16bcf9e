using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading;
using DortaTor.Csa;
using DortaTor.Csa.Boards;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Control;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using Support.IIO.Boards;
using Support.IIO.Chips;
using Support.IIO.Models;
using Hardware.IIOSupport;
using Hardware.IIOSupport.InfoClasses;
using Hardware.IIOSupport.Protocol;

namespace Support.IIO.Controllers
{
    /// <summary>
    /// Defines the controller for the EVAL-IIO System Configure wizard
    /// </summary>
    public class SystemConfigWizardController : InitializationWizardController
    {
        private TinyiiodBoard board;
        private SystemConfig reconfigChip;

        /// <summary>
        /// Attribute controller for this wizard
        /// </summary>
        public AttributeController attributeController;

        /// <summary>
        /// Executes the action of a wizard after the finish button has been clicked
        /// </summary>
        /// <param name="wizard">Wizard to be completed</param>
        /// <returns>Whether the wizard action was successfully executed</returns>
        public override bool ExecuteWizardAction(WizardViewModel wizard)
        {
            DeviceSequenceTransaction altConfigure;
            // The reconfigure sequence must exist on the system config chip; without it the board
            // cannot be reconfigured, so the wizard fails loudly instead of finishing silently.
            if (!reconfigChip.Sequences.TryGetSequence(@"SystemConfigReconfigure", out altConfigure))
                throw new InvalidOperationException(@"Could not resolve SystemConfigReconfigure sequence!");

            // TryThrow rethrows any transaction failure, so nothing below runs against a
            // half-reconfigured board.
            TransactionManager.ExecuteTransaction(altConfigure);
            altConfigure.TryThrow();

            // Fixed pause of 1.5 seconds between reconfiguring and re-reading the context; the
            // refresh that follows asks the board for its device tree, so it comes only after this
            // wait.
            Thread.Sleep(1500);
            // Rebuilds the board's system config from a freshly read context, so reconfigChip's
            // ContextInformation is current before it is copied to the capture chips below.
            RefreshSystemConfigChip(board);

            // Runs after the refresh so the chip reacts to the new system state rather than the
            // old one.
            reconfigChip.OnReconfigureSystem();
            // Every capture chip except the system config chip is re-pointed at the new context;
            // each one is updated under its own access lock.
            board.ChildDevices.Except(new SystemConfig[] { reconfigChip }).OfType<IIOCaptureChip>().ForEach(c =>
            {
                using (c.AccessControl.GetAccess(DortaTor.Csa.ThreadSafe.AccessLevel.Write))
                {
                    // The capture chip shares the system config chip's context rather than reading
                    // its own.
                    c.ContextInformation = reconfigChip.ContextInformation;
                    // A fresh AttributeController is built because the device info may have
                    // changed with the new context.
                    c.AttributeController = new AttributeController(c, c.DeviceInfo);
                    // Channels are set up only when the device reports at least one; a null
                    // DeviceInfo or null channel list also skips this.
                    if (c.DeviceInfo?.Channels?.Any() == true)
                        c.SetUpChannels();
                    c.PopulateInitializationWizardAsync();
                }
            });

            // Re-initialising picks up the board and system config chip that may have been
            // recreated by the refresh above.
            Initialize(wizard);
            return true;
        }

        /// <summary>
        /// Called when a wizard parameter value changes
        /// </summary>
        /// <param name="wizardParameterVM">Wizard parameter</param>
        public override void ParameterDataChanged(WizardStepParameterViewModel wizardParameterVM)
        {
            // Parameter changes raised while the wizard is refreshing would otherwise trigger
            // another refresh and re-initialise recursively.
            if (IsRefreshing)
                return;

            base.ParameterDataChanged(wizardParameterVM);

            // Each parameter change reloads the device tree, and the base wizard is then
            // re-initialised so the steps reflect it; this override's Initialize is not called
            // here.
            RefreshSystemConfigChip(board);
            base.Initialize(WizardViewModel);
        }

        /// <summary>
        /// Initializes the wizard.
        /// </summary>
        /// <param name="wizard">Wizard to be associated with</param>
        public override void Initialize(WizardViewModel wizard)
        {
            base.Initialize(wizard);

            // The wizard's device must be a TinyiiodBoard; any other type leaves board null and
            // the next line throws.
            board = wizard.Device as TinyiiodBoard;
            // Null when the board has no SystemConfig child, which later makes ExecuteWizardAction
            // fail.
            reconfigChip = board.Children.OfType<SystemConfig>().FirstOrDefault();

            // Deferred mode is turned off so parameter edits take effect immediately.
            wizard.ApplyDeferredMode(false);
        }

        protected virtual void RefreshSystemConfigChip(TinyiiodBoard board)
        {
            // Refresh the device list
            var getContextHandler = board.LookupHandler(SupportedIIOHandlers.GetIIOContext) as GetIIOContextHandler;
            // Forces the handler to fetch a new context instead of returning a cached one.
            getContextHandler.RefreshContext = true;
            TransactionManager.ExecuteTransaction(getContextHandler);
            getContextHandler.TryThrow();

            // don't get the new context if the handler failed above 
            getContextHandler.TryGetResult(out IIOContext newContext);
            // A successful transaction that still yields no context is treated as an error rather
            // than rebuilding the tree from null.
            newContext.AssertNotNull(nameof(newContext));

            // update the IIO board tree
            board.RecreateSystemConfig(newContext);
        }
    }

    /// <summary>
    /// Defines the controller for the EVAL-IIO Waveform Generator wizard
    /// </summary>
    public class WaveformGenWizardController : IWizardController, IHasWizardViewModel
    {
        private WizardViewModel wizardViewModel;

        public WizardViewModel WizardViewModel => wizardViewModel;

        /// <summary>
        /// Endpoint that is called when the controller is associated with a wizard
        /// </summary>
        /// <param name="wizard">Wizard to be associated with</param>
        public void Initialize(WizardViewModel wizard)
        {
            // Kept so WizardViewModel can expose the wizard to callers.
            wizardViewModel = wizard;

            // Make it so that all the parameters in this wizard will be read and written immediately instead of after the conditions on the wizard steps are satisfied
            wizard.Steps.SelectMany(s => s.Parameters).ToList().ForEach(p =>
            {
                // Both reads and writes are made immediate for every parameter of every step.
                p.ParameterViewModel.DeferredRead = false;
                p.ParameterViewModel.DeferredWrite = false;
            });
        }

        /// <summary>
        /// Called whenever a parameter is modified on a step's widget.
        /// </summary>
        /// <param name="parameter">Parameter that was changed</param>
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
        }

        /// <summary>
        /// Called when a wizard step is validated.
        /// </summary>
        /// <param name="step">Wizard step to validate</param>
        /// <returns>True when the step should be validated</returns>
        public bool ValidateStep(WizardStepViewModel step)
        {
            // No step conditions apply, since parameters take effect as soon as they change.
            return true;
        }
        
        /// <summary>
        /// Gets the control for a given wizard step.
        /// </summary>
        /// <returns>Control for a given step</returns>
        /// <param name="step">Wizard step to query control</param>
        public object StepControl(WizardStepViewModel step)
        {
            // Null means no custom control is supplied for any step.
            return null;
        }

        /// <summary>
        /// Executes the action of a wizard after the finish button has been clicked
        /// </summary>
        /// <param name="wizard">Wizard to be completed</param>
        /// <returns>Whether the wizard action was successfully executed</returns>
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            // Nothing to do on finish because every write already happened when the value changed.
            return true;
        }

        /// <summary>
        /// Cleans up this controller when the associated wizard is closed or loaded with a different controller.
        /// </summary>
        /// <param name="wizard">Associated wizard that is being disposed</param>
        public void Dispose(WizardViewModel wizard)
        {
        }
    }

    /// <summary>
    /// A wrapper class for the IIO protocol handlers that manage attributes
    /// </summary>
    public class AttributeController
    {
        /// <summary>
        /// Creates a new instance of <see cref="AttributeController"/>
        /// </summary>
        /// <param name="device">Device that this controller exists on</param>
        /// <param name="deviceInfo">IIODevice that this controller's device exists on</param>
        public AttributeController(IDevice device, IIODevice deviceInfo)
        {
            Device = device;
            DeviceInfo = deviceInfo;
        }

        #region Properties

        /// <summary>
        /// Device that this information exists on
        /// </summary>
        public IDevice Device { get; }

        /// <summary>
        /// The IIO device that this attribute is part of
        /// </summary>
        public IIODevice DeviceInfo { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Creates an instance of an <see cref="IIOAttributeParameter"/>
        /// </summary>
        /// <param name="attribute">IIO Attribute that the generated parameter will reference</param>
        /// <returns>New instance of an <see cref="IIOAttributeParameter"/> reference <see cref="IIOAttribute"/></returns>
        public IIOAttributeParameter GenerateAttributeInfo(IIOAttribute attribute)
        {
            IValidator<string> validator;
            Widgets widget;

            // Attributes with options cost an extra read of the options attribute; plain
            // attributes get a free-text box with no validation.
            if (attribute.HasOptions)
            {
                GetValidatorForAvailableOptions(attribute, out validator, out widget);
            }
            else
            {
                validator = new EmptyValidator<string>();
                widget = Widgets.TextBox;
            }

            // Channel attributes are prefixed with the channel name, or its ID when the name is
            // blank, so identical attribute names on different channels stay distinct, e.g.
            // channel "voltage0" with attribute "scale" gives "voltage0_scale".
            var parameterName = attribute.IsChannelAttribute
                ? (string.IsNullOrWhiteSpace(attribute.Channel.Name) ? attribute.Channel.ID : attribute.Channel.Name) + "_" + attribute.Name
                : attribute.Name;

            return new IIOAttributeParameter(this, attribute, parameterName, validator, widget);
        }

        /// <summary>
        /// Reads the value of an IIO attribute
        /// </summary>
        /// <param name="attribute">Attribute to read</param>
        /// <returns>The current value of the IIO attribute</returns>
        public string ReadAttributeValue(IIOAttribute attribute)
        {
            var protocolHandler = Device.LookupHandler(SupportedIIOHandlers.ReadStringAttribute);
            protocolHandler.TryConfigure<ReadAttributeHandler<string>>(h => h.Attribute = attribute);
            
            // Silent so routine reads do not surface as user-visible transactions; failures still
            // throw via TryThrow.
            protocolHandler.IsSilent = true;
            TransactionManager.ExecuteTransaction(protocolHandler);
            protocolHandler.TryThrow();

            // Null when the handler does not produce a string result.
            return (protocolHandler as ITransactionResult<string>)?.Result;
        }

        /// <summary>
        /// Writes a value to an IIO attribute
        /// </summary>
        /// <param name="attribute">Attribute to write</param>
        /// <param name="data">Value to store in the attribute</param>
        public void WriteAttributeValue(IIOAttribute attribute, string data)
        {
            var protocolHandler = Device.LookupHandler(SupportedIIOHandlers.WriteStringAttribute);
            protocolHandler.TryConfigure<WriteAttributeHandler<string>>(h =>
            {
                h.Attribute = attribute;
                h.WriteValue = data;
            });

            // Silent like reads; errors still propagate through TryThrow.
            protocolHandler.IsSilent = true;
            TransactionManager.ExecuteTransaction(protocolHandler);
            protocolHandler.TryThrow();
        }
        #endregion

        #region Helper Methods

        private void GetValidatorForAvailableOptions(IIOAttribute attribute, out IValidator<string> validator, out Widgets widget)
        {
            string attributeOptions = ReadAttributeValue(attribute.OptionsAttribute);
            List<string> entries;

            // Check first to see whether this is a range
            if (attributeOptions.StartsWith(@"[") && attributeOptions.EndsWith(@"]"))
            {
                // A range is written as three whitespace-separated values in brackets and is read
                // as first, step, last; e.g. "[0 1 100]" gives min 0, step 1, max 100. The
                // validator receives them as (entries[0], entries[2], entries[1]).
                attributeOptions = attributeOptions.Substring(1, attributeOptions.Length - 2); // Strip the [ ]
                // Split keeps empty entries, so repeated spaces would shift the indices used
                // below.
                entries = attributeOptions.Split(new char[] { ' ', '\t' }).ToList();
                validator = new IIORangeValidator(entries[0], entries[2], entries[1]);
                widget = Widgets.Slider;
            }
            else
            { 
                // A non-bracketed option string is a list of allowed values, e.g. "low high" gives
                // two entries.
                entries = attributeOptions.Split(new char[] { ' ', '\t' }).ToList();
                widget = Widgets.ComboBox;
     
                // Current value is read before the validator is built.
                var currentValue = ReadAttributeValue(attribute);
                // Channel attributes and device attributes use separate friendly-name tables; null
                // when the device is not an IIOCaptureChip.
                var allEnumerations = attribute.Channel is IIOChannel ? (Device as IIOCaptureChip)?.AttributeEnumerationElements : (Device as IIOCaptureChip)?.DeviceAttributeEnumerationElements;
                IEnumerable<EnumerationElement<string>> allowedEnumerations;

                // Look up the friendly enumerations for this attribute if they exist
                if ((Device is IIOCaptureChip chip) && allEnumerations.TryGetValue(attribute.Name, out string[] friendlyElements))
                    allowedEnumerations = entries.Select((string v, int i) => new EnumerationElement<string>(v, friendlyElements[i]));
                else 
                    allowedEnumerations = entries.Select((v) => new EnumerationElement<string>(v, v));

                // Add a virtual enumeration validator so that the widget auto populates with the available options
                validator = new VirtualEnumerationValidator<string>(allowedEnumerations);
            }
        }

        #endregion
    }
}
