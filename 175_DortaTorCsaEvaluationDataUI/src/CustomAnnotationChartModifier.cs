/*
 * Drives per-annotation detail display on a chart from the mouse and reorders annotations when the
 * series selection changes. On each mouse move it reads the graph object from DataContext. Unless
 * that object forces annotations visible, it turns details on for every unpinned, unfiltered
 * annotation whose horizontal extent is near the cursor, and off for the rest. When the selected
 * series change, annotations whose view model names a selected series are moved to the end of the
 * surface's annotation collection and refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SciChart.Core.Framework;
using SciChart.Core.Utility.Mouse;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.ChartModifiers;
using DortaTor.Csa.Evaluation.Data.UI.Interfaces;

namespace DortaTor.Csa.Evaluation.Data.UI
{
    public class CustomAnnotationChartModifier : ChartModifierBase
    {
        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            base.OnModifierMouseMove(e);

            IGraphObject graphObject = DataContext as IGraphObject;

            if (graphObject == null || graphObject.ForceAnnotationsVisible)
            {
                return;
            }

            Point mousePosition = this.GetPointRelativeTo(e.MousePoint, this.ModifierSurface);

            if (this.ParentSurface?.Annotations == null)
            {
                return;
            }

            foreach (var annotation in this.ParentSurface.Annotations.ToList())
            {
                ICustomAnnotationViewModel vm = annotation.DataContext as ICustomAnnotationViewModel;

                if (vm != null && !vm.IsPinned && vm.IsFiltered==false)
                {
                    var annBounds = annotation.GetBoundsRelativeTo(this.ModifierSurface);

                    // Only X is tested, with 4 pixels of slack on each side: for bounds 100 to
                    // 120, a cursor at X 97 shows details and one at X 125 hides them.
                    if (mousePosition.X >= annBounds.Left - 4 && mousePosition.X <= annBounds.Right + 4)
                    {
                        if (vm.ShowAnnotationDetails == false)
                        {
                            vm.ShowAnnotationDetails = true;
                        }

                        annotation.Refresh();
                    }
                    else
                    {
                        vm.ShowAnnotationDetails = false;
                    }
                }
            }
        }

        protected override void OnSelectedSeriesChanged(IEnumerable<IRenderableSeries> oldSeries, IEnumerable<IRenderableSeries> newSeries)
        {
            base.OnSelectedSeriesChanged(oldSeries, newSeries);
            UpdateAnnotationOrder();
        }

        private void UpdateAnnotationOrder()
        {
            var sortedAnnotations = this.ParentSurface.Annotations;

            // Names are taken in reverse selection order, so with series A then B selected, B's
            // annotations move to the end first and A's land after them, last of all.
            var visuals = this.ParentSurface?.SelectedRenderableSeries?.Select(v => v.DataSeries?.SeriesName)?.Reverse() ?? Enumerable.Empty<string>();

            foreach (var series in visuals)
            {
                sortedAnnotations.Where(a =>
                {
                    var vm = a.DataContext as ICustomAnnotationViewModel;
                    return vm != null && vm.SeriesName.EqualsIgnoreCase(series);
                }).ToList().ForEach(a => 
                {
                    // Removing and then re-adding moves the annotation to the end of the
                    // collection.
                    sortedAnnotations.Remove(a);
                    sortedAnnotations.Add(a);
                    a.Refresh();
                });
            }
        }
    }
}
