/*
 * Holds one wizard step: its name, whether it should start expanded, the id of a parameter tied to
 * its visibility, and its parameters in one list that two properties share.
 */
using System.Collections.Generic;
using DortaTor.Csa.Evaluation.Wizard.Loader;
using JetBrains.Annotations;

namespace DortaTor.Csa.Evaluation.Wizard
{
    public class WizardStep
    {
        private List<WizardStepParameter> parameters = new List<WizardStepParameter>();

        public WizardStep(string name, StepExpandedPreference expanded, [CanBeNull] string isVisibleParameterId,
            params WizardStepParameter[] parameters)
        {
            this.Name = name;
            // Any preference other than Expanded, including the default Collapsed, gives false.
            this.PreferExpanded = expanded == StepExpandedPreference.Expanded;
            // Copies into the step's own list, so later changes to the caller's array are not
            // seen; a null array throws.
            this.parameters.AddRange(parameters);
            this.IsVisibleParameterId = isVisibleParameterId;
        }

        public string Name { get; set; }

        public bool PreferExpanded { get; set; }

        public IEnumerable<WizardStepParameter> Parameters
        {
            get { return this.parameters; }
        }

        /// <summary>
        /// Setting this replaces the list that Parameters returns as well.
        /// </summary>
        public List<WizardStepParameter> ParametersList
        {
            get { return this.parameters; }
            set { this.parameters = value; }
        }

        public string IsVisibleParameterId { get; set; }
    }
}
