using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.UI.Services;
using DortaTor.Csa.Evaluation.UI.ViewModels;
using System.Linq;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    /// <summary>
    /// View model for FPGA programmer supporting SDPH1 device.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.UI.ViewModels.ProgrammerToolViewModel" />
    public class FpgaProgrammerToolViewModel : ProgrammerToolViewModel
    {
        private static readonly string[] SupportedControllers = new[]
                                                                {
                                                                    "SDPH1",
                                                                    "ADS7/8/9/10"
                                                                };
        private bool autoConfigureVadj = true;
        private float vadj = 1.8f;

        /// <summary>
        /// Initializes a new instance of the <see cref="FpgaProgrammerToolViewModel"/> class.
        /// </summary>
        /// <param name="fileDialogService">The file dialog service.</param>
        public FpgaProgrammerToolViewModel(IFileDialogService fileDialogService)
            : base(fileDialogService, "FpgaImageLoad", "ImagePath")
        {
            // NaN in "Vadj" marks automatic configuration; it matches the initial
            // autoConfigureVadj of true.
            ProtocolConfigurationItems.Add("Vadj", float.NaN);
        }

        /// <summary>
        /// Skips the base constructor with arguments, so the "Vadj" entry is never added on this
        /// path.
        /// </summary>
        internal FpgaProgrammerToolViewModel()
        {
        }

        /// <summary>
        /// Gets the valid controllers.
        /// </summary>
        /// <value>The valid controllers.</value>
        public override string ValidControllers => string.Join(", ", SupportedControllers);

        /// <summary>
        /// Gets a value indicating whether this <see cref="FpgaProgrammerToolViewModel"/> is adj configuration visible.
        /// </summary>
        /// <value><c>true</c> if adj configuration visible; otherwise, <c>false</c>.</value>
        public bool IsVadjConfigVisible
        {
            get
            {
                // Either condition is enough to show the manual voltage controls.
                return RuntimeEnvironment.RunningInternalInstall || RuntimeEnvironment.IsComputerInternal;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to automatically configure v adj.
        /// </summary>
        /// <value><c>true</c> if automatically configure v adj; otherwise, <c>false</c>.</value>
        public bool AutoConfigureVadj
        {
            get
            {
                return autoConfigureVadj;
            }

            set
            {
                if (autoConfigureVadj == value)
                {
                    return;
                }

                autoConfigureVadj = value;
                // Automatic mode sends NaN; manual mode sends the stored voltage, so a Vadj set
                // while automatic (default 1.8) takes effect once automatic mode is turned off.
                ProtocolConfigurationItems["Vadj"] = autoConfigureVadj ? float.NaN : vadj;
                OnPropertyChanged("AutoConfigureVadj");
            }
        }

        /// <summary>
        /// Gets or sets the v adj.
        /// </summary>
        /// <value>The v adj.</value>
        public float Vadj
        {
            get
            {
                return vadj;
            }

            set
            {
                // Exact float equality: a value that differs only by rounding still counts as a
                // change and raises the notification.
                if (vadj == value)
                {
                    return;
                }

                vadj = value;
                // Writing Vadj alone does not leave automatic mode; the configuration item stays
                // NaN until AutoConfigureVadj is false.
                ProtocolConfigurationItems["Vadj"] = autoConfigureVadj ? float.NaN : vadj;
                OnPropertyChanged("Vadj");
            }
        }
    }
}
