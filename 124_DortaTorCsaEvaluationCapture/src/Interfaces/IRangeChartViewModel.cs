using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Model;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using System.Collections.ObjectModel;

namespace DortaTor.Csa.Evaluation.Capture.Interfaces
{
    /// <summary>
    /// View model interface that knows how to generate a series of category range series.
    /// </summary>
    public interface IRangeChartViewModel
    {
        /// <summary>
        /// Gets The device from the wizard.
        /// </summary>
        /// <returns>The device from the wizard.</returns>
        IDevice Device { get; }

        /// <summary>
        /// Gets the series items for the chart.
        /// </summary>
        /// <returns>The series items for the chart.</returns>
        ObservableCollection<CategoricalRangeSeries> SeriesItems { get; }

        /// <summary>
        /// Gets the wizard view model.
        /// </summary>
        /// <returns>The view model for the wizard.</returns>
        WizardViewModel WizardVM { get; }

        /// <summary>
        /// Creates the series used in the populate chart range.
        /// </summary>
        /// <returns>The generated series to populate the chart.</returns>
        ObservableCollection<CategoricalRangeSeries> CreateSeriesItems();

        /// <summary>
        /// Calls the create series method then sets SeriesItems.
        /// </summary>
        void UpdateSeriesItems();
    }
}
