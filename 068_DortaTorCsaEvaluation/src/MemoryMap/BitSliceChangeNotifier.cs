using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Extensions;
using DortaTor.Csa.Evaluation.MemoryMap.Paged;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Represents a slice change notifier that allows the detection and notification of all slices that had
    /// some data modification.
    /// </summary>
    public class BitSliceChangeNotifier
    {
        /// <summary>
        /// -1 marks unpaged mode; only the paged constructor sets a page index.
        /// </summary>
        private readonly int pageIndex = -1;
        private readonly Dictionary<IBitSlice, BigInteger> snapSoftware = new Dictionary<IBitSlice, BigInteger>();
        private readonly Dictionary<IBitSlice, BigInteger> snapDevice = new Dictionary<IBitSlice, BigInteger>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BitSliceChangeNotifier"/> class.
        /// </summary>
        /// <param name="slices">The set of slices that will be verified for data changes.</param>
        public BitSliceChangeNotifier(IEnumerable<IBitSlice> slices)
        {
            slices.AssertNotNull(nameof(slices));

            foreach (var slice in slices)
            {
                // Snapshots are taken at construction, so the notifier must be created before the
                // data changes. A slice listed twice makes Dictionary.Add throw.
                this.snapSoftware.Add(slice, slice.GetData(DeviceDataLevel.SoftwareData));
                this.snapDevice.Add(slice, slice.GetData(DeviceDataLevel.Cache));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BitSliceChangeNotifier"/> class.
        /// </summary>
        /// <param name="slices">The set of slices that will be verified for data changes.</param>
        /// <param name="pageIndex">The page index where slices will have its data monitored.</param>
        public BitSliceChangeNotifier(IEnumerable<IPagedBitSlice> slices, int pageIndex)
        {
            slices.AssertNotNull(nameof(slices));

            this.pageIndex = pageIndex;
            foreach (var slice in slices)
            {
                this.snapSoftware.Add(slice, slice.GetData(pageIndex, DeviceDataLevel.SoftwareData));
                this.snapDevice.Add(slice, slice.GetData(pageIndex, DeviceDataLevel.Cache));
            }
        }

        /// <summary>
        /// Notifies the change of every slice that the specified argument levels indicate.
        /// </summary>
        /// <param name="e">The device data changes event arguments.</param>
        public void NotifyDataChanges(DeviceDataChangedEventArgs e)
        {
            IEnumerable<IBitSlice> changedSlices;
            // A negative index given to the paged constructor also takes this unpaged branch.
            if (this.pageIndex < 0)
            {
                // A change at either level counts, and Distinct notifies a slice changed at both
                // levels only once. The query is lazy, so current data is compared only when
                // ForEach runs.
                changedSlices =
                    this.snapSoftware.Where(x => x.Key.GetData(DeviceDataLevel.SoftwareData) != x.Value)
                        .Concat(this.snapDevice.Where(x => x.Key.GetData(DeviceDataLevel.Cache) != x.Value))
                        .Select(x => x.Key)
                        .Distinct();
            }
            else
            {
                changedSlices =
                    this.snapSoftware.Where(x =>
                                                ((IPagedBitSlice)x.Key).GetData(this.pageIndex,
                                                                                DeviceDataLevel.SoftwareData) != x.Value)
                        .Concat(this.snapDevice.Where(x => ((IPagedBitSlice)x.Key).GetData(this.pageIndex, DeviceDataLevel.Cache) != x.Value))
                        .Select(x => x.Key)
                        .Distinct();
            }

            changedSlices.ForEach(c =>
            {
                c.NotifySliceDataChanged(e);
                // A slice without a source binding or source element is notified itself only.
                if (c.SourceBinding != null && c.SourceBinding.Element != null)
                {
                    c.SourceBinding.Element.NotifySliceDataChanged(e);
                }
            });
        }
    }
}
