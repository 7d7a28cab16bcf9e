namespace DortaTor.Csa.Evaluation.Data.Analysis
{
    using System.Collections.Generic;
    using System.Linq;
    using Analysis.Interfaces;
    using Interfaces;

    /// <summary>
    /// Represents specific X/Y data used by the analysis framework
    /// </summary>
    public class XyAnalysisData : XyDataBase<double, double>, IXyAnalysisData
    {
        /// <summary>
        /// Empty unless a constructor is given notes, so Notes never returns null.
        /// </summary>
        private IEnumerable<IXyNote> notes = Enumerable.Empty<IXyNote>();

        /// <summary>
        /// Initializes a new instance of the <see cref="XyAnalysisData"/> class.
        /// </summary>
        /// <param name="name">The name of the data.</param>
        /// <param name="xLabel">The x label used to display x data.</param>
        /// <param name="yLabel">The y label used to display y data.</param>
        /// <param name="xData">The x data.</param>
        /// <param name="yData">The y data.</param>
        public XyAnalysisData(string name, string xLabel, string yLabel, IEnumerable<double> xData, IEnumerable<double> yData)
            : base(name, xLabel, yLabel, xData, yData)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XyAnalysisData"/> class.
        /// </summary>
        /// <param name="name">The name of the data.</param>
        /// <param name="xLabel">The x label used to display x data.</param>
        /// <param name="yLabel">The y label used to display y data.</param>
        /// <param name="xData">The x data.</param>
        /// <param name="yData">The y data.</param>
        /// <param name="notes">The analysis notes for the data.</param>
        public XyAnalysisData(string name, string xLabel, string yLabel, IEnumerable<double> xData, IEnumerable<double> yData, IEnumerable<IXyNote> notes)
            : base(name, xLabel, yLabel, xData, yData)
        {
            // A null argument is replaced by an empty sequence so callers can enumerate Notes
            // without a null check.
            this.notes = notes ?? Enumerable.Empty<IXyNote>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XyAnalysisData"/> class.
        /// </summary>
        /// <param name="name">The name of the data.</param>
        /// <param name="xLabel">The x label used to display x data.</param>
        /// <param name="yLabel">The y label used to display y data.</param>
        /// <param name="xData">The x data.</param>
        /// <param name="yData">The y data.</param>
        /// <param name="notes">The analysis notes for the data.</param>
        /// <param name="count">The number of points in the data to render during analysis.</param>
        public XyAnalysisData(string name, string xLabel, string yLabel, IEnumerable<double> xData, IEnumerable<double> yData, IEnumerable<IXyNote> notes, int count)
            : base(name, xLabel, yLabel, xData, yData, count)
        {
            // Same null handling as above; count is passed to the base type to limit how many
            // points are rendered.
            this.notes = notes ?? Enumerable.Empty<IXyNote>();
        }

        /// <summary>
        /// Gets the notes for the analysis of the data
        /// </summary>
        public virtual IEnumerable<IXyNote> Notes => this.notes;
    }
}
