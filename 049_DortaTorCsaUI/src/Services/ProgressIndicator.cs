/*
 * Holds one task's label and percentage, and notifies listeners each time the percentage is set.
 */
using System;
using DortaTor.Csa;

namespace DortaTor.Csa.UI.Services
{
    public class ProgressIndicator
    {
        public event EventHandler<EventArgs> Updated;

        public string Label { get; set; }
        public int PercentProgress { get; private set; }
        public bool IsUpdatingIndicator { get; set; } = true;

        public void UpdateProgress(int percent)
        {
            // Accepts 0 through 100 inclusive, so -1 or 101 throws before PercentProgress changes.
            if (percent < 0 || percent > 100)
                throw new ArgumentOutOfRangeException("Value of the percent parameter must be a percentage, between 0 and 100.");
            PercentProgress = percent;
            // Fires on every valid call, even when the value is unchanged.
            if (Updated != null)
                EventArgsExtensions.Raise(new EventArgs(), this, ref Updated);
        }
    }
}
