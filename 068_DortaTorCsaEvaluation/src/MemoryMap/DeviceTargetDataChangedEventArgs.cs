using System;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.MemoryMap
{
    /// <summary>
    /// Represents the device target data changed event arguments.
    /// </summary>
    public class DeviceTargetDataChangedEventArgs : DeviceDataChangedEventArgs
    {
        /// <summary>
        /// Both flags are fixed at construction and let listeners tell a data change apart from a
        /// change of the last operation only.
        /// </summary>
        private bool dataChanged;
        private bool operationChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTargetDataChangedEventArgs"/> class.
        /// </summary>
        [Obsolete("The modified levels should be specified")]
        public DeviceTargetDataChangedEventArgs()
            : this(true, true, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTargetDataChangedEventArgs"/> class.
        /// </summary>
        /// <param name="dataChanged">if set to <c>true</c> the underlying device data was changed.</param>
        /// <param name="operationChanged">if set to <c>true</c> the underlying device data operation was changed.</param>
        /// <param name="modifiedLevels">The device data levels that were modified.</param>
        public DeviceTargetDataChangedEventArgs(bool dataChanged, bool operationChanged, params DeviceDataLevel[] modifiedLevels)
            : this(dataChanged, operationChanged, -1, modifiedLevels)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTargetDataChangedEventArgs"/> class.
        /// </summary>
        /// <param name="dataChanged">if set to <c>true</c> the underlying device data was changed.</param>
        /// <param name="operationChanged">if set to <c>true</c> the underlying device data operation was changed.</param>
        /// <param name="pageIndex">The device memory map page index. If it's negative, the event arguments will apply to the global unpaged data.</param>
        [Obsolete("The modified levels should be specified")]
        public DeviceTargetDataChangedEventArgs(bool dataChanged, bool operationChanged, int pageIndex)
            : this(dataChanged, operationChanged, pageIndex, DeviceDataLevel.SoftwareData)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTargetDataChangedEventArgs"/> class.
        /// </summary>
        /// <param name="dataChanged">if set to <c>true</c> the underlying device data was changed.</param>
        /// <param name="operationChanged">if set to <c>true</c> the underlying device data operation was changed.</param>
        /// <param name="pageIndex">The device memory map page index. If it's negative, the event arguments will apply to the global unpaged data.</param>
        /// <param name="modifiedLevels">The device data levels that were modified.</param>
        public DeviceTargetDataChangedEventArgs(bool dataChanged, bool operationChanged, int pageIndex, params DeviceDataLevel[] modifiedLevels)
            : base(modifiedLevels)
        {
            // Every constructor chains to this one, so all three fields are always set by this
            // body. The parameterless constructor arrives here with both flags true, the software
            // level only and page -1.
            this.dataChanged = dataChanged;
            this.operationChanged = operationChanged;
            this.pageIndex = pageIndex;
        }

        /// <summary>
        /// The -1 initializer runs before the constructor body, which always overwrites it.
        /// </summary>
        private int pageIndex = -1;

        /// <summary>
        /// Gets a value indicating whether the underlying device data was changed.
        /// </summary>
        /// <value><c>true</c> if [data changed]; otherwise, <c>false</c>.</value>
        public bool DataChanged => this.dataChanged;

        /// <summary>
        /// Gets a value indicating whether the underlying device data operation was changed.
        /// </summary>
        /// <value><c>true</c> if [operation changed]; otherwise, <c>false</c>.</value>
        public bool OperationChanged => this.operationChanged;
        
        /// <summary>
        /// Gets the page index where data was changed. If it's negative, the event arguments will apply to the global unpaged data.
        /// </summary>
        public int PageIndex => this.pageIndex;
    }
}
