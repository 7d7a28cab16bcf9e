using System;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Data.UI.ViewModels;
using DortaTor.Csa.Numerics;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;

namespace DortaTor.Csa.Evaluation.Data.UI.Graphing
{
    /// <summary>
    /// A data labeling provider for the timeline labels.
    /// </summary>
    public class WaveformCustomLabelProvider : NumericLabelProvider
    {
        private readonly StandardCaptureParameters captureParameters;
        private readonly DataSetViewModelBase dataSetViewModel;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformCustomLabelProvider" /> class.
        /// </summary>
        public WaveformCustomLabelProvider()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformCustomLabelProvider" /> class.
        /// </summary>
        /// <param name="captureParameters">The capture parameters.</param>
        /// <param name="dataSetViewModel">The selected dataset view model.</param>
        public WaveformCustomLabelProvider(StandardCaptureParameters captureParameters, DataSetViewModelBase dataSetViewModel)
        {
            this.captureParameters = captureParameters;
            this.dataSetViewModel = dataSetViewModel;
        }

        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Formats the label.
        /// </summary>
        /// <param name="dataValue">The data value.</param>
        /// <returns>A string.</returns>
        public override string FormatLabel(IComparable dataValue)
        {
            Units unit;
            // Without a dataset view model the unit defaults to Codes; an unparseable name leaves
            // unit at its default enum value.
            Enum.TryParse(dataSetViewModel?.SelectedYAxisUnits ?? Units.Codes.ToString(), true, out unit);

            if (unit == Units.None)
            {
                return base.FormatLabel(dataValue);
            }

            if (unit == Units.Hex)
            {
                try
                {
                    string label = string.Empty;
                    var convertedData = Convert.ToDouble(dataValue);
                    ParentAxis.RunIfType<WaveformNumericAxis>(ax => {
                        // One hex digit per four bits of resolution, e.g. 12-bit resolution gives
                        // "0x{0:X3}" and 0xABC.
                        var format = "0x{0:X" + ((int)Math.Ceiling(ax.Resolution / 4.0)).ToString() + "}";
                        label = format.FormatCurrent((long)ax.Converter.ConvertToBigInteger(convertedData));
                    });
                    // An empty label means the parent axis was not a WaveformNumericAxis, so the
                    // raw value is formatted without padding.
                    return string.IsNullOrEmpty(label)
                        ? "0x{0:X}".FormatCurrent((long)convertedData)
                        : label;
                    }
                catch (Exception e)
                {
                    // Formatting errors yield an empty label instead of propagating into chart
                    // rendering.
                    Console.WriteLine(e.Message);
                    return string.Empty;
                }
            }

            if (unit == Units.Codes)
            {
                // Codes are shown as whole numbers, rounded with no decimals.
                return string.Format("{0:F0}", dataValue);
            }

            // G format limits significant digits, e.g. 3 renders 1.23456 as 1.23.
            var decimalPlaces = captureParameters?.DecimalPlaces ?? 3;
            return string.Format($"{{0:G{decimalPlaces}}}", dataValue);
        }

        /// <summary>
        /// Formats the cursor label.
        /// </summary>
        /// <param name="dataValue">The data value.</param>
        /// <returns>A string.</returns>
        public override string FormatCursorLabel(IComparable dataValue)
        {
            return FormatLabel(dataValue);
        }

        #endregion Public Methods
    }
}
