/*
 * View model for an INL analysis chart, built on the accumulating custom analysis view model. It
 * accepts only an INLAnalyzer, and throws otherwise. Whether the analyzer accumulates captures is
 * fixed at construction: for such analyzers the graph stays hidden and an info message reports the
 * remaining captures until none remain. Each new series re-reads the analyzer from the data set
 * and re-raises the message and visibility notifications, and zoom defaults follow the analyzer's
 * code count and maximum distance from the x axis.
 */
using DortaTor.Csa.Evaluation.Analyzers;
using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Events;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Data.Model;
using System;

namespace DortaTor.Csa.Evaluation.Data.UI.ViewModels
{
    public class INLAnalysisViewModel : CustomAccumulatingAnalysisViewModel
    {

        private readonly bool isAccumulatingAnalyzer;
        private INLAnalyzer analyzer;
        public INLAnalysisViewModel(AnalysisViewModel parent, EventMediator mediator, string analysisId, ISampleAnalyzer analyzer,
           IAnalyzerUISettings settings)
            : base(parent, mediator, analysisId, analyzer, settings)
        {
            ShowYUnitSelection = false;
            // Both ranges start empty until UpdateZoomDefaults sets them from analyzer values.
            this.YDefaultRange = new DoubleRange(0, 0);
            this.XDefaultRange = new DoubleRange(0, 0);
            // Runs before the fields below, so a null or non-INL analyzer throws before any state
            // is set.
            ValidateAnalyzer(analyzer);
            // Decided once from the constructor's analyzer; the analyzer replaced later in
            // CreateSeriesViewModel does not change it.
            this.isAccumulatingAnalyzer = analyzer is ILinearAccumulatingAnalyzer;
            this.analyzer = analyzer as INLAnalyzer;
        }

        public override string InfoMessage
        {
            get
            {
                if (this.isAccumulatingAnalyzer)
                {
                    // The count comes from the current analyzer; if it is not an
                    // ILinearAccumulatingAnalyzer, the number is left blank in the message.
                    return $"Averaging graph will be displayed when atleast {(this.analyzer as ILinearAccumulatingAnalyzer)?.RemainingAccumulatedCaptures} captures have accumulated using Run Continuously mode.";
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public override bool IsGraphVisible
        {
            get
            {
                // Non-accumulating analyzers always show the graph; accumulating ones show it only
                // once the remaining capture count reaches exactly 0.
                return (!this.isAccumulatingAnalyzer) || ((this.analyzer != null) && (this.analyzer as ILinearAccumulatingAnalyzer)?.RemainingAccumulatedCaptures == 0);
            }
        }
        protected override void InitializeAxes()
        {
            base.InitializeAxes();
            this.ActiveXAxis.AxisTitle = "Codes ";
            this.ActiveYAxis.AxisTitle = "LSB's ";
        }

        protected override void UpdateZoomDefaults(ISampleData sampleData)
        {
            // The y range is symmetric about zero, so a MaxDistanceFromXAxis of 2.5 gives -2.5 to
            // 2.5; the x range spans 0 to NumberOfCodes.
            this.YDefaultRange = new DoubleRange(-this.analyzer.MaxDistanceFromXAxis, this.analyzer.MaxDistanceFromXAxis);
            this.XDefaultRange = new DoubleRange(0, this.analyzer.NumberOfCodes);   
        }

        protected override IRenderableSeriesViewModel CreateSeriesViewModel(string sourcePath, DataSet dataSet, IDataSeries graphData)
        {
            // Replaces the analyzer with the instance stored in the data set for this source path
            // and analysis id, so the message and visibility reflect its capture count.
            analyzer = dataSet.GetSeries<INLAnalyzer>(sourcePath, AnalysisId);
            if (isAccumulatingAnalyzer)
            { 
            // Notifies both properties so bindings re-read the remaining-capture text and graph
            // visibility computed from the new analyzer.
            OnPropertyChanged("InfoMessage");
            OnPropertyChanged("IsGraphVisible");
            }
            return base.CreateSeriesViewModel(sourcePath, dataSet, graphData);
        }

        #region Private Routines
        
        private void ValidateAnalyzer(ISampleAnalyzer inputAnalyzer)
        {
            if (inputAnalyzer == null)
            {
                throw new ArgumentNullException("Null analyzer type passed into LinearAnalysisViewModel, Expected type INLAnalyzer, Recieved: null");
            }

            bool analyzerIsCorrectType = false;
            // Besides checking the type, this stores the cast analyzer in the field.
            inputAnalyzer.RunIfType<INLAnalyzer>(a =>
            {
                this.analyzer = a;
                analyzerIsCorrectType = true;
            });
            if (!analyzerIsCorrectType)
            {
                throw new InvalidCastException("Incorrect analyzer type passed into LinearAnalysisViewModel, Expected type INLAnalyzer, Recieved: inputAnalyzer");
            }
        }
        #endregion

    }
}
