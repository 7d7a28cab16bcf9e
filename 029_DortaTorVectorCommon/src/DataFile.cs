using System;
using System.IO;

namespace DortaTor.Vector.Common
{
	/// <summary>
	/// Base class for all types of datafiles
	/// </summary>
	/// <seealso cref="DortaTor.Vector.Common.IDataVector" />
	public abstract class DataFile : IDataVector
	{
		/// <summary>
		/// Count of data file
		/// </summary>
		protected int count;

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="DataFile"/> class.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		public DataFile(string filePath)
		{
			// The path is stored as given; no existence check is made here.
			FilePath = filePath;
		}
		#endregion

		#region Events Declaration

		/// <summary>Occurs when [number format changed].</summary>
		public event dDataVectorEvent NumberFormatChanged;

		/// <summary>Occurs when [resolution changed].</summary>
		public event dDataVectorEvent ResolutionChanged;

		/// <summary>Occurs when [count update requested].</summary>
		public event dCountUpdateRequested CountUpdateRequested;

		#endregion

		#region Delegates
		/// <summary>
		/// Post process delegate
		/// </summary>
		/// <param name="data">The data.</param>
		public delegate void PostProcessDelegate(double[] data);
		#endregion

		#region Event

		/// <summary>Occurs when [post process data].</summary>
		public event PostProcessDelegate PostProcessData;
		#endregion

		#region IDataVector Members

		/// <summary>
		///  Return the file display name.
		/// </summary>
		public string DisplayName
		{
			get
			{
				// Only the part after the last directory separator is shown.
				return Path.GetFileName(FilePath);
			}
		}

		/// <summary>Gets the data.</summary>
		public abstract double[] Data { get; }

		/// <summary>Gets or sets the unsigned data.</summary>
		/// <value>The unsigned data.</value>
		public bool UnsignedData { get; set; } = true;

		/// <summary>Gets the data format.</summary>
		public virtual string DataFormat => "Unknown Format";

		/// <summary>
		/// Gets the number format.
		/// </summary>
		public DataVectorNumberFormat NumberFormat
		{
			get => DataVectorNumberFormat.Unknown;
			set { }
		}
		/// <summary>Gets or sets the resolution.</summary>
		public int Resolution { get; set; } = 16;

		/// <summary>Gets or sets the sample rate.</summary>
		public double SampleRate { get; set; } = double.NaN;

		/// <summary>Return the file path.</summary>
		public string FilePath { get; private set; } = string.Empty;

		/// <summary>Gets the index of the display.</summary>
		public int DisplayIndex { get; set; } = -1;
		/// <summary>Gets or sets the sub index.</summary>
		/// <value>The sub index.</value>
		public string SubIndex { get; set; } = string.Empty;

		/// <summary>
		/// Returns a specified range of data from an element in a given vector
		/// </summary>
		/// <param name="start">The element to start with; consecutive elements are used thereafter</param>
		/// <param name="length">The number of elements in the returned array.</param>
		public abstract double[] DataChunk(int start, int length);

		/// <summary>
		/// Number of data points
		/// </summary>
		public int Count()
		{
			// Nothing here sets count; derived classes must keep it in step with their data, or it
			// stays 0.
			return count;
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			string fileName = Path.GetFileName(FilePath);
			// -1, the default, means not yet numbered and shows the bare file name. DisplayIndex
			// 3, SubIndex "I" and file "a.bin" give "3I: a.bin".
			if (DisplayIndex > -1)
				return DisplayIndex + SubIndex + ": " + fileName;
			else return fileName;
		}

		#endregion

		#region OnPostProcessData
		/// <summary>
		/// Called when [post process data].
		/// </summary>
		/// <param name="data">The data.</param>
		protected void OnPostProcessData(double[] data)
		{
			// Handlers get the array itself, not a copy, so their changes are seen by the caller;
			// with no handler nothing happens.
			PostProcessData?.Invoke(data);
		}
		#endregion
	}
}
