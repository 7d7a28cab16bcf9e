/*
 * Binds, for one DDC index, the wizard parameters whose Ids carry that index, plus a virtual
 * decimation selector. It holds the decimation filter that DecimationTableValidatorProvider
 * returns for the current selection. Instances live in a static list: the constructor adds them,
 * Dispose removes them, and GetView looks them up by index. UpdateDecimation refreshes the filter
 * and the derived C2R and mixer values. UpdateBandwidth reads that filter, so it reflects a new
 * selection only after UpdateDecimation has run. CommitDeferredWrite flushes the pending writes of
 * the linked parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ADC.Helpers;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Evaluation.Devices.ViewModels;

namespace ADC.Controllers
{
	public class DdcViewController : IDisposable
	{
		private const string VirtualParameterPrefix = "virtual-parameter-";
		private int paramIndex;
		private WizardStepParameterViewModel paramISelect;
		private WizardStepParameterViewModel paramQSelect;
		private WizardStepParameterViewModel paramBandwidth;
		private WizardStepParameterViewModel paramNcoFrequency;

		private WizardStepParameterViewModel paramDecimation;
		private WizardStepParameterViewModel paramC2REnabled;
		private WizardStepParameterViewModel paramMixerSelect;

		private DecimationFilterSettings decimationFilter;

		public static DdcViewController GetView(int index)
		{
			// First throws if no registered controller has this index. If several share an index,
			// the earliest registered one is returned.
			return _allControllers.First(ctl => ctl.paramIndex == index);
		}

		// control
		public bool IsOutputReal => this.decimationFilter.ComplexToReal;

		/// <summary>
		/// Backed by the virtual decimation parameter. The private setter is used by the rollback
		/// in UpdateDecimation.
		/// </summary>
		public int DecimationSelect
		{
			get => (this.paramDecimation.ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;
			private set => (this.paramDecimation.ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue = value;
		}

		public int ISelect => (this.paramISelect.ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;

		public int QSelect => (this.paramQSelect.ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;

		public int C2REnabled
		{
			get => (this.paramC2REnabled.ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;
			private set => (this.paramC2REnabled.ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue = value;
		}

		public int MixerSelect
		{
			get => (this.paramMixerSelect.ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue;
			private set => (this.paramMixerSelect.ParameterViewModel as DeviceParameterViewModel<int>).ParameterValue = value;
		}

		public int DecimationRatio => this.decimationFilter.DecimationFactor;

		public DecimationBase DecimationBase => this.decimationFilter.DecimationBase;

		/// <summary>
		/// Registers itself in the shared list once it is fully built, so GetView can find it by
		/// index until Dispose removes it.
		/// </summary>
		public DdcViewController(int index, List<WizardStepParameterViewModel> parameters)
		{
			{ // link parameters
				// For index 0 the Ids become "ddc_0_i_sel", "ddc_0_q_sel" and so on.
				var baseName = $"ddc_{index}_";
				this.paramIndex = index;
				// First throws when a parameter is absent.
				this.paramISelect = parameters.First(p => p.Id == $"{baseName}i_sel");
				this.paramQSelect = parameters.First(p => p.Id == $"{baseName}q_sel");
				this.paramBandwidth = parameters.First(p => p.Id == $"{baseName}bandwidth");

				// List.Find returns null when a parameter is absent, unlike the First calls above.
				this.paramDecimation = parameters.Find(p => p.Id == $"{DdcViewController.VirtualParameterPrefix}decimation_select_ddc{index}");
				this.paramNcoFrequency = parameters.Find(p => p.Id == $"{baseName}nco_freq");
				this.paramMixerSelect = parameters.Find(p => p.Id == $"{baseName}mixer_sel");
				this.paramC2REnabled = parameters.Find(p => p.Id == $"{baseName}c2r_en");
			}

			// init values
			this.decimationFilter = DecimationTableValidatorProvider.GetFilter(this.paramIndex, this.DecimationSelect);

			// hide controls
			this.paramMixerSelect.IsHidden = true;
			this.paramC2REnabled.IsHidden = true;
			// Mixer and C2R are hidden above, and Show(false) hides the rest, so every control
			// starts hidden.
			this.Show(false);
			_allControllers.Add(this);
		}

		public void Dispose()
		{
			_allControllers.Remove(this);
		}

		public void Show(bool show)
		{
			this.paramISelect.IsHidden = !show;
			this.paramQSelect.IsHidden = !show;
			this.paramBandwidth.IsHidden = !show;
			this.paramDecimation.IsHidden = !show;
			// The NCO frequency stays hidden even when show is true.
			this.paramNcoFrequency.IsHidden = true;
		}

		/// <summary>
		/// Bandwidth and NCO frequency are not committed here.
		/// </summary>
		public void CommitDeferredWrite()
		{
			this.paramISelect.ParameterViewModel.CommitDeferredWrite();
			this.paramQSelect.ParameterViewModel.CommitDeferredWrite();
			this.paramDecimation.ParameterViewModel.CommitDeferredWrite();
			this.paramC2REnabled.ParameterViewModel.CommitDeferredWrite();
			this.paramMixerSelect.ParameterViewModel.CommitDeferredWrite();
		}

		public void UpdateDecimation()
		{
			try
			{
				// If the provider throws for the new selection, the previous filter is kept. The
				// selection is reset to that filter's Index, so selection and filter stay
				// consistent.
				this.decimationFilter = DecimationTableValidatorProvider.GetFilter(this.paramIndex, this.DecimationSelect);
			}
			catch
			{
				// roll back
				this.DecimationSelect = this.decimationFilter.Index;
			}

			// C2R is set to 1 for a complex-to-real filter and 0 otherwise.
			this.C2REnabled = this.decimationFilter.ComplexToReal ? 1 : 0;
			this.MixerSelect = this.ISelect == this.QSelect ? 0 : 1;
		}

		/// <summary>
		/// Bandwidth is fAdc / ratio × 0.8 for complex output, or × 0.4 for real output. For
		/// example, fAdc 3000 with ratio 4 gives 600 complex or 300 real. A ratio of 0 throws
		/// DivideByZeroException for decimal.
		/// </summary>
		public void UpdateBandwidth(decimal fAdc)
		{
			(this.paramBandwidth.ParameterViewModel as DeviceParameterViewModel<decimal>).ParameterValue
				= fAdc / this.DecimationRatio * (this.decimationFilter.ComplexToReal ? 0.4m : 0.8m);
		}

		// statics
		static List<DdcViewController> _allControllers = new List<DdcViewController>();
	}
}
