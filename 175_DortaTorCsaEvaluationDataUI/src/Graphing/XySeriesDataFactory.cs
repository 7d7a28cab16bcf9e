using System;
using System.Collections.Generic;
using SciChart.Charting.Model.DataSeries;

namespace DortaTor.Csa.Evaluation.Data.UI.Graphing
{
    /// <summary>
    /// Makes the x/y data series of a chart and lets them go when the chart is disposed.
    /// </summary>
    internal class XySeriesDataFactory : IDisposable
    {
        private readonly bool acceptsUnsortedData;
        private readonly List<IXyDataSeries> created = new List<IXyDataSeries>();

        /// <summary>
        /// Initializes a new instance of the <see cref="XySeriesDataFactory"/> class.
        /// </summary>
        /// <param name="acceptsUnsortedData">Whether the series made take x values in any order.</param>
        public XySeriesDataFactory(bool acceptsUnsortedData)
        {
            this.acceptsUnsortedData = acceptsUnsortedData;
        }

        /// <summary>
        /// Makes an empty series.
        /// </summary>
        /// <param name="capacity">The number of points it is expected to hold.</param>
        public IXyDataSeries<TX, TY> Create<TX, TY>(int capacity)
            where TX : IComparable
            where TY : IComparable
        {
            var series = new XyDataSeries<TX, TY> { AcceptsUnsortedData = this.acceptsUnsortedData };
            this.created.Add(series);
            return series;
        }

        /// <summary>
        /// Empties the series made.
        /// </summary>
        public void Dispose()
        {
            this.created.ForEach(s => s.Clear());
            this.created.Clear();
        }
    }
}
