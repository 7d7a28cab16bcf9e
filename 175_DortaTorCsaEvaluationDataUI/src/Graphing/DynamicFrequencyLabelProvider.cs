using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using System;

namespace DortaTor.Csa.Evaluation.Data.UI.Graphing
{
	/// <summary>
	/// Label provider to deal with axis label formatting.
	/// Provides automatic conversion from Hz to kHz/MHz/GHz depending on the visible axis range.
	/// </summary>
	public class DynamicFrequencyLabelProvider : NumericLabelProvider
	{
		/// <summary>
		/// Formats the axis label values
		/// </summary>
		/// <param name="dataValue">Value of the label</param>
		/// <returns>Formatted value</returns>
		public override string FormatLabel(IComparable dataValue)
		{
			// The view model's AxisTitle is rewritten on every label call, so the title follows
			// the unit picked for the current visible range.
			AxisBaseViewModel viewModel = (ParentAxis as AxisBase).DataContext as AxisBaseViewModel;
			if (viewModel == null)
			{
				return base.FormatLabel(dataValue);
			}
			double min = (double)ParentAxis.VisibleRange.Min;
			double max = (double)ParentAxis.VisibleRange.Max;

			// The larger magnitude end of the range picks the unit; e.g. visible range -2000 to 5
			// formats in GHz because 2000 exceeds 5.
			if (-min > max)
				return FormatMinPreferred(dataValue, viewModel, min, max);

			return FormatMaxPreferred(dataValue, viewModel, min, max);
		}

		/// <summary>
		/// Formats the labels to be displayed on the cursor lines.
		/// </summary>
		/// <param name="dataValue">Data value</param>
		/// <returns>formatted value</returns>
		public override string FormatCursorLabel(IComparable dataValue)
		{
			return FormatLabel(dataValue);
		}

		private string FormatMinPreferred(IComparable dataValue, AxisBaseViewModel axisVM, double min, double max)
		{
			// Values are in MHz: a minimum above -0.001 MHz scales by 1e6 to Hz, so -0.0005 shows
			// as -500.
			if (min > -0.001)
			{
				axisVM.AxisTitle = "Frequency (Hz)";
				return base.FormatLabel(GetConvertedValue(dataValue, 1e6));
			}

			if (min > -1)
			{
				axisVM.AxisTitle = "Frequency (kHz)";
				return base.FormatLabel(GetConvertedValue(dataValue, 1000));
			}

			if (min > -1000)
			{
				axisVM.AxisTitle = "Frequency (MHz)";
				return base.FormatLabel(dataValue);
			}

			axisVM.AxisTitle = "Frequency (GHz)";
			return base.FormatLabel(GetConvertedValue(dataValue, 0.001));
		}

		private string FormatMaxPreferred(IComparable dataValue, AxisBaseViewModel axisVM, double min, double max)
		{
			// Values are in MHz: a maximum below 0.001 scales by 1e6 to Hz, 0.5 scales by 1000 to
			// kHz (500), and 2500 scales by 0.001 to GHz (2.5).
			if (max < 0.001)
			{
				axisVM.AxisTitle = "Frequency (Hz)";
				return base.FormatLabel(GetConvertedValue(dataValue, 1e6));
			}

			if (max < 1)
			{
				axisVM.AxisTitle = "Frequency (kHz)";
				return base.FormatLabel(GetConvertedValue(dataValue, 1000));
			}

			if (max < 1000)
			{
				axisVM.AxisTitle = "Frequency (MHz)";
				return base.FormatLabel(dataValue);
			}

			axisVM.AxisTitle = "Frequency (GHz)";
			return base.FormatLabel(GetConvertedValue(dataValue, 0.001));
		}

		private IComparable GetConvertedValue(IComparable datavalue, double conversion)
		{
			// The unboxing cast requires dataValue to be a boxed double; any other numeric type
			// throws InvalidCastException.
			return (double)datavalue * conversion;
		}
	}
}
