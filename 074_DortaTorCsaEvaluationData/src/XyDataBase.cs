using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa.Evaluation.Data.Interfaces;

namespace DortaTor.Csa.Evaluation.Data
{
	/// <summary>
	/// Base for paired x and y collections; Count is -1 unless a constructor is given an explicit
	/// count.
	/// </summary>
	public abstract class XyDataBase<T1, T2> : IXyData<T1, T2>, IXyData
	{
        private readonly IEnumerable<T1> xData;
        private readonly IEnumerable<T2> yData;

        /// <summary>
        /// Initializes a new instance of the XyDataBase class.
        /// </summary>
        /// <param name="name">The name of the data object. This is typically used in graph titles etc.</param>
        /// <param name="xLabel">The x axis description.</param>
        /// <param name="yLabel">The y axis description.</param>
        /// <param name="xData">The x collection data.</param>
        /// <param name="yData">The ycollection data.</param>
	    protected XyDataBase(string name, string xLabel, string yLabel, IEnumerable<T1> xData, IEnumerable<T2> yData)
	    {
            xData.AssertNotNull("xData");
            yData.AssertNotNull("yData");

            Name = name;
            XLabel = xLabel;
            YLabel = yLabel;

            this.xData = xData;
            this.yData = yData;

            // -1 means the count was not supplied; derived classes may override Count to compute
            // it.
            Count = -1;
        }

        /// <summary>
        /// Leaves Name, XLabel and YLabel null.
        /// </summary>
        protected XyDataBase(IEnumerable<T1> xData, IEnumerable<T2> yData)
        {
            xData.AssertNotNull("xData");
            yData.AssertNotNull("yData");

            this.xData = xData;
            this.yData = yData;

            Count = -1;
        }

        /// <summary>
        /// Initializes a new instance of the XyDataBase class with an explicite
        /// Count.
        /// </summary>
        /// <param name="name">The name of the data object. This is typically used in graph titles etc.</param>
        /// <param name="xLabel">The x axis description.</param>
        /// <param name="yLabel">The y axis description.</param>
        /// <param name="xData">The x collection data.</param>
        /// <param name="yData">The ycollection data.</param>
        /// <param name="count">The number of elements.</param>
        /// <remarks>
        /// This constructor allows to efficiently create XyData instances based on
        /// complex data types, where the Count is either fixed for all instances or
        /// a calculation is expensive.
        /// </remarks>
        protected XyDataBase(string name, string xLabel, string yLabel, IEnumerable<T1> xData, IEnumerable<T2> yData, int count)
	    {
            xData.AssertNotNull("xData");
            yData.AssertNotNull("yData");
            count.AssertNotNull("count");
            Name = name;
            XLabel = xLabel;
            YLabel = yLabel;
            // The count is stored as given and not checked against the length of xData or yData.
            Count = count;

            this.xData = xData;
            this.yData = yData;
	    }

        /// <summary>
        /// Gets the name of the data object used in graph titles etc.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Gets the description of the x axis data.
        /// </summary>
        public string XLabel { get; protected set; }

        /// <summary>
        /// Gets the description of the y axis data.
        /// </summary>
        public string YLabel { get; protected set; }

        /// <summary>
        /// Gets the number of x and x-dependent y data.
        /// </summary>
        public virtual int Count { get; private set; }

        /// <summary>
        /// Gets the x-axis data collection.
        /// </summary>
        public virtual IEnumerable<T1> XData => xData;

        /// <summary>
        /// Gets the y-axis data collection.
        /// </summary>
        public virtual IEnumerable<T2> YData => yData;

        /// <summary>
        /// The non-generic view boxes value-type elements lazily on each enumeration.
        /// </summary>
        IEnumerable<object> IXyData.XData => XData.Cast<object>();

        IEnumerable<object> IXyData.YData => YData.Cast<object>();

    }
}
