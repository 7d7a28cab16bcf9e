using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Numerics;
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// A sequence of notes with extends ranges
    /// </summary>
    public interface IXyAnalysisData : IXyData<double, double>
    {
        /// <summary>
        /// X-Y data sequence of notes
        /// </summary>
        IEnumerable<IXyNote> Notes { get; }
    }

    /// <summary>
    /// A note with an X and Y range for UI generation
    /// </summary>
    public interface IXyNote
    {
        /// <summary>
        /// Note X data range
        /// </summary>
        Range<double> XRange { get; }

        /// <summary>
        /// Note Y data range
        /// </summary>
        Range<double> YRange { get; }

        /// <summary>
        /// Title of the note as a tooltip intended to describe note data
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Details of the note
        /// </summary>
        string Details { get; }
    }
}
