/*
 * Runs the initialization wizard for a chip whose settings come in AB, CD and master (MA) groups.
 * Initialize caches every step parameter, finds the chip and builds one helper controller for each
 * group. ParameterDataChanged strips the virtual prefix from the id and then does one of three
 * things: switches which helpers are shown for "system-setup", rereads the chip for "reload_all",
 * or routes the change by its two-letter prefix. MA changes are also copied into the matching AB-
 * and CD- parameters. ExecuteWizardAction writes the chip and then starts the PLL status check.
 * Initialize must run before either of these, since they use the fields it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DortaTor.Csa;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Evaluation.Chips.Interfaces;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Validation;

namespace Chip.AD9694
{
    public class InitializationWizardController : IWizardController
    {
        /// <summary>
        /// Stripped from incoming ids so that virtual and real parameters route the same way, e.g.
        /// "virtual-parameter-MA-foo" is handled as "MA-foo".
        /// </summary>
        private const string VirtualParameterPrefix = "virtual-parameter-";
        /// <summary>
        /// Flattened parameters of all wizard steps, used to find the AB- and CD- targets when
        /// master values are mirrored.
        /// </summary>
        private List<WizardStepParameterViewModel> wizardParameters;
        private ValidationMessageProvider messageProvider;
        /// <summary>
        /// One helper per group, created in Initialize. Each gets the changes routed to its prefix
        /// and is shown or hidden by the system-setup choice.
        /// </summary>
        private WizardController abController; 
        private WizardController cdController; 
        private WizardController masterController; 
        private AD9694CaptureChip chip;
        private DeviceParameterViewModel<int> systemSetup;

        /// <summary>
        /// Records a validation message that is attributed to this controller under the given
        /// property name.
        /// </summary>
        private void AddMessage(string propName, ValidationMessageType msgType, ValidationMessageCode msgCode, string message)
        {
            messageProvider.AddMessage(this, propName, msgType, msgCode, message);
        }

        public void Initialize(WizardViewModel wizard)
        {
            // cache wizard parameters for later
            wizardParameters = wizard.Steps.SelectMany(s => s.Parameters).ToList();
            // reset the device parameters between runs
            wizardParameters.Select(p => p.ParameterViewModel).ForEach(p => { p.DeferredRead = false; p.DeferredWrite = false; });
            messageProvider = wizard.Validation;
            // When the wizard's device is not the chip itself, the first child device is tried
            // instead. First throws if there are no children, and chip stays null if that child is
            // another type.
            chip = wizard.Device as AD9694CaptureChip;
            if (chip == null)
            {
                chip = wizard.Device.ChildDevices.First() as AD9694CaptureChip;
            }
            abController = new WizardController(wizard, Pairing.AB);
            cdController = new WizardController(wizard, Pairing.CD);
            masterController = new WizardController(wizard, Pairing.MA);

            // First throws if no parameter has the id "system-setup". The as-cast gives null if
            // that view model is not int-typed.
            systemSetup = (wizardParameters.First(p => p.Id == "system-setup").ParameterViewModel as DeviceParameterViewModel<int>);
        }

        public void Dispose(WizardViewModel wizard)
        {
        }
        
        public bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }

        
        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }


        /// <summary>
        /// The configuration is written before the PLL check starts, and the result is true
        /// whatever the outcome.
        /// </summary>
        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            // configure JESD link
            chip.WriteToChip();

            // check if the pll(s) has locked
            chip.StartPllStatusCheck();

            return true;
        }

        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
            var id = parameter.Id;
            if (id.StartsWith(VirtualParameterPrefix))
            {
                id = id.Substring(VirtualParameterPrefix.Length);
            }

            if (id == "system-setup")
            {
                // The int value is cast to SystemSetting. Dual shows AB and CD together, Master
                // shows only MA, and any value outside the four cases leaves every helper's
                // visibility unchanged.
                SystemSetting systemSetting = (SystemSetting) parameter.GetParameterValue<int>();
                
                switch (systemSetting)
                {
                    case SystemSetting.Master:
                        abController.Hide();
                        cdController.Hide();
                        masterController.Show();
                        break;
                    case SystemSetting.AB:
                        abController.Show();
                        cdController.Hide();
                        masterController.Hide();
                        break;
                    case SystemSetting.CD:
                        abController.Hide();
                        cdController.Show();
                        masterController.Hide();
                        break;
                    case SystemSetting.Dual:
                        abController.Show();
                        cdController.Show();
                        masterController.Hide();
                        break;
                }
                
                // Returning here keeps "system-setup", which has no group prefix, out of the
                // two-letter routing below.
                return;
            }
            
            if (id == "reload_all")
            {
                // After the reread, the triggering bool parameter is set back to false about one
                // second later, so the reload flag does not stay set.
                chip.ReadFromChip();

                Task.Run(() =>
                {
                    Task.Delay(1000).ContinueWith(tsk => (parameter.ParameterViewModel as DeviceParameterViewModel<bool>).ParameterValue = false);
                });
                
                return;
            }

            // Ids are expected as "XX-name": the first two characters pick the group and the text
            // from index 3 onward is the name, e.g. "AB-PLL_lock" gives "AB" and "PLL_lock".
            // Substring throws for ids shorter than three characters, and an unknown prefix does
            // nothing.
            var controllerId = id.Substring(0, 2);
            id = id.Substring(3);

            if (controllerId == "AB")
            {
                abController.ParameterDataChanged(id, parameter);
            }
            else if (controllerId == "CD")
            {
                cdController.ParameterDataChanged(id, parameter);
            }
            else if (controllerId == "MA")
            {
                masterController.ParameterDataChanged(id, parameter);

                #region Mirror Data To Original Parameters
                // this is a bit messy, but it gets it done. Its copying the
                // data from the master 'virtual-parameter-MA-*' into
                // AB-* and CD-*, as well as the individual parameter-MA control
                // sets.
                var data = parameter.ParameterViewModel.Parameter.Data;
                // The boxed value is mirrored by its runtime type name and unboxed to that exact
                // type. Types other than these five are not mirrored.
                switch (parameter.ParameterViewModel.Parameter.DataType.Name)
                {
                    case "Decimal":
                        wizardParameters.GetDeviceParameter<decimal>("AB-" + id).Data = (decimal) data;
                        wizardParameters.GetDeviceParameter<decimal>("CD-" + id).Data = (decimal) data;
                        break;
                    case "Boolean":
                        wizardParameters.GetDeviceParameter<bool>("AB-" + id).Data = (bool) data;
                        wizardParameters.GetDeviceParameter<bool>("CD-" + id).Data = (bool) data;
                        break;
                    case "Int32":
                        wizardParameters.GetDeviceParameter<int>("AB-" + id).Data = (int) data;
                        wizardParameters.GetDeviceParameter<int>("CD-" + id).Data = (int) data;
                        break;
                    case "Int64":
                        wizardParameters.GetDeviceParameter<long>("AB-" + id).Data = (long) data;
                        wizardParameters.GetDeviceParameter<long>("CD-" + id).Data = (long) data;
                        break;
                    case "Byte":
                        wizardParameters.GetDeviceParameter<byte>("AB-" + id).Data = (byte) data;
                        wizardParameters.GetDeviceParameter<byte>("CD-" + id).Data = (byte) data;
                        break;
                }
                #endregion
            }
        }
    }
}
