/*
 * Plots the result of an inverse-FFT analyzer as one X/Y series against either time or sample
 * number. The constructor fixes the display units and offers two X-unit choices. UpdateAxisUnits
 * pushes a "RawSamples" update for every allowed source path back through
 * HandleSeriesItemsChanged, so each series is rebuilt in the newly chosen units. GetGraphData
 * fetches the analyzer output from the DataSet, fills a new or reused series and sets both visible
 * ranges. AppendSeries and GetXAxisData swap the X values for indices when "Sample No." is
 * selected. Failures while building data are logged instead of thrown.
 */
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.UI.Graphing;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Events;
using DortaTor.Csa.Logging;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels;

/// <summary>
/// Graph view model for Inverse FFT analysis applied to a analog input source.
/// </summary>
public class InverseFFTViewModel : CustomAnalysisViewModel
{
    /// <summary>
    /// Constructor for InverseFFT ViewModel
    /// </summary>
    public InverseFFTViewModel(AnalysisViewModel parent,
                               EventMediator mediator,
                               string analysisId,
                               IAnalyzerUISettings settings) : base(parent, mediator, analysisId,settings)
    {
        // The Y units come from the device's "displayunits" parameter. They fall back to Codes
        // when the parameter or any parent in the chain is missing. The X display units are then
        // set to that same value.
        YAxisDisplayUnits = Parent?.Device?.Parameters?.FindParameter<Units>("displayunits", false)?.Data.ToString() ?? Units.Codes.ToString();
        XAxisDisplayUnits = YAxisDisplayUnits;
        ShowYUnitSelection = false;

        ShowXUnitSelection = true;
        // Only the X unit is user-selectable, and the first option (time) starts selected.
        XAxisUnitOptions = new[] { TimeUnitOption, SampleUnitOption };
        SelectedXAxisUnits = XAxisUnitOptions.First();
        // Both default ranges are zero-width; GetGraphData sets the real ranges from each data
        // set.
        YDefaultRange = new DoubleRange(0, 0);
        XDefaultRange = new DoubleRange(0, 0);
    }

    /// <inheritdoc />
    protected override void InitializeAxes()
    {       
        base.InitializeAxes();
        // These titles hold only until data arrives, because AppendSeries and GetGraphData
        // overwrite them.
        ActiveXAxis.AxisTitle = TimeUnitOption;
        ActiveYAxis.AxisTitle = $"Amplitude({CodeUnitOption})";
    }

    protected override void UpdateAxisUnits()
    {
        // With no active data set there is nothing to rebuild.
        if (ActiveData == null) return;

        // Builds one SeriesDataUpdate argument per allowed source path so that every plotted
        // series is regenerated, not just one.
        var changeArgs = GetAllowedSourcePaths(ActiveData)
               .Select(path => new SeriesItemChangeEventArgs(path, "RawSamples", SeriesItemChangeKind.SeriesDataUpdate))
               .ToList();

        HandleSeriesItemsChanged(ActiveData, new MultiSeriesItemChangeEventArgs(changeArgs));
        UpdateViewModelsFromAsync(ActiveData);
    }

    protected override IEnumerable<IXyDataSeries> GetGraphData(string sourcePath, DataSet dataSet)
    {
        IXyDataSeries<double, double> data = null;

        try
        {
            // The result is null when this analysis produces nothing for the path, for example
            // when the analyzer is disabled.
            var sampleData = dataSet.GetSeries<ISampleAnalyzer<IXyAnalysisData>>(sourcePath, AnalysisId);

            if (sampleData == null)
            {
                TraceLogger.WriteLine("Analysis GetGraphData exited early, data cannot be null! Analyzer may be disabled.");
                return Enumerable.Empty<IXyDataSeries>();
            }

            var sampleAnalyzer = sampleData.GetAnalyzedData();
            // The series is named after the last dotted segment of the path, so "Dev.Ch1" gives
            // "Ch1".
            var seriesName = sourcePath.Split('.').LastOrDefault();
            data = GetExistingGraphData(sourcePath, seriesName) as IXyDataSeries<double, double>;

            // create source if it doesn't exist else reuse it
            if (data == null)
            {
                data = GraphDataFactory.Create<double, double>(sampleAnalyzer.Count >= 0 ? sampleAnalyzer.Count : 0);
                data.AcceptsUnsortedData = true;
                data.SeriesName = seriesName;
            }
            else
            {
                // A reused series is cleared first, so the append below replaces its points rather
                // than adding to them.
                data.Clear();
            }
            AppendSeries(data, sampleAnalyzer);
            // This runs after AppendSeries, so the X title shows the selected unit name instead of
            // the analyzer's XLabel.
            ActiveXAxis.AxisTitle = SelectedXAxisUnits;
            // If YData is empty, Min throws and the catch logs the error, but the already-filled
            // series is still returned because data is set.
            UpdateYAxisVisibleRange(new DoubleRange(sampleAnalyzer.YData.Min(), sampleAnalyzer.YData.Max()));

            if (SelectedXAxisUnits.EqualsOrdinal("Sample No."))
            {
                // In sample mode the range runs from 0 to the point count, so 1024 points give a
                // range of 0 to 1024.
                UpdateXAxisVisibleRange(new DoubleRange(0, sampleAnalyzer.XData.Count()));
            }
            else
            {
                UpdateXAxisVisibleRange(new DoubleRange(sampleAnalyzer.XData.Min(), sampleAnalyzer.XData.Max()));
            }
        }
        catch (Exception ex)
        {
            TraceLogger.WriteLine("Error getting {0} graph data:\n{1}", AnalysisId, ex.ToString());
        }
        // Returns exactly one series, or none when lookup or creation failed.
        return data == null ? Enumerable.Empty<IXyDataSeries>() : Enumerable.Repeat(data, 1);
    }

    protected override void AppendSeries(IXyDataSeries<double, double> dataSeries, IXyAnalysisData sampleData)
    {
        var xAxis = GetXAxisData(sampleData);
        // The analyzer's own labels replace the titles set in InitializeAxes.
        ActiveXAxis.AxisTitle = sampleData.XLabel;
        ActiveYAxis.AxisTitle = sampleData.YLabel;
        dataSeries.Append(xAxis, sampleData.YData);
    }

    private IEnumerable<double> GetXAxisData(IXyAnalysisData xyData)
    {
        var dataLength = xyData.XData.Count();

        // In time mode the analyzer's X values pass through unchanged; otherwise indices are
        // generated, so 4 points give 0, 1, 2, 3.
        if (!SelectedXAxisUnits.EqualsOrdinal("Sample No."))
            return xyData.XData;

        return Enumerable.Range(0, dataLength).Select(n => (double)n);
    }
}
