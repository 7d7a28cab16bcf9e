using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Objects;


namespace DortaTor.Csa.Evaluation.Data.Parameters
{
	/// <summary>
	/// A <see cref="ServiceFinderBase{T}"/> type for finding <see cref="DataSet"/>s within the object tree.
	/// </summary>
	public class DataSetFinder : ServiceFinderBase<DataSet>
	{
		#region Constructor
		/// <summary>
		/// Creates a new <see cref="DataSetFinder"/> object.
		/// </summary>
		/// <param name="node">The base <see cref="IObjectNode"/> to find the <see cref="IDataStore"/> from.</param>
		/// <param name="dataStoreFilter">Filter to apply to the parent <see cref="IDataStore"/>'s path name.</param>
		/// <param name="dataSetFilter">Filter to apply to the <see cref="DataSet"/> options.</param>
		public DataSetFinder(IObjectNode node, string dataStoreFilter, string dataSetFilter) : this(node, dataStoreFilter.GetRegexFromCsv(RegexOptions.IgnoreCase), dataSetFilter.GetRegexFromCsv(RegexOptions.IgnoreCase))
		{ }


		/// <summary>
		/// Creates a new <see cref="DataSetFinder"/> object.
		/// </summary>
		/// <param name="node">The base <see cref="IObjectNode"/> to find the <see cref="IDataStore"/> from.</param>
		/// <param name="dataStoreFilter">Filter to apply to the parent <see cref="IDataStore"/>'s path name.</param>
		/// <param name="dataSetFilter">Filter to apply to the <see cref="DataSet"/> options.</param>
		/// <exception cref="ArgumentNullException">
		/// <list type="bullet">
		/// <item><paramref name="dataStoreFilter"/></item>
		/// <item><paramref name="dataSetFilter"/></item>
		/// </list>
		/// </exception>
		public DataSetFinder(IObjectNode node, Regex dataStoreFilter, Regex dataSetFilter)
		{
			// Checked here as well because the string overload converts the filters before this
			// constructor runs.
			node.AssertNotNull(nameof(node));
			dataStoreFilter.AssertNotNull(nameof(dataStoreFilter));
			dataSetFilter.AssertNotNull(nameof(dataSetFilter));


			this.dataSetFilter = dataSetFilter;
			// AutoRefresh makes the inner finder pick up store changes itself; its ServiceChanged
			// then drives this finder's refresh.
			storeFinder = new DataStoreFinder(node, dataStoreFilter)
			{
				AutoRefresh = true
			};
			storeFinder.ServiceChanged += HandleStoreChanged;
			// Initial lookup, which also attaches the HistoryChanged handler through
			// UpdateDataStore.
			Refresh();
		}


		/// <summary>
		/// Finalizes the <see cref="DataSetFinder"/> object.
		/// </summary>
		~DataSetFinder() => Dispose(false);
		#endregion


		#region FinderBase<T> Implementation
		/// <summary>
		/// All data sets rank equal, so ordering is left to the base finder's default handling.
		/// </summary>
		public override int Compare(DataSet x, DataSet y) => 0;


		/// <summary>
		/// Resyncs the store subscription before each search; with no store found the result is
		/// empty rather than null.
		/// </summary>
		protected override IEnumerable<DataSet> DoFindServices()
		{
			UpdateDataStore();
			return dataStore?.History ?? Enumerable.Empty<DataSet>();
		}


		/// <summary>
		/// Matches on the data set name, while the store filter matches on the node path.
		/// </summary>
		protected override bool FilterServices(DataSet serviceOption) => dataSetFilter.IsMatch(serviceOption.Name);


		/// <summary>
		/// Releases resources help by this object. <see cref="IDisposable"/>
		/// </summary>
		/// <param name="disposing">Whether this object is being disposed-></param>
		protected override void Dispose(bool disposing)
		{
			// Guards against a second pass, which would unsubscribe and dispose the inner finder
			// twice.
			if (!isDisposed)
			{
				try
				{
					if (dataStore != null)
					{
						// must remove the DataStore event handler if set, otherwise we're leaking events
						dataStore.HistoryChanged -= HandleHistoryChanged;
					}


					if (storeFinder != null)
					{
						storeFinder.ServiceChanged -= HandleStoreChanged;
						storeFinder.Dispose();
					}
				}
				finally
				{
					// Cleared in finally so the object counts as disposed even if unsubscribing or
					// disposing the inner finder throws.
					storeFinder = null;
					dataStore = null;
					isDisposed = true;
				}
			}


			base.Dispose(disposing);
		}
		#endregion


		#region Event Handlers
		/// <summary>
		/// Raised by the inner store finder when the selected store changes.
		/// </summary>
		private void HandleStoreChanged(object sender, EventArgs e)
		{
			if (isDisposed)
			{
				throw new ObjectDisposedException(nameof(DataSetFinder));
			}


			// only refresh if necessary
			if (AutoRefresh)
			{
				Refresh();
			}
		}


		private void HandleHistoryChanged(object sender, DataChangeEventArgs e)
		{
			if (isDisposed)
			{
				throw new ObjectDisposedException(nameof(DataSetFinder));
			}


			// only refresh if necessary
			if (AutoRefresh)
			{
				Refresh();
			}
		}
		#endregion


		#region Helpers
		#region Methods
		/// <summary>
		/// Moves the HistoryChanged subscription from the old store to the new one, so only one
		/// store is ever observed; no-op when the store is unchanged.
		/// </summary>
		private void UpdateDataStore()
		{
			var currentStore = storeFinder.Service;
			if (currentStore == dataStore)
			{
				return;
			}


			if (dataStore != null)
			{
				dataStore.HistoryChanged -= HandleHistoryChanged;
			}


			dataStore = currentStore;
			if (dataStore != null)
			{
				dataStore.HistoryChanged += HandleHistoryChanged;
			}
		}
		#endregion


		#region DataStoreFinder Class
		/// <summary>
		/// Finds the data store whose node path matches the filter; stores that are not object
		/// nodes are matched against an empty path.
		/// </summary>
		private class DataStoreFinder : ObjectNodeServiceFinderBase<IDataStore>
		{
			/// <summary>
			/// Creates a new <see cref="DataStoreFinder"/> object.
			/// </summary>
			/// <param name="node">The base <see cref="IObjectNode"/> to perform to find the <see cref="IDataStore"/> object from.</param>
			/// <param name="dataStoreFilter">Filter to apply to the parent <see cref="IDataStore"/>'s path name.</param>
			/// <exception cref="ArgumentNullException">
			/// <list type="bullet">
			/// <item><paramref name="node"/></item>
			/// <item><paramref name="dataStoreFilter"/></item>
			/// </list>
			/// </exception>
			public DataStoreFinder(IObjectNode node, Regex dataStoreFilter) : base(node)
			{
				node.AssertNotNull(nameof(node));
				dataStoreFilter.AssertNotNull(nameof(dataStoreFilter));


				this.dataStoreFilter = dataStoreFilter;


				Refresh();
			}


			public override int Compare(IDataStore x, IDataStore y) => 0;


			protected override bool FilterServices(IDataStore serviceOption) => dataStoreFilter.IsMatch((serviceOption as IObjectNode)?.GetPath() ?? string.Empty);


			private readonly Regex dataStoreFilter;
		}
		#endregion
		#endregion


		#region Fields
		private readonly Regex dataSetFilter;

		private bool isDisposed;
		private DataStoreFinder storeFinder;
		private IDataStore dataStore;
		#endregion
	}
}
