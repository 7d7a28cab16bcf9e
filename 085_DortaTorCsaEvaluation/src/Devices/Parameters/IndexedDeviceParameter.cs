/*
 * Presents one page of a paged parameter as an ordinary parameter by forwarding reads, writes,
 * validator and read-only state to the paged parameter at the current page index. It listens to
 * the paged parameter's DataChanged from construction until Dispose and passes on only the changes
 * that concern its page. Switching pages raises DataChanged itself, so listeners read the new
 * page.
 */
using System;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// One page of a paged parameter seen as a plain parameter: reads and writes go to the page at <see cref="Index"/>.
    /// </summary>
    public class IndexedDeviceParameter<TData> : DeviceParameterBase<TData>, IIndexedDeviceParameter
    {
        private int index;

        /// <summary>
        /// Starts on page 0.
        /// </summary>
        public IndexedDeviceParameter(IPagedDeviceParameter<TData> pagedParameter)
            : this(pagedParameter, 0)
        {
        }

        public IndexedDeviceParameter(IPagedDeviceParameter<TData> pagedParameter, int index)
            // A paged bit field made without a description has none (null).
            : base(pagedParameter.Name, pagedParameter.UniqueId, pagedParameter.Description ?? string.Empty, pagedParameter.Widget)
        {
            this.PagedParameter = pagedParameter;
            this.index = index;
            this.PagedParameter.DataChanged += this.PagedParameterOnDataChanged;
        }

        public IPagedDeviceParameter<TData> PagedParameter { get; }

        public int Index
        {
            get => this.index;
            set
            {
                if (this.index != value)
                {
                    this.index = value;
                    // The page switch is reported as a change between the Software and Device
                    // levels, so views read the value again; setting the same index raises
                    // nothing.
                    this.OnDataChanged(new IndexedDeviceDataChangedEventArgs(value, DeviceDataLevel.Software, DeviceDataLevel.Device));
                }
            }
        }

        public override IValidator<TData> Validator => this.PagedParameter.Validator;

        public override bool IsReadOnly => this.PagedParameter.IsReadOnly;

        /// <summary>
        /// Dirty when the software and device levels of the current page differ.
        /// </summary>
        public override bool IsDirty => !Equals(this.GetData(DeviceDataLevel.Software), this.GetData(DeviceDataLevel.Device));

        public override TData GetData(DeviceDataLevel level) => this.PagedParameter.GetData(this.index, level);

        protected override void DoSetData(DeviceDataLevel level, TData data)
        {
            this.PagedParameter.TrySetData(this.index, data, out _);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing removes the paged parameter's delegate reference to this instance.
                this.PagedParameter.DataChanged -= this.PagedParameterOnDataChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Events for another non-negative page are dropped, while events for a negative page or
        /// without a page index pass through: on page 2, an event for page 5 is dropped and one for
        /// page -1 is forwarded.
        /// </summary>
        private void PagedParameterOnDataChanged(object sender, DeviceDataChangedEventArgs e)
        {
            // A change of another page is not a change of this one.
            if (e is IndexedDeviceDataChangedEventArgs indexed && indexed.PageIndex != this.index && indexed.PageIndex >= 0)
            {
                return;
            }

            this.OnDataChanged(e);
        }
    }
}
