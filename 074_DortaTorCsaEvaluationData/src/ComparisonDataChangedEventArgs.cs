using DortaTor.Csa.Evaluation.Data.Enumerations;
using System;

namespace DortaTor.Csa.Evaluation.Data
{
    /// <summary>
    /// Holds information when an event is called in the <see cref="ComparisonManager"/>.
    /// </summary>
    public class ComparisonDataChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Kind of event that is called.
        /// </summary>
        public ComparisonEventType EventType { get; set; }

        /// <summary>
        /// Number of series in the comparison.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Name of the series to remove
        /// </summary>
        public string SeriesName { get; set; }

        /// <summary>
        /// The type of series to remove
        /// </summary>
        public string SeriesType { get; set; }
    }
}
