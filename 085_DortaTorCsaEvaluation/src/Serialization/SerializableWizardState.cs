namespace DortaTor.Csa.Evaluation.Serialization {
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using Devices.ViewModels;
    using Wizard.ViewModels;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="DortaTor/Csa/Evaluation/Serialization/WizardState.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("WizardState", Namespace="DortaTor/Csa/Evaluation/Serialization/WizardState.xsd", IsNullable=false)]
    public class SerializableWizardState {
        
        private Error[] errorsField;
        
        private Step[] stepsField;
        
        private string wizardIdField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Error[] Errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Step[] Steps {
            get {
                return this.stepsField;
            }
            set {
                this.stepsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string WizardId {
            get {
                return this.wizardIdField;
            }
            set {
                this.wizardIdField = value;
            }
        }

        public SerializableWizardState(WizardViewModel wizardViewModel) {
            wizardViewModel.AssertNotNull(nameof(wizardViewModel));
            WizardId = wizardViewModel.Id;
            Steps = GetSteps(wizardViewModel).ToArray();
            Errors = GetErrors(wizardViewModel);
        }

        private SerializableWizardState() {}

        private static IEnumerable<Step> GetSteps(WizardViewModel wizardViewModel) {
            foreach (var stepViewModel in wizardViewModel.Steps) {
                yield return new Step {
                    Name = stepViewModel.Name,
                    IsVisible = stepViewModel.IsVisible,
                    IsEnabled = stepViewModel.IsEnabled,
                    IsExpanded = stepViewModel.IsExpanded,
                    Parameters = GetParameters(stepViewModel).ToArray()
                };
            }
        }

        private static Error[] GetErrors(WizardViewModel wizardViewModel) {
            var stepErrs = wizardViewModel.Steps.SelectMany(x => x.Parameters)
                                          .Select(p => p.ParameterViewModel)
                                          .Where(p => p.HasError);

            var vmErrs = wizardViewModel.Validation.ValidationMessages.Where(m => m.IsError && !stepErrs.Any(e => e.Error.EqualsIgnoreCase(m.Message)))
                                        .Select(m => m.Message)
                                        .ToList();

            vmErrs.AddRange(stepErrs.Select(e => $"{e.ParameterName}: {e.Error}"));

            if (vmErrs.Any()) {
                return vmErrs.Distinct().Select(m => new Error { Message = m }).ToArray();
            }

            return null;
        }

        private static IEnumerable<Parameter> GetParameters(WizardStepViewModel stepViewModel) {
            foreach (var paramVm in stepViewModel.Parameters)
            {
                Error[] errors = null;
                if (!string.IsNullOrEmpty(paramVm.ParameterViewModel.Error))
                {
                    errors = new[]
                    {
                        new Error { Message = paramVm.ParameterViewModel.Error }
                    };
                }

                yield return new Parameter {
                    Id = paramVm.Id,
                    IsHidden = paramVm.IsHidden,
                    IsEnabled = paramVm.ParameterViewModel.ParameterIsEnabled,
                    IsReadOnly = paramVm.ParameterViewModel.ParameterIsReadOnly,
                    Value = $"{paramVm.ParameterViewModel.GetParameterValue()}",
                    DisplayValue = paramVm.ParameterViewModel.ParameterDisplayValue ?? "",
                    Validation = new SerializableValidation(paramVm.ParameterViewModel.Parameter),
                    Errors = errors
                };
            }
        }
    }
}
