/*
 * Connects one channel pair's wizard steps to that pair's device parameters. The constructor first
 * flattens every step's parameters into one list, then looks up the pair's parameters by prefixed
 * id and creates two DDC sub-controllers. It also limits the app-mode choices by a substring of
 * the device name and finds the pair's Chip, DDC and JESD steps (plus NSR and VDR steps for one
 * device name). Show, Hide and PairEnabled turn steps on or off from the current app mode.
 * ParameterDataChanged handles one changed parameter, then re-reads the dependent values and
 * refreshes both DDC sub-controllers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DortaTor.Csa;
using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Validation.ViewModels;
using DortaTor.Csa.Validation;
using DortaTor.Csa.Evaluation.Devices.Interfaces;


namespace Chip.AD9694
{
    public class WizardController
    {
        /// <summary>
        /// Sub-controllers for DDC indexes 0 and 1; ParameterDataChanged sends them ids that start
        /// with "ddc0" or "ddc1".
        /// </summary>
        DdcWizardController ddc0;
        DdcWizardController ddc1;

        public AD9694CaptureChip Chip { get; private set; }

        DeviceParameterViewModel<int> jesdM;
        DeviceParameterViewModel<int> appMode;
        DeviceParameterViewModel<int> jesdValid;
        DeviceParameterViewModel<decimal> fs;
        DeviceParameterViewModel<bool> chipIOnly;
        DeviceParameterViewModel<int> chipDecRatio;
        DeviceParameterViewModel<decimal> fout;
        DeviceParameterViewModel<decimal> laneRate;
        DeviceParameterViewModel<int> laneRateControl;
        DeviceParameterViewModel<decimal> refClock;
        /// <summary>
        /// Holds the last error added for JesdValid so it can be removed before another is added;
        /// stays null until a failing value is seen.
        /// </summary>
        ValidationMessage jesdValidationMessage;
        Pairing pair;

        public ValidationMessageProvider MessageProvider { get; private set; }

        public ReadOnlyCollection<WizardStepViewModel> Steps { get; private set; }

        WizardStepViewModel appStep;
        WizardStepViewModel ddcStep;
        WizardStepViewModel jtxStep;

        /// <summary>
        /// The wizard's device; substrings of its Name decide which steps and parameters exist.
        /// </summary>
        IDevice ChipParam;

        WizardStepViewModel nsrStep;
        WizardStepViewModel vdrStep;

        public List<WizardStepParameterViewModel> Parameters { get; private set; }

        public WizardController(WizardViewModel wizard, Pairing pairing)
        {
            // Must be set before any FindParameter call, because PairName indexes pairNames with
            // it.
            pair = pairing;
            Steps = wizard.Steps;
            ChipParam = wizard.Device;
            // Holds the parameters of every step, not just this pair's, so lookups rely on the
            // pair prefix in each id.
            Parameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();
            Chip = wizard.Device as AD9694CaptureChip;
            Parameters.ForEach(p => {p.ParameterViewModel.DeferredRead = false; p.ParameterViewModel.DeferredWrite = false;});

            ddc0 = new DdcWizardController(this, 0);
            ddc1 = new DdcWizardController(this, 1);

            appMode = FindParameter<int>("chip_app_mode");
            jesdM = FindParameter<int>("jtx_M");
            jesdValid = FindParameter<int>("JesdValid");
            fs = FindParameter<decimal>("fs");
            chipIOnly = FindParameter<bool>("chip_i_only");
            chipDecRatio = FindParameter<int>("chip_dec_ratio");
            fout = FindParameter<decimal>("Fout");
            laneRate = FindParameter<decimal>("lane_rate");
            laneRateControl = FindParameter<int>("lane_rate_control");
            // The count of 1 skips the first parameter with this id and returns the second match.
            refClock = FindParameter<decimal>("ref_clock", 1);

            ((EnumerationValidationViewModel<int>)appMode.Validator).ValueChoicesFilter = (EnumerationElement<int> element) => ChipParam.Name.Contains("AD9694") ? element.Value<7 :
             ChipParam.Name.Contains("AD9094") ? element.Value < 1 :  element.Value < 9;

            // Found by an unprefixed id, so all pairs share it; First throws if it is absent. Its
            // value 0 or 3 picks which pairs' app-mode changes switch steps.
            systemSetup = Parameters.First(p => p.Id == "system-setup").ParameterViewModel as DeviceParameterViewModel<int>;

            var wizName = this.ComponentName();

            // The ref-clock parameter is looked for only in the first step; showHideRefClock stays
            // null when it is not there, which is why Show and Hide test it first.
            string paramId = PairName + "-ref_clock";
            var globalSetupStep = wizard.Steps.First();
            var refClockVm = globalSetupStep.Parameters.FirstOrDefault(p => p.Id == paramId);
            if (refClockVm != null) {
                showHideRefClock = (bool enabled) => {
                    if (enabled)
                        globalSetupStep.UnhideParameter(refClockVm);
                    else
                        globalSetupStep.HideParameter(refClockVm);
                };
            }
            // For pair index 1 the prefix is "AB: ", so the app step is the first whose name
            // starts with "AB: Chip"; indexes 0 and 3 use an empty prefix. First throws if no step
            // matches.
            appStep = wizard.Steps.First(step => step.Name.StartsWith(stepPrefix[(int)pairing] + "Chip"));
            ddcStep = wizard.Steps.First(step => step.Name.StartsWith(stepPrefix[(int)pairing] + "DDC"));
            jtxStep = wizard.Steps.First(step => step.Name.StartsWith(stepPrefix[(int)pairing] + "JESD"));

            // nsrStep and vdrStep stay null for other device names, so every later use repeats
            // this name test.
            if(ChipParam.Name.Contains("AD6684"))
            {
                vdrStep = wizard.Steps.First(step => step.Name.StartsWith(stepPrefix[(int)pairing] + "VDR"));
                nsrStep = wizard.Steps.First(step => step.Name.StartsWith(stepPrefix[(int)pairing] + "NSR"));
            }
            AD9094HiddenParameters();
        }

        System.Action<bool> showHideRefClock;

        /// <summary>
        /// Hides all parameters of the app and JESD steps and disables every step. DDC step
        /// parameters are not hidden, only disabled through the sub-controllers and ddcStep.
        /// </summary>
        public void Hide()
        {
            appStep.Parameters.ForEach(parm => appStep.HideParameter(parm));
            jtxStep.Parameters.ForEach(parm => jtxStep.HideParameter(parm));
            if (showHideRefClock != null)
                showHideRefClock(false);
            ddc0.IsEnabled = false;
            ddc1.IsEnabled = false;
            appStep.IsEnabled = false;
            ddcStep.IsEnabled = false;
            jtxStep.IsEnabled = false;

            if (ChipParam.Name.Contains("AD6684"))
            {
                nsrStep.IsEnabled = false;
                vdrStep.IsEnabled = false;
            }
            AD9094HiddenParameters();
        }

        /// <summary>
        /// Hides this pair's chip_i_only and chip_dec_ratio parameters when the name matches. Show
        /// calls it after unhiding everything so that these two stay hidden.
        /// </summary>
        void AD9094HiddenParameters()
        {
            if (ChipParam.Name.Contains("AD9094"))
            {
                appStep.Parameters.First(p => p.Id == PairName + "-chip_i_only").IsHidden = true;
                appStep.Parameters.First(p => p.Id == PairName + "-chip_dec_ratio").IsHidden = true;
            }
        }

        /// <summary>
        /// In Trans mode the DDC sub-controllers and the NSR/VDR steps keep their earlier states,
        /// while ddcStep is still disabled because the mode is neither DDC0 nor DDC01.
        /// </summary>
        public void Show()
        {
            var mode = (ChipAppMode)appMode.ParameterValue;
            appStep.Parameters.ForEach(parm => appStep.UnhideParameter(parm));
            jtxStep.Parameters.ForEach(parm => jtxStep.UnhideParameter(parm));
            if (showHideRefClock != null)
                showHideRefClock(true);
            if (mode != ChipAppMode.Trans)
            {
                ddc0.IsEnabled = (mode == ChipAppMode.DDC0 || mode == ChipAppMode.DDC01);
                ddc1.IsEnabled = (mode == ChipAppMode.DDC01);
                if (ChipParam.Name.Contains("AD6684"))
                {
                    nsrStep.IsEnabled = (mode == ChipAppMode.NSR);
                    vdrStep.IsEnabled = (mode == ChipAppMode.VDR);
                }
            }
            ddcStep.IsEnabled = (mode == ChipAppMode.DDC0 || mode == ChipAppMode.DDC01);
            appStep.IsEnabled = true;
            jtxStep.IsEnabled = true;

            AD9094HiddenParameters();
        }

        /// <summary>
        /// Applies the mode with no Trans exception. For example, DDC0 enables ddcStep and ddc0 and
        /// disables ddc1.
        /// </summary>
        public void PairEnabled(ChipAppMode mode)
        {
            ddcStep.IsEnabled = (mode == ChipAppMode.DDC0 || mode == ChipAppMode.DDC01);
            ddc0.IsEnabled = (mode == ChipAppMode.DDC0 || mode == ChipAppMode.DDC01);
            ddc1.IsEnabled = (mode == ChipAppMode.DDC01);
            if (ChipParam.Name.Contains("AD6684"))
            {
                nsrStep.IsEnabled = (mode == ChipAppMode.NSR);
                vdrStep.IsEnabled = (mode == ChipAppMode.VDR);
            }
        }


        /// <summary>
        /// Indexed by the integer value of Pairing: index 2 gives "CD", so ids look like "CD-fs".
        /// Index 0 gives ids such as "-fs".
        /// </summary>
        static string[] pairNames = { "", "AB", "CD", "MA" };
        static string[] stepPrefix = { "", "AB: ", "CD: ", "" };

        public string PairName { get { return pairNames[(int)pair]; } }

 

        /// <summary>
        /// Tries "PAIR-name" first, then "virtual-parameter-PAIR-name", taking the match at
        /// position count in each case. First throws if neither id exists, and the cast returns
        /// null if the view model holds another type.
        /// </summary>
        public DeviceParameterViewModel<T> FindParameter<T>(string name, int count = 0) where T : IEquatable<T>, IComparable<T>
        {
            var id = PairName + "-" + name;
            var stepViewModel = Parameters.Where(p => p.Id == id).Skip(count).FirstOrDefault();
            if (stepViewModel == null)
            {
                id = "virtual-parameter-" + id;
                stepViewModel = Parameters.Where(p => p.Id == id).Skip(count).First();
            }
            return stepViewModel.ParameterViewModel as DeviceParameterViewModel<T>;
        }

        /// <summary>
        /// Unlike the overload above, the fallback id here is "virtual-parameter-" plus the bare
        /// name, with no pair prefix, and always the first match is taken.
        /// </summary>
        public DeviceParameterViewModel<T> FindParameter<T>(string name, out WizardStepParameterViewModel stepViewModel) where T : IEquatable<T>, IComparable<T>
        {
            var id = PairName + "-" + name;
            stepViewModel = Parameters.FirstOrDefault(p => p.Id == id);
            if (stepViewModel == null)
            {
                id = "virtual-parameter-" + name;
                stepViewModel = Parameters.First(p => p.Id == id);
            }
            return stepViewModel.ParameterViewModel as DeviceParameterViewModel<T>;
        }


        /// <summary>
        /// id is the parameter id without its pair prefix. Whichever branch runs, the eight
        /// parameters below are re-read and both DDC sub-controllers are refreshed.
        /// </summary>
        public void ParameterDataChanged(string id, WizardStepParameterViewModel parameter)
        {
            if (id == "chip_app_mode")
            {
                ChipAppMode mode = (ChipAppMode)parameter.GetParameterValue<int>();
                // A setup of 0 reacts only to ids containing "MA", and a setup of 3 only to "AB"
                // or "CD"; any other value leaves the steps unchanged.
                if (systemSetup.ParameterValue == 0 && parameter.Id.Contains("MA"))
                {
                    PairEnabled(mode);
                }
                else if (systemSetup.ParameterValue == 3)
                {
                    if (parameter.Id.Contains("AB") || parameter.Id.Contains("CD"))
                        PairEnabled(mode);
                }
                // jtx_M is editable in Trans mode. For the matching device name it is also
                // editable in NSR and VDR, and read-only in every other mode.
                if (mode == ChipAppMode.Trans)
                {
                    jesdM.ParameterIsReadOnly = false;
                }
                else if (ChipParam.Name.Contains("AD6684"))
                {
                    jesdM.ParameterIsReadOnly = mode == ChipAppMode.NSR || mode == ChipAppMode.VDR ? false : true;
                }
                else
                {
                    jesdM.ParameterIsReadOnly = true;
                }
            }
            else if (id.StartsWith("ddc0"))
            {
                // Substring(5) removes the four-character prefix and the one character after it
                // before forwarding the id.
                ddc0.ParameterDataChanged(id.Substring(5), parameter);
            }
            else if (id.StartsWith("ddc1"))
            {
                ddc1.ParameterDataChanged(id.Substring(5), parameter);
            }
            else if (id == "JesdValid")
            {
                // Removing the earlier message first keeps at most one JESD error on the
                // parameter.
                if (jesdValidationMessage != null)
                {
                    parameter.Validation.RemoveMessage(jesdValidationMessage);
                }
                // Every value other than 3 is reported as invalid, with the display value shown in
                // the message.
                if (jesdValid.ParameterValue != 3)
                {
                    var value = parameter.ParameterViewModel.ParameterDisplayValue;
                    jesdValidationMessage = parameter.Validation.AddError("Validation", PairName + " Validation",
                        ValidationMessageCode.ValueInvalid, value);
                }

            }
            jesdValid.PerformRead();
            fs.PerformRead();
            chipIOnly.PerformRead();
            chipDecRatio.PerformRead();
            fout.PerformRead();
            laneRate.PerformRead();
            laneRateControl.PerformRead();
            refClock.PerformRead();
            ddc0.UpdateParameters();
            ddc1.UpdateParameters();
        }


        /// <summary>
        /// Copies ClockInput from the chip into the wizard before reading the chip again.
        /// </summary>
        private void ReloadWizard()
        {
            UpdateParameter<decimal>( "ClockInput");
            Chip.ReadFromChip();
        }


        /// <summary>
        /// Looks for the chip parameter in the device's parameter list first and then in the memory
        /// map. A type mismatch in either lookup leaves a null that the final assignment would
        /// dereference.
        /// </summary>
        private void UpdateParameter<T>(string paramId) where T : IEquatable<T>, IComparable<T>
        {
            WizardStepParameterViewModel stepParameter;
            var wizParam = FindParameter<T>(paramId, out stepParameter);
            var chipParam = Chip.Parameters.FindParameter(paramId, false) as IDeviceParameter<T>;
            if (chipParam == null)
                chipParam = Chip.MemoryMap.Parameters[paramId] as IDeviceParameter<T>;
            wizParam.ParameterValue = chipParam.Data;
        }

        /// <summary>
        /// wizId is a full wizard id without a pair prefix; convert receives the chip value and
        /// writes it into the wizard view model.
        /// </summary>
        private void UpdateParameter<ChipT, WizardT>(string chipId, string wizId, Action<ChipT, DeviceParameterViewModel<WizardT>> convert) where WizardT : System.IEquatable<WizardT>, System.IComparable<WizardT>
        {
            var wizParam = Parameters.First(p => p.Id == wizId).ParameterViewModel as DeviceParameterViewModel<WizardT>;
            var chipParam = Chip.Parameters[chipId] as IDeviceParameter<ChipT>;
            convert(chipParam.Data, wizParam);
        }

        private DeviceParameterViewModel<int> systemSetup;

        /// <summary>
        /// Compares int arrays element by element, so two separate arrays with the same contents
        /// count as equal keys.
        /// </summary>
        private class ArrayComparer : IEqualityComparer<int[]>
        {
            public bool Equals(int[] x, int[] y)
            {
                return x.SequenceEqual(y);
            }

            public int GetHashCode(int[] obj)
            {
                if (obj == null)
                    return 0;
                // Polynomial hash: {1, 2} gives (17*31+1)*31+2 = 16370. In C#'s default unchecked
                // context, large values wrap on overflow.
                int hash = 17;
                foreach (var value in obj)
                    hash = hash * 31 + value;
                return hash;
            }
        }
    }
}
