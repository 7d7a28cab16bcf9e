/*
 * Keeps an enumeration validator's elements in step with whichever DataSet the finder currently
 * provides: a None entry first, then that set's series sources that hold a series of SeriesTypeId,
 * sorted. Finder ServiceChanged events swap the watched set through UpdateDataSet, which moves the
 * SeriesItemsChanged subscription, and UpdateElements rebuilds the list.
 */
using System.Linq;

using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Validation;


namespace DortaTor.Csa.Evaluation.Data.Parameters
{
	/// <summary>
	/// A <see cref="EnumerationValidator{T}"/> implementation listing the series sources of a <see cref="DataSet"/>.
	/// </summary>
	public class SeriesItemEnumerationValidator : EnumerationValidator<string>
	{
		#region Constructor
		/// <summary>
		/// Creates a new <see cref="SeriesItemEnumerationValidator"/> object.
		/// </summary>
		/// <param name="seriesTypeId">The <see cref="SeriesItem{T}.SeriesTypeId"/> that this parameter option observes.</param>
		/// <param name="finder">The <see cref="IServiceFinder{T}"/> to get the <see cref="DataSet"/> from.</param>
		public SeriesItemEnumerationValidator(string seriesTypeId, IServiceFinder<DataSet> finder)
		{
			seriesTypeId.AssertNotNull(nameof(seriesTypeId));
			finder.AssertNotNull(nameof(finder));


			Finder = finder;
			SeriesTypeId = seriesTypeId;
			// Starts with only None, so the list is not empty before a data set arrives.
			SetElements(new[] { NoneOption });
			Finder.AutoRefresh = true;
			Finder.ServiceChanged += HandleDataSetChanged;


			// Rebuilds only when the finder's set differs from the held one; a null service at
			// start leaves just None.
			if (UpdateDataSet(Finder.Service))
			{
				UpdateElements();
			}
		}
		#endregion


		#region v Public Properties
		internal IServiceFinder<DataSet> Finder { get; }


		internal string SeriesTypeId { get; }
		#endregion


		#region Helper Methods
		#region Methods
		private void UpdateElements()
		{
			if (dataSet == null)
			{
				return;
			}


			// get the string[] of series sources
			var items = from source in dataSet.SeriesSources
						where dataSet.GetSeries<object>(source, SeriesTypeId) != null
						orderby source
						select GetOrCreateElement(source);

			SetElements(items.Prepend(NoneOption).ToList());
		}


		private EnumerationElement<string> GetOrCreateElement(string seriesSource)
		{
			// Uses the text after the last dot: source "Probe.outputVoltage" in set "Run1" gives
			// "Run1." plus the title-cased "outputVoltage"; a source without dots is used whole.
			var displayName = $"{dataSet.Name}.{seriesSource.Split('.').Last().CamelToTitleCase()}";
			var element = base[seriesSource];
			// The existing element is reused only when its display name matches ignoring case; a
			// missing element or a renamed set yields a new one.
			return element?.DisplayName.EqualsIgnoreCase(displayName) == true ? element : new EnumerationElement<string>(displayName, seriesSource);
		}


		private bool UpdateDataSet(DataSet updated)
		{
			if (updated == dataSet)
			{
				return false;
			}


			if (dataSet != null)
			{
				dataSet.SeriesItemsChanged -= HandleItemsChanged;
			}


			dataSet = updated;
			if (dataSet != null)
			{
				dataSet.SeriesItemsChanged += HandleItemsChanged;
			}


			return true;
		}
		#endregion


		#region Event Handlers
		private void HandleItemsChanged(object sender, SeriesItemChangeEventArgs e)
		{
			var changes = (e as MultiSeriesItemChangeEventArgs)?.Changes ?? Enumerable.Repeat(e, 1);
			// Skips the event when no change names SeriesTypeId or "All"; for example, a lone
			// change for another type returns here.
			if (changes.All(evt => !evt.SeriesTypeId.EqualsOrdinal(SeriesTypeId, true) && !evt.SeriesTypeId.EqualsOrdinal("All", true)))
			{
				return;
			}


			// only interested in monitoring the amount of items (added or removed)
			if (changes.Any(evt => evt.Action == SeriesItemChangeKind.Added || evt.Action == SeriesItemChangeKind.Removed))
			{
				// Any checks every change in the batch, so once the batch passes the filter above,
				// an Added change for another type still triggers a rebuild.
				UpdateElements();
			}
		}


		private void HandleDataSetChanged(object sender, System.EventArgs e)
		{
			if (UpdateDataSet(Finder.Service))
			{
				UpdateElements();
			}
		}
		#endregion
		#endregion


		#region Fields
		private static readonly EnumerationElement<string> NoneOption = new EnumerationElement<string>("None", string.Empty);

		private DataSet dataSet;
		#endregion
	}
}
