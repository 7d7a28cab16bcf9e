namespace DortaTor.Vector.Common
{
	/// <summary>
	/// Represents no data vector
	/// </summary>
	public class NullVector : IDataVector
	{
		#region IDataVector Members

		/// <summary>
		/// Called when the number format is changed.
		/// </summary>
		public event Common.dDataVectorEvent NumberFormatChanged;

		/// <summary>
		/// Called when the resolution is changed.
		/// </summary>
		public event Common.dDataVectorEvent ResolutionChanged;

		/// <summary>
		/// Called when the array should be updated.
		/// </summary>
		public event Common.dCountUpdateRequested CountUpdateRequested;

		/// <summary>
		/// Gets the name of the display.
		/// </summary>
		/// <value>
		/// The name of the display.
		/// </value>
		public string DisplayName => "None";

		/// <summary>
		/// Gets or sets the sub index.
		/// </summary>
		/// <value>
		/// The sub index.
		/// </value>
		public string SubIndex { get; set; } = string.Empty;

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <value>
		/// The data.
		/// </value>
		public double[] Data => new double[] { };

		/// <summary>
		/// Returns a specified range of data from an element in a given vector.
		/// </summary>
		/// <param name="start"> - The element to start with; consecutive elements are used thereafter</param>
		/// <param name="length"> - The number of elements in the returned array</param>
		/// <returns></returns>
		public double[] DataChunk(int start, int length)
		{
			// Any start or length yields an empty array; no range check is made.
			return new double[] { };
		}

		/// <summary>
		/// Number of data points
		/// </summary>
		/// <returns></returns>
		public int Count()
		{
			// Zero, to agree with Data and DataChunk being empty.
			return 0;
		}

		/// <summary>
		/// Gets the data format.
		/// </summary>
		/// <value>
		/// The data format.
		/// </value>
		public string DataFormat => "None";

		/// <summary>
		/// Gets the index of the display.
		/// </summary>
		/// <value>
		/// The index of the display.
		/// </value>
		public int DisplayIndex => 0;

		/// <summary>
		/// Gets the resolution. Setting it has no effect.
		/// </summary>
		/// <value>
		/// The resolution.
		/// </value>
		public int Resolution
		{
			// The setters here and below ignore the value, so the instance shared through
			// ComplexDataVectorPair never changes. Graphing scales by 2 to the power of
			// Resolution, which for int.MaxValue is infinity as a double.
			get => int.MaxValue;
			set { }
		}

		/// <summary>
		/// Gets the format of the number. Setting it has no effect.
		/// </summary>
		/// <value>
		/// The format of the number.
		/// </value>
		public DataVectorNumberFormat NumberFormat
		{
			get => DataVectorNumberFormat.Unknown;
			set { }
		}

		/// <summary>
		/// Gets the sample rate. Setting it has no effect.
		/// </summary>
		/// <value>
		/// The sample rate.
		/// </value>
		public double SampleRate
		{
			// NaN marks no sample rate; every comparison with NaN is false, so test it with
			// double.IsNaN.
			get => double.NaN;
			set { }
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// Same text as DisplayName and DataFormat.
			return "None";
		}

		#endregion
	}
}
