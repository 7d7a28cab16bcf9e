using DortaTor.Csa;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Data;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;
using System.Collections.Generic;
using System.Linq;

namespace Support.Transactions.AnalysisComparisonTransactions
{
	/// <summary>
	/// Transaction to add plugin analysis analyzed data
	/// </summary>
	[Transaction(IsScriptable = true, ScriptedName = "AddAnalyzedDataToComparison", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = true, HelpText = "Adds Analyzed Data from a plug-in analysis to the comparison tool.")]
	public class AddAnalyzedDataToComparisonTransaction : AddDataToComparisonTransactionBase, IContextAware
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AddAnalyzedDataToComparisonTransaction"/> class.
		/// </summary>
		/// <param name="comparisonManager">Manager class for the comparison tool.</param>
		public AddAnalyzedDataToComparisonTransaction(ComparisonManager comparisonManager)
			: base(comparisonManager)
		{
		}

		/// <summary>
		/// Gets the context this transaction will execute within.
		/// Context can also get set via scripting using the gofigure wizard.
		/// </summary>
		public IObjectNode Context { get; set; }

		/// <summary>
		/// Gets or sets the type id of the analyzed data
		/// </summary>
		[TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "", HelpText = "The type of analyzed data you wish to add.")]
		public string SeriesTypeId { get; set; }

		/// <summary>
		/// Gets or sets the analysis node name
		/// </summary>
		[TransactionProperties(IsScriptable = false)]
		public string AnalysisNodeName { get; set; }

		/// <summary>
		/// Main method for invoking the transaction.
		/// </summary>
		protected override void DoInvoke()
		{
			var analysisNode = Context as DataAnalysisNode;

			// A direct analysis node is used as is; otherwise a capture device is searched for
			// one.
			if (analysisNode is null)
			{
				if (Context is IDataCaptureDevice device)
				{
					// Prefers the child named AnalysisNodeName and falls back to the first
					// analysis node when none matches.
					analysisNode = device.Children.OfType<DataAnalysisNode>().FirstOrDefault(a=>a.Name.EqualsOrdinal(AnalysisNodeName)) ?? device.Children.OfType<DataAnalysisNode>().FirstOrDefault();

					if (analysisNode is null)
					{
						TraceLogger.WriteLine("Unable to find an analysis node. Please set context to an analysis node or capture device.");
						return;
					}
				}
			}

			// A context that is neither an analysis node nor a capture device reaches here with a
			// null node and stops at the next check.
			var dataSet = analysisNode?.ActiveData;

			var comparedDataSet = new DataSet();

			if (dataSet is null)
			{
				TraceLogger.WriteLine("No active data found in the analysis node.");
				return;
			}

			// Raw series are renamed to data set name plus series name, so series of the same name
			// from different sets stay apart.
			comparedDataSet.Name = dataSet.Name;
			List<ISampleData> rawSamples = dataSet.GetAllSeries<ISampleData>("RawSamples").ToList();
			rawSamples.ForEach(s => comparedDataSet.StoreSeries(comparedDataSet.Name + "_" + s.Name, "RawSamples", s));
			// When the manager supplies a replacement for a read-only match, that set is used in
			// place of the new one.
			if (ComparisonManager.TryReplaceReadOnly(comparedDataSet, out var newDataSet))
			{
				comparedDataSet = newDataSet;
			}

			ComparisonManager.DataStore.Add(comparedDataSet);
			// Source paths must be set before the lookups below, which are keyed by each raw
			// series' first source path.
			ComparisonManager.SetSeriesSourcePath();

			rawSamples.ForEach(s =>
			{
				// A raw series with empty history has no source path and is skipped.
				var source = s.DataHistory.FirstOrDefault();
				if (source is null)
				{
					return;
				}
				var series = dataSet.GetSeries<IDataTarget>(source.SourcePath, SeriesTypeId);
				if (!(series is null))
				{
					comparedDataSet.StoreSeries(comparedDataSet.Name + "_" + s.Name, SeriesTypeId, series);
				}
			});

			//For now always populate waveform
			rawSamples.ForEach(s =>
			{
				// The Waveform series is copied in addition to SeriesTypeId; when SeriesTypeId is
				// Waveform it is stored twice.
				var source = s.DataHistory.FirstOrDefault();
				if (source is null)
				{
					return;
				}
				var series = dataSet.GetSeries<IDataTarget>(source.SourcePath, "Waveform");
				if (!(series is null))
				{
					comparedDataSet.StoreSeries(comparedDataSet.Name + "_" + s.Name, "Waveform", series);
				}
			});

			ComparisonManager.AddDataToComparison();

			if (!ExecuteFromUi)
			{
				// A UI-initiated run does not raise Add, matching UpdateComparisonView in
				// the base class.
				ComparisonManager.RaiseDataChangedEvent(ComparisonEventType.Add, 1);
			}
		}
	}
}
