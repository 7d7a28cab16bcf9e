/*
 * View model for the common FFT, built on the shared FFT view model with the key "CommonFFT".
 */
using DortaTor.Csa.Events;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class CommonFFTViewModel : FFTViewModel
    {
        public CommonFFTViewModel(AnalysisViewModel parent, EventMediator mediator)
            : base(parent, mediator, "CommonFFT")
        {
        }

        /// <summary>
        /// Shares the display name "FFT" with the DDC variant.
        /// </summary>
        public override string Name
        {
            get { return "FFT"; }
        }
    }
}
