using System;

using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;


namespace DortaTor.Csa.Evaluation.Data.Parameters
{
	/// <summary>
	/// Parameter used to define series item within the line to narrow data streams to.
	/// </summary>
	public class SeriesItemSelectorParameter : VirtualParameter<string>
	{
		#region v Public Methods
		/// <summary>
		/// Generic method to attempt to get series data for a specified line and type.
		/// </summary>
		/// <typeparam name="T">The Type of data of the <see cref="SeriesItem{T}.Data"/> to find.</typeparam>
		/// <param name="seriesData">On return, will contain the found data reference.</param>
		/// <returns>True if the requested data was found, otherwise False.</returns>
		public bool TryGetSeriesData<T>(out T seriesData) where T : class
		{
			// An empty selection ("None") or no current data set yields false with a null result.
			seriesData = default(T);
			if (!string.IsNullOrEmpty(Data))
			{
				// The type argument must match the stored series data type, otherwise the lookup
				// returns null and the method reports false.
				seriesData = seriesValidator.Finder.Service?.GetSeries<T>(Data, seriesValidator.SeriesTypeId);
			}


			return seriesData != null;
		}
		#endregion


		#region v Constructor
		/// <summary>
		/// Creates a new <see cref="SeriesItemSelectorParameter"/> object.
		/// </summary>
		/// <param name="name">The name of the parameter (displayed in the UI).</param>
		/// <param name="uniqueId">A unique string identifier for this parameter.</param>
		/// <param name="defaultData">The default data to assign to this parameter.</param>
		/// <param name="seriesTypeId">The <see cref="SeriesItem{T}.SeriesTypeId"/> that this parameter option observes.</param>
		/// <param name="finder">The <see cref="IServiceFinder{T}"/> to get the <see cref="DataSet"/> from.</param>
		public SeriesItemSelectorParameter(string name, string uniqueId, string defaultData, string seriesTypeId, IServiceFinder<DataSet> finder) : base(name, uniqueId, defaultData, Create(seriesTypeId, finder), Widgets.DropDownListBox)
		{
			// The cast always succeeds because Create is the only validator passed to the base
			// constructor.
			seriesValidator = (SeriesItemEnumerationValidator)Validator;
		}
		#endregion


		#region v Helpers
		#region Methods
		/// <summary>
		/// Static so the arguments can be checked and the validator built before the base
		/// constructor runs.
		/// </summary>
		private static IValidator<string> Create(string seriesTypeId, IServiceFinder<DataSet> finder)
		{
			seriesTypeId.AssertNotNull(nameof(seriesTypeId));
			finder.AssertNotNull(nameof(finder));


			return new SeriesItemEnumerationValidator(seriesTypeId, finder);
		}
		#endregion
		#endregion


		#region Fields
		private SeriesItemEnumerationValidator seriesValidator;
		#endregion
	}
}
