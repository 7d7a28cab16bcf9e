using DortaTor.Csa.App.Profiling.Metrics;
using System;
using System.Windows;
using DortaTor.Csa.UI.Controls;

namespace DortaTor.Csa.App.Wpf.Usage
{
    /// <summary>
    /// Exit metric for this application that separates errors raised during an ongoing shutdown
    /// from other crashes.
    /// </summary>
    public class ACEApplicationExitMetric : ApplicationExitMetric
    {
        #region Constructors

        /// <summary>
        /// This constructor is for when the application exits normally,
        /// i.e. without any unhandled exception reaching the top.
        /// </summary>
        public ACEApplicationExitMetric(ApplicationLaunchMetric launchMetric)
            : base(launchMetric)
        {
        }

        /// <summary>
        /// This constructor is for when the application exits as the result of an
        /// unhandled exception.
        /// </summary>
        public ACEApplicationExitMetric(ApplicationLaunchMetric launchMetric, Exception unhandledException)
            : base(launchMetric, unhandledException)
        {
            // Detect a shutdown occurring in the middle of another exception. In this case,
            // distinguish the type of exit, as this may occur even if the user initially
            // clicks the "exit safely" button, and it is useful to factor out the occurrences
            // of those exits if their cause was unrelated (e.g. edge or timing condition).
            if(Program.IsClosing)
            {
                // ExitType is overridden only when an unhandled exception arrives while
                // Program.IsClosing is already true. Otherwise the base class value stays.
                SetMeasure("ExitType", "SilentError");
            }


        }

        #endregion
    }
}
