/*
 * Keeps an accumulating copy of sample data for each source path and analyzes that copy with an
 * analyzer obtained from the factory. ProcessMultiple reads the selected unit from settings and
 * filters the inputs by it. It then clears all results and, for each input, appends it to that
 * path's copy and analyzes the copy. For each path it records the results, the full analyzed data
 * and the part added by this call. Date and time results, access control and the change event
 * follow. Reset clears both the results and the accumulated copies.
 */
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using static DortaTor.Csa.StringExtensions;
using static DortaTor.Csa.ValidationExtensions;

namespace DortaTor.Csa.Evaluation.Data.Analysis
{
    public abstract class FilteredMultiAnalyzerBase : AccumulatingAnalyzerBase, IMultiUnitAnalyzer
    {
        /// <summary>
        /// Array of all <see cref="Interfaces.IDataSet"/> Y axis units.
        /// </summary>
        private static readonly string[] AllDataUnits = new string[] {
            Units.Codes.ToString(),
            Units.Hex.ToString(),
        };
        /// <summary>
        /// The key passed to the factory for each input.
        /// </summary>
        private readonly string extensionId;
        private readonly IAnalyzerFactory analyzerFactory;
        /// <summary>
        /// Case-insensitive, so paths that differ only in case share one accumulated copy.
        /// </summary>
        private readonly Dictionary<string, ISampleData> accumulatedData = new Dictionary<string, ISampleData>(StringComparer.InvariantCultureIgnoreCase);

        protected FilteredMultiAnalyzerBase(string extensionId, IAnalyzerFactory analyzerFactory, AnalysisSettingsBase analysisSettingsBase) : base(analysisSettingsBase)
        {
            extensionId.AssertNotNullOrEmpty(nameof(extensionId));
            analyzerFactory.AssertNotNull(nameof(analyzerFactory));
            this.analyzerFactory = analyzerFactory;
            this.extensionId = extensionId;
            // Only an initial value; GetFilterSelection overwrites it at the start of each
            // ProcessMultiple.
            SelectedUnit = "Codes";
            UnitFilters = analysisSettingsBase.YAxisUnitFilterOverrides;
        }

        public string SelectedUnit { get; set; }

        public string UnitFilters { get; set; }

        public override void ProcessMultiple(IEnumerable<ISampleData> data)
        {
            // This must come before FilterData, whose deferred query reads SelectedUnit when the
            // loop below enumerates it.
            GetFilterSelection();
            data = FilterData(data);
            // Results are cleared after the data is filtered and before it is analyzed, so each call
            // starts from empty results while the accumulated data is kept.
            ClearResults();
            foreach (ISampleData addedData in data)
            {
                DoAnalysis(addedData);
            }
            AddDateTime();
            InitAccessControl();
            OnDataProcessChange();
        }

        public override void Reset()
        {
            ClearResults();
            // Dropping the copies means the next call starts accumulating from scratch.
            accumulatedData.Clear();
        }

        private void ClearResults()
        {
            ResetResults();
            ClearResultData();
            ClearNextResultData();
            ResultsDictionary.Clear();
        }

        protected IXyAnalysisData DoGetAnalyzedData(ISampleAnalyzer analyzer)
        {
            IXyAnalysisData result;
            if(analyzer is ISampleAnalyzer<ISampleData> dataAnalyzer)
            {
                var data = dataAnalyzer.GetAnalyzedData();
                // Typed analyzers have their data copied into an XyAnalysisData with no notes; any
                // other analyzer must return an IXyAnalysisData itself, or the cast throws.
                result = new XyAnalysisData(data.Name, data.XLabel, data.YLabel, data.XData, data.YData, Enumerable.Empty<IXyNote>(), data.SampleCount);
            } else
            {
                result = (IXyAnalysisData)analyzer.GetAnalyzedData();
            }
            return result;
        }

        protected IXyAnalysisData DoGetNextAnalyzedData(ISampleAnalyzer analyzer, int previousCount)
        {
            IXyAnalysisData result;
            if (analyzer is ISampleAnalyzer<ISampleData> dataAnalyzer)
            {
                var data = dataAnalyzer.GetAnalyzedData();
                // Only the points beyond previousCount are kept: with 100 earlier samples and 150
                // now, 100 are skipped, leaving 50 points and a SampleCount of 50. Untyped
                // analyzers still return their full data.
                result = new XyAnalysisData(data.Name, data.XLabel, data.YLabel, data.XData.Skip(previousCount), data.YData.Skip(previousCount), Enumerable.Empty<IXyNote>(), data.SampleCount - previousCount);
            }
            else
            {
                result = (IXyAnalysisData)analyzer.GetAnalyzedData();
            }
            return result;
        }

        protected void GetFilterSelection()
        {
            var unitSelection = Settings?.Settings?.Items?.GetSetting("YAxisSelectedUnitFilter")?.Value;
            // A missing or empty setting falls back to "Codes".
            SelectedUnit = string.IsNullOrEmpty(unitSelection) ? "Codes" : unitSelection;
        }

        protected virtual void DoAnalysis(ISampleData addedData)
        {
            // Stays 0 for a path seen for the first time, so the next data covers all of its
            // samples.
            int previousSampleCount = 0;
            var addedDataSourcePath = addedData.DataHistory?.FirstOrDefault()?.SourcePath;
            // The lookup key is the first history entry's path; a null path makes the dictionary
            // throw ArgumentNullException.
            if (!accumulatedData.TryGetValue(addedDataSourcePath, out var accData))
            {
                // The input is cloned so that later appends change only the analyzer's own copy,
                // not the caller's data.
                accData = (ISampleData)addedData.Clone();
                // The copy is the analyzer's own, so later data of the path is appended to it.
                accData.AppendEnabled = true;
                accumulatedData[addedDataSourcePath] = accData;
            } else
            {
                previousSampleCount = accData.SampleCount;
                // A path seen again, in this call or an earlier one, is appended to, so its
                // analysis covers all of its data so far.
                accData.AppendToSelf(addedData);
            }
            var analyzer = analyzerFactory.GetAnalyzer(extensionId);
            analyzer.ProcessData(accData);
            // A path that reaches the results dictionary twice replaces its earlier results.
            ResultsDictionary[addedDataSourcePath] = analyzer.GetAnalysisResults();
            UpdateResultData(addedDataSourcePath, DoGetAnalyzedData(analyzer));
            UpdateNextResultData(addedDataSourcePath, DoGetNextAnalyzedData(analyzer, previousSampleCount));
        }

        private IEnumerable<ISampleData> FilterData(IEnumerable<ISampleData> data)
        {
            // If SelectedUnit is one of the all-data units (Codes or Hex), every input passes;
            // otherwise an input passes only when the string of its first history entry's unit
            // matches SelectedUnit by ordinal, case-sensitive comparison.
            return data.Where((d) => AllDataUnits.Contains(SelectedUnit) || d.DataHistory.FirstOrDefault().Unit.ToString().EqualsOrdinal(SelectedUnit));
        }
    }
}
