/*
 * Graphs a multi-unit analyzer either on one Y axis in a chosen unit or on one Y axis per unit.
 * The constructor builds the unit list from the settings overrides when any are valid. Otherwise
 * it uses "Codes" and "Hex" plus each capture channel's display units. MultipleYAxesEnabled
 * switches between the two modes. DoAnalysis tells a filtering analysis node which unit to analyze
 * in before the base analysis runs. Axes are waveform axes for FilterableWaveformAnalyzer and
 * plain numeric axes otherwise. In multi-axis mode each series binds to the axis whose Id equals
 * its unit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using DortaTor.Csa;
using DortaTor.Csa.Events;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Data.UI.Graphing;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Evaluation.Data.UI.Graphing.ViewModels;
using DortaTor.Csa.Evaluation.Analyzers;
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Numerics;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels;

/// <summary>
/// Graph view model for multi-unit analysis applied to an analog input source
/// </summary>
public class MultiUnitAnalysisViewModel : CustomAccumulatingAnalysisViewModel
{
    /// <summary>
    /// Holds the constructor's analyzer cast to IMultiUnitAnalyzer; the cast throws if the analyzer
    /// does not implement that interface.
    /// </summary>
    private readonly IMultiUnitAnalyzer unitAnalyzer;
    private readonly IAnalyzerUnitSettings multiUnitSettings;
    /// <summary>
    /// This is a deferred LINQ query over the split override string, so it is filtered again each
    /// time it is enumerated.
    /// </summary>
    private readonly IEnumerable<string> unitOverrideList; 
    private readonly IEnumerable<string> unitDropdownOptions;
    /// <summary>
    /// These fixed options head the dropdown when there are no overrides. They are excluded from
    /// per-unit axes in that case.
    /// </summary>
    private readonly string[] allSeriesUnitOptions = { "Codes", "Hex" };
    private bool multipleYAxesEnabled;

    /// <inheritdoc />
    public MultiUnitAnalysisViewModel(AnalysisViewModel parent,
                                      EventMediator mediator,
                                      string analysisId,
                                      ISampleAnalyzer analyzer,
                                      IAnalyzerUISettings settings) : base(parent, mediator, analysisId, analyzer, settings)
    {
        analyzer.AssertNotNull(nameof(analyzer));
        unitAnalyzer = (IMultiUnitAnalyzer)analyzer;
        multiUnitSettings = (IAnalyzerUnitSettings)settings;
        ShowYUnitSelection = true;

        // Keeps only entries that parse as Units and drops repeats, so "Codes,Bogus,Codes" yields
        // just "Codes".
        unitOverrideList = multiUnitSettings.YAxisUnitFilterOverrides.Split(',')
            .Where(filter => Enum.TryParse(filter, out Units _))
            .Distinct();

        if (unitOverrideList.AnyOrDefault())
        {
            unitDropdownOptions = unitOverrideList;
        }
        else
        {
            // With no device or channels this adds nothing, and the dropdown is just Codes and
            // Hex.
            IEnumerable<string> captureDeviceUnits = Parent?.CaptureDevice?.Channels?.Select(c => c.ActiveCaptureSettings.DisplayUnits.ToString()) ?? Enumerable.Empty<string>(); 
            unitDropdownOptions = allSeriesUnitOptions.Concat(captureDeviceUnits).Distinct();
        }

        YAxisUnitOptions = unitDropdownOptions;

        // Selects the first option, or null if the list is empty.
        SelectedYAxisUnits = YAxisUnitOptions.FirstOrDefault();

    }

    /// <summary>
    /// Gets or sets if multiple y axes for input sources are enabled or not.
    /// </summary>
    public bool MultipleYAxesEnabled
    {
        get => multipleYAxesEnabled;
        set
        {
            // Runs only on a real change. Units are refreshed before the axes are rebuilt. The
            // single-unit selector is disabled in multi-axis mode because each axis carries its
            // own unit.
            if (SetPropertyValue(ref multipleYAxesEnabled, value))
            {
                UpdateAxisUnits();
                InitializeYAxes();
                YUnitSelectionEnabled = !multipleYAxesEnabled;
            }
        }
    }

    /// <summary>
    /// Perform the analysis, after setting the unit filter on the analysis node
    /// </summary>
    protected override void DoAnalysis()
    {
        if (Parent?.Analysis is IFilteringAnalysisNode node)
        {
            // if we have multiple y axes enabled, analyze codes, else analyze by unit selection on the analysis combobox
            if (MultipleYAxesEnabled)
            {
                // In multi-axis mode the analysis always runs in codes, whatever unit the combobox
                // shows.
                node.SetSelectedUnitFilter(AnalysisId, "Codes");
            }
            else
            {
                node.SetSelectedUnitFilter(AnalysisId, SelectedYAxisUnits);
            }
        }

        base.DoAnalysis();
    }

    /// <summary>
    /// Initialize the Y axis collection
    /// </summary>
    protected override void InitializeYAxes()
    {
        // Waveform analyzers get waveform axes with a custom label provider; other analyzers get
        // plain numeric axes.
        if (unitAnalyzer is FilterableWaveformAnalyzer)
        {
            InitializeMultiWaveformYAxes();
            return;
        }

        InitializeMultiYAxes();
    }

    protected override IRenderableSeriesViewModel CreateSeriesViewModel(string sourcePath, DataSet dataSet, IDataSeries graphData)
    {
        if (MultipleYAxesEnabled)
        {
            // Sets YAxisId to the unit of the first raw-sample history entry so the series
            // attaches to the matching axis. If no unit is found, the Id becomes an empty string.
            var viewModel = base.CreateSeriesViewModel( sourcePath, dataSet, graphData);
            var data = dataSet.GetSeries<ISampleData>(sourcePath, "RawSamples");
            var displayUnits = data?.DataHistory?.FirstOrDefault()?.Unit;
            viewModel.YAxisId = $"{displayUnits}";
            return viewModel;
        }

        return base.CreateSeriesViewModel(sourcePath, dataSet, graphData);
    }

    protected override void UpdateYAxisTitle(IXyAnalysisData sampleData)
    {
        if (MultipleYAxesEnabled)
        {
            // The default axis is titled with the selected unit, and every other axis with its own
            // Id.
            YAxes.ForEach(y => y.AxisTitle =
              !y.Id.EqualsOrdinal("DefaultAxisId", true)
                  ? $"Amplitude ({y.Id})"
                  : $"Amplitude ({SelectedYAxisUnits})");
        }
        else
        {
            ActiveYAxis.AxisTitle = $"Amplitude ({SelectedYAxisUnits})";
        }
    }

    private void InitializeMultiWaveformYAxes()
    {
        IEnumerable<WaveformNumericAxisViewModel> axes;
        

        if (MultipleYAxesEnabled)
        {
            // Creates one axis per unit, with the first on the left and the rest on the right. For
            // example, options Codes, Hex, Volts, Amps give Volts on the left and Amps on the
            // right. With overrides every option gets an axis.
            axes = (unitOverrideList.AnyOrDefault()
                        ? YAxisUnitOptions
                        : YAxisUnitOptions.Except(allSeriesUnitOptions)).Select((unit, i) =>
                    new WaveformNumericAxisViewModel(this)
                    {
                        StyleKey = "WaveformNumericAxisStyle",
                        LabelProvider = new WaveformCustomLabelProvider(Parent?.CaptureDevice?.GlobalCaptureSettings, this),
                        Resolution = Resolution,
                        MajorGridLinesBrush = new SolidColorBrush(Colors.LightGray),
                        TickTextBrush = new SolidColorBrush(Colors.Black),
                        Id = unit ?? "",
                        AxisAlignment = i == 0 ? AxisAlignment.Left : AxisAlignment.Right
                    });
            YAxes = new ObservableCollection<IAxisViewModel>(axes);
            return;
        }

        // Single-unit mode uses one left axis with no Id, and it becomes the active axis.
        var axis = new WaveformNumericAxisViewModel(this)
        {
            StyleKey = "WaveformNumericAxisStyle",
            LabelProvider = new WaveformCustomLabelProvider(Parent?.CaptureDevice?.GlobalCaptureSettings, this),
            Resolution = Resolution,
            AxisAlignment = AxisAlignment.Left,
            MajorGridLinesBrush = new SolidColorBrush(Colors.LightGray),
            TickTextBrush = new SolidColorBrush(Colors.Black)
        };

        YAxes = new ObservableCollection<IAxisViewModel>(new List<IAxisViewModel> { axis });
        ActiveYAxis = YAxes.FirstOrDefault();
    }

    private void InitializeMultiYAxes()
    {
        IEnumerable<NumericAxisViewModel> axes;

        if (MultipleYAxesEnabled)
        {
            // Mirrors the waveform branch, but the numeric axes have no label provider and no
            // resolution.
            axes = (unitOverrideList.AnyOrDefault() ? YAxisUnitOptions : YAxisUnitOptions.Except(allSeriesUnitOptions)).Select((unit, i) => new NumericAxisViewModel
            {
                StyleKey = "YAxisStyle",
                MajorGridLinesBrush = new SolidColorBrush(Colors.LightGray),
                TickTextBrush = new SolidColorBrush(Colors.Black),
                Id = unit ?? "",
                AxisAlignment = i == 0 ? AxisAlignment.Left : AxisAlignment.Right,
            });

            YAxes = new ObservableCollection<IAxisViewModel>(axes);
            return;
        }

        // The single plain axis becomes the only and active Y axis.
        var axis = new NumericAxisViewModel
        {
            AxisAlignment = AxisAlignment.Left,
            StyleKey = "YAxisStyle",
            MajorGridLinesBrush = new SolidColorBrush(Colors.LightGray),
            TickTextBrush = new SolidColorBrush(Colors.Black),
        };

        YAxes = new ObservableCollection<IAxisViewModel>(new List<IAxisViewModel> { axis });
        ActiveYAxis = YAxes.FirstOrDefault();
    }
}
