/*
 * Drives a chart annotation that measures the vertical distance between two y positions, Y1 and
 * Y2. Update first runs the base update, then copies both positions to the two value labels and
 * writes their difference into DifferenceValue, formatted by the y axis label provider when there
 * is one. The other handlers keep every resize grip Thumb on the adorner layer horizontally
 * centred. They re-run the centring when a grip loads, when the annotation loads, while it is
 * dragged and when it becomes visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using DortaTor.Csa;
using DortaTor.Csa.UI;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Charting.Visuals.Events;
using SciChart.Data.Model;

namespace DortaTor.Csa.Evaluation.Data.UI.Controls
{
    /// <summary>
    ///     Interaction logic for MeasureYAnnotation.xaml
    /// </summary>
    public partial class MeasureYAnnotation
    {
        /// <summary>
        /// Create a new MeasureYAnnotation
        /// </summary>
        public MeasureYAnnotation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Performs the update operation.
        /// </summary>
        /// <param name="xCoordinateCalculator">The x coordinate calculator.</param>
        /// <param name="yCoordinateCalculator">The y coordinate calculator.</param>
        public override void Update(ICoordinateCalculator<double> xCoordinateCalculator, ICoordinateCalculator<double> yCoordinateCalculator)
        {
            base.Update(xCoordinateCalculator, yCoordinateCalculator);

            // Nothing is measured until both ends are set, so the labels and difference text keep
            // their previous contents.
            if (Y1 == null || Y2 == null)
            {
                return;
            }

            var labelProvider = YAxis.LabelProvider;

            // Ordering the ends makes the range run from low to high, so the difference stays
            // positive when Y2 is dragged below Y1.
            bool isSwapped = Y1.CompareTo(Y2) > 0;
            Y1ValueAnnotation.LabelValue = Y1;
            Y2ValueAnnotation.LabelValue = Y2;

            // For Y1 = 12 and Y2 = 5.5 the ends are swapped, so the range runs from 5.5 to 12 and
            // Diff is 6.5.
            var range = isSwapped
                ? RangeFactory.NewRange(Y2ValueAnnotation.LabelValue, Y1ValueAnnotation.LabelValue)
                : RangeFactory.NewRange(Y1ValueAnnotation.LabelValue, Y2ValueAnnotation.LabelValue);

            // Without a label provider the difference is rounded to at most three decimals, so
            // 0.12345 shows as 0.123.
            string formattedDifference = labelProvider == null
                ? string.Format("{0:0.###}", range.Diff)
                : labelProvider.FormatLabel(range.Diff);

            DifferenceValue.Text = formattedDifference;
        }

        private void ResizeGripLoaded(object sender, RoutedEventArgs e)
        {
            var grip = ((Ellipse) sender).VisualParent<Thumb>();
            // The grip is centred horizontally on the layer: with a layer 300 wide and a thumb 20
            // wide, its left edge is set to 140.
            double bottomThumbY = (GetAdornerLayer().ActualWidth - grip.ActualWidth) / 2;
            Canvas.SetLeft(grip, bottomThumbY);
        }

        private void MeasureXAnnotationOnDragDelta(object sender, AnnotationDragDeltaEventArgs e)
        {
            UpdateThumbs();
        }

        private void MeasureXAnnotationOnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateThumbs();
        }
        private void MeasureYAnnotationOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The visibility-change handler also fires when the annotation is hidden, so the grips
            // are re-centred only when it becomes visible.
            if (Visibility == Visibility.Visible)
            {
                UpdateThumbs();
            }
        }

        private void UpdateThumbs()
        {
            var canvas = GetAdornerLayer();
            double canvasWidth = canvas.ActualWidth;
            // Each grip's own width is used, so grips of different sizes all line up on the
            // layer's vertical centre line.
            canvas.GetChildrenOfType<Thumb>().ForEach(grip => Canvas.SetLeft(grip, (canvasWidth - grip.ActualWidth) / 2));
        }
    }
}
