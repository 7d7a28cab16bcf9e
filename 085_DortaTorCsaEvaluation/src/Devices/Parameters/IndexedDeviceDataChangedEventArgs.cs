/*
 * Reports a change to device data together with the index of the page it concerns and the data
 * levels that changed.
 */
using System;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    public class IndexedDeviceDataChangedEventArgs : DeviceDataChangedEventArgs
    {
        /// <summary>
        /// Treats the change as affecting only the Software level.
        /// </summary>
        [Obsolete("The modified levels should be specified")]
        public IndexedDeviceDataChangedEventArgs(int index)
            : this(index, DeviceDataLevel.Software)
        {

        }

        public IndexedDeviceDataChangedEventArgs(int index, params DeviceDataLevel[] modifiedLevels)
            : base(modifiedLevels)
        {
            this.PageIndex = index;
        }

        public int PageIndex { get; private set; }
    }
}
