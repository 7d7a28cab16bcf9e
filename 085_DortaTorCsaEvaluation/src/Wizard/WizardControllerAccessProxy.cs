using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.ThreadSafe;

namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// A wrapper for an <see cref="IWizardController"/> with an device on which to acquire access before proxying calls.
    /// </summary>
    public class WizardControllerAccessProxy : INonProxiedWizardController, IWizardClickProcessor, IHasWizardViewModel
    {
        private readonly IWizardController wizardController;
        private readonly IWizardClickProcessor clickProcessor;
        private readonly IAccessControlledResource accessControlDevice;

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardControllerAccessProxy"/>
        /// class.
        /// </summary>
        /// <param name="wizardController"><see cref="IWizardController"/> to proxy.</param>
        /// <param name="device">Device on which to acquire access before proxying call.</param>
        public WizardControllerAccessProxy(IWizardController wizardController, IDevice device)
        {
            wizardController.AssertNotNull(nameof(wizardController));
            device.AssertNotNull(nameof(device));

            this.wizardController = wizardController;
            // Either cast may give null. Without a click processor, ProcessButtonClick returns
            // false. Without an access-controlled device, calls pass straight through unlocked.
            this.clickProcessor = this.wizardController as IWizardClickProcessor;
            this.accessControlDevice = device as IAccessControlledResource;
        }

        /// <inheritdoc cref="IHasWizardViewModel"/>
        public WizardViewModel WizardViewModel { get; private set; }

        /// <inheritdoc />
        public void Initialize(WizardViewModel wizard)
        {
            // store the wizardviewmodel so we can have access to it
            this.WizardViewModel = wizard;

            // if deserialized workflow, determine if we need to be cautious about updating parameter values
            IDeviceParameter deserializedParameter = null;
            // A missing device, parameter collection or flag parameter leaves deserialized false,
            // so the three blocks below are skipped.
            this.WizardViewModel.Device?.Parameters?.TryGetParameter("virtual-parameter-wasdeserialized", out deserializedParameter);

            var deserialized = deserializedParameter != null
                ? deserializedParameter.Data.SafeCast<bool>()
                : false;

            // when deserialized, we don't want the actual parameter to receive a value update on wizardcontroller.initialize only widget's property value
            if (deserialized)
            {
                // Value updates must be blocked before the controller's Initialize runs. That way
                // Initialize only sets widget values and does not overwrite restored parameter
                // data.
                this.WizardViewModel.Steps.ForEach(s => s.Parameters.ForEach(p => { p.ParameterViewModel.DoNotAllowValueUpdate = true; }));
            }

            this.wizardController.Initialize(wizard);

            // notify the controller about each parameter whose software value differs from its default value
            if (deserialized)
            {
                // Only parameters whose software value differs from the default are passed on.
                // These calls go to the inner controller directly, without the write access that
                // ParameterDataChanged takes.
                this.WizardViewModel.Steps.ForEach(s => s.Parameters.ForEach(p =>
                {
                    var sWValue = p.ParameterViewModel.Parameter.GetData(DeviceDataLevel.Software);
                    var dValue = p.ParameterViewModel.Parameter.GetData(DeviceDataLevel.Default);

                    if (!sWValue.Equals(dValue))
                    {
                        // enforces revalidation or recheck of enabled state depending on current value/loaded settings
                        this.wizardController.ParameterDataChanged(p);
                    }
                }));
            }

            // enable all the the property updates again, s.t. updates on the device's current parameter values are allowed when shown in the wizard's ui
            if (deserialized)
            {
                // Updates are re-enabled only after the notifications above, so those
                // notifications also leave the device values untouched.
                this.WizardViewModel.Steps.ForEach(s => s.Parameters.ForEach(p => { p.ParameterViewModel.DoNotAllowValueUpdate = false; }));
            }
        }

        /// <inheritdoc />
        public void Dispose(WizardViewModel wizard)
        {
            // The argument is passed on, not the stored WizardViewModel; the stored reference is
            // cleared afterwards.
            wizardController.Dispose(wizard);

            this.WizardViewModel = null;
        }

        /// <inheritdoc />
        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            // if proxying to a real IDevice
            if (this.accessControlDevice != null)
            {
                // The using block releases access even when the controller throws.
                using (this.accessControlDevice.AccessControl.GetAccess(AccessLevel.Write, -1))
                {
                    wizardController.ParameterDataChanged(parameter);
                }
            }
            else
            {
                wizardController.ParameterDataChanged(parameter);
            }

        }

        /// <inheritdoc />
        public bool ValidateStep(WizardStepViewModel step)
        {
            if (this.accessControlDevice != null)
            {
                // if proxying to a real IDevice
                using (this.accessControlDevice.AccessControl.GetAccess(AccessLevel.Write, -1))
                {
                    return wizardController.ValidateStep(step);
                }
            }
            else
            {
                return wizardController.ValidateStep(step);
            }
        }

        /// <inheritdoc />
        public object StepControl(WizardStepViewModel step)
        {
            // StepControl is forwarded without taking device access.
            return wizardController.StepControl(step);
        }

        /// <inheritdoc />
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            // Access is taken with the single-argument GetAccess overload, unlike
            // ParameterDataChanged and ValidateStep.
            if (this.accessControlDevice != null)
            {
                // if proxying to a real IDevice
                using (this.accessControlDevice.AccessControl.GetAccess(AccessLevel.Write))
                {
                    return wizardController.ExecuteWizardAction(wizard);
                }
            }
            else
            {
                return wizardController.ExecuteWizardAction(wizard);
            }
        }

        /// <inheritdoc />
        public bool ProcessButtonClick(WizardViewModel wizard, WizardButtonViewModel button)
        {
            // False when the wrapped controller does not process clicks.
            return this.clickProcessor?.ProcessButtonClick(wizard, button) ?? false;
        }
    }
}
