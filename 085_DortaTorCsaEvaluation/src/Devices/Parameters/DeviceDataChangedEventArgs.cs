/*
 * Lists the data levels that one change touched, so listeners can test each level with
 * IsLevelModified.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// Tells the listeners of a device parameter which data levels a change touched.
    /// </summary>
    public class DeviceDataChangedEventArgs : EventArgs
    {
        private readonly DeviceDataLevel[] modifiedLevels;

        /// <summary>
        /// This form reports only the Software level.
        /// </summary>
        [Obsolete("The modified levels should be specified")]
        public DeviceDataChangedEventArgs()
            : this(DeviceDataLevel.Software)
        {
        }

        public DeviceDataChangedEventArgs(params DeviceDataLevel[] modifiedLevels)
        {
            // A null array becomes empty, so IsLevelModified returns false for every level instead
            // of throwing.
            this.modifiedLevels = modifiedLevels ?? new DeviceDataLevel[0];
        }

        public IEnumerable<DeviceDataLevel> ModifiedLevels => this.modifiedLevels;

        public bool IsLevelModified(DeviceDataLevel level) => this.modifiedLevels.Contains(level);
    }
}
