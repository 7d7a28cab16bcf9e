namespace DortaTor.Csa.Evaluation.Analyzers.Settings
{
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.Validation;
    using DortaTor.Csa.UI;

    /// <summary>
    /// Implements all the settings to control the Averaging FFT Analysis.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.Analyzers.Settings.FFTSettings" />
    public class AveragingFFTSettings : FFTSettings
    {     
        /// <inheritdoc />
        public AveragingFFTSettings()
            : base("AveragingFFTSettings")
        {            
        }
    }
}
