using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using DortaTor.Csa.UI.Management;

namespace DortaTor.Csa.Evaluation.Data.UI.Views
{
	/// <summary>
	/// Displays the layout UI for generic DataSetComparison
	/// </summary>
	public partial class DataSetComparisonToolView : UserControl, IToolView
	{
		public const string ViewIdentifier = "tool.datasetcomparison";

		private DataSetComparisonToolViewModel viewModel;

		/// <summary>
		/// Creates a new instance of <see cref="DataSetComparisonToolView"/>.
		/// </summary>
		/// <param name="viewModel">The view model for this view.</param>
		public DataSetComparisonToolView(DataSetComparisonToolViewModel viewModel)
		{
			this.InitializeComponent();
			// The view model is kept as well as set as DataContext so Open and Close can reach its
			// layout commands without casting.
			this.DataContext = this.viewModel = viewModel;
		}
		public string Header { get; } = "Data Set Comparison";

		public string ViewId { get; } = ViewIdentifier;

		public void Open()
		{
			// Restores the saved pane arrangement into RadDocking; this needs the named docking
			// control, so it must run after InitializeComponent has wired the fields.
			this.viewModel.LoadLayout.Execute(this.RadDocking);
		}

		public void Close()
		{
			// Saves the current pane arrangement so the next Open can restore it.
			this.viewModel.SaveLayout.Execute(this.RadDocking);
		}

		public void Dispose()
		{
			// Disposing saves the layout the same way Close does, so a view torn down without
			// Close still keeps its arrangement; if both run, the layout is saved twice.
			this.Close();
		}
	}
}
