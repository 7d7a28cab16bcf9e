namespace DortaTor.Csa.Evaluation.Data.Analysis
{
    using System.Drawing;
    using Csa;
    using Interfaces;
    using Numerics;

    /// <summary>
    /// Represents information that a <see cref="IAnalysis"/> <see cref="IAnalyzer"/> can associate with a <see cref="Rectangle"/> area in a <see cref="XyData"/> instance.
    /// </summary>
    public class XyNote : IXyNote
    {
        private readonly string details;
        private readonly string title;
        private readonly Range<double> xRange;
        private readonly Range<double> yRange;

        /// <summary>
        /// Initializes a new instance of the <see cref="XyNote"/> class.
        /// </summary>
        /// <param name="title">The title for the XyNote.</param>
        /// <param name="details">The detailed message or information about the region in the x/y data we recommend showing directly to customers.</param>
        /// <param name="xRange">The <see cref="Range{T}"/> in the x axis that can be highlighted.</param>
        /// <param name="yRange">The <see cref="Range{T}"/> in the y axis that can be highlighted.</param>
        public XyNote(string title, string details, Range<double> xRange, Range<double> yRange)
        {
            // All four arguments are required; any null fails here before a field is set, so a
            // note never holds a partial state.
            title.AssertNotNull(nameof(title));
            details.AssertNotNull(nameof(details));
            xRange.AssertNotNull(nameof(xRange));
            yRange.AssertNotNull(nameof(yRange));

            // The ranges are kept by reference, so later changes made through the caller's Range
            // objects show up in this note.
            this.title = title;
            this.details = details;
            this.xRange = xRange;
            this.yRange = yRange;
        }

        /// <summary>
        /// Gets detailed information about the XyNote; Directly exportable to UserFriendlyMessages
        /// </summary>
        public virtual string Details => this.details;

        /// <summary>
        /// Gets the title of the note (e.g. "Fundamental Frequency:")
        /// </summary>
        public virtual string Title => this.title;

        /// <summary>
        /// Gets the range that can be unambiguously identified in the observed XyAnalysisData
        /// </summary>
        public virtual Range<double> XRange => this.xRange;

        /// <summary>
        /// Gets the range that can be unambiguously identified in the observed XyAnalysisData
        /// </summary>
        public virtual Range<double> YRange => this.yRange;
    }
}
