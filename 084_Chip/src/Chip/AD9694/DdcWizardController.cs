/*
 * Shows, hides and updates one DDC's group of wizard parameters inside a parent wizard. The
 * constructor finds each parameter in the parent's list by an id built from the parent's pair
 * name, the DDC index and a suffix, then hides the whole group. Setting IsEnabled shows or hides
 * the group, ParameterDataChanged reacts to IF mode changes, and UpdateParameters rereads the
 * bandwidth.
 */
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using System;
using System.Linq;

namespace Chip.AD9694
{
    internal class DdcWizardController
    {
        /// <summary>
        /// Looked up only when the DDC index is non-zero, so it stays null for DDC 0;
        /// ShowDdcControls checks for that.
        /// </summary>
        private WizardStepParameterViewModel separatorParameter;
        private WizardStepParameterViewModel iSelectParameter;
        private WizardStepParameterViewModel qSelectParameter;
        private WizardStepParameterViewModel decimationParameter;
        private WizardStepParameterViewModel ifModeParameter;
        private WizardStepParameterViewModel ncoFreqParameter;
        private WizardStepParameterViewModel mixerSelParameter;
        private WizardStepParameterViewModel gain6dBParameter;
        private WizardStepParameterViewModel c2rParameter;
        private WizardStepParameterViewModel bandwidthParameter;

        public WizardController Parent { get; }
        private int Id { get; }

        /// <summary>
        /// The "as" cast yields null if the view model is not an int device parameter, and reading
        /// ParameterValue then throws.
        /// </summary>
        public IFMode IFMode => (IFMode)(ifModeParameter.ParameterViewModel as DortaTor.Csa.Evaluation.Devices.ViewModels.DeviceParameterViewModel<int>).ParameterValue;

        private bool isEnabled = true;
        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                // Visibility is reapplied on every set, even when the value does not change.
                ShowDdcControls(value);
            }
        }

        public DdcWizardController(WizardController parent, int id)
        {
            Parent = parent;
            Id = id;
            // FindParameter returns null when no id matches, and these fields are later used
            // without null checks, so every name must exist in the parent's list.
            iSelectParameter = FindParameter<int>("i_select");
            qSelectParameter = FindParameter<int>("q_select");
            decimationParameter = FindParameter<int>("decimation");
            ifModeParameter = FindParameter<int>("if_mode");
            ncoFreqParameter = FindParameter<decimal>("nco_freq");
            mixerSelParameter = FindParameter<bool>("mixer_sel");
            gain6dBParameter = FindParameter<bool>("6db_gain");
            c2rParameter = FindParameter<bool>("c2r");
            bandwidthParameter = FindParameter<decimal>("bandwidth");

            if (id != 0)
            {
                Parent.FindParameter<string>("wizard_separator", out separatorParameter);
            }

            // The group starts hidden even though isEnabled starts as true; it becomes visible
            // only once IsEnabled is set.
            ShowDdcControls(false);
        }

        public void UpdateParameters() => bandwidthParameter.ParameterViewModel.PerformRead();

        public void ParameterDataChanged(string id, WizardStepParameterViewModel parameter)
        {
            switch (id)
            {
                case "if_mode":
                    // The NCO frequency can be edited only in Variable IF mode. Any other id is
                    // ignored.
                    ncoFreqParameter.ParameterViewModel.ParameterIsEnabled = IFMode == IFMode.Variable;
                    break;
                default:
                    break;
            }
        }

        private void ShowDdcControls(bool enable)
        {
            iSelectParameter.IsHidden = !enable;
            qSelectParameter.IsHidden = !enable;
            decimationParameter.IsHidden = !enable;
            ifModeParameter.IsHidden = !enable;
            ncoFreqParameter.IsHidden = !enable;
            mixerSelParameter.IsHidden = !enable;
            gain6dBParameter.IsHidden = !enable;
            c2rParameter.IsHidden = !enable;
            bandwidthParameter.IsHidden = !enable;
            if (separatorParameter != null)
            {
                separatorParameter.IsHidden = !enable;
            }
        }

        private WizardStepParameterViewModel FindParameter<T>(string name) where T : IEquatable<T>, IComparable<T>
        {
            // For example, pair name "ab", Id 1 and name "decimation" give "ab-ddc1_decimation". T
            // plays no part in the lookup.
            string id = $"{Parent.PairName}-ddc{Id}_{name}";
            return Parent.Parameters.FirstOrDefault(p => p.Id == id);
        }
    }
}
