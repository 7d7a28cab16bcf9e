using System.Numerics;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;

namespace DortaTor.Csa.Evaluation.MemoryMap.Standard;

/// <summary>
/// Class used to keep track of a device's data fields' state.
/// </summary>
internal class DeviceDataStore : IDeviceDataStore
{
    /// <summary>
    /// The software data.
    /// </summary>
    private BigInteger softwareData;

    /// <summary>
    /// The device data.
    /// </summary>
    private BigInteger deviceData;

    /// <summary>
    /// The default data.
    /// </summary>
    private BigInteger defaultData;

    /// <summary>
    /// State of the store.
    /// </summary>
    private BitElementState state;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="defaultData">The default device data.</param>
    public DeviceDataStore(BigInteger defaultData)
    {
        // All three levels start equal, so the initial state is Default (the field's zero value)
        // without calling DetermineState.
        this.softwareData = defaultData;
        this.deviceData = defaultData;
        this.defaultData = defaultData;
    }

    #region IDeviceDataStore Members

    /// <summary>
    /// Gets the data store's state. 
    /// </summary>
    public BitElementState State => this.state;

    /// <summary>
    /// Gets the data in the supplied data level.
    /// </summary>
    /// <param name="level">The device memory level.</param>
    /// <returns>The memory parameter's data in the supplied level.</returns>
    public BigInteger GetData(DeviceDataLevel level)
    {
        switch (level)
        {
            case DeviceDataLevel.Software:
                return this.softwareData;

            case DeviceDataLevel.Device:
                return this.deviceData;

            // Any level other than Software or Device reads the default value.
            default:
                return this.defaultData;
        }
    }

    /// <summary>
    /// Sets data to the supplied data level.
    /// </summary>
    /// <param name="level">The device memory level.</param>
    /// <param name="width">The device parameter width.</param>
    /// <param name="newData">The new data to be set.</param>
    /// <returns>True if the data field was modified, false otherwise.</returns>
    public bool SetData(DeviceDataLevel level, int width, BigInteger newData)
    {
        BigInteger oldData = BigInteger.Zero;
        bool modified = false;

        // Masks to the low width bits before comparing, so a value with bits above the width
        // counts as the same data. For example, width 4 and newData 0x1F store 0xF.
        newData = newData.GetBits(width - 1, 0);
        switch (level)
        {
            case DeviceDataLevel.Software:
                // oldData is captured but not returned. Only the modified flag reaches the caller.
                modified = SetDataField(ref this.softwareData, out oldData, newData);
                break;

            case DeviceDataLevel.Device:
                modified = SetDataField(ref this.deviceData, out oldData, newData);
                break;

            // Any level other than Software or Device writes the default value, which can move the
            // state between Default and InSync.
            default:
                modified = SetDataField(ref this.defaultData, out oldData, newData);
                break;
        }

        // The state is recomputed even when nothing changed, so it always reflects the current
        // three values.
        this.DetermineState();

        return modified;
    }

    #endregion IDeviceDataStore Members

    private static bool SetDataField(ref BigInteger dataField, out BigInteger oldData, BigInteger newData)
    {
        bool modified = false;
        oldData = dataField;
        // Equal values leave the field untouched and report no modification, so setting the same
        // value twice returns false the second time.
        if (!dataField.Equals(newData))
        {
            dataField = newData;
            modified = true;
        }

        return modified;
    }

    private void DetermineState()
    {
        // Default data only matters when software and device agree. If they differ the store is
        // Dirty whatever the default holds.
        if (this.softwareData.Equals(this.deviceData))
        {
            if (this.softwareData.Equals(this.defaultData))
            {
                this.state = BitElementState.Default;
            }
            else
            {
                this.state = BitElementState.InSync;
            }
        }
        else
        {
            this.state = BitElementState.Dirty;
        }
    }
}
