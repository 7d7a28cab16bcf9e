/*
 * Drives a chart annotation that measures the horizontal distance between two x positions, X1 and
 * X2. Update first runs the base update, then copies both positions to the two value labels and
 * writes their difference into DifferenceValue, formatted by the x axis label provider when there
 * is one. The other handlers keep every resize grip Thumb on the adorner layer vertically centred.
 * They re-run the centring when a grip loads, when the annotation loads, while it is dragged and
 * when it becomes visible.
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
    ///     Interaction logic for MeasureXAnnotation.xaml
    /// </summary>
    public partial class MeasureXAnnotation
    {
        /// <summary>
        /// Create a new MeasureXAnnotation
        /// </summary>
        public MeasureXAnnotation()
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
            if (X1 == null || X2 == null)
            {
                return;
            }

            var labelProvider = XAxis.LabelProvider;

            // Ordering the ends makes the range run from low to high, so the difference stays
            // positive when X2 is dragged left of X1.
            bool isSwapped = X1.CompareTo(X2) > 0;
            X1ValueAnnotation.LabelValue = X1;
            X2ValueAnnotation.LabelValue = X2;

            // For X1 = 7.5 and X2 = 3.25 the ends are swapped, so the range runs from 3.25 to 7.5
            // and Diff is 4.25.
            var range = isSwapped
                ? RangeFactory.NewRange(X2ValueAnnotation.LabelValue, X1ValueAnnotation.LabelValue)
                : RangeFactory.NewRange(X1ValueAnnotation.LabelValue, X2ValueAnnotation.LabelValue);

            // Without a label provider the difference is rounded to at most three decimals, so
            // 4.2567 shows as 4.257 and 4 shows as 4.
            string formattedDifference = labelProvider == null
                ? string.Format("{0:0.###}", range.Diff)
                : labelProvider.FormatLabel(range.Diff);

            DifferenceValue.Text = formattedDifference;
        }

        private void ResizeGripLoaded(object sender, RoutedEventArgs e)
        {
            var leftGrip = ((Ellipse) sender).VisualParent<Thumb>();
            // The grip is centred vertically on the layer: with a layer 200 high and a thumb 20
            // high, its top is set to 90.
            double leftThumbY = (GetAdornerLayer().ActualHeight - leftGrip.ActualHeight) / 2;
            Canvas.SetTop(leftGrip, leftThumbY);
        }

        private void MeasureXAnnotationOnDragDelta(object sender, AnnotationDragDeltaEventArgs e)
        {
            UpdateThumbs();
        }

        private void MeasureXAnnotationOnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateThumbs();
        }
        private void MeasureXAnnotationOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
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
            double canvasHeight = canvas.ActualHeight;
            // Each grip's own height is used, so grips of different sizes all line up on the
            // layer's middle.
            canvas.GetChildrenOfType<Thumb>().ForEach(grip => Canvas.SetTop(grip, (canvasHeight - grip.ActualHeight) / 2));
        }
    }
}
