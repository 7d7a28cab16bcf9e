using System.Reflection.Emit;
using DortaTor.Csa.Logging;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
    /// <summary>
    /// Class MethodLoggingViewModel.
    /// </summary>
    /// <seealso cref="DortaTor.Csa.ViewModelBase" />
    public class MethodLoggingViewModel : ViewModelBase
    {
        /// <summary>
        /// Both fields are readonly, so they are set only in the constructors and then exposed as
        /// the same instances.
        /// </summary>
        private readonly IMethodLoggingSettings methodLoggingSettings;
        private readonly IMemoryLog memoryLog;

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodLoggingViewModel"/> class.
        /// </summary>
        /// <param name="methodLoggingSettings">The method logging settings to be used to initialize the dialog box.</param>
        /// <param name="memoryLog">The memory log to be used to initialize the dialog box.</param>
        public MethodLoggingViewModel(IMethodLoggingSettings methodLoggingSettings, IMemoryLog memoryLog)
            : this(methodLoggingSettings)
        {
            // The chained constructor has already stored the settings; only the memory log is set
            // here.
            this.memoryLog = memoryLog;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodLoggingViewModel"/> class.
        /// </summary>
        /// <param name="methodLoggingSettings">The method logging settings to be used to initialize the dialog box.</param>
        public MethodLoggingViewModel(IMethodLoggingSettings methodLoggingSettings)
        {
            // When this constructor is called directly, memoryLog stays null, so MemoryLog returns
            // null.
            this.methodLoggingSettings = methodLoggingSettings;
        }

        /// <summary>
        /// Gets the method logging settings.
        /// </summary>
        /// <value>The method logging settings.</value>
        public IMethodLoggingSettings MethodLoggingSettings { get => methodLoggingSettings; }

        /// <summary>
        /// Gets the log memory.
        /// </summary>
        /// <value>The log memory.</value>
        public IMemoryLog MemoryLog{ get => memoryLog; }

        /// <summary>
        /// Truncates the log.
        /// </summary>
        public void TruncateLog()
        {
            // Requires an instance built with the two-argument constructor, because otherwise
            // memoryLog is null at this point.
            this.memoryLog.TruncateLog();
        }
    }
}
