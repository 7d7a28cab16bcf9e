/*
 * Numeric axis for waveform charts that uses a waveform label provider and takes the
 * WaveformNumericAxisStyle resource when it resolves to a Style. It keeps a range converter built
 * from its Resolution property, and changing Resolution replaces the converter and raises change
 * notifications for both properties.
 */
using System;
using System.Windows;
using SciChart.Charting.Visuals.Axes;
using DortaTor.Csa.Evaluation.Data.UI.Graphing;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Evaluation.MemoryMap.Converters;

namespace DortaTor.Csa.Evaluation.Data.UI
{
    public class WaveformNumericAxis : NumericAxisForMvvm
    {
        private DoubleRangeConverter converter;

        public WaveformNumericAxis()
        {
            this.DefaultLabelProvider = new WaveformCustomLabelProvider();

            Style style = Application.Current.FindResource("WaveformNumericAxisStyle") as Style;
            
            if (style != null)
            {
                Style = style;
            }

            // WPF does not call the change callback for a property's default value, so the
            // converter for the default resolution of 16 is built here.
            this.UpdateConverter(16);
        }
        
        public int Resolution
        {
            get
            {
                return (int)GetValue(ResolutionProperty);
            }
            set
            {
                SetValue(ResolutionProperty, value);
            }
        }

        /// <summary>
        /// A new converter instance replaces this one whenever Resolution changes, so a held
        /// reference keeps the old resolution.
        /// </summary>
        public IBitConverter<double> Converter
        {
            get
            {
                return this.converter;
            }
        }

        public static readonly DependencyProperty ResolutionProperty =
            DependencyProperty.Register("Resolution", typeof(int), typeof(WaveformNumericAxis),
                new PropertyMetadata(16, new PropertyChangedCallback(OnResolutionChanged)));

        private static void OnResolutionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as WaveformNumericAxis).UpdateConverter((d as WaveformNumericAxis).Resolution);
            (d as WaveformNumericAxis).OnPropertyChanged("Resolution");
            (d as WaveformNumericAxis).OnPropertyChanged("Converter");
        }
        
        private void UpdateConverter(int resolution)
        {
            // Built with the given resolution over the full Int64 range, with straight binary
            // format and no prefix or unit.
            this.converter = new DoubleRangeConverter(resolution, Int64.MinValue, Int64.MaxValue, 1, 0, 0d, 1d, DortaTor.Csa.Numerics.Prefixes.None, DortaTor.Csa.Numerics.Units.None, RangeDataFormatType.StraightBinary);
        }
    }
}
