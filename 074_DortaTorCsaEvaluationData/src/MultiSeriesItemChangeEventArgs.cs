/*
 * Wraps several series item change events in one event whose source path and type id are both
 * "Multi" and whose kind is Multiple, so handlers can read every change or only those of one kind.
 */
using System.Collections.Generic;
using System.Linq;

using DortaTor.Csa.Evaluation.Data.Enumerations;

namespace DortaTor.Csa.Evaluation.Data
{
    public class MultiSeriesItemChangeEventArgs : SeriesItemChangeEventArgs
    {
        private readonly IEnumerable<SeriesItemChangeEventArgs> changes;

        public MultiSeriesItemChangeEventArgs(IEnumerable<SeriesItemChangeEventArgs> changes)
            : base("Multi", "Multi", SeriesItemChangeKind.Multiple)
        {
            changes.AssertNotNull("changes");
            // ToList takes a snapshot, so later changes to the caller's sequence do not alter this
            // event.
            this.changes = changes.ToList();
        }

        public IEnumerable<SeriesItemChangeEventArgs> Changes => changes;

        public IEnumerable<SeriesItemChangeEventArgs> this[SeriesItemChangeKind kind] =>
            changes.Where(item => item.Action == kind);
    }
}
