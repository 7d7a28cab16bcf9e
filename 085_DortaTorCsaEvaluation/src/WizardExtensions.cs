/*
 * Extension helpers for the wizard layer: finding a step parameter by id, reading and writing its
 * typed value, recording and clearing its validation messages, and reaching or rebuilding the view
 * model behind a wizard's controller. Parameter lookup always matches ids without regard to case
 * and takes the first match. The typed accessors route through GetDeviceParameterViewModel, so a
 * type mismatch fails there before any value is read or written. All validation helpers use the
 * same owner and the ParameterValue key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation
{
    /// <summary>
    /// Useful extensions for wizard components.
    /// </summary>
    public static class WizardExtensions
    {
        /// <summary>
        /// Returns null when no parameter has the id, because the null-conditional access passes
        /// the missing view model through; a parameter of the wrong type still throws.
        /// </summary>
        public static IDeviceParameter<T> GetDeviceParameter<T>(this IEnumerable<WizardStepParameterViewModel> parameters, string id) where T : IEquatable<T>, IComparable<T>
        {
            ExceptionHelpers.AssertParameterNotNull(parameters, nameof(parameters));
            ExceptionHelpers.AssertParameterNotNull(id, nameof(id));

            return parameters.GetDeviceParameterViewModel<T>(id)?.Parameter;
        }

        public static DeviceParameterViewModel<T> GetDeviceParameterViewModel<T>(this IEnumerable<WizardStepParameterViewModel> parameters, string id) where T : IEquatable<T>, IComparable<T>
        {
            ExceptionHelpers.AssertParameterNotNull(parameters, nameof(parameters));
            ExceptionHelpers.AssertParameterNotNull(id, nameof(id));

            // If ids repeat, only the first match in enumeration order is ever returned.
            var vm = parameters.Where(p => id.EqualsIgnoreCase(p.Id)).Select(p => p.ParameterViewModel).FirstOrDefault();
            var vmt = vm as DeviceParameterViewModel<T>;
            // A missing id gives null. Only a view model that exists but has another type is an
            // error, which is logged as a plugin-load validation message and then thrown.
            if (vm != null && vmt == null)
            {
                var errorMsg = $"Parameter {id} exists but it is of type {vm.Parameter.DataType} and not of type {typeof (T)}";
                LoadPluginValidationProvider.AddMessage("Wizard", ValidationMessageType.Error, ValidationMessageCode.Error, errorMsg);
                throw new InvalidOperationException(errorMsg);
            }

            return vmt;
        }

        public static WizardStepParameterViewModel GetWizardParameter(this IEnumerable<WizardStepParameterViewModel> parameters, string id)
        {
            ExceptionHelpers.AssertParameterNotNull(parameters, nameof(parameters));
            ExceptionHelpers.AssertParameterNotNull(id, nameof(id));

            // Unlike the generic lookup above, a missing id here throws instead of returning null.
            var result = parameters.FirstOrDefault(p => id.EqualsIgnoreCase(p.Id));
            if (result == null)
                throw new KeyNotFoundException($"Parameter with id={id} does not belong to the wizard");

            return result;
        }

        public static DeviceParameterViewModel<T> GetDeviceParameterViewModel<T>(this WizardStepParameterViewModel parameter) where T : IEquatable<T>, IComparable<T>
        {
            ExceptionHelpers.AssertParameterNotNull(parameter, nameof(parameter));
            // Generic classes are invariant, so the type must match exactly: a parameter typed as
            // int requested as double fails here even though the value could convert.
            var p = parameter.ParameterViewModel as DeviceParameterViewModel<T>;
            if (p == null)
                throw new InvalidCastException($"Parameter {parameter.Id} is of type {parameter.ParameterViewModel.Parameter.DataType.FullName}, not {typeof (T).FullName}");

            return p;
        }

        /// <summary>
        /// Throws InvalidCastException when T is not the parameter's exact type.
        /// </summary>
        public static T GetParameterValue<T>(this WizardStepParameterViewModel parameter) where T : IEquatable<T>, IComparable<T>
        {
            var vm = parameter.GetDeviceParameterViewModel<T>();
            return vm.ParameterValue;
        }

        public static void SetParameterValue<T>(this WizardStepParameterViewModel parameter, T value) where T : IEquatable<T>, IComparable<T>
        {
            var vm = parameter.GetDeviceParameterViewModel<T>();
            vm.ParameterValue = value;
        }

        /// <summary>
        /// The error is stored against the parameter's view model under ParameterValue, then
        /// OnErrorChanged is raised. A null or empty message throws before anything is stored.
        /// </summary>
        public static void AddValidationError(this WizardStepParameterViewModel wizardStepParameterViewModel,
            ValidationMessageCode code, string message)
        {
            wizardStepParameterViewModel.AssertNotNull(nameof(wizardStepParameterViewModel));
            message.AssertNotNullOrEmpty(nameof(message));
            wizardStepParameterViewModel.Validation.AddError(wizardStepParameterViewModel.ParameterViewModel, "ParameterValue", code, message);
            wizardStepParameterViewModel.OnErrorChanged();
        }

        /// <summary>
        /// Same as AddValidationError, except the message is stored as a Warning.
        /// </summary>
        public static void AddValidationWarning(this WizardStepParameterViewModel wizardStepParameterViewModel,
           ValidationMessageCode code, string message)
        {
            wizardStepParameterViewModel.AssertNotNull(nameof(wizardStepParameterViewModel));
            message.AssertNotNullOrEmpty(nameof(message));
            wizardStepParameterViewModel.Validation.AddMessage(wizardStepParameterViewModel.ParameterViewModel,
                "ParameterValue", ValidationMessageType.Warning, code, message);
            wizardStepParameterViewModel.OnErrorChanged();
        }

        /// <summary>
        /// Same pattern again, with the message stored as Info.
        /// </summary>
        public static void AddValidationInformation(this WizardStepParameterViewModel wizardStepParameterViewModel,
           ValidationMessageCode code, string message)
        {
            wizardStepParameterViewModel.AssertNotNull(nameof(wizardStepParameterViewModel));
            message.AssertNotNullOrEmpty(nameof(message));
            wizardStepParameterViewModel.Validation.AddMessage(wizardStepParameterViewModel.ParameterViewModel,
                "ParameterValue", ValidationMessageType.Info, code, message);
            wizardStepParameterViewModel.OnErrorChanged();
        }

        /// <summary>
        /// Clears entries for the same owner and key that the Add methods write, then raises
        /// OnErrorChanged so the change is reported just as it is for additions.
        /// </summary>
        public static void ClearErrors(this WizardStepParameterViewModel wizardStepParameterViewModel)
        {
            wizardStepParameterViewModel.AssertNotNull(nameof(wizardStepParameterViewModel));
            wizardStepParameterViewModel.Validation.ClearErrors(wizardStepParameterViewModel.ParameterViewModel, "ParameterValue");
            wizardStepParameterViewModel.OnErrorChanged();
        }

        public static void ClearMessages(this WizardStepParameterViewModel wizardStepParameterViewModel)
        {
            wizardStepParameterViewModel.AssertNotNull(nameof(wizardStepParameterViewModel));
            wizardStepParameterViewModel.Validation.ClearMessages(wizardStepParameterViewModel.ParameterViewModel, "ParameterValue");
            wizardStepParameterViewModel.OnErrorChanged();
        }

        /// <summary>
        /// This overload limits clearing to messages of the given type.
        /// </summary>
        public static void ClearMessages(this WizardStepParameterViewModel wizardStepParameterViewModel, ValidationMessageType type)
        {
            wizardStepParameterViewModel.AssertNotNull(nameof(wizardStepParameterViewModel));
            wizardStepParameterViewModel.Validation.ClearMessagesForOwner(type, wizardStepParameterViewModel.ParameterViewModel, "ParameterValue");
            wizardStepParameterViewModel.OnErrorChanged();
        }

        public static WizardStepParameterViewModel GetParameter(this WizardViewModel wizardViewModel, string id)
        {
            // Flattens every step's parameters in step order, so an id that appears in two steps
            // resolves to the earlier step; an unknown id throws KeyNotFoundException.
            return wizardViewModel.Steps.SelectMany(s => s.Parameters).GetWizardParameter(id);
        }


        public static bool UpdateWizardViewModels(this Wizard.Wizard updatedWizard)
        {
            updatedWizard.AssertNotNull(nameof(updatedWizard));
            // A controller that does not implement IHasWizardViewModel, or that has no view model,
            // makes the method return false without changing anything.
            var vm = (updatedWizard.Controller as IHasWizardViewModel)?.WizardViewModel;
            if (vm != null)
            {
                // The existing steps are cleared first, then rebuilt with one view model per
                // wizard step. Each is wrapped around a new WizardStep that copies the name, the
                // expanded-or-collapsed preference, the visibility parameter id and the
                // parameters.
                vm.ClearSteps();
                updatedWizard.Steps.ForEach(
                    wizStep =>
                        vm.AddStep(new WizardStepViewModel(vm,
                            new WizardStep(wizStep.Name,
                                wizStep.PreferExpanded ? Wizard.Loader.StepExpandedPreference.Expanded : Wizard.Loader.StepExpandedPreference.Collapsed, wizStep.IsVisibleParameterId,
                                wizStep.Parameters.ToArray()))));
                // The view model's Wizard is set only after its steps have been rebuilt from that
                // wizard.
                vm.Wizard = updatedWizard;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same lookup as UpdateWizardViewModels, but a missing view model throws, with
        /// the wizard id in the message, instead of returning false.
        /// </summary>
        public static WizardViewModel GetWizardViewModel(this Wizard.Wizard wizard)
        {
            wizard.AssertNotNull(nameof(wizard));
            var vm = (wizard.Controller as IHasWizardViewModel)?.WizardViewModel;
            if (vm == null)
                throw new NullReferenceException("WizardViewModel could not be found for Wizard with ID: " + wizard.Id);

            return vm;
        }

        public static IWizardController GetWizardController(this Wizard.Wizard wizard)
        {
            // There is no null check here, so a null wizard throws NullReferenceException rather
            // than an argument exception.
            return wizard.Controller;
        }
    }
}
