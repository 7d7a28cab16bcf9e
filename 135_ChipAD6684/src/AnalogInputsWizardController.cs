/*
 * Pushes the wizard's bias and reference trim values onto the chip, one input pair at a time. For
 * each of the two pairs, ExecuteWizardAction finds that pair's wizard parameters and has SetPair
 * select the pair on the chip. It then copies the values into the chip's own parameters and runs
 * the ApplySettings sequence to write them. The other wizard hooks do nothing.
 */
using System;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Wizard;
using Chip.AD6684.Sequences;
using System.Collections.Generic;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using System.Text.RegularExpressions;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Sequences;
using DortaTor.Csa.Evaluation.Devices.Interfaces;


using DortaTor.Csa.Evaluation.MemoryMap;


namespace Chip.AD6684
{
    public class AnalogInputsWizardController : IWizardController
    {
        List<WizardStepParameterViewModel>[] wizardParameters = new List<WizardStepParameterViewModel>[2];

        public void Dispose(WizardViewModel wizard)
        { }

        /// <summary>
        /// Returns true only after both passes finish. A missing parameter, non-int value or
        /// missing sequence throws instead, possibly after pass 0 has already run ApplySettings.
        /// </summary>
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            //find the wizard paramters for each of the two registes to set


            List<DeviceParameterViewModel> wizardEnables = new List<DeviceParameterViewModel>();
            // The lists are cleared at the start of each pass, so each pass writes only the
            // selected pair's values.
            List<DeviceParameterViewModel> wizardVrefs = new List<DeviceParameterViewModel>();


            ChipBase chip = wizard.Device as ChipBase;
            foreach (int pairIndex in Enumerable.Range(0, 2))
            {
                wizardEnables.Clear();
                wizardVrefs.Clear();
                // First() throws if no step holds a parameter with this Id; for pairIndex 1 the Id
                // searched is trm_ibias_1p8_bufp_1.
                wizardEnables.Add(wizard.Steps.SelectMany(s => s.Parameters).Where(x => x.Id == $"trm_ibias_1p8_bufp_{pairIndex}").First().ParameterViewModel);
                // The vref loop strips a trailing _page_N from this view model's Parameter.Name to
                // find the paged chip parameter, then writes page N; a name of
                // trm_vref_1p8_0_page_2 sets page 2 of trm_vref_1p8_0.
                wizardVrefs.Add(wizard.Steps.SelectMany(s => s.Parameters).Where(x => x.Id == $"trm_vref_1p8_{pairIndex}").First().ParameterViewModel);

                // The selection set here is captured by ApplySettings and decides on which of its
                // passes the rest of the register map is written.
                SetPair(chip, pairIndex);

                //write the parameter values from the selected pair to the parameters in chip's parameter collection
                if (wizardEnables.OfType<DeviceParameterViewModel<int>>().Count() != wizardEnables.Count || wizardVrefs.OfType<DeviceParameterViewModel<int>>().Count() != wizardVrefs.Count)
                {
                    // The copies below handle only int data, so any other view model type stops
                    // the whole action.
                    throw new ApplicationException($"One of the Wizard's virtual parameters is not int");
                }
                //set the trm_ibias_1p8_bufp_0 / trm_ibias_1p8_bufp_1 registers
                foreach (var param in wizardEnables.OfType<DeviceParameterViewModel<int>>())
                {
                    ((chip.Parameters.FirstOrDefault(p => p.UniqueId == param.Parameter.Name)) as IDeviceParameter<int>).Data = param.Parameter.Data;
                }

                //set the trm_vref_1p8_0_page_0.. to trm_vref_1p8_0_page_3 and trm_vref_1p8_1_page_0.. to trm_vref_1p8_1_page_3 registers
                foreach (var param in wizardVrefs.OfType<DeviceParameterViewModel<int>>())
                {
                    (chip.Parameters.FirstOrDefault(p => p.UniqueId == Regex.Replace(param.Parameter.Name, @"_page_\d$", string.Empty)) as IPagedDeviceParameter<int>).TrySetData(int.Parse(Regex.Match(param.Parameter.Name, @"page_(\d)").Groups[1].ToString()), param.Parameter.Data, out ValidationResult vlr);
                }
                RunSequence("ApplySettings", chip);
            }
            return true;
        }

        public void Initialize(WizardViewModel wizard)
        { }

        public void ParameterDataChanged(WizardStepParameterViewModel parameter) { }

        public object StepControl(WizardStepViewModel step) => null;

        /// <summary>
        /// Every step passes; there is no per-step check.
        /// </summary>
        public bool ValidateStep(WizardStepViewModel step) => true;

        private static void SetPair(ChipBase device, int pairIndex)
        {
            var pairABSelection = device == null ? null : device.Parameters.First(p => p.UniqueId == "spi_ab_cmd_en") as IDeviceParameter<int>;
            var pairCDSelection = device == null ? null : device.Parameters.First(p => p.UniqueId == "spi_cd_cmd_en") as IDeviceParameter<int>;
            // Pair 0 gives spi_ab_cmd_en 1 and spi_cd_cmd_en 0, while pair 1 gives 0 and 1, so one
            // of the two is set for either index.
            pairABSelection.Data = pairIndex == 1 ? 0 : 1;
            pairCDSelection.Data = pairIndex;
        }

        private void RunSequence(string sequenceName, ChipBase device)
        {
            // Matches on the text of SequenceId, so the name must equal its ToString() exactly.
            var sequence = device.Sequences.FirstOrDefault(p => p.SequenceId.ToString() == sequenceName);

            if (null != sequence)
            {
                sequence.Command.Execute(null);
            }
            else
            {
                throw new ArgumentException("Cannot find sequence named \"{0}\" in any devices on this chip.".FormatCurrent(sequenceName));
            }

        }
    }
}
