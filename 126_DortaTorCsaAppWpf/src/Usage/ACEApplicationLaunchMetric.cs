namespace DortaTor.Csa.App.Wpf.Usage
{
    using System;
    using System.Windows;
    using Profiling.Metrics;

    /// <summary>
    /// Application Launch metric customized for ACE application.
    /// </summary>
    public class ACEApplicationLaunchMetric : ApplicationLaunchMetric
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ACEApplicationLaunchMetric"/> class.
        /// </summary>
        public ACEApplicationLaunchMetric()
            : base()
        {
            this.SetMeasure("ApplicationVersion", $"{RuntimeEnvironment.CurrentApplicationVersion}");
            this.SetMeasure("Build", $"{RuntimeEnvironment.Build}");
            this.SetMeasure("64bit", $"{RuntimeEnvironment.IsRunning64bit}");
            // SystemParameters reports device-independent units of 1/96 inch, so on scaled
            // displays these values differ from physical pixels.
            this.SetMeasure("ScreenResolution", $"{SystemParameters.FullPrimaryScreenWidth}x{SystemParameters.FullPrimaryScreenHeight}");
        }

        /// <summary>
        /// Stops the timer associated with this metric.
        /// </summary>
        public void StopTimer()
        {
            // Elapsed time runs from Timestamp to this call and is measured with the local clock.
            this.SetMeasure("StartupTime", $"{DateTime.Now.Subtract(this.Timestamp):G}");
        }
    }
}
