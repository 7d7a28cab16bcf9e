/*
 * View model for the DDC FFT, built on the shared FFT view model with the key "DDCFFT".
 */
using DortaTor.Csa.Events;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class DDCFFTViewModel : FFTViewModel
    {
        public DDCFFTViewModel(AnalysisViewModel parent, EventMediator mediator)
            : base(parent, mediator, "DDCFFT")
        {
        }

        /// <summary>
        /// Shows the same "FFT" name as the common variant.
        /// </summary>
        public override string Name
        {
            get { return "FFT"; }
        }
    }
}
