/*
 * Wraps one DDC's wizard parameters, found by ids built from the DDC index, and derives its
 * decimation filter, mixer mode and bandwidth from them. Each constructed controller registers
 * itself in a static list, so GetView can find it by index until Dispose removes it. After the
 * decimation selection changes, UpdateDecimation should run: it fetches the filter for this index
 * and selection, then writes the complex-to-real flag and the mixer select. UpdateBandwidth uses
 * the filter's decimation factor and real/complex mode, so it should follow UpdateDecimation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ADC.Helpers;
using DortaTor.Csa.Evaluation.Devices.ViewModels;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;

namespace ADC.Controllers
{
    public class DdcViewController : IDisposable
    {
        private const string VirtualParameterPrefix = "virtual-parameter-";
        
        /// <summary>
        /// This list is shared by every instance. GetView uses First, so it throws when no
        /// registered controller has the index.
        /// </summary>
        private static List<DdcViewController> _allControllers = new List<DdcViewController>();

        public static DdcViewController GetView(int index)
        {
            return _allControllers.First(ctl => ctl.paramIndex == index);
        }
        
        private int paramIndex;
        
        private WizardStepParameterViewModel paramISelect;
        private WizardStepParameterViewModel paramQSelect;
        private WizardStepParameterViewModel paramBandwidth;
        private WizardStepParameterViewModel paramNcoFrequency;
        private WizardStepParameterViewModel paramDecimation;
        private WizardStepParameterViewModel paramC2REnabled;
        private WizardStepParameterViewModel paramMixerSelect;

        private DecimationFilterSettings decimationFilter;

        /// <summary>
        /// Reflects the filter cached at construction or by the last UpdateDecimation, not the live
        /// parameter value.
        /// </summary>
        public bool IsOutputReal => decimationFilter.ComplexToReal;
        
        public int DecimationSelect => ((DeviceParameterViewModel<int>) paramDecimation.ParameterViewModel).ParameterValue;
        
        public int ISelect => ((DeviceParameterViewModel<int>) paramISelect.ParameterViewModel).ParameterValue;
        
        public int QSelect => ((DeviceParameterViewModel<int>) paramQSelect.ParameterViewModel).ParameterValue;
        
        public int C2REnabled
        {
            get => ((DeviceParameterViewModel<int>) paramC2REnabled.ParameterViewModel).ParameterValue;
            private set => ((DeviceParameterViewModel<int>) paramC2REnabled.ParameterViewModel).ParameterValue = value;
        }
        
        public int MixerSelect
        {
            get => ((DeviceParameterViewModel<int>) paramMixerSelect.ParameterViewModel).ParameterValue;
            private set => ((DeviceParameterViewModel<int>) paramMixerSelect.ParameterViewModel).ParameterValue = value;
        }
        
        public int DecimationRatio => decimationFilter.DecimationFactor;
        
        public DecimationBase DecimationBase => decimationFilter.DecimationBase;

        public DdcViewController(int index, List<WizardStepParameterViewModel> parameters)
        {
            _allControllers.Add(this);
            // For index 2 the ids are "ddc_2_i_sel", "ddc_2_q_sel" and so on, while the decimation
            // selection is "virtual-parameter-decimation_select_ddc2".
            var baseName = $"ddc_{index}_";
            
            paramIndex = index;
            
            // First throws if the id is absent, whereas Find below returns null.
            paramISelect = parameters.First(p => p.Id == baseName + "i_sel");
            paramQSelect = parameters.First(p => p.Id == baseName + "q_sel");
            paramBandwidth = parameters.First(p => p.Id == baseName + "bandwidth");
            paramDecimation = parameters.Find(p => p.Id == $"{VirtualParameterPrefix}decimation_select_ddc{index}");
            paramNcoFrequency = parameters.Find(p => p.Id == baseName + "nco_freq");
            paramMixerSelect = parameters.Find(p => p.Id == baseName + "mixer_sel");
            paramC2REnabled = parameters.Find(p => p.Id == baseName + "c2r_en");
            
            // Reads DecimationSelect, so the decimation parameter must already be found here.
            decimationFilter = DecimationTableValidatorProvider.GetFilter(paramIndex, DecimationSelect);
            
            // The mixer and complex-to-real values are written by UpdateDecimation, so they stay
            // hidden regardless of Show.
            paramMixerSelect.IsHidden = true;
            paramC2REnabled.IsHidden = true;
            
            // A new controller starts with all its parameters hidden.
            Show(false);
        }
        
        public void Dispose()
        {
            _allControllers.Remove(this);
        }

        public void Show(bool show)
        {
            paramISelect.IsHidden = !show;
            paramQSelect.IsHidden = !show;
            paramBandwidth.IsHidden = !show;
            paramDecimation.IsHidden = !show;
            // The NCO frequency stays hidden whether the view is shown or not.
            paramNcoFrequency.IsHidden = true;
        }

        public void CommitDeferredWrite()
        {
            paramISelect.ParameterViewModel.CommitDeferredWrite();
            paramQSelect.ParameterViewModel.CommitDeferredWrite();
            paramDecimation.ParameterViewModel.CommitDeferredWrite();
            paramC2REnabled.ParameterViewModel.CommitDeferredWrite();
            paramMixerSelect.ParameterViewModel.CommitDeferredWrite();
        }
        
        public void UpdateDecimation()
        {
            decimationFilter = DecimationTableValidatorProvider.GetFilter(paramIndex, DecimationSelect);

            C2REnabled = decimationFilter.ComplexToReal ? 1 : 0;
            MixerSelect = ISelect == QSelect ? 0 : 1;
        }

        /// <summary>
        /// Bandwidth is fAdc divided by the decimation ratio, times 0.4 for real output or 0.8 for
        /// complex output. For example, fAdc 1300e6 with ratio 4 gives 260e6 for complex output or
        /// 130e6 for real output.
        /// </summary>
        public void UpdateBandwidth(decimal fAdc)
        {
            ((DeviceParameterViewModel<decimal>) paramBandwidth.ParameterViewModel).ParameterValue = fAdc / DecimationRatio * (decimationFilter.ComplexToReal ? 0.4M : 0.8M);
        }
    }
}
